using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// One playlist or folder of a source, keyed by its persistent ID in the settings.
	/// </summary>
	internal class PlaylistItem
	{
		public long ID;
		public string Name;
		public string Path;
		public bool Selected = false;
		public bool Smart = false;
		public bool Folder = false;
		public bool Root = false;
	}
}
