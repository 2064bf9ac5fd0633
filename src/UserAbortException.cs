using System;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// Thrown when a run is asked to stop; the message is reported as the run's result.
	/// </summary>
	public class UserAbortException : Exception
	{
		public UserAbortException(string message) : base(message)
		{
		}
	}
}
