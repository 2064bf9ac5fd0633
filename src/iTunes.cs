/*
 * Defines a shared base date fixed at midnight, 1 January 1970.
 */
using System;

namespace SqlMyTunesiTunes
{
	#region Constants
	internal static class ITUNES
	{
		public static readonly DateTime BASEDATE = new DateTime(1970, 1, 1, 0, 0, 0);
	}
	#endregion Constants
}
