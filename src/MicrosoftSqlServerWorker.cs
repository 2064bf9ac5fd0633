/*
 * Keeps an iTunes library in a Microsoft SQL Server database over one connection that the
 * constructor opens and every method then reuses. The flow runs in phases. First it drops and
 * recreates the setup procedure and runs it to rebuild the Playlists, Files and PlaylistFiles
 * tables. Then it creates the insert procedures and calls them once per track, playlist and
 * playlist entry. Last it creates and runs a finalize procedure that narrows text columns. The
 * insert calls raise FieldItem.Length to the longest text seen, and finalize reads those lengths,
 * so inserts must finish before finalize is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using iTunesLib;

namespace SqlMyTunesiTunes
{
    /// <summary>
    /// SQL Server version of SqlWorker. Every command goes through the _conn field that the
    /// constructor assigns and opens. Methods that name a stored procedure take its name as the sp
    /// argument and bind parameters by the names the Create methods declare.
    /// </summary>
    class MicrosoftSqlServerWorker : SqlWorker
    {
        /// <summary>
        /// Create a MicrosoftSqlServerWorker object.
        /// </summary>
        /// <param name="source">The source of the music files.</param>
        /// <param name="server">The name of the SQL Server.</param>
        /// <param name="db">The name of the database.</param>
        /// <param name="uid">Specifies the SQL Server login ID.</param>
        /// <param name="pwd">Specifies the password for the SQL Server login ID.</param>
        /// <param name="winAuth">Specifies whether or not to use Windows integrated security.</param>
        public MicrosoftSqlServerWorker(iTunesSource source,
            string server, string db, string uid, string pwd, bool winAuth)
            : base(source, server, db, uid, pwd, winAuth)
        {
            // With Windows integrated security the login ID and password are not used. Only the
            // catalog and server go into the connection string.
            if (winAuth)
            {
                // The bool formats as "True", because this branch only runs when winAuth is true.
                // For example, db "Music" and server "localhost" give "Initial
                // Catalog=Music;server=localhost;Persist Security Info=False;Integrated
                // Security=True".
                _conn = new SqlConnection(string.Format(
                    "Initial Catalog={0};server={1};Persist Security Info=False;Integrated Security={2}",
                    db, server, winAuth));
            }
            else
            {
                // SQL login path. The builder escapes each value when it composes the string, so a
                // password containing a semicolon stays one value and does not split into another
                // keyword.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                // The null checks turn a missing server, database, login or password into an empty
                // string before the builder receives it.
                builder.InitialCatalog = db ?? string.Empty;
                builder.DataSource = server ?? string.Empty;
                builder.PersistSecurityInfo = false;
                builder.UserID = uid ?? string.Empty;
                builder.Password = pwd ?? string.Empty;
                // winAuth is always false in this branch, so this writes Integrated Security=False
                // and the server uses the UserID and Password above.
                builder.IntegratedSecurity = winAuth;
                _conn = new SqlConnection(builder.ConnectionString);
            }

            // The connection opens here and stays open for the object's lifetime, because no
            // method in this class opens or closes it. If the server can't be reached, the
            // exception leaves the constructor and no worker is produced.
            _conn.Open();
        }

        /// <summary>
        /// Removes all four default procedures, then creates only the setup procedure, whose body
        /// drops and recreates the three tables. The three insert procedures are dropped here but
        /// created later by CreateDefaultInsertDBStoredProcedures, so this method must run before
        /// that one on every pass. The fields list sets the extra columns of Files, in list order.
        /// </summary>
        public override void CreateDefaultSetupDBStoredProcedures(List<FieldItem> fields)
        {
            string sqlCommand;
            SqlCommand sqlComm;
            // Drop SPs
            try
            {
                // DROP PROCEDURE fails when the procedure does not exist. The empty catch treats
                // any failure as "nothing to drop", so the CREATE that follows never collides with
                // an older copy.
                sqlCommand =
                    "DROP PROCEDURE " + DefaultSetupStoredProcedure;
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
            catch
            {
                // not there to drop
            }
            try
            {
                // The insert procedures are dropped here as well because
                // CreateDefaultInsertDBStoredProcedures issues plain CREATE PROCEDURE statements
                // with no drop of its own.
                sqlCommand =
                    "DROP PROCEDURE " + DefaultInsertFileStoredProcedure;
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
            catch
            {
                // not there to drop
            }
            try
            {
                sqlCommand =
                    "DROP PROCEDURE " + DefaultInsertPlaylistStoredProcedure;
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
            catch
            {
                // not there to drop
            }
            try
            {
                sqlCommand =
                    "DROP PROCEDURE " + DefaultInsertPlaylistFileStoredProcedure;
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
            catch
            {
                // not there to drop
            }
            
            // Create setup SP
            sqlCommand =
                string.Format(
                    "CREATE PROCEDURE {0} AS\r\n"
                    + "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Files]') AND type in (N'U'))\r\n"
                    + "    DROP TABLE [dbo].[Files]\r\n"
                    + "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Playlists]') AND type in (N'U'))\r\n"
                    + "    DROP TABLE [dbo].[Playlists]\r\n"
                    + "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[PlaylistFiles]') AND type in (N'U'))\r\n"
                    + "    DROP TABLE [dbo].[PlaylistFiles]\r\n\r\n"
                    + "CREATE TABLE Playlists\r\n"
                    + "(\r\n"
                    + "    [Source] NVARCHAR(255) NOT NULL,\r\n"
                    + "    [PlaylistID] NVARCHAR(16) NOT NULL,\r\n"
                    + "    [Name] NVARCHAR(max) NOT NULL,\r\n"
                    + "    [Path] NVARCHAR(max) NULL,\r\n"
                    + "    [Smart] BIT NOT NULL,\r\n"
                    + "    [Shared] BIT NOT NULL,\r\n"
                    + "    [Duration] INT NOT NULL,\r\n"
                    + "    [Kind] NVARCHAR(255) NOT NULL,\r\n"
                    + "    [SpecialKind] NVARCHAR(255) NOT NULL,\r\n"
                    + "    [Time] NVARCHAR(255) NOT NULL,\r\n"
                    + "    [Visible] BIT NOT NULL,\r\n"
                    + "    [Size] FLOAT(53) NOT NULL\r\n"
                    + ")\r\n\r\n"
                    + "CREATE TABLE Files\r\n"
                    + "(\r\n"
                    + "    [Source] NVARCHAR(255) NOT NULL,\r\n"
                    + "    [FileID] NVARCHAR(16) NOT NULL",
                    DefaultSetupStoredProcedure);
            // At this point the text ends with the FileID column of Files. A comma is added only
            // when field columns follow, because SQL Server rejects a trailing comma before the
            // closing parenthesis.
            if (fields.Count > 0)
            {
                sqlCommand += ",\n";
            }
            // Builds one column definition per field. i is the position in fields and n1 the last
            // index, which decides whether a definition ends with a comma.
            int i = 0;
            int n = fields.Count;
            int n1 = n - 1;
            while (i < n)
            {
                string type;
                FieldItem f = fields[i];
                // Maps each field type to a SQL Server column type. VarChar starts as
                // NVARCHAR(max), and the finalize procedure later narrows it to the longest value
                // stored.
                switch (f.Type)
                {
                    case FieldTypeEnum.VarChar:
                        type = "NVARCHAR(max)";
                        break;
                    case FieldTypeEnum.Int:
                        type = "INT";
                        break;
                    case FieldTypeEnum.BigInt:
                        type = "BIGINT";
                        break;
                    case FieldTypeEnum.Float:
                        type = "FLOAT(53)";
                        break;
                    case FieldTypeEnum.Bit:
                        type = "BIT";
                        break;
                    case FieldTypeEnum.DateTime:
                        type = "DATETIME";
                        break;
                    // A field whose type has no mapping gets no column. i is advanced before
                    // continue because the increment at the bottom of the loop is skipped.
                    default:
                        i++;
                        continue;
                }
                // Writes a definition with its nullability and a comma when it is not the last.
                // For example, fields Name (VarChar, nullable) and Year (Int, not nullable)
                // produce "[Name] NVARCHAR(max) NULL," and "[Year] INT NOT NULL".
                sqlCommand +=
                    string.Format(
                        "[{0}] {1} {2}{3}\n",
                        f.Name, type,
                        (f.AllowNULL ? "NULL" : "NOT NULL"),
                        (i < n1 ? "," : string.Empty));
                i++;
            }

            // Closes Files and appends PlaylistFiles, the link table that joins a playlist ID to a
            // file ID. Sequence records the position of the file within the playlist.
            sqlCommand += ")\r\n\r\n"
                        + "CREATE TABLE PlaylistFiles\r\n"
                        + "(\r\n"
                        + "    [Source] NVARCHAR(255) NOT NULL,\r\n"
                        + "    [PlaylistID] NVARCHAR(16) NOT NULL,\r\n"
                        + "    [FileID] NVARCHAR(16) NOT NULL,\r\n"
                        + "    [Sequence] INT NOT NULL\r\n"
                        + ")";

            // Executing this text only defines the procedure. The tables are dropped and recreated
            // when ExecuteSetupDBStoredProcedure runs it, and that wipes any rows already stored.
            using (sqlComm = new SqlCommand(sqlCommand, _conn))
            {
                sqlComm.CommandType = CommandType.Text;
                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the three insert procedures for playlists, playlist entries and files. None of
        /// them is dropped first, so CREATE PROCEDURE succeeds only after
        /// CreateDefaultSetupDBStoredProcedures has removed the old copies. The fields list must be
        /// the same list, in the same order, that built the Files table and that later goes to
        /// InsertFileEntry, because file values are matched by position.
        /// </summary>
        public override void CreateDefaultInsertDBStoredProcedures(List<FieldItem> fields)
        {
            string sqlCommand;
            SqlCommand sqlComm;

            // The parameters mirror the Playlists columns one to one. The InsertPlaylistEntry
            // overloads bind values under these names.
            sqlCommand =
                string.Format(
                    "CREATE PROCEDURE {0}\r\n" +
                    "@sourceName NVARCHAR(255),\r\n" +
                    "@playlistID NVARCHAR(16),\r\n" +
                    "@name NVARCHAR(max),\r\n" +
                    "@path NVARCHAR(max),\r\n" +
                    "@smart BIT,\r\n" +
                    "@shared BIT,\r\n" +
                    "@duration INT,\r\n" +
                    "@kind NVARCHAR(255),\r\n" +
                    "@specialKind NVARCHAR(255),\r\n" +
                    "@time NVARCHAR(255),\r\n" +
                    "@visible BIT,\r\n" +
                    "@size FLOAT(53)\r\n" +
                    "AS\r\n" +
                    "INSERT INTO Playlists\r\n" +
                    "([Source],[PlaylistID],[Name],[Path],[Smart],[Shared],[Duration],[Kind],[SpecialKind],[Time],[Visible],[Size])\r\n" +
                    "VALUES\r\n" +
                    "(@sourceName,@playlistID,@name,@path,@smart,@shared,@duration,@kind,@specialKind,@time,@visible,@size)",
                    DefaultInsertPlaylistStoredProcedure);

            // Runs the CREATE statement. Failure, for instance when a procedure of that name still
            // exists, propagates to the caller.
            using (sqlComm = new SqlCommand(sqlCommand, _conn))
            {
                sqlComm.CommandType = CommandType.Text;
                sqlComm.ExecuteNonQuery();
            }

            // Four-parameter procedure that adds one row to PlaylistFiles. InsertPlaylistFileEntry
            // supplies the values.
            sqlCommand =
                string.Format(
                    "CREATE PROCEDURE {0}\r\n" +
                    "@sourceName NVARCHAR(255),\r\n" +
                    "@playlistID NVARCHAR(16),\r\n" +
                    "@fileID NVARCHAR(16),\r\n" +
                    "@sequence INT\r\n" +
                    "AS\r\n" +
                    "INSERT INTO PlaylistFiles\r\n" +
                    "([Source], [PlaylistID], [FileID], [Sequence])\r\n" +
                    "VALUES\r\n" +
                    "(@sourceName, @playlistID, @fileID, @sequence)",
                    DefaultInsertPlaylistFileStoredProcedure);

            using (sqlComm = new SqlCommand(sqlCommand, _conn))
            {
                sqlComm.CommandType = CommandType.Text;
                sqlComm.ExecuteNonQuery();
            }

            // Header of the file insert procedure. Source and ID come first, and positional
            // parameters are appended after them.
            sqlCommand =
                string.Format(
                    "CREATE PROCEDURE {0}\r\n" +
                    "@sourceName NVARCHAR(255),\r\n" +
                    "@fileID NVARCHAR(255)",
                    DefaultInsertFileStoredProcedure);
            // The comma separates @fileID from the first positional parameter and is added only
            // when one follows.
            if (fields.Count > 0)
            {
                sqlCommand += ',';
            }
            int i = 0;
            int n = fields.Count;
            int n1 = n - 1;
            string type;
            // Declares one parameter per field, named by the field's index. For example, fields
            // [Name VarChar, Year Int] give "@arg0 NVARCHAR(max),@arg1 INT". InsertFileEntry
            // counts in the same order, so @argN always carries the value of fields[N].
            while (i < n)
            {
                switch (fields[i].Type)
                {
                    case FieldTypeEnum.VarChar:
                        type = "NVARCHAR(max)";
                        break;
                    case FieldTypeEnum.Int:
                        type = "INT";
                        break;
                    case FieldTypeEnum.BigInt:
                        type = "BIGINT";
                        break;
                    case FieldTypeEnum.Float:
                        type = "FLOAT(53)";
                        break;
                    case FieldTypeEnum.Bit:
                        type = "BIT";
                        break;
                    case FieldTypeEnum.DateTime:
                        type = "DATETIME";
                        break;
                    default:
                        i++;
                        continue;
                }
                // The index i is kept even for fields skipped by the default branch, so the
                // numbers stay aligned with positions in the list.
                sqlCommand +=
                    string.Format(
                        "@arg{0} {1}{2}",
                        i, type, (i < n1 ? "," : string.Empty));
                i++;
            }
            // Starts the INSERT column list with the two fixed columns. The field columns follow
            // in list order.
            sqlCommand +=
                "\r\nAS\r\nINSERT INTO Files\r\n" +
                "(\r\n" +
                "[Source],\r\n" +
                "[FileID]";

            if (fields.Count > 0)
            {
                sqlCommand += ',';
            }
            int j = 0;
            int n2 = fields.Count;
            int n3 = n2 - 1;

            // Lists every field by name, bracketed so names that are reserved words or contain
            // spaces are still valid identifiers.
            while (j < n2)
            {
                sqlCommand +=
                    string.Format(
                        "[{0}]{1}",
                        fields[j].Name, (j < n3 ? "," : string.Empty));
                j++;
            }

            // The VALUES list repeats the same order: source, file ID, then @arg0 through @argN-1.
            sqlCommand += ") VALUES\r\n" +
                          "(@sourceName,\r\n" +
                          "@fileID";



            if (fields.Count > 0)
            {
                sqlCommand += ',';
            }

            int k = 0;
            int n4 = fields.Count;
            int n5 = n4 - 1;

            // k runs over the same count as the parameter loop, so each column lines up with @arg
            // of the same index.
            while (k < n4)
            {
                sqlCommand +=
                    string.Format(
                        "@arg{0}{1}",
                        k, (k < n5 ? "," : string.Empty));
                k++;
            }

            sqlCommand += ")";

            // Creates the file insert procedure. From here on, InsertFileEntry can call it once
            // per track.
            using (sqlComm = new SqlCommand(sqlCommand, _conn))
            {
                sqlComm.CommandType = CommandType.Text;
                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the setup procedure created above with no parameters. Its body drops Files,
        /// Playlists and PlaylistFiles when they exist and creates them empty.
        /// </summary>
        public override void ExecuteSetupDBStoredProcedure(string sp)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a procedure that narrows text columns after all rows are in. Playlist Name and
        /// Path are sized to the longest value among playlists, and each VarChar field of Files to
        /// the Length that InsertFileEntry raised while inserting. The procedure is created only
        /// when something is to be altered, and ExecuteFinalizeDBStoredProcedure runs it
        /// afterwards.
        /// </summary>
        public override void CreateDefaultFinalizeDBStoredProcedures(List<FieldItem> fields, List<PlaylistItem> playlists)
        {
            string sqlCommand;
            SqlCommand sqlComm;

            // Removes an earlier finalize procedure. The empty catch covers the case where none
            // exists.
            try
            {
                sqlCommand =
                    "DROP PROCEDURE " + DefaultFinalizeStoredProcedure;
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
            catch
            {
                // not there to drop
            }

            // The ALTER statements are appended after this header, so they become the procedure
            // body rather than running now.
            sqlCommand =
                string.Format(
                    "CREATE PROCEDURE {0} AS\r\n",
                    DefaultFinalizeStoredProcedure);

            bool doIt = false;
            // Both lengths start at 1, not 0, because NVARCHAR(0) is not a valid type. A playlist
            // column whose values are all null or empty still gets a legal width.
            int addFactor = 1;

            int nameLen = addFactor;
            int pathLen = addFactor;

            PlaylistItem p;
            int j;
            // Finds the longest playlist name and path, skipping nulls. For example, names "Music"
            // (5) and "Recently Added" (14) with all paths null give nameLen 14 and pathLen 1. Any
            // playlist at all sets doIt.
            for (j = 0; j < playlists.Count; j++)
            {
                doIt = true;
                p = playlists[j];
                if ((p.Name != null) && (p.Name.Length > nameLen))
                {
                    nameLen = p.Name.Length;
                }
                if ((p.Path != null) && (p.Path.Length > pathLen))
                {
                    pathLen = p.Path.Length;
                }
            }

            // Name stays NOT NULL and Path stays NULL, matching the original definitions. The
            // statements are appended even when doIt ends up false, but then they are never sent.
            sqlCommand +=
                string.Format(
                    "ALTER TABLE Playlists\r\n" +
                    "ALTER COLUMN [Name] NVARCHAR({0}) NOT NULL\r\nALTER TABLE Playlists\r\n" +
                    "ALTER COLUMN [Path] NVARCHAR({1}) NULL\r\n",
                    nameLen, pathLen);

            // Only VarChar fields are narrowed, each to the length recorded on its FieldItem, with
            // the nullability it was created with. For example, a nullable Genre whose longest
            // value had 22 characters becomes NVARCHAR(22) NULL.
            for (j = 0; j < fields.Count; j++)
            {
                FieldItem f = fields[j];
                if (f.Type == FieldTypeEnum.VarChar)
                {
                    doIt = true;
                    sqlCommand +=
                        string.Format(
                            "ALTER TABLE Files\r\nALTER COLUMN [{0}] NVARCHAR({1}) {2}\r\n",
                            f.Name, f.Length, (f.AllowNULL ? "NULL" : "NOT NULL"));
                }
            }

            // With no playlists and no VarChar fields no procedure is created, because there is
            // nothing to alter.
            if (doIt)
            {
                using (sqlComm = new SqlCommand(sqlCommand, _conn))
                {
                    sqlComm.CommandType = CommandType.Text;
                    sqlComm.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs the finalize procedure by name. The ALTER statements execute inside the procedure
        /// at this point, shrinking the columns of tables that already hold data.
        /// </summary>
        public override void ExecuteFinalizeDBStoredProcedure(string sp)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();
            }
        }

        public override void InsertFileEntry(string sp, long fileID, List<FieldItem> fields, IITTrack track)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;

                // Every row is tagged with the name of the source this worker was built for, so
                // rows from different sources can share the tables.
                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@fileID";
                // The ID is stored as uppercase hexadecimal with no leading zeros. For example,
                // 255 gives "FF" and -1 gives "FFFFFFFFFFFFFFFF". A long never needs more than 16
                // hex digits, which fits the NVARCHAR(16) ID columns.
                p.Value = fileID.ToString("X");
                sqlComm.Parameters.Add(p);

                // argc follows the position in fields, so the parameter names match the
                // @arg0…@argN-1 order declared by CreateDefaultInsertDBStoredProcedures.
                int argc = 0;
                int len;
                foreach (FieldItem f in fields)
                {
                    p = new SqlParameter();
                    p.ParameterName = "@arg" + argc;

                    // Picks the value for each field. A field that is not in the enum list reaches
                    // the default branch, throws, and aborts the whole insert.
                    switch (f.Field)
                    {
                        #region Track Fields

                        case FieldEnum.Album:
                            // Null and empty strings are both sent as DBNull, so the column holds
                            // NULL rather than an empty string. Such values also stay out of the
                            // length tracking below.
                            if ((track.Album == null) || (track.Album == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Album;
                            }
                            break;
                        case FieldEnum.Artist:
                            if ((track.Artist == null) || (track.Artist == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Artist;
                            }
                            break;
                        // With no artwork the column is NULL.
                        case FieldEnum.Artwork:
                            if ((track.Artwork == null) || (track.Artwork.Count == 0))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                // Reads the description of the artwork item at index 1. An empty
                                // or null description is stored as the marker "INTERNAL", so any
                                // track with artwork gets a non-null text value.
                                string desc = track.Artwork[1].Description;
                                p.Value = (desc == null || desc == string.Empty ? "INTERNAL" : desc);
                            }
                            break;
                        case FieldEnum.BitRate:
                            p.Value = track.BitRate;
                            break;
                        case FieldEnum.BPM:
                            p.Value = track.BPM;
                            break;
                        case FieldEnum.Comment:
                            if ((track.Comment == null) || (track.Comment == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Comment;
                            }
                            break;
                        case FieldEnum.Compilation:
                            p.Value = track.Compilation;
                            break;
                        case FieldEnum.Composer:
                            if ((track.Composer == null) || (track.Composer == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Composer;
                            }
                            break;
                        case FieldEnum.DateAdded:
                            // App.NULLDATE marks a date that was never set. It is mapped to NULL
                            // instead of being stored as a real date.
                            if (track.DateAdded == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.DateAdded;
                            }
                            break;
                        case FieldEnum.DiscCount:
                            p.Value = track.DiscCount;
                            break;
                        case FieldEnum.DiscNumber:
                            p.Value = track.DiscNumber;
                            break;
                        case FieldEnum.Duration:
                            p.Value = track.Duration;
                            break;
                        case FieldEnum.Enabled:
                            p.Value = track.Enabled;
                            break;
                        case FieldEnum.EQ:
                            if ((track.EQ == null) || (track.EQ == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.EQ;
                            }
                            break;
                        case FieldEnum.Finish:
                            p.Value = track.Finish;
                            break;
                        case FieldEnum.Genre:
                            if ((track.Genre == null) || (track.Genre == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Genre;
                            }
                            break;
                        case FieldEnum.Grouping:
                            if ((track.Grouping == null) || (track.Grouping == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Grouping;
                            }
                            break;
                        case FieldEnum.Kind:
                            // The kind text is passed through unchanged. Only null becomes NULL;
                            // an empty string is stored as it is.
                            string kind = track.KindAsString;
                            if (kind == null)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = kind;
                            }
                            break;
                        case FieldEnum.ModificationDate:
                            if (track.ModificationDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.ModificationDate;
                            }
                            break;
                        case FieldEnum.Name:
                            if ((track.Name == null) || (track.Name == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Name;
                            }
                            break;
                        case FieldEnum.PlayedCount:
                            p.Value = track.PlayedCount;
                            break;
                        case FieldEnum.PlayedDate:
                            if (track.PlayedDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.PlayedDate;
                            }
                            break;
                        case FieldEnum.Rating:
                            p.Value = track.Rating;
                            break;
                        case FieldEnum.SampleRate:
                            p.Value = track.SampleRate;
                            break;
                        case FieldEnum.Start:
                            p.Value = track.Start;
                            break;
                        case FieldEnum.Time:
                            if ((track.Time == null) || (track.Time == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Time;
                            }
                            break;
                        case FieldEnum.TrackCount:
                            p.Value = track.TrackCount;
                            break;
                        case FieldEnum.TrackNumber:
                            p.Value = track.TrackNumber;
                            break;
                        case FieldEnum.VolumeAdjustment:
                            p.Value = track.VolumeAdjustment;
                            break;
                        case FieldEnum.Year:
                            p.Value = track.Year;
                            break;

                        #endregion

                        // not a track field
                        case FieldEnum.AlbumArtist:
                        case FieldEnum.AlbumRating:
                        case FieldEnum.AlbumRatingKind:
                        case FieldEnum.BookmarkTime:
                        case FieldEnum.Category:
                        case FieldEnum.Description:
                        case FieldEnum.EpisodeID:
                        case FieldEnum.EpisodeNumber:
                        case FieldEnum.ExcludeFromShuffle:
                        case FieldEnum.Location:
                        case FieldEnum.LongDescription:
                        case FieldEnum.Lyrics:
                        case FieldEnum.PartOfGaplessAlbum:
                        case FieldEnum.Podcast:
                        case FieldEnum.RatingKind:
                        case FieldEnum.ReleaseDate:
                        case FieldEnum.RememberBookmark:
                        case FieldEnum.SeasonNumber:
                        case FieldEnum.Size: // .NET can only handle 31 bits in an int
                        case FieldEnum.Show:
                        case FieldEnum.SkippedCount:
                        case FieldEnum.SkippedDate:
                        case FieldEnum.SortAlbum:
                        case FieldEnum.SortAlbumArtist:
                        case FieldEnum.SortArtist:
                        case FieldEnum.SortComposer:
                        case FieldEnum.SortName:
                        case FieldEnum.SortShow:
                        case FieldEnum.Unplayed:
                        case FieldEnum.VideoKind:
                            // The basic track interface offers no value for any of these fields,
                            // so their columns are NULL for tracks inserted through this overload.
                            // Listing them here keeps them out of the throwing default branch.
                            p.Value = DBNull.Value;
                            break;
                        // Reached only by a FieldEnum value not named above. The exception
                        // propagates before ExecuteNonQuery, so no row is written for this track.
                        default:
                            throw new Exception("Invalid field type.");
                    }

                    // Length tracking assumes that every field typed VarChar yields either a
                    // string or DBNull. The cast throws for any other value type. For example, a
                    // 30-character album sent while f.Length is 20 raises f.Length to 30.
                    if ((f.Type == FieldTypeEnum.VarChar) &&
                        (p.Value != DBNull.Value))
                    {
                        len = ((string)p.Value).Length;
                        if (len > f.Length)
                        {
                            f.Length = len;
                        }
                    }

                    // The parameter is added even when its value is DBNull, so the count always
                    // equals the number of declared @arg parameters.
                    sqlComm.Parameters.Add(p);

                    argc++;
                }

                // One call inserts one Files row. An error from SQL Server, for instance a NOT
                // NULL column receiving NULL, propagates to the caller.
                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Same positional insert as the overload above, for file or CD tracks. This interface
        /// exposes the extended fields, so the ones the basic overload sends as NULL get real
        /// values here. Length tracking for VarChar fields works the same way.
        /// </summary>
        public override void InsertFileEntry(string sp, long fileID, List<FieldItem> fields, IITFileOrCDTrack track)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;

                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@fileID";
                p.Value = fileID.ToString("X");
                sqlComm.Parameters.Add(p);

                int argc = 0;
                int len;

                foreach (FieldItem f in fields)
                {
                    p = new SqlParameter();
                    p.ParameterName = "@arg" + argc;

                    switch (f.Field)
                    {
                        #region Track Fields

                        case FieldEnum.Album:
                            if ((track.Album == null) || (track.Album == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Album;
                            }
                            break;
                        case FieldEnum.AlbumArtist:
                            if ((track.AlbumArtist == null) || (track.AlbumArtist == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.AlbumArtist;
                            }
                            break;
                        case FieldEnum.AlbumRating:
                            p.Value = track.AlbumRating;
                            break;
                        case FieldEnum.AlbumRatingKind:
                            // Stores the enum name with its type prefix removed. For example, a
                            // value named ITRatingKindUser is stored as "User".
                            p.Value = track.AlbumRatingKind.ToString().Replace("ITRatingKind", string.Empty);
                            break;
                        case FieldEnum.Artist:
                            if ((track.Artist == null) || (track.Artist == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Artist;
                            }
                            break;
                        case FieldEnum.Artwork:
                            // Here the artwork column gets a bool saying whether the track has any
                            // artwork, not a description. A field configured as VarChar would
                            // therefore fail the string cast below.
                            p.Value = (track.Artwork != null && track.Artwork.Count > 0);
                            break;
                        case FieldEnum.BitRate:
                            p.Value = track.BitRate;
                            break;
                        case FieldEnum.BookmarkTime:
                            p.Value = track.BookmarkTime;
                            break;
                        case FieldEnum.BPM:
                            p.Value = track.BPM;
                            break;
                        case FieldEnum.Category:
                            if ((track.Category == null) || (track.Category == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Category;
                            }
                            break;
                        case FieldEnum.Comment:
                            if ((track.Comment == null) || (track.Comment == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Comment;
                            }
                            break;
                        case FieldEnum.Compilation:
                            p.Value = track.Compilation;
                            break;
                        case FieldEnum.Composer:
                            if ((track.Composer == null) || (track.Composer == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Composer;
                            }
                            break;
                        case FieldEnum.DateAdded:
                            if (track.DateAdded == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.DateAdded;
                            }
                            break;
                        case FieldEnum.Description:
                            if ((track.Description == null) || (track.Description == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Description;
                            }
                            break;
                        case FieldEnum.DiscCount:
                            p.Value = track.DiscCount;
                            break;
                        case FieldEnum.DiscNumber:
                            p.Value = track.DiscNumber;
                            break;
                        case FieldEnum.Duration:
                            p.Value = track.Duration;
                            break;
                        case FieldEnum.Enabled:
                            p.Value = track.Enabled;
                            break;
                        case FieldEnum.EpisodeID:
                            if ((track.EpisodeID == null) || (track.EpisodeID == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.EpisodeID;
                            }
                            break;
                        case FieldEnum.EpisodeNumber:
                            p.Value = track.EpisodeNumber;
                            break;
                        case FieldEnum.EQ:
                            if ((track.EQ == null) || (track.EQ == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.EQ;
                            }
                            break;
                        case FieldEnum.ExcludeFromShuffle:
                            p.Value = track.ExcludeFromShuffle;
                            break;
                        case FieldEnum.Finish:
                            p.Value = track.Finish;
                            break;
                        case FieldEnum.Genre:
                            if ((track.Genre == null) || (track.Genre == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Genre;
                            }
                            break;
                        case FieldEnum.Grouping:
                            if ((track.Grouping == null) || (track.Grouping == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Grouping;
                            }
                            break;
                        case FieldEnum.Kind:
                            string kind = track.KindAsString;
                            if (kind == null)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = kind;
                            }
                            break;
                        case FieldEnum.Location:
                            if ((track.Location == null) || (track.Location == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Location;
                            }
                            break;
                        case FieldEnum.LongDescription:
                            if ((track.LongDescription == null) || (track.LongDescription == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.LongDescription;
                            }
                            break;
                        case FieldEnum.Lyrics:
                            if ((track.Lyrics == null) || (track.Lyrics == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Lyrics;
                            }
                            break;
                        case FieldEnum.ModificationDate:
                            if (track.ModificationDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.ModificationDate;
                            }
                            break;
                        case FieldEnum.Name:
                            if ((track.Name == null) || (track.Name == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Name;
                            }
                            break;
                        case FieldEnum.PartOfGaplessAlbum:
                            p.Value = track.PartOfGaplessAlbum;
                            break;
                        case FieldEnum.PlayedCount:
                            p.Value = track.PlayedCount;
                            break;
                        case FieldEnum.PlayedDate:
                            if (track.PlayedDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.PlayedDate;
                            }
                            break;
                        case FieldEnum.Podcast:
                            p.Value = track.Podcast;
                            break;
                        case FieldEnum.Rating:
                            p.Value = track.Rating;
                            break;
                        case FieldEnum.RatingKind:
                            // Removes the enum prefix in the same way as AlbumRatingKind above.
                            p.Value = track.ratingKind.ToString().Replace("ITRatingKind", string.Empty);
                            break;
                        case FieldEnum.ReleaseDate:
                            if (track.ReleaseDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.ReleaseDate;
                            }
                            break;
                        case FieldEnum.RememberBookmark:
                            p.Value = track.RememberBookmark;
                            break;
                        case FieldEnum.SampleRate:
                            p.Value = track.SampleRate;
                            break;
                        case FieldEnum.SeasonNumber:
                            p.Value = track.SeasonNumber;
                            break;
                        case FieldEnum.Size: // .NET can only handle 31 bits in an int
                            // The size is passed as the two 32-bit halves reported by the track
                            // and rebuilt into a single long by Synchronizer.GetLongFromTwoInts.
                            p.Value =
                                Synchronizer.GetLongFromTwoInts(
                                    track.Size64High, track.Size64Low);
                            break;
                        case FieldEnum.Show:
                            if ((track.Show == null) || (track.Show == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Show;
                            }
                            break;
                        case FieldEnum.SkippedCount:
                            p.Value = track.SkippedCount;
                            break;
                        case FieldEnum.SkippedDate:
                            if (track.SkippedDate == App.NULLDATE)
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SkippedDate;
                            }
                            break;
                        case FieldEnum.SortAlbum:
                            if ((track.SortAlbum == null) || (track.SortAlbum == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortAlbum;
                            }
                            break;
                        case FieldEnum.SortAlbumArtist:
                            if ((track.SortAlbumArtist == null) || (track.SortAlbumArtist == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortAlbumArtist;
                            }
                            break;
                        case FieldEnum.SortArtist:
                            if ((track.SortArtist == null) || (track.SortArtist == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortArtist;
                            }
                            break;
                        case FieldEnum.SortComposer:
                            if ((track.SortComposer == null) || (track.SortComposer == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortComposer;
                            }
                            break;
                        case FieldEnum.SortName:
                            if ((track.SortName == null) || (track.SortName == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortName;
                            }
                            break;
                        case FieldEnum.SortShow:
                            if ((track.SortShow == null) || (track.SortShow == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.SortShow;
                            }
                            break;
                        case FieldEnum.Start:
                            p.Value = track.Start;
                            break;
                        case FieldEnum.Time:
                            if ((track.Time == null) || (track.Time == string.Empty))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = track.Time;
                            }
                            break;
                        case FieldEnum.TrackCount:
                            p.Value = track.TrackCount;
                            break;
                        case FieldEnum.TrackNumber:
                            p.Value = track.TrackNumber;
                            break;
                        case FieldEnum.Unplayed:
                            p.Value = track.Unplayed;
                            break;
                        case FieldEnum.VideoKind:
                            // For example, a value named ITVideoKindMovie is stored as "Movie".
                            p.Value = track.VideoKind.ToString().Replace("ITVideoKind", string.Empty);
                            break;
                        case FieldEnum.VolumeAdjustment:
                            p.Value = track.VolumeAdjustment;
                            break;
                        case FieldEnum.Year:
                            p.Value = track.Year;
                            break;

                        #endregion

                        default:
                            throw new Exception("Invalid field type.");
                    }

                    // Raises the recorded maximum for this field. Because FieldItem objects are
                    // shared across calls, the final value is the longest string seen over every
                    // track inserted in the run.
                    if ((f.Type == FieldTypeEnum.VarChar) &&
                        (p.Value != DBNull.Value))
                    {
                        len = ((string)p.Value).Length;
                        if (len > f.Length)
                        {
                            f.Length = len;
                        }
                    }

                    sqlComm.Parameters.Add(p);

                    argc++;
                }

                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Playlist insert for callers that have no path, shared flag or special kind. Those three
        /// are filled with fixed values, and the other arguments are bound by the names the
        /// playlist insert procedure declares.
        /// </summary>
        public override void InsertPlaylistEntry(string sp, long playlistID, string name, bool smart, int duration, ITPlaylistKind kind, string time, bool visible, double size)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;

                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@playlistID";
                // Formatted in hexadecimal like file IDs, so PlaylistFiles rows match Playlists
                // rows by the same text.
                p.Value = playlistID.ToString("X");
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@name";
                // An empty or null name is sent as NULL. The Name column is NOT NULL, so such a
                // playlist makes the insert fail with a database error.
                if ((name == null) || (name == string.Empty))
                {
                    p.Value = DBNull.Value;
                }
                else
                {
                    p.Value = name;
                }
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@path";
                // No path is available to this overload, and the Path column accepts NULL.
                p.Value = DBNull.Value;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@smart";
                p.Value = smart;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@shared";
                // Only user playlists can be shared, and the column takes no NULL.
                p.Value = false;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@duration";
                p.Value = duration;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@kind";
                // For example, a value named ITPlaylistKindLibrary is stored as "Library".
                p.Value = kind.ToString().Replace("ITPlaylistKind", string.Empty);
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@specialKind";
                // Only user playlists have a special kind; the others are stored as "None".
                p.Value = ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone.ToString().Replace("ITUserPlaylistSpecialKind", string.Empty);
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@time";
                if ((time == null) || (time == string.Empty))
                {
                    p.Value = DBNull.Value;
                }
                else
                {
                    p.Value = time;
                }
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@visible";
                p.Value = visible;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@size";
                p.Value = size;
                sqlComm.Parameters.Add(p);

                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Full playlist insert that takes path, shared flag and special kind from the caller. Null
        /// or empty name, path and time become NULL. The enum values are stored as their names
        /// without the type prefix.
        /// </summary>
        public override void InsertPlaylistEntry(string sp, long playlistID, string name,
            string path, bool smart, bool shared, int duration, ITPlaylistKind kind,
            ITUserPlaylistSpecialKind specialKind, string time, bool visible, double size)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;

                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@playlistID";
                p.Value = playlistID.ToString("X");
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@name";
                if ((name == null) || (name == string.Empty))
                {
                    p.Value = DBNull.Value;
                }
                else
                {
                    p.Value = name;
                }
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@path";
                if ((path == null) || (path == string.Empty))
                {
                    p.Value = DBNull.Value;
                }
                else
                {
                    p.Value = path;
                }
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@smart";
                p.Value = smart;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@shared";
                p.Value = shared;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@duration";
                p.Value = duration;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@kind";
                p.Value = kind.ToString().Replace("ITPlaylistKind", string.Empty);
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@specialKind";
                // For example, ITUserPlaylistSpecialKindNone becomes "None", the same text the
                // shorter overload writes.
                p.Value = specialKind.ToString().Replace("ITUserPlaylistSpecialKind", string.Empty);
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@time";
                if ((time == null) || (time == string.Empty))
                {
                    p.Value = DBNull.Value;
                }
                else
                {
                    p.Value = time;
                }
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@visible";
                p.Value = visible;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@size";
                p.Value = size;
                sqlComm.Parameters.Add(p);

                sqlComm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one link row saying that a file sits at a given position in a playlist. Both IDs
        /// use the same hexadecimal text as the file and playlist rows, so they can be joined.
        /// </summary>
        public override void InsertPlaylistFileEntry(string sp, long fileID, long playlistID, int sequence)
        {
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;

                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@playlistID";
                // The parameter order here is irrelevant, because stored-procedure parameters are
                // matched by name.
                p.Value = playlistID.ToString("X");
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@fileID";
                p.Value = fileID.ToString("X");
                sqlComm.Parameters.Add(p);

                p = new SqlParameter();
                p.ParameterName = "@sequence";
                p.Value = sequence;
                sqlComm.Parameters.Add(p);

                sqlComm.ExecuteNonQuery();
            }
        }

        public override DataSet ExecutePlaylistManagementStoredProcedure(string sp)
        {
            return GetDataSetFromStoredProcedure(sp);
        }

        public override DataSet ExecuteUpdateSourceStoredProcedure(string sp)
        {
            return GetDataSetFromStoredProcedure(sp);
        }

        /// <summary>
        /// Runs the named procedure with the worker's source name and loads every result set it
        /// returns into a new DataSet, one DataTable per result set. A procedure that returns no
        /// rows still yields a DataSet.
        /// </summary>
        protected DataSet GetDataSetFromStoredProcedure(string sp)
        {
            DataSet ds = new DataSet();
            using (SqlCommand sqlComm = new SqlCommand(sp, _conn))
            {
                sqlComm.CommandType = CommandType.StoredProcedure;
                SqlParameter p = new SqlParameter();
                p.ParameterName = "@sourceName";
                p.Value = _source.Name;
                sqlComm.Parameters.Add(p);
                using (SqlDataAdapter da = new SqlDataAdapter(sqlComm))
                {
                    // Fill runs the command on the already open connection and reads all results
                    // before returning.
                    da.Fill(ds);
                }
            }
            return ds;
        }

        /// <summary>
        /// Checks the open connection with a round trip. The server returns a known integer from a
        /// short batch, and any other value raises an exception.
        /// </summary>
        public override void TestConnection()
        {
            string sqlCommand = "DECLARE @a INT\r\n" +
                                "SET @a = 1001\r\n" +
                                "SELECT @a\r\n";
            using (SqlCommand sqlComm = new SqlCommand(sqlCommand, _conn))
            {
                sqlComm.CommandType = CommandType.Text;
                // ExecuteScalar returns the first column of the first row boxed as an object. The
                // cast to int assumes the batch produced a row, which its SELECT of the variable
                // does.
                int test = (int)sqlComm.ExecuteScalar();

                if (test != 1001)
                {
                    throw new Exception("Value returned did not match expected value");
                }
            }
        }
    }
}
