/*
 * Runs each user-facing task end to end on the shared SQL fixture, each test in a database of its
 * own name. Every test builds a Harness, adds stored procedures with CREATE PROCEDURE where the
 * task needs them, runs the Synchronizer and then checks three places: the SQL tables, the library
 * as a separate iTunes connection sees it, and the XML log. Settings tests save from this
 * AppDomain and read back in a new AppDomain, so that the static Settings loads from disk instead
 * of reusing the values already in memory. The update-check test also works in a new domain, with
 * the settings and feed paths pointed at temporary files before anything is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using iTunesLib;
using SqlMyTunesiTunes;
using Xunit;

namespace SqlMyTunesiTunes.Tests
{
    /// <summary>One test for each task the program offers, through its own parts as the main window joins them.</summary>
    [Collection("SQL")]
    public class JobTests
    {
        private readonly SqlServerFixture _sql;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance.
        /// </summary>
        public JobTests(SqlServerFixture sql) { _sql = sql; }

        [Fact]
        public void Export_WritesSelectedPlaylistsTracksAndMemberships()
        {
            Harness h = new Harness(_sql, "export");
            h.SelectPlaylist(unchecked((long)0xA0000000C0000002)); // Road: One, Two, One
            h.SelectPlaylist(unchecked((long)0xA0000000C0000005)); // Mixes\Evening: Three, Stream

            // Road and Evening hold five entries between them, but One appears twice, so four
            // distinct tracks are exported.
            Assert.Equal("Successfully exported 4 entries.", h.Run());

            DataTable files = _sql.Query("export", "SELECT * FROM Files ORDER BY FileID");
            // FileID is the persistent ID written as 16 upper-case hex digits, so ORDER BY sorts
            // it as text.
            Assert.Equal(new[] { "A000000000000002", "A000000000000003", "A000000000000005", "A0000000F0000001" }, files.Rows.Cast<DataRow>().Select(r => (string)r["FileID"]));
            // Row 3 is A0000000F0000001, which is the track One.
            Assert.Equal("First", files.Rows[3]["Album"]);
            Assert.Equal(2001, files.Rows[3]["Year"]);
            // Row 2 is A000000000000005, the Stream entry, which has no file, so Location is
            // stored as NULL.
            Assert.Equal(DBNull.Value, files.Rows[2]["Location"]);
            DataTable playlists = _sql.Query("export", "SELECT [PlaylistID], [Name], [Path] FROM Playlists ORDER BY [Name]");
            Assert.Equal("Evening", playlists.Rows[0]["Name"]);
            // Path holds the folder chain above the playlist; Road sits at the top level, so its
            // Path is NULL.
            Assert.Equal("Mixes", playlists.Rows[0]["Path"]);
            Assert.Equal(DBNull.Value, playlists.Rows[1]["Path"]);
            DataTable members = _sql.Query("export", "SELECT [FileID], [Sequence] FROM PlaylistFiles WHERE [PlaylistID] = N'A0000000C0000002' ORDER BY [Sequence]");
            // Sequence keeps Road's own order and its duplicate: One is at positions 1 and 3.
            Assert.Equal(new[] { "A0000000F0000001", "A000000000000002", "A0000000F0000001" }, members.Rows.Cast<DataRow>().Select(r => (string)r["FileID"]));
            Assert.Equal(StatusEnum.FinishingSuccessful, h.Events.Last().FinalStatus);
            Assert.Equal("Successful", h.Log().SelectSingleNode("/SqlMyTunesiTunes/Result").InnerText);

            // "Export all source entries" adds the library's tracks that no selected playlist holds.
            // The library playlist is no user playlist: it has no Shared or SpecialKind of its own.
            Settings.SourceOptions[Harness.LibraryID] = 3;
            // Selects the library playlist itself, so it is also exported as a row in Playlists.
            h.SelectPlaylist(unchecked((long)0xA0000000C0000001));
            // Five entries now: the four from before plus A000000000000004 (Four), which neither
            // Road nor Evening holds.
            Assert.Equal("Successfully exported 5 entries.", h.Run());
            Assert.Equal(5, _sql.Query("export", "SELECT * FROM Files").Rows.Count);
            DataRow library = _sql.Query("export", "SELECT * FROM Playlists WHERE [PlaylistID] = N'A0000000C0000001'").Rows[0];
            // Shared and SpecialKind are still filled for this playlist, with false and "None".
            Assert.Equal(new object[] { "Library", false, "None" }, new[] { library["Kind"], library["Shared"], library["SpecialKind"] });
        }

        [Fact]
        public void Stop_EndsTheRunAsUserAborted()
        {
            Harness h = new Harness(_sql, "stop");
            // Adds three flags to the base options used by Harness.
            Settings.Options = 46 | App.SYNCIPODBEFORE | App.MINIMIZEITUNES | App.LOGTOCLIPBOARD;
            // The long wait keeps the run busy until the stop request, 500 ms in, arrives.
            Settings.WaitTillSyncIPodBeforeExport = 30000;

            // Setting Running to StopRequest from the test thread is how a stop is requested.
            string text = h.Run(null, s => { System.Threading.Thread.Sleep(500); s.Running = StatusEnum.StopRequest; });

            Assert.Equal("Synchronize unsuccessful. User aborted.", text);
            Assert.Equal(StatusEnum.StopRequest, h.Events.Last().FinalStatus);
            // Logging to the clipboard keeps the log in memory and hands it on with the last event.
            Assert.Contains(">User aborted.</Result>", h.Events.Last().ResultingXML);
            // The minimize flag took effect before the stop; a separate connection checks the
            // browser window.
            Assert.True(new iTunesAppClass().BrowserWindow.Minimized);
        }

        [Fact]
        public void ConnectionTest_SucceedsWithTheLoginAndFailsWithAWrongPassword()
        {
            iTunesSource test = new iTunesSource { ID = 0, Name = "TEST" };
            // The worker connects in its constructor; TestConnection then runs on the open
            // connection.
            using (MicrosoftSqlServerWorker worker = new MicrosoftSqlServerWorker(test, _sql.Server, "connect", SqlServerFixture.User, SqlServerFixture.Password, false))
                worker.TestConnection();

            // A failed login throws from the constructor itself, so the worker is never created.
            SqlException e = Assert.Throws<SqlException>(() => new MicrosoftSqlServerWorker(test, _sql.Server, "connect", SqlServerFixture.User, "wrong", false));
            Assert.Contains("Login failed for user 'sa'.", e.Message);
        }

        [Fact]
        public void UpdatesToSource_SetsFieldsDeletesTracksAndLogs()
        {
            Harness h = new Harness(_sql, "updates");
            string folder = Path.Combine(Path.GetTempPath(), "smt-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Real files are needed because setting Location moves the file and setting Artwork
            // reads the image.
            string oldPath = Path.Combine(folder, "three.m4a"), newPath = Path.Combine(folder, "3 - Three.m4a"), cover = Path.Combine(folder, "cover.jpg");
            File.WriteAllText(oldPath, "audio");
            File.WriteAllText(cover, "image");
            ((IITFileOrCDTrack)Harness.Track(unchecked((long)0xA000000000000003))).Location = oldPath;
            // The procedure returns three result sets, each handled separately: columns named
            // after fields set those fields on the track with the given FileID, a true [Delete]
            // removes the track, [Location] moves the file and [Artwork] adds an image.
            _sql.Query("updates", "CREATE PROCEDURE FixTracks @sourceName NVARCHAR(255) AS\r\n" +
                "SELECT N'A0000000F0000001' AS FileID, N'Renamed' AS [Album], 1999 AS [Year], CAST(N'2010-03-01 21:15:00' AS DATETIME) AS [Played Date]\r\n" +
                "SELECT N'A000000000000002' AS FileID, CAST(1 AS BIT) AS [Delete]\r\n" +
                "SELECT N'A000000000000003' AS FileID, N'" + newPath + "' AS [Location], N'" + cover + "' AS [Artwork]");

            h.Run(new List<ActionItem> { Harness.Action(ActionTypeEnum.UpdatesToSource, "FixTracks") });

            IITFileOrCDTrack three = (IITFileOrCDTrack)Harness.Track(unchecked((long)0xA000000000000003));
            Assert.Equal(newPath, three.Location);
            // The file was moved, not copied: only the new path exists.
            Assert.True(File.Exists(newPath) && !File.Exists(oldPath));
            Assert.Equal(1, three.Artwork.Count);
            Directory.Delete(folder, true);

            IITFileOrCDTrack one = (IITFileOrCDTrack)Harness.Track(unchecked((long)0xA0000000F0000001));
            Assert.Equal("Renamed", one.Album);
            Assert.Equal(1999, one.Year);
            // The expected value is the SQL DATETIME read as local time and converted to UTC.
            Assert.Equal(new DateTime(2010, 3, 1, 21, 15, 0).ToUniversalTime(), one.PlayedDate);
            // A deleted track can no longer be found by its persistent ID, and it has also left
            // the playlist Road.
            Assert.Null(Harness.Track(unchecked((long)0xA000000000000002)));
            Assert.DoesNotContain("Two", Harness.TrackNames(Harness.Playlist("Road")));
            XmlDocument log = h.Log();
            Assert.Equal("Renamed", log.SelectSingleNode("//UpdatedFile[@FieldName='Album']").InnerText);
            // Log entries name the track by its file location.
            Assert.Equal("/music/one.mp3", log.SelectSingleNode("//UpdatedFile[@FieldName='Year']/@Filename").Value);
            Assert.NotNull(log.SelectSingleNode("//DeletedFile[@Artist='Bob'][@Name='Two']"));
            Assert.Equal("5", log.SelectSingleNode("/SqlMyTunesiTunes/Result/@Updated").Value);
        }

        [Fact]
        public void PlaylistManagement_CreatesRebuildsAndDeletesPlaylists()
        {
            Harness h = new Harness(_sql, "playlists");
            // Set one: two rows with the same name and path make one playlist, Made, with tracks
            // in row order under Mixes\Late, with Shuffle on. Set two: a true Rebuild replaces
            // Road's tracks with Three. Set three: the row deletes Evening by its id.
            _sql.Query("playlists", "CREATE PROCEDURE Lists @sourceName NVARCHAR(255) AS\r\n" +
                "SELECT N'Made' AS PlaylistName, N'Mixes\\Late' AS PlaylistPath, N'A000000000000004' AS FileID, CAST(1 AS BIT) AS Shuffle\r\n" +
                "UNION ALL SELECT N'Made', N'Mixes\\Late', N'A000000000000003', CAST(1 AS BIT)\r\n" +
                "SELECT N'Road' AS PlaylistName, N'A000000000000003' AS FileID, CAST(1 AS BIT) AS Rebuild\r\n" +
                "SELECT N'A0000000C0000005' AS PlaylistID, CAST(1 AS BIT) AS [Delete]");

            h.Run(new List<ActionItem> { Harness.Action(ActionTypeEnum.PlaylistManagement, "Lists") });

            IITUserPlaylist made = (IITUserPlaylist)Harness.Playlist("Made");
            Assert.Equal(new[] { "Four", "Three" }, Harness.TrackNames(made));
            // Late did not exist and is created as a folder inside the existing Mixes folder.
            Assert.Equal("Late", made.Parent.Name);
            Assert.Equal("Mixes", made.Parent.Parent.Name);
            Assert.True(made.Shuffle);
            Assert.Equal(new[] { "Three" }, Harness.TrackNames(Harness.Playlist("Road")));
            // Evening, the playlist with id A0000000C0000005, is gone.
            Assert.Null(Harness.Playlist("Evening"));
            XmlDocument log = h.Log();
            // The log names a created playlist by its full path joined with backslashes.
            Assert.NotNull(log.SelectSingleNode("//CreatedPlaylist[@Playlist='Mixes\\Late\\Made']"));
            Assert.NotNull(log.SelectSingleNode("//DeletedPlaylist[@Playlist='Evening']"));
        }

        [Fact]
        public void Settings_SavedAndReadBackInAFreshLoad()
        {
            // Save writes to this path; the finally block removes the file so later tests start
            // without saved settings.
            string file = App.SETTINGSFILENAME;
            try
            {
                Harness h = new Harness(_sql, "settings");
                h.SelectPlaylist(unchecked((long)0xA0000000C0000002));
                Settings.SqlConfigurations[Harness.LibraryID].Password = "Pa55&word";
                Settings.Fields[Harness.LibraryID]["Year"].Selected = false;
                Settings.Actions[Harness.LibraryID].Add(Harness.Action(ActionTypeEnum.UpdatesToSource, "FixTracks"));
                // The two numbers come back as MainWindowHeight and MainWindowWidth, in that
                // order.
                Settings.Save(700, 900);

                // The password is not stored as plain text; even escaped as XML it would contain
                // "Pa55&".
                Assert.DoesNotContain("Pa55&", File.ReadAllText(file));
                // A new AppDomain starts with fresh statics, so Settings there loads from the
                // saved file; the result is passed back with SetData and GetData.
                AppDomain domain = AppDomain.CreateDomain("settings", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(ReadSettings);
                // The action count is 6: the defaults set up by Harness plus the one added above,
                // which makes 5 defaults.
                Assert.Equal("False|700|900|127.0.0.1|settings|Pa55&word|False|Year:False|A0000000C0000002:True|6:UpdatesToSource:FixTracks:True",
                    ((string)domain.GetData("read")).Replace(_sql.Server, "127.0.0.1"));
                AppDomain.Unload(domain);

                // A source that fails to load (an unknown type) is left out of the next save, and the
                // sources added after the load, as the main window adds iTunes' own, are still written.
                File.WriteAllText(file, File.ReadAllText(file).Replace("</Sources>", "<Source ID=\"1\" Options=\"0\" Type=\"Oracle\" /></Sources>"));
                domain = AppDomain.CreateDomain("resave", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(AddSourceAndSave);
                AppDomain.Unload(domain);
                string saved = File.ReadAllText(file);
                Assert.Contains("<Source ID=\"2\"", saved);
                Assert.DoesNotContain("<Source ID=\"1\"", saved);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs in a new domain, where Settings loads the file that has the bad source. It then
        /// registers source 2 in every per-source dictionary and saves.
        /// </summary>
        private static void AddSourceAndSave()
        {
            Settings.SourceOptions.Add(2, 0);
            Settings.SqlConfigurations.Add(2, new SqlConfiguration());
            Settings.Fields.Add(2, Settings.GetDefaultFields());
            Settings.Playlists.Add(2, new Dictionary<long, PlaylistItem>());
            Settings.Actions.Add(2, Settings.GetDefaultActions());
            Settings.Save(700, 900);
        }

        /// <summary>
        /// Packs each value that was read back into one string, joined with "|", in the order the
        /// assertion expects.
        /// </summary>
        private static void ReadSettings()
        {
            long id = Harness.LibraryID;
            SqlConfiguration c = Settings.SqlConfigurations[id];
            ActionItem last = Settings.Actions[id].Last();
            AppDomain.CurrentDomain.SetData("read", string.Join("|", Settings.FirstRun, Settings.MainWindowHeight, Settings.MainWindowWidth,
                c.Server, c.Database, c.Password, c.UseWindowsAuthentication, "Year:" + Settings.Fields[id]["Year"].Selected,
                string.Join(",", Settings.Playlists[id].Values.Select(p => p.ID.ToString("X") + ":" + p.Selected)),
                Settings.Actions[id].Count + ":" + last.Type + ":" + last.StoredProcedureName + ":" + last.Selected));
        }

        [Fact]
        public void UpdateCheck_ANewerVersionInTheFeedIsSeenOnLoad()
        {
            string folder = Path.Combine(Path.GetTempPath(), "smt-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string feed = Path.Combine(folder, "prodversions.xml");
            File.WriteAllText(feed, "<Evterix><Applications><Application Name=\"Other\" CurrentVersion=\"9.9.9\" />" +
                "<Application Name=\"SqlMyTunesiTunes\" CurrentVersion=\"1.3.0\"><Changes><Change Version=\"1.3.0\" Type=\"Added\">Sync</Change></Changes></Application></Applications></Evterix>");
            File.WriteAllText(Path.Combine(folder, "update.settings"), "<SqlMyTunesiTunes Version=\"1.2.5.0\"><Settings><Options>200</Options><Sources /></Settings></SqlMyTunesiTunes>");

            AppDomain domain = AppDomain.CreateDomain("update", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("folder", folder);
            domain.DoCallBack(CheckForUpdates);
            Assert.Equal("1250<1300:Added Sync", domain.GetData("read"));
            AppDomain.Unload(domain);
            Directory.Delete(folder, true);
        }

        private static void CheckForUpdates()
        {
            string folder = (string)AppDomain.CurrentDomain.GetData("folder");
            // In this new domain Settings has not loaded yet when these paths are set.
            App.SETTINGSFILENAME = Path.Combine(folder, "update.settings");
            // A file URI lets the update check read the feed from disk.
            App.UPDATESURL = new Uri(Path.Combine(folder, "prodversions.xml")).AbsoluteUri;
            VersionChange change = Settings.VersionChanges[1300][0];
            AppDomain.CurrentDomain.SetData("read", Settings.CurrentVersion + "<" + Settings.LatestVersion + ":" + change.ChangeType + " " + change.Description);
        }

        [Fact]
        public void Licence_AMadeUpKeyIsRefused()
        {
            // Both a made-up 32-digit key and an empty key are refused.
            Assert.False(Settings.TestLicense("Someone", "0123456789ABCDEF0123456789ABCDEF"));
            Assert.False(Settings.TestLicense("Someone", string.Empty));
        }
    }
}
