/*
 * Holds the server, database and credentials for a SQL Server connection, defaulting to Windows
 * authentication.
 */
using System;

namespace SqlMyTunesiTunes
{
	public class SqlConfiguration
	{
		public SqlConfiguration() { }
		public SqlTypeEnum Type;
		public string Server = string.Empty;
		public string Database = string.Empty;
		public string UserID = string.Empty;
		public string Password = string.Empty;
		public bool UseWindowsAuthentication = true;
	}
}
