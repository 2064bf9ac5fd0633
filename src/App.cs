/*
 * Holds app-wide constants and one UI helper. It defines bit flags for settings, file paths built
 * from the program's base directory, and a helper that attaches a tooltip to a control, titled
 * with the control's Text and filled from its Tag.
 */
using System;
using System.Windows.Forms;

namespace SqlMyTunesiTunes
{
	#region Constants
	internal static class App
	{
		#region Flags
		/// <summary>
		/// Each flag is a distinct power of two, so settings combine with bitwise OR and are tested
		/// with AND. For example, LOGTOCLIPBOARD | MINIMIZEITUNES gives 17.
		/// </summary>
		public const UInt64 LOGTOCLIPBOARD = 1;
		public const UInt64 LOGTRACKCHANGES = 2;
		public const UInt64 LOGPLAYLISTCREATED = 4;
		public const UInt64 LOGPLAYLISTDELETED = 8;
		public const UInt64 MINIMIZEITUNES = 16;
		public const UInt64 LOGTRACKDELETES = 32;
		public const UInt64 SYNCIPODBEFORE = 64;
		public const UInt64 SYNCIPODAFTER = 128;
		public const UInt64 REFRESHPODCASTS = 256;
		public const UInt64 CHECKFORUPDATES = 512;
		/// <summary>
		/// These reuse the values 1 and 2, so they can only share a field with flags from their own
		/// set, never with the flags above.
		/// </summary>
		public const UInt64 EXPORTSOURCE = 1;
		public const UInt64 INCLUDEALLSOURCEENTRIES = 2;
		/// <summary>
		/// MAINFLAGS covers the low 32 bits, and ABOUTBOXFLAGS is its complement, covering the high
		/// 32 bits of the same 64-bit value.
		/// </summary>
		public const UInt64 MAINFLAGS = (UInt64)UInt32.MaxValue;
		public const UInt64 ABOUTBOXFLAGS = ~MAINFLAGS;
		public const uint PLAYLIST_SELECTED = 1;
		#endregion Flags

		public static readonly string LOGFILENAME = AppDomain.CurrentDomain.BaseDirectory + "SqlMyTunesiTunesLog.xml";
		public static string SETTINGSFILENAME = AppDomain.CurrentDomain.BaseDirectory + "SqlMyTunesiTunes.settings";
		public static string UPDATESURL = @"http://www.evterix.co.uk/files/prodversions.xml";
    /// <summary>
    /// This is the zero point of OLE Automation dates.
    /// </summary>
    public static readonly DateTime NULLDATE = new DateTime(1899, 12, 30, 0, 0, 0);

    /// <summary>
    /// Each call creates a new ToolTip. The control's Tag must be non-null, because its ToString
    /// supplies the tooltip body.
    /// </summary>
    internal static void SetToolTip(Control control, bool balloon = true)
    {
      ToolTip tooltip = new ToolTip();
      tooltip.IsBalloon = balloon;
      tooltip.ToolTipTitle = control.Text;
      // The value is in milliseconds, so the tip stays visible for 30 seconds.
      tooltip.AutoPopDelay = 30000;
      tooltip.SetToolTip(control, control.Tag.ToString());
      // For balloon tooltips to work on a disabled control, AlwaysShow must be set to true.
      tooltip.ShowAlways = true;
    }
	}
	#endregion Constants
}
