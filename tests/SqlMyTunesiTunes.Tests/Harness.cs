using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using iTunesLib;
using SqlMyTunesiTunes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlMyTunesiTunes.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port with a fresh data folder, once for all tests.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        public const string User = "sa";
        public const string Password = "Test#Pass1";
        public readonly string Server;
        private readonly Process _process;
        /// <summary>
        /// A new folder name for each fixture, so one run never sees another run's databases;
        /// Dispose deletes it.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "smt-sql-" + Guid.NewGuid().ToString("N"));

        public SqlServerFixture()
        {
            // Binding to port 0 makes the OS pick a free port; the listener is stopped again so
            // the server process can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            string dll = Directory.GetFiles(Path.Combine(root, "stubs", "SqlServer", "bin"), "SqlServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            _process = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\" --user {3} --password {4}", dll, port, _data, User, Password))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the server prints its first line, which serves as the sign that it is
            // ready; the text itself is not checked.
            _process.StandardOutput.ReadLine();
            // "host,port" is the form SqlClient accepts for a server on an explicit TCP port.
            Server = "127.0.0.1," + port;
        }

        public DataTable Query(string database, string sql)
        {
            // Pooling is off so no connection outlives the query; Fill opens and closes the
            // connection itself, and statements such as CREATE PROCEDURE just return an empty
            // table.
            using (SqlConnection c = new SqlConnection(new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = database, UserID = User, Password = Password, Pooling = false }.ConnectionString))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, c))
            {
                DataTable table = new DataTable();
                da.Fill(table);
                return table;
            }
        }

        public void Dispose()
        {
            // Each cleanup step swallows its own error, so a server that has already exited does
            // not stop the data folder from being deleted.
            try { _process.Kill(); } catch { }
            try { Directory.Delete(_data, true); } catch { }
        }
    }

    /// <summary>
    /// Every test class marked [Collection("SQL")] shares this single SqlServerFixture instance.
    /// </summary>
    [CollectionDefinition("SQL")]
    public class SqlCollection : ICollectionFixture<SqlServerFixture> { }

    /// <summary>
    /// Joins the program's parts as the main window does: the settings of one source, then a
    /// Synchronizer run on its worker thread, watched through its progress events.
    /// </summary>
    internal class Harness
    {
        /// <summary>
        /// The high half is 0xA0000000 and the low half 0xB0000001; the value exceeds
        /// long.MaxValue, so the cast needs unchecked and the result is negative.
        /// </summary>
        public const long LibraryID = unchecked((long)0xA0000000B0000001);
        public readonly iTunesSource Source = new iTunesSource { ID = LibraryID, Name = "Library" };
        public readonly string LogFile = Path.GetTempFileName();
        public readonly List<ProgressEventArgs> Events = new List<ProgressEventArgs>();

        public Harness(SqlServerFixture sql, string database)
        {
            // Each Harness works on its own copy of the library, so one test's deletes and renames
            // never reach another test.
            string library = Path.GetTempFileName();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestLibrary.xml"), library, true);
            Environment.SetEnvironmentVariable("ITUNES_LIBRARY", library);
            Settings.Options = 46;
            Settings.SourceOptions[LibraryID] = 1;
            Settings.SqlConfigurations[LibraryID] = new SqlConfiguration { Server = sql.Server, Database = database, UserID = SqlServerFixture.User, Password = SqlServerFixture.Password, UseWindowsAuthentication = false };
            Settings.Fields[LibraryID] = Settings.GetDefaultFields();
            Settings.Playlists[LibraryID] = new Dictionary<long, PlaylistItem>();
            Settings.Actions[LibraryID] = Settings.GetDefaultActions();
            // Every default action is selected, so a Run without explicit items carries out all of
            // them.
            foreach (ActionItem action in Settings.Actions[LibraryID]) action.Selected = true;
        }

        public void SelectPlaylist(long id, bool folder = false)
        {
            // Any earlier entry for the same id is replaced, and the playlist is marked selected.
            Settings.Playlists[LibraryID][id] = new PlaylistItem { ID = id, Selected = true, Folder = folder };
        }

        /// <summary>Runs to the end and returns the text of the last progress event that had one.</summary>
        public string Run(List<ActionItem> execItems = null, Action<Synchronizer> whileRunning = null)
        {
            // The synchronizer is disposed only after the finished event has been seen or the wait
            // has failed.
            using (Synchronizer synchronizer = new Synchronizer())
            {
                ManualResetEvent finished = new ManualResetEvent(false);
                // The handler may run on the synchronizer's worker thread, hence the lock; an
                // event with Finished set releases the wait below.
                synchronizer.UpdateProgress += e => { lock (Events) Events.Add(e); if (e.Finished) finished.Set(); };
                synchronizer.Start(LogFile, new List<iTunesSource> { Source }, execItems);
                // Runs on the test thread while the worker is busy; tests use it, for example, to
                // request a stop.
                if (whileRunning != null) whileRunning(synchronizer);
                // The test fails if no finished event arrives within 60 seconds.
                Assert.True(finished.WaitOne(60000), "the run did not finish");
                // Events builds up across every Run on the same Harness, so this takes the latest
                // event with non-empty text; if no event had text, Last throws.
                return Events.Last(e => e.ProgressText != string.Empty).ProgressText;
            }
        }

        public static ActionItem Action(ActionTypeEnum type, string procedure)
        {
            return new ActionItem { Type = type, StoredProcedureName = procedure, Selected = true };
        }

        public XmlDocument Log()
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(LogFile);
            return xml;
        }

        /// <summary>The library as iTunes holds it now, through a connection of its own.</summary>
        public static IITSource iTunesSource(string name)
        {
            // Opens a new application object rather than reusing the synchronizer's, and returns
            // the first source whose name matches, or null.
            foreach (IITSource s in new iTunesAppClass().Sources) if (s.Name == name) return s;
            return null;
        }

        public static IITPlaylist Playlist(string name)
        {
            foreach (IITPlaylist p in iTunesSource("Library").Playlists) if (p.Name == name) return p;
            return null;
        }

        public static List<string> TrackNames(IITPlaylist playlist)
        {
            List<string> names = new List<string>();
            foreach (IITTrack t in playlist.Tracks) names.Add(t.Name);
            return names;
        }

        public static IITTrack Track(long id)
        {
            int high, low;
            // The 64-bit id is split into the two 32-bit halves that the persistent-ID lookup
            // takes; a track that no longer exists gives null.
            Synchronizer.GetTwoIntsFromLong(id, out high, out low);
            return Playlist("Library").Tracks.get_ItemByPersistentID(high, low);
        }
    }
}
