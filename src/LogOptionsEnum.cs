using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// The log entry bits of Settings.Options. They are UInt64 constants, not an enum, so that
	/// they combine with Options directly.
	/// </summary>
	internal static class LogOptionsEnum
	{
		public const UInt64 None = 0;
		public const UInt64 LogFileUpdateUpdate = App.LOGTRACKCHANGES;
		public const UInt64 LogPlaylistCreation = App.LOGPLAYLISTCREATED;
		public const UInt64 LogPlaylistDeletion = App.LOGPLAYLISTDELETED;
		public const UInt64 LogFileUpdateDelete = App.LOGTRACKDELETES;
	}
}
