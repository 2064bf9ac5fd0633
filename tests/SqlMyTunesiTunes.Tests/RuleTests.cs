/*
 * Tests the smaller rules behind the tasks: playlist-path parsing, splitting and joining
 * persistent IDs, file moves, log filtering, and how bad rows and failing procedures are handled.
 * Some tests call a single static method directly. Others build a Harness against the shared SQL
 * fixture, add a stored procedure that returns bad data, and read the log that the run writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using SqlMyTunesiTunes;
using Xunit;

namespace SqlMyTunesiTunes.Tests
{
    /// <summary>The rules, branches and error paths that those tasks rest on.</summary>
    [Collection("SQL")]
    public class RuleTests
    {
        private readonly SqlServerFixture _sql;

        public RuleTests(SqlServerFixture sql) { _sql = sql; }

        [Theory]
        [InlineData(@"A\B", "X", "A\vB\vX")]
        [InlineData(@"A\B\\C", "X", "A\vB\\C\vX")]
        [InlineData(@"  Top  ", "X", "Top\vX")]
        [InlineData(null, "X", "X")]
        public void PlaylistPath_SplitsOnSingleBackslashesAndKeepsDoubledOnes(string path, string name, string fullname)
        {
            DataTable table = new DataTable();
            table.Columns.Add("PlaylistPath", typeof(string));
            table.Columns.Add("PlaylistName", typeof(string));
            table.Rows.Add(path == null ? (object)DBNull.Value : path, name);

            Assert.Equal(fullname, new iTunesPlaylist(table.Rows[0]).Fullname);
        }

        [Fact]
        public void PersistentIDs_SplitAndJoinWithANegativeLowHalf()
        {
            // The low half -1 is taken as unsigned 0xFFFFFFFF, not sign-extended, so high 1 and
            // low -1 give 0x1FFFFFFFF.
            Assert.Equal(0x00000001FFFFFFFFL, Synchronizer.GetLongFromTwoInts(1, -1));
            int high, low;
            Synchronizer.GetTwoIntsFromLong(unchecked((long)0xA0000000F0000001), out high, out low);
            Assert.Equal(unchecked((int)0xA0000000), high);
            Assert.Equal(unchecked((int)0xF0000001), low);
            Assert.Equal(unchecked((long)0xA0000000F0000001), Synchronizer.GetLongFromTwoInts(high, low));
        }

        [Fact]
        public void MoveFile_NumbersATakenNameAndRefusesWhatIsNoMove()
        {
            string folder = Path.Combine(Path.GetTempPath(), "smt-move-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string source = Path.Combine(folder, "a.mp3");
            string taken = Path.Combine(folder, "b.mp3");
            File.WriteAllText(source, "a");
            File.WriteAllText(taken, "b");

            string target = taken;
            // b.mp3 exists, so " (1)" goes before the extension, and the ref argument is updated
            // to the path actually used.
            Assert.True(Synchronizer.MoveFile(source, ref target));
            Assert.Equal(Path.Combine(folder, "b (1).mp3"), target);
            Assert.Equal("a", File.ReadAllText(target));

            string same = target.ToUpperInvariant();
            // A target that differs from the source only in letter case is refused.
            Assert.False(Synchronizer.MoveFile(target, ref same));
            string noDot = Path.Combine(Path.GetTempPath(), "noextension");
            // A target with no extension is refused.
            Assert.False(Synchronizer.MoveFile(target, ref noDot));
            string back = taken;
            // b.mp3 is taken, and its first numbered name, b (1).mp3, is the file's own path; the
            // move is refused.
            Assert.False(Synchronizer.MoveFile(target, ref back));
            Assert.True(File.Exists(target));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Logger_WritesEntriesOnlyForTheirOptionBitsAndErrorsAlways()
        {
            string file = Path.GetTempFileName();
            // Only these two log options are on.
            Settings.Options = App.LOGPLAYLISTCREATED | App.LOGTRACKDELETES;
            Logger.Create(file);
            Logger.WriteHeader();
            Logger.WritePlaylistCreated("Made");
            Logger.WritePlaylistDeleted("Gone");
            Logger.WriteFileSet("/music/one.mp3", "Album", "X");
            Logger.WriteFileDeleted("Ann", "One");
            Logger.WriteError("Failed");
            // With a null first argument, no Exported attribute is written.
            Logger.WriteFooter(null, "Done");
            Logger.Destroy(false);

            XmlDocument log = new XmlDocument();
            log.Load(file);
            // Created playlists and deleted files are written; the deleted playlist and the
            // updated field are not, since their bits are off. Errors are written regardless.
            Assert.Equal(1, log.SelectNodes("//CreatedPlaylist").Count);
            Assert.Equal(0, log.SelectNodes("//DeletedPlaylist").Count);
            Assert.Equal(0, log.SelectNodes("//UpdatedFile").Count);
            Assert.Equal(1, log.SelectNodes("//DeletedFile").Count);
            Assert.Equal("Failed", log.SelectSingleNode("//Error").InnerText);
            Assert.Null(log.SelectSingleNode("//Result/@Exported"));
        }

        [Fact]
        public void Updates_ATypeMismatchIsLoggedAsASetErrorAndTheRowGoesOn()
        {
            Harness h = new Harness(_sql, "mismatch");
            // Row one puts a string into the integer field Year and a valid value into Genre. The
            // second result set gives FileID as an integer instead of a hex string.
            _sql.Query("mismatch", "CREATE PROCEDURE Wrong @sourceName NVARCHAR(255) AS\r\n" +
                "SELECT N'A0000000F0000001' AS FileID, N'abc' AS [Year], N'Kept' AS [Genre]\r\n" +
                "SELECT 12 AS FileID");

            h.Run(new List<ActionItem> { Harness.Action(ActionTypeEnum.UpdatesToSource, "Wrong") });

            XmlNode error = h.Log().SelectSingleNode("//Error[@FieldName='Year']");
            Assert.Equal("abc", error.Attributes["Value"].Value);
            Assert.Equal("Field type should be Int, return object was of type System.String", error.InnerText);
            // The rejected Year leaves the old value 2001, while Genre in the same row is still
            // set.
            Assert.Equal(2001, Harness.Track(unchecked((long)0xA0000000F0000001)).Year);
            Assert.Equal("Kept", Harness.Track(unchecked((long)0xA0000000F0000001)).Genre);
            Assert.NotNull(h.Log().SelectSingleNode("//Error[.='FileID must be a valid hexadecimal number.']"));
        }

        [Fact]
        public void Playlists_ARowWithoutAnyNameIsLoggedAsAnError()
        {
            Harness h = new Harness(_sql, "noname");
            // The single result set has a FileID but no playlist name, path or id.
            _sql.Query("noname", "CREATE PROCEDURE NoName @sourceName NVARCHAR(255) AS SELECT N'A000000000000003' AS FileID");

            h.Run(new List<ActionItem> { Harness.Action(ActionTypeEnum.PlaylistManagement, "NoName") });

            Assert.NotNull(h.Log().SelectSingleNode("//Error[.='No playlist details were returned from NoName']"));
        }

        [Fact]
        public void Updates_AFailingProcedureIsLoggedAndTheRunStillSucceeds()
        {
            Harness h = new Harness(_sql, "failing");

            // No procedure named Missing was created, so the call fails on the server.
            h.Run(new List<ActionItem> { Harness.Action(ActionTypeEnum.UpdatesToSource, "Missing") });

            Assert.Contains("Could not find stored procedure 'Missing'.", h.Log().SelectSingleNode("//Error").InnerText);
            // The failure is only logged; the run still ends as successful.
            Assert.Equal(StatusEnum.FinishingSuccessful, h.Events[h.Events.Count - 1].FinalStatus);
        }
    }
}
