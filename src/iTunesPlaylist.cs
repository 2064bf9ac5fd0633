/*
 * Builds a read-only playlist description from a DataRow. Each column is read in its own try
 * block, so a missing or malformed column leaves only that field at its default. Path segments
 * separated by backslashes are rejoined with vertical tabs, and Fullname appends Name to the path
 * in the same way.
 */
using System;
using System.Globalization;

namespace SqlMyTunesiTunes
{
	internal class iTunesPlaylist
	{
		#region Constructors
		public iTunesPlaylist(System.Data.DataRow row)
		{
			object item;

			// Path
			try
			{
				item = row["PlaylistPath"];
				this.Path = item is DBNull ? string.Empty : ((string)item).Trim();
				// A doubled backslash escapes a literal one. For example, `A\\B\C` becomes the
				// segments "A\B" and "C", joined by a vertical tab.
				this.Path = this.Path.Replace(@"\\", "\v");
				string[] parts = this.Path.Split('\\');
				this.Path = string.Empty;
				foreach(string part in parts)
				{
					if(this.Path == string.Empty)
						this.Path = part.Replace('\v', '\\');
					else
						this.Path += '\v' + part.Replace('\v', '\\');
				}
			}
			catch
			{
				this.Path = string.Empty;
			}

			// Name
			try
			{
				item = row["PlaylistName"];
				// A DBNull name makes this cast throw, which empties both Name and Fullname.
				this.Name = ((string)item).Trim();
				if(this.Path == string.Empty)
					this.Fullname = this.Name;
				else
					this.Fullname = this.Path + '\v' + this.Name;
			}
			catch
			{
				this.Name = string.Empty;
				this.Fullname = string.Empty;
			}

			// PlaylistID
			try
			{
				item = row["PlaylistID"];
				// The column holds hexadecimal text. For example, "1A" parses to 26, and bad text
				// leaves 0.
				this.PlaylistID = (Int64.Parse((string)item, NumberStyles.HexNumber));
			}
			catch
			{
			}

			// Delete
			try
			{
				item = row["Delete"];
				// This cast needs a boxed bool. DBNull or a missing column throws and leaves the
				// field false; the same holds for Rebuild and Shuffle below.
				this.Delete = (bool)item;
			}
			catch
			{
			}

			// Rebuild
			try
			{
				item = row["Rebuild"];
				this.Rebuild = (bool)item;
			}
			catch
			{
			}

			// Shuffle
			try
			{
				item = row["Shuffle"];
				this.Shuffle = (bool)item;
			}
			catch
			{
			}
		}
		#endregion Constructors

		#region Properties
		public readonly string Name;
		public readonly string Path;
		public readonly string Fullname;
		public readonly Int64 PlaylistID;
		public readonly bool Delete;
		public readonly bool Rebuild;
		public readonly bool Shuffle;
		#endregion Properties
	}
}
