using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// An iTunes source as the source combo lists it; the combo shows the name.
	/// </summary>
	public class iTunesSource
	{
		public long ID;
		public string Name;

		public override string ToString()
		{
			return Name;
		}
	}
}
