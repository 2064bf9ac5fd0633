using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// What the synchronizer reports to the form: a text, a bar range or value, a source to
	/// switch to, or the end of a run. A negative bar value means leave it unchanged.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		public readonly bool Finished;
		public readonly StatusEnum FinalStatus;
		public readonly string ResultingXML;
		public readonly iTunesSource Source;
		public readonly string ProgressText = string.Empty;
		public readonly int ProgressMin = -1;
		public readonly int ProgressMax = -1;
		public readonly int ProgressValue = -1;

		public ProgressEventArgs(string format, params object[] args)
		{
			// Without arguments the text is taken as it is, so a message holding braces is shown
			// and not parsed as a format.
			this.ProgressText = (args.Length == 0) ? format : string.Format(format, args);
		}

		public ProgressEventArgs(int value, string format, params object[] args) : this(format, args)
		{
			this.ProgressValue = value;
		}

		public ProgressEventArgs(int min, int max, int value)
		{
			this.ProgressMin = min;
			this.ProgressMax = max;
			this.ProgressValue = value;
		}

		public ProgressEventArgs(iTunesSource source)
		{
			this.Source = source;
		}

		public ProgressEventArgs(bool finished, StatusEnum finalStatus, string resultingXml)
		{
			this.Finished = finished;
			this.FinalStatus = finalStatus;
			this.ResultingXML = resultingXml;
		}
	}
}
