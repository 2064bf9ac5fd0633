/*
 * Abstract base for the SQL workers that export an iTunes source. It holds the source and a
 * SqlConnection, and declares what an export asks of a worker: creating the default stored
 * procedures, running them, inserting file, playlist and playlist-file rows, running the
 * procedures that return DataSets, and testing the connection. Dispose releases the connection and
 * clears the field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using iTunesLib;

namespace SqlMyTunesiTunes
{
    /// <summary>
    /// The base of every SQL worker. A subclass opens _conn for its own server type; Dispose
    /// closes it.
    /// </summary>
    internal abstract class SqlWorker : IDisposable
    {
        /// <summary>
        /// Default stored procedure names for the setup, insert and finalize steps. They are static
        /// and not readonly, so any code can reassign them for every worker at once.
        /// </summary>
        public static string DefaultSetupStoredProcedure = "SqlMyTunesiTunesSetup";
        public static string DefaultInsertFileStoredProcedure = "SqlMyTunesiTunesInsertFile";
        public static string DefaultInsertPlaylistStoredProcedure = "SqlMyTunesiTunesInsertPlaylist";
        public static string DefaultInsertPlaylistFileStoredProcedure = "SqlMyTunesiTunesInsertPlaylistFile";
        public static string DefaultFinalizeStoredProcedure = "SqlMyTunesiTunesFinalize";

        protected iTunesSource _source;
        protected SqlConnection _conn;

        /// <summary>
        /// The base constructor stores only the source. It does not use the connection arguments,
        /// so _conn stays null until a subclass assigns it.
        /// </summary>
        protected SqlWorker(iTunesSource source, string server, string db, string uid, string pwd, bool winAuth)
        {
            _source = source;
        }

        /// <summary>
        /// Setting _conn to null after disposing makes a second call do nothing. If no connection
        /// was ever opened, the call is also harmless.
        /// </summary>
        public void Dispose()
        {
            if (_conn != null)
            {
                _conn.Dispose();
                _conn = null;
            }
        }

        public abstract void CreateDefaultSetupDBStoredProcedures(List<FieldItem> fields);
        public abstract void CreateDefaultInsertDBStoredProcedures(List<FieldItem> fields);
        public abstract void ExecuteSetupDBStoredProcedure(string sp);
        public abstract void CreateDefaultFinalizeDBStoredProcedures(List<FieldItem> fields, List<PlaylistItem> playlists);
        public abstract void ExecuteFinalizeDBStoredProcedure(string sp);
        /// <summary>
        /// Which of the two overloads runs is chosen at compile time, from the static type of the
        /// track argument.
        /// </summary>
        public abstract void InsertFileEntry(string sp, long fileID, List<FieldItem> fields, IITTrack track);
        public abstract void InsertFileEntry(string sp, long fileID, List<FieldItem> fields, IITFileOrCDTrack track);
        public abstract void InsertPlaylistEntry(string sp, long playlistID, string name, bool smart, int duration, ITPlaylistKind kind, string time, bool visible, double size);
        public abstract void InsertPlaylistEntry(string sp, long playlistID, string name,
            string path, bool smart, bool shared, int duration, ITPlaylistKind kind,
            ITUserPlaylistSpecialKind specialKind, string time, bool visible, double size);
        public abstract void InsertPlaylistFileEntry(string sp, long fileID, long playlistID, int sequence);
        public abstract DataSet ExecutePlaylistManagementStoredProcedure(string sp);
        public abstract DataSet ExecuteUpdateSourceStoredProcedure(string sp);
        public abstract void TestConnection();
    }
}
