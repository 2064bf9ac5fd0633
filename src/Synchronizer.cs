/*
 * Runs a transfer between iTunes sources and SQL Server databases on a background thread, and
 * talks to iTunes through its COM interface. Start packs the log path, the source list and
 * optional action items into one object array and starts Go. Go opens the log, connects through
 * GetiTunes, can trigger an iPod sync and podcast refreshes, calls Synchronize and finally reports
 * a status through UpdateProgress. Synchronize runs Synchronize_Work twice: the first pass writes
 * tracks and playlists into SQL through stored procedures, and runs only when no action items are
 * given; the second pass reads procedure results back to change tracks, move files and rebuild
 * playlists. Running is the state shared with the caller: request values written into it are
 * turned into a UserAbortException by CheckCurrentStatus, which every long loop calls. Static
 * helpers convert persistent IDs between a long and two ints and move files with collision
 * numbering.
 */
using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using iTunesLib;

namespace SqlMyTunesiTunes
{
    public partial class Synchronizer : IDisposable
    {
        /// <summary>
        /// Every progress message, the final one from Go included, is raised on the worker thread
        /// started by Start, so handlers that touch UI have to marshal the call themselves. The
        /// event is invoked without a null check, so a handler has to be attached before Start.
        /// </summary>
        public delegate void ProgressEventHandler(ProgressEventArgs e);
        public event ProgressEventHandler UpdateProgress;

        /// <summary>
        /// Backing store for Running. In the code shown it is read and written only through the
        /// property, under lock(this), because the worker thread, the caller and the iTunes event
        /// handlers all touch it.
        /// </summary>
        private StatusEnum _running;
        /// <summary>
        /// Idle means no run and Start moves it to Running. A stop, close or shutdown request
        /// written here asks the worker to end, and Go returns every run to Idle.
        /// </summary>
        public StatusEnum Running
        {
            get { lock (this) { return _running; } }
            set { lock (this) { _running = value; } }
        }

        public static Version iTunesVersion = new Version(0, 0, 0, 0);

        /// <summary>
        /// Single COM connection reused by GetiTunes. Dispose and both quit handlers release it and
        /// set it to null, so the next GetiTunes call builds a new connection and attaches the
        /// handlers again.
        /// </summary>
        private iTunesApp iTunes;

        public Synchronizer()
        {
        }

        /// <summary>
        /// Connects to iTunes the first time it is called and keeps that connection in the iTunes
        /// field, which Dispose and the quit handlers release. iTunesVersion is read from it. The
        /// iTunes window is minimized on every call that asks for it.
        /// </summary>
        public iTunesApp GetiTunes(bool minimize)
        {
            // A new connection is made only when the field is null, so the three handlers are
            // attached once per connection and not on every call.
            if (iTunes == null)
            {
                // Creating iTunesAppClass attaches to iTunes through COM. If that fails the
                // exception reaches the caller; inside Go it lands in the general catch and its
                // message goes into the footer.
                iTunes = new iTunesAppClass();
                iTunes.OnDatabaseChangedEvent += iTunes_OnDatabaseChangedEvent;
                iTunes.OnQuittingEvent += iTunes_OnQuittingEvent;
                iTunes.OnAboutToPromptUserToQuitEvent += iTunes_OnAboutToPromptUserToQuitEvent;
                // The Version constructor throws on a string that is not in dotted numeric form,
                // so such a version string ends the run as an error.
                iTunesVersion = new Version(iTunes.Version);
            }
            if (minimize) iTunes.BrowserWindow.Minimized = true;
            return iTunes;
        }

        /// <summary>
        /// Starts one background run and returns at once; results arrive only through
        /// UpdateProgress. A null execItems means a full run: both passes, plus the iPod sync and
        /// podcast refresh when those options are set. A non-null list runs only the second pass,
        /// with exactly those items.
        /// </summary>
        public void Start(string logFilename, List<iTunesSource> sources, List<ActionItem> execItems)
        {
            // A call made while a run or an unhandled request is still pending is ignored without
            // any message, so a second run never starts beside a live one.
            if (Running != StatusEnum.Idle) return;

            // Go takes a single object, so the three arguments travel in an object array in the
            // order logFilename, sources, execItems, and Go unpacks them by position. The thread
            // is a foreground thread by default, so the process stays alive until the run ends.
            Thread t = new Thread(Go);
            // The status is set before the thread starts, so a very fast Go ends at Idle.
            Running = StatusEnum.Running;
            t.Start(new object[]{logFilename, sources, execItems});
        }

        /// <summary>
        /// Releases the COM connection and forces a collection so the runtime wrapper is dropped at
        /// once. After this, GetiTunes connects again. It does not stop a worker that is already
        /// running.
        /// </summary>
        public void Dispose()
        {
            if (iTunes != null)
            {
                // ReleaseComObject throws for an object that is not a COM wrapper, so the check
                // keeps Dispose from throwing in that case.
                if (Marshal.IsComObject(iTunes)) Marshal.ReleaseComObject(iTunes);
                iTunes = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Body of the worker thread. From the outside in, it has a catch for failures while the
        /// log is created or closed, a finally that always destroys the logger, and an inner try
        /// whose finally always writes the footer. After all of these, Running is reset and the
        /// final progress event is sent.
        /// </summary>
        private void Go(object o)
        {
            object[] oArray = (object[])o;
            string           logFilename = (string)oArray[0];
            List<iTunesSource>  sources  = (List<iTunesSource>)oArray[1];
            List<ActionItem>  execItems  = (List<ActionItem>)oArray[2];

            bool success = false;
            string logFilenameSaveAs = null;

            try
            {
                // An old log is removed first. If the delete fails, for example because the file
                // is locked, the error is ignored and the run continues.
                try { if (File.Exists(logFilename)) File.Delete(logFilename); }
                catch { }
                // With LOGTOCLIPBOARD set, the logger is created without a file name, and the
                // finally below destroys it with true and keeps the returned name for the final
                // event. Otherwise the log is written to logFilename.
                if ((Settings.Options & App.LOGTOCLIPBOARD) > 0) Logger.Create();
                else Logger.Create(logFilename);

                try
                {
                    Logger.WriteHeader();

                    string result = string.Empty;
                    string error  = string.Empty;
                    // This local shadows the iTunes field, so the rest of Go and every call into
                    // Synchronize work through this reference even after a quit handler clears the
                    // field.
                    iTunesApp iTunes = null;
                    // Stays null unless Synchronize returns. The finally below uses this to tell a
                    // completed export from an aborted or failed one.
                    int[] count = null;
                    try
                    {
                        this.UpdateProgress(new ProgressEventArgs("Looking for iTunes..."));
                        // Connecting happens inside the try, so a failure to reach iTunes goes to
                        // the general catch and its message is written to the footer.
                        iTunes = GetiTunes((Settings.Options & App.MINIMIZEITUNES) != 0);
                        Logger.WriteiTunesHeader(iTunes);

                        // The iPod sync and podcast refresh steps run only on full runs, when
                        // execItems is null.
                        if ((execItems == null) && ((Settings.Options & App.SYNCIPODBEFORE) > 0))
                        {
                            // Countdown before the sync command. The loop polls every 100 ms,
                            // shows the remaining time rounded up (2.4 s left shows 3) and calls
                            // CheckCurrentStatus, so a stop request during the wait aborts the run
                            // before anything is sent to iTunes.
                            DateTime waitTill = DateTime.Now.AddMilliseconds(Settings.WaitTillSyncIPodBeforeExport);
                            while (DateTime.Now < waitTill)
                            {
                                this.UpdateProgress(new ProgressEventArgs("Sending Synchronize iPod command in {0} seconds...", Math.Ceiling((waitTill - DateTime.Now).TotalSeconds)));
                                CheckCurrentStatus();
                                Thread.Sleep(100);
                            }
                            iTunes.UpdateIPod();
                        }

                        if ((execItems == null) && ((Settings.Options & App.REFRESHPODCASTS) > 0))
                        {
                            // The refresh is sent PodcastRefreshIterations times. The first wait
                            // uses WaitTillRefreshPodcastFeeds and later waits use
                            // WaitBetweenPodcastRefreshIterations, so 3 iterations give: first
                            // wait, refresh, between-wait, refresh, between-wait, refresh. With 0
                            // iterations nothing is sent, but the pause below still runs.
                            for (int i = 0; i < Settings.PodcastRefreshIterations; i++)
                            {
                                DateTime waitTill = DateTime.Now.AddMilliseconds(i == 0 ? Settings.WaitTillRefreshPodcastFeeds : Settings.WaitBetweenPodcastRefreshIterations);
                                while (DateTime.Now < waitTill)
                                {
                                    this.UpdateProgress(new ProgressEventArgs("Sending Refresh Podcast Feeds command in {0} seconds...", Math.Ceiling((waitTill - DateTime.Now).TotalSeconds)));
                                    CheckCurrentStatus();
                                    Thread.Sleep(100);
                                }
                                iTunes.UpdatePodcastFeeds();
                            }
                            // Last pause after the refreshes, which can also be aborted, before
                            // the export begins.
                            DateTime waitAfter = DateTime.Now.AddMilliseconds(Settings.WaitAfterRefreshPodcastFeeds);
                            while (DateTime.Now < waitAfter)
                            {
                                this.UpdateProgress(new ProgressEventArgs("Starting in {0} seconds...", Math.Ceiling((waitAfter - DateTime.Now).TotalSeconds)));
                                CheckCurrentStatus();
                                Thread.Sleep(100);
                            }
                        }

                        // count[0] is the first-pass track count and count[1] the second-pass
                        // count. Only count[0] appears in the success message below, so a run with
                        // execItems reports 0 exported entries.
                        count = Synchronize(iTunes, sources, execItems);

                        // The iPod sync after the export runs only when Synchronize returned
                        // without throwing, and only on full runs.
                        if ((execItems == null) && ((Settings.Options & App.SYNCIPODAFTER) > 0))
                        {
                            iTunes.UpdateIPod();
                        }

                        // success is set last, so an exception from the sync after the export
                        // still marks the run as unsuccessful.
                        result = "Successful";
                        success = true;
                    }
                    catch (UserAbortException exa)
                    {
                        // A stop request keeps its message as result and leaves error empty, so
                        // the footer shows why the run stopped. The request value stored in
                        // Running is kept by the code after the try.
                        result = exa.Message;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure shows a general hint in the progress message, while
                        // the exception's own message goes into the footer.
                        result = "Please review the log for further detail.";
                        error  = ex.Message;
                    }
                    finally
                    {
                        this.UpdateProgress(new ProgressEventArgs("Cleaning up..."));

                        // count is non-null whenever Synchronize returned, even if a later step
                        // such as the final iPod sync threw, so that case still reports the
                        // exported count.
                        if (count != null) this.UpdateProgress(new ProgressEventArgs("Successfully exported {0} entries.", count[0]));
                        else this.UpdateProgress(new ProgressEventArgs("Synchronize unsuccessful. {0}", result));
                        // The footer receives the error message when there is one; otherwise it
                        // receives result, which is "Successful" or the abort message.
                        Logger.WriteFooter(count, (error == string.Empty ? result : error));
                    }
                }
                finally
                {
                    // Runs even when writing the header or footer throws, so the logger is always
                    // closed. In clipboard mode the name returned by Destroy(true) is kept for the
                    // final progress event; in file mode it stays null.
                    if ((Settings.Options & App.LOGTOCLIPBOARD) > 0) logFilenameSaveAs = Logger.Destroy(true);
                    else Logger.Destroy(false);
                }
            }
            catch (Exception ex2)
            {
                // Catches failures from the logger itself (creation, header, footer, destroy) and
                // from progress handlers called in the finally blocks. The message is reported
                // here, and the final status below still follows.
                this.UpdateProgress(new ProgressEventArgs(ex2.Message));
            }

            // A stop, close or shutdown request already stored in Running is kept and reported as
            // it is. Only a run that is still Running is turned into success or error. Running is
            // then set to Idle, and the final event carries finalStatus, not Idle.
            StatusEnum finalStatus = Running;
            if (finalStatus == StatusEnum.Running)
            {
                finalStatus = (success ? StatusEnum.FinishingSuccessful : StatusEnum.FinishingNotSuccessful);
                Running = finalStatus;
            }
            Running = StatusEnum.Idle;

            this.UpdateProgress(new ProgressEventArgs(true, finalStatus, logFilenameSaveAs));
        }

        /// <summary>
        /// Runs the export pass only on full runs (execItems null) and then always runs the update
        /// pass. Returns a two-element array in which nTracks stays 0 when the first pass is
        /// skipped.
        /// </summary>
        private int[] Synchronize(iTunesApp iTunes, List<iTunesSource> sources, List<ActionItem> execItems)
        {
            int nTracks = 0;

            if (execItems == null) 
            {
                nTracks = Synchronize_FirstPass(iTunes, sources);
            }

            // The second pass counts successful field writes, not tracks, so a row that sets three
            // fields adds 3.
            int mTracks = Synchronize_SecondPass(iTunes, sources, execItems);

            return new int[2]{nTracks, mTracks};
        }

        /// <summary>
        /// Pass number 1 selects the SQL export branch of Synchronize_Work. A null execItems makes
        /// it use each source's Selected configured actions.
        /// </summary>
        private int Synchronize_FirstPass(iTunesApp iTunes, List<iTunesSource> sources)
        {
            return Synchronize_Work(iTunes, sources, null, 1);
        }

        /// <summary>
        /// Pass number 2 selects the update branch. When execItems is given, it replaces each
        /// source's configured actions.
        /// </summary>
        private int Synchronize_SecondPass(iTunesApp iTunes, List<iTunesSource> sources, List<ActionItem> execItems)
        {
            return Synchronize_Work(iTunes, sources, execItems, 2);
        }

        /// <summary>
        /// Makes one pass over every source marked for export. For each source it finds the live
        /// iTunes source by persistent ID, sorts the applicable action items by type, opens a SQL
        /// worker, and runs the export branch (pass 1) or the update branch (pass 2). It returns
        /// the sum over all sources of unique exported tracks in pass 1, or of successful field
        /// writes in pass 2.
        /// </summary>
        private int Synchronize_Work(iTunesApp iTunes, List<iTunesSource> sources, List<ActionItem> execItems, int pass)
        {
            // Time of the last throttled progress message. Every loop in this call shares it, so
            // together they send at most about one message per half second, plus one for each
            // loop's last item.
            DateTime progressLast = DateTime.MinValue;
            int nTracks = 0;

            foreach (iTunesSource src in sources)
            {
                // Per-source options are keyed by persistent source ID. A source without
                // EXPORTSOURCE is skipped entirely in both passes.
                ulong options = Settings.SourceOptions[src.ID];
                if ((options & App.EXPORTSOURCE) == 0) continue;

                this.UpdateProgress(new ProgressEventArgs("Loading source {0}...", src.Name));
                this.UpdateProgress(new ProgressEventArgs(src));

                iTunesLib.IITSource srcObject = null;
                // Matches the configured source to a live iTunes source by comparing the 64-bit
                // persistent ID built from the two halves iTunes reports.
                foreach (iTunesLib.IITSource s in iTunes.Sources)
                {
                    object sObject = s;
                    int sIDHigh;
                    int sIDLow;
                    // GetITObjectPersistentIDs takes the object by ref as a plain object, so the
                    // source is first copied into an object variable.
                    iTunes.GetITObjectPersistentIDs(ref sObject, out sIDHigh, out sIDLow);
                    long sID = GetLongFromTwoInts(sIDHigh, sIDLow);
                    if (src.ID == sID)
                    {
                        srcObject = s;
                        break;
                    }
                }

                // A configured source that is not found among the live iTunes sources is skipped
                // without an error, after its loading messages were already sent.
                if (srcObject != null)
                {
                    SqlConfiguration sql       = Settings.SqlConfigurations[src.ID];
                    Dictionary<string, FieldItem> fieldItems = Settings.Fields[src.ID];
                    Dictionary<long, PlaylistItem> playlistItems = Settings.Playlists[src.ID];

                    List<ActionItem> actions;
                    // When execItems is given, that same list is used for every exported source,
                    // and every item in it counts whether Selected or not. Otherwise only the
                    // Selected items of the source's configured actions are used.
                    if (execItems == null) actions = Settings.Actions[src.ID];
                    else actions = execItems;

                    List<ActionItem> actionsSetup           = new List<ActionItem>();
                    List<ActionItem> actionsInsertFile      = new List<ActionItem>();
                    List<ActionItem> actionsInsertPlaylist  = new List<ActionItem>();
                    List<ActionItem> actionsInsertPlaylistFile = new List<ActionItem>();
                    List<ActionItem> actionsFinalize        = new List<ActionItem>();
                    List<ActionItem> actionsUpdatesToSource = new List<ActionItem>();
                    List<ActionItem> actionsPlaylistManagement = new List<ActionItem>();
                    // Splits the actions by type, keeping the order of the source list, which is
                    // the order the procedures run in. Items of any other type are dropped. In a
                    // run with execItems only the UpdatesToSource and PlaylistManagement lists are
                    // used, because pass 1 does not run.
                    foreach (ActionItem item in actions)
                    {
                        if ((execItems != null) || (item.Selected) )
                        {
                            switch (item.Type)
                            {
                                case ActionTypeEnum.Setup:
                                    actionsSetup.Add(item);
                                    break;
                                case ActionTypeEnum.InsertFile:
                                    actionsInsertFile.Add(item);
                                    break;
                                case ActionTypeEnum.InsertPlaylist:
                                    actionsInsertPlaylist.Add(item);
                                    break;
                                case ActionTypeEnum.InsertPlaylistFile:
                                    actionsInsertPlaylistFile.Add(item);
                                    break;
                                case ActionTypeEnum.Finalize:
                                    actionsFinalize.Add(item);
                                    break;
                                case ActionTypeEnum.UpdatesToSource:
                                    actionsUpdatesToSource.Add(item);
                                    break;
                                case ActionTypeEnum.PlaylistManagement:
                                    actionsPlaylistManagement.Add(item);
                                    break;
                            }
                        }
                    }

                    SqlWorker worker;
                    this.UpdateProgress(new ProgressEventArgs("Opening SQL connection..."));
                    // Only the two Microsoft SQL Server types get a worker. Any other type throws
                    // NotSupportedException, which ends the whole run and is reported by Go as an
                    // error.
                    switch (sql.Type)
                    {
                        case SqlTypeEnum.MicrosoftSqlServer:
                        case SqlTypeEnum.MicrosoftSqlExpress:
                            worker = new MicrosoftSqlServerWorker(src, sql.Server, sql.Database, sql.UserID, sql.Password, sql.UseWindowsAuthentication);
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    // The worker, and with it the SQL connection, is disposed at the end of each
                    // source in each pass. This also happens when a pass-2 source is left by
                    // continue or when an exception escapes.
                    using (worker)
                    {
                        // Export stuff to SQL...
                        if (pass == 1)
                        {

                        // Export pass. selectedFields is filled in the sorted order of the field
                        // names, and that order is passed to every procedure-generation and insert
                        // call of this pass.
                        List<FieldItem> selectedFields = new List<FieldItem>();
                        List<PlaylistItem> selectedPlaylists = new List<PlaylistItem>();

                        List<string> fieldNames = new List<string>(fieldItems.Keys); 
                        // Sorting with the default string comparer makes the field order
                        // independent of the dictionary's enumeration order.
                        fieldNames.Sort();

                        foreach(string fieldName in fieldNames)
                        {
                            FieldItem item = fieldItems[fieldName];
                            if (item.Selected)
                            {
                                selectedFields.Add(item);
                                if (item.Type == FieldTypeEnum.VarChar && item.Length != 1) item.Length = 1;
                            }
                        }

                        this.UpdateProgress(new ProgressEventArgs("Creating default setup procedures..."));
                        // Order of the export: default setup procedures are created, then the
                        // configured setup procedures run, then the default insert procedures are
                        // created. Only after that are playlists and tracks inserted, and finalize
                        // comes last.
                        worker.CreateDefaultSetupDBStoredProcedures(selectedFields);

                        foreach(ActionItem setupItem in actionsSetup)
                        {
                            this.UpdateProgress(new ProgressEventArgs("Executing setup procedure {0}...", setupItem.StoredProcedureName));
                            worker.ExecuteSetupDBStoredProcedure(setupItem.StoredProcedureName);
                        }

                        this.UpdateProgress(new ProgressEventArgs("Creating default insert stored procedures..."));
                        worker.CreateDefaultInsertDBStoredProcedures(selectedFields);

                        // Get the master playlist tracks
                        iTunesLib.IITTrackCollection libraryTracks = null;

                        // There is no break, so if several playlists report the library kind, the
                        // last one wins.
                        foreach (iTunesLib.IITPlaylist pl in srcObject.Playlists)
                        {
                            if (pl.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
                            {
                                libraryTracks = pl.Tracks;
                            }
                        }
                        // this will come into effect if the master playlist wasn't found -- which it should always be -- but just checking...
                        if ((libraryTracks == null) && (srcObject.Playlists.Count > 0)) 
                        { 
                            // The COM collections here are 1-based, so index 1 is the first
                            // playlist of the source.
                            libraryTracks = srcObject.Playlists[1].Tracks; 
                        }

                        List<long> exportDBFileIDs;
                        // exportDBFileIDs holds every track ID already sent to SQL for this
                        // source. It makes each track inserted only once even when it is in many
                        // playlists, while playlist-file links are still written for every
                        // occurrence. Contains is a linear scan, so the cost grows with tracks
                        // times entries already exported.
                        if (libraryTracks != null) exportDBFileIDs = new List<long>(libraryTracks.Count);
                        else exportDBFileIDs = new List<long>();

                        // Exporting all the playlists and their tracks...
                        iTunesLib.IITPlaylistCollection iTunesPlaylists = srcObject.Playlists;
                        // The count is read once before the loop, so playlists added during the
                        // export are not visited.
                        for (int iTunesPlaylistIndex = 1, iTunesPlaylistIndexMax = iTunesPlaylists.Count; iTunesPlaylistIndex <= iTunesPlaylistIndexMax; iTunesPlaylistIndex++)
                        {
                            // Checked once per playlist, and again per track below, so a stop
                            // request ends the export within one item.
                            this.CheckCurrentStatus();

                            iTunesLib.IITPlaylist iTunesPlaylist = iTunesPlaylists[iTunesPlaylistIndex];
                            string playlistName = iTunesPlaylist.Name;

                            object playlistObject = iTunesPlaylist;
                            int playlistIDHigh;
                            int playlistIDLow;
                            // The persistent ID, not the name, links an iTunes playlist to its
                            // configuration entry. Playlists without an entry in playlistItems are
                            // skipped.
                            iTunes.GetITObjectPersistentIDs(ref playlistObject, out playlistIDHigh, out playlistIDLow);
                            long playlistID = GetLongFromTwoInts(playlistIDHigh, playlistIDLow);

                            PlaylistItem item;
                            if (playlistItems.TryGetValue(playlistID, out item))
                            {
                                if (item.Selected)
                                {
                                    // Path is rebuilt on every run from the live parent chain, so
                                    // it follows the playlist's current folder.
                                    item.Path = string.Empty;
                                    if (iTunesPlaylist is iTunesLib.IITUserPlaylist)
                                    {
                                        iTunesLib.IITUserPlaylist userPlaylist = (iTunesLib.IITUserPlaylist)iTunesPlaylist;
                                        iTunesLib.IITUserPlaylist parentPlaylist;
                                        // Walks from the nearest parent outward and puts each name
                                        // in front, so the path lists the outermost folder first
                                        // and leaves out the playlist's own name. Backslashes
                                        // inside names are doubled to keep them apart from the
                                        // separator: a playlist in folder "B\C" inside folder "A"
                                        // gets the Path "A\B\\C".
                                        for (parentPlaylist = userPlaylist.Parent; parentPlaylist != null; parentPlaylist = parentPlaylist.Parent)
                                        {
                                            if (item.Path == string.Empty) item.Path = parentPlaylist.Name.Replace("\\", "\\\\");
                                            else item.Path = parentPlaylist.Name.Replace("\\", "\\\\") + "\\" + item.Path;
                                        }
                                        // User playlists use the overload that carries Path,
                                        // Shared and SpecialKind; other playlist kinds use the
                                        // shorter overload below. Each InsertPlaylist action
                                        // receives the same playlist.
                                        foreach (ActionItem actPlaylist in actionsInsertPlaylist)
                                        {
                                            worker.InsertPlaylistEntry(actPlaylist.StoredProcedureName, playlistID, playlistName, item.Path, item.Smart, userPlaylist.Shared, userPlaylist.Duration, userPlaylist.Kind, userPlaylist.SpecialKind, userPlaylist.Time, userPlaylist.Visible, userPlaylist.Size);
                                        }
                                    }
                                    else
                                    {
                                        foreach (ActionItem actPlaylist in actionsInsertPlaylist)
                                        {
                                            worker.InsertPlaylistEntry(actPlaylist.StoredProcedureName, playlistID, playlistName, item.Smart, iTunesPlaylist.Duration, iTunesPlaylist.Kind, iTunesPlaylist.Time, iTunesPlaylist.Visible, iTunesPlaylist.Size);
                                        }
                                    }

                                    #region export of songs from playlists
                                    // Folders are still added to selectedPlaylists, so the
                                    // finalize procedures receive them, but their tracks are not
                                    // exported.
                                    selectedPlaylists.Add(item);

                                    // Export the tracks belonging to the playlist
                                    if (!item.Folder)
                                    {
                                        iTunesLib.IITTrackCollection iTunesTracks = iTunesPlaylist.Tracks;
                                        int tracksCount = iTunesTracks.Count;
                                        // The three-int progress form is sent with the track count
                                        // before the loop. The message inside the loop is
                                        // throttled to one per half second, plus one for the last
                                        // track.
                                        this.UpdateProgress(new ProgressEventArgs(1, tracksCount, 1));
                                        for (int iTunesTrackIndex = 1; iTunesTrackIndex <= tracksCount; iTunesTrackIndex++)
                                        {
                                            if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (iTunesTrackIndex == tracksCount))
                                            {
                                                this.UpdateProgress(new ProgressEventArgs(iTunesTrackIndex, "Exporting {0} of {1} of playlist \"{2}\"", iTunesTrackIndex, tracksCount, playlistName));
                                                progressLast = DateTime.Now;
                                            }
                                            this.CheckCurrentStatus();

                                            iTunesLib.IITTrack iTunesTrack;
                                            int high;
                                            int low;
                                            try
                                            {
                                                // A track that cannot be fetched, or whose ID cannot
                                                // be read, is skipped and gets neither a file row
                                                // nor a playlist link.
                                                iTunesTrack = iTunesTracks[iTunesTrackIndex];
                                                object o = iTunesTrack;
                                                iTunes.GetITObjectPersistentIDs(ref o, out high, out low);
                                            }
                                            catch
                                            {
                                                continue;
                                            }
                                            long iTunesTrackID = GetLongFromTwoInts(high, low);

                                            // The first time a track is seen, it is inserted
                                            // through every InsertFile action. File or CD tracks
                                            // use the overload that takes IITFileOrCDTrack, and
                                            // other tracks use the general one. nTracks counts
                                            // each unique track once.
                                            if (!exportDBFileIDs.Contains(iTunesTrackID))
                                            {
                                                if (iTunesTrack is iTunesLib.IITFileOrCDTrack)
                                                {
                                                    foreach (ActionItem act in actionsInsertFile)
                                                    {
                                                        worker.InsertFileEntry(act.StoredProcedureName, iTunesTrackID, selectedFields, (iTunesLib.IITFileOrCDTrack)iTunesTrack);
                                                    }
                                                }
                                                else
                                                {
                                                    foreach (ActionItem act in actionsInsertFile)
                                                    {
                                                        worker.InsertFileEntry(act.StoredProcedureName, iTunesTrackID, selectedFields, iTunesTrack);
                                                    }
                                                }
                                                exportDBFileIDs.Add(iTunesTrackID);
                                                nTracks++;
                                            }
                                            // A link row is written for every occurrence and
                                            // carries the 1-based position in the playlist, so a
                                            // track that appears twice gets two rows with
                                            // different positions.
                                            foreach (ActionItem act in actionsInsertPlaylistFile)
                                            {
                                                worker.InsertPlaylistFileEntry(act.StoredProcedureName, iTunesTrackID, playlistID, iTunesTrackIndex);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }

                        // Making sure the master playlist is exported...
                        if (((options & App.INCLUDEALLSOURCEENTRIES) > 0) && (libraryTracks != null))
                        {
                            // With INCLUDEALLSOURCEENTRIES, library tracks that were not in any
                            // exported playlist are also inserted, so the file table covers the
                            // whole source. These tracks get no playlist-file rows here.
                            int libraryTracksCount = libraryTracks.Count;
                            this.UpdateProgress(new ProgressEventArgs(1, libraryTracksCount, 1));
                            for (int libraryTrackIndex = 1; libraryTrackIndex <= libraryTracksCount; libraryTrackIndex++)
                            {
                                if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (libraryTrackIndex == libraryTracksCount))
                                {
                                    this.UpdateProgress(new ProgressEventArgs(libraryTrackIndex, "Exporting {0} of {1} of source \"{2}\"", libraryTrackIndex, libraryTracksCount, src.Name));
                                    progressLast = DateTime.Now;
                                }
                                this.CheckCurrentStatus();

                                iTunesLib.IITTrack libraryTrack;
                                int high;
                                int low;
                                try
                                {
                                    libraryTrack = libraryTracks[libraryTrackIndex];
                                    object o = libraryTrack;
                                    iTunes.GetITObjectPersistentIDs(ref o, out high, out low);
                                }
                                catch
                                {
                                    continue;
                                }
                                long libraryTrackID = GetLongFromTwoInts(high, low);

                                if (!exportDBFileIDs.Contains(libraryTrackID))
                                {
                                    if (libraryTrack is iTunesLib.IITFileOrCDTrack)
                                    {
                                        foreach (ActionItem act in actionsInsertFile)
                                        {
                                            worker.InsertFileEntry(act.StoredProcedureName, libraryTrackID, selectedFields, (iTunesLib.IITFileOrCDTrack)libraryTrack);
                                        }
                                    }
                                    else
                                    {
                                        foreach (ActionItem act in actionsInsertFile)
                                        {
                                            worker.InsertFileEntry(act.StoredProcedureName, libraryTrackID, selectedFields, libraryTrack);
                                        }
                                    }
                                    exportDBFileIDs.Add(libraryTrackID);
                                    nTracks++;
                                }
                            }
                        }

                        // The default finalize procedures are built from the selected fields and
                        // playlists, and then the configured Finalize actions run in list order.
                        worker.CreateDefaultFinalizeDBStoredProcedures(selectedFields, selectedPlaylists);

                        foreach (ActionItem act in actionsFinalize)
                        {
                            worker.ExecuteFinalizeDBStoredProcedure(act.StoredProcedureName);
                        }
                        }

                        // Update source stuff with SQL...
                        if (pass == 2)
                        {

                        // Update pass. libraryTracks is found the same way as in pass 1 and is
                        // used for every persistent-ID lookup of tracks in this pass.
                        iTunesLib.IITTrackCollection libraryTracks = null;

                        foreach (iTunesLib.IITPlaylist pl in srcObject.Playlists)
                        {
                            if (pl.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
                            {
                                libraryTracks = pl.Tracks;
                            }
                        }
                        // this will come into effect if the master playlist wasn't found -- which it should always be -- but just checking...
                        if ((libraryTracks == null) && (srcObject.Playlists.Count > 0)) { libraryTracks = srcObject.Playlists[1].Tracks; }
                        // With no playlist at all there is nothing to look tracks up in. continue
                        // moves on to the next source, and the using block disposes the worker.
                        if (libraryTracks == null) continue;

                        // Each UpdatesToSource procedure returns a DataSet. Its rows name a track
                        // by FileID and carry new values in columns that are matched by name
                        // against the configured fields.
                        foreach (ActionItem act in actionsUpdatesToSource)
                        {
                            this.UpdateProgress(new ProgressEventArgs("Executing update: " + act.StoredProcedureName));

                            DataSet ds = null;
                            try
                            {
                                ds = worker.ExecuteUpdateSourceStoredProcedure(act.StoredProcedureName);
                            }
                            catch (Exception exa)
                            {
                                // A failing procedure is logged and skipped, and the remaining
                                // procedures still run.
                                Logger.WriteError(string.Format("Update to source stored procedure {0} failed. {1}", act.StoredProcedureName, exa.Message));
                            }
                            if (ds != null)
                            {
                                using (ds)
                                {

                                foreach (DataTable dt in ds.Tables)
                                {
                                    DataColumn fileIDCol = null;
                                    // A table without a FileID column is logged and skipped; the
                                    // other tables of the same result are still processed.
                                    try { fileIDCol = dt.Columns["FileID"]; } catch { }
                                    if (fileIDCol == null)
                                    {
                                        Logger.WriteError("FileID is not a column in the returned dataset.");
                                        continue;
                                    }

                                    // numRow is the 1-based number of the row being handled. It is
                                    // incremented before the row's own checks, so a skipped row
                                    // still advances it.
                                    int numRow = 1;
                                    this.UpdateProgress(new ProgressEventArgs(numRow, dt.Rows.Count, 1));

                                    // Maps an artwork file path to its target next to the track.
                                    // It is filled while rows are handled and used only after the
                                    // whole table, so a file referenced by several rows is moved
                                    // once, to the target set by the last of them.
                                    Dictionary<string, string> moveArtworkDictionary = new Dictionary<string, string>();

                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        #region update track to source
                                        if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (numRow == dt.Rows.Count))
                                        {
                                            this.UpdateProgress(new ProgressEventArgs(numRow, "Executing update: {0} {1} of {2}", act.StoredProcedureName, numRow, dt.Rows.Count));
                                            progressLast = DateTime.Now;
                                        }
                                        numRow++;

                                        this.CheckCurrentStatus();

                                        long trackID;
                                        try
                                        {
                                            // FileID arrives as a hexadecimal string, so "1A"
                                            // becomes 26. A value that is not a string, or not
                                            // valid hex, is logged and the row is skipped.
                                            trackID = long.Parse((string)dr[fileIDCol], System.Globalization.NumberStyles.HexNumber);
                                        }
                                        catch
                                        {
                                            Logger.WriteError("FileID must be a valid hexadecimal number.");
                                            continue;
                                        }
                                        int high, low;
                                        // Splits the ID into the two halves the COM lookup
                                        // expects; the GetTwoIntsFromLong comment shows the split.
                                        GetTwoIntsFromLong(trackID, out high, out low);

                                        iTunesLib.IITTrack track = null;
                                        // A track that no longer exists is skipped without
                                        // logging, whether the lookup returns null or throws.
                                        try { track = libraryTracks.get_ItemByPersistentID(high, low); }
                                        catch { }
                                        if (track == null) continue;

                                        // Everything after the lookup sits in a try whose empty
                                        // catch swallows any remaining error, so one bad row never
                                        // stops the table.
                                        try
                                        {
                                            // Delete
                                            try
                                            {
                                                // A true Delete column removes the track and skips
                                                // all other columns. A missing column throws and is
                                                // ignored, so the track is updated instead; a failed
                                                // delete is logged and the row skipped.
                                                object delete = dr["Delete"];
                                                if ((delete != null) && (delete is bool) && ((bool)delete == true))
                                                {
                                                    // Track should be deleted
                                                    string deleteArtist = track.Artist;
                                                    string deleteName = track.Name;
                                                    track.Delete();
                                                    Logger.WriteFileDeleted(deleteArtist, deleteName);
                                                    continue;
                                                }
                                            }
                                            catch (ArgumentException) { }
                                            catch (Exception exd)
                                            {
                                                Logger.WriteError(exd.Message);
                                                continue;
                                            }

                                            // Only file or CD tracks receive field updates. Other
                                            // track kinds can still be deleted through the Delete
                                            // column, but are otherwise left unchanged.
                                            if (track is iTunesLib.IITFileOrCDTrack)
                                            {
                                                iTunesLib.IITFileOrCDTrack track2 = (iTunesLib.IITFileOrCDTrack)track;

                                                bool moveArtwork = false;
                                                try
                                                {
                                                    // A missing "Move Artwork" column or a value that is
                                                    // not a bool, DBNull included, leaves moveArtwork
                                                    // false.
                                                    moveArtwork = (bool)dr["Move Artwork"];
                                                }
                                                catch { }

                                                // Fill the track's fields in
                                                for (int colIndex = 0, last = dt.Columns.Count; colIndex < last; colIndex++)
                                                {
                                                    // Each column other than FileID is matched
                                                    // case-insensitively against the configured field
                                                    // names. The first match in dictionary order wins,
                                                    // and columns that match no field, such as Delete,
                                                    // are ignored.
                                                    DataColumn dc = dt.Columns[colIndex];
                                                    if (dc == fileIDCol) continue;

                                                    object o = dr[dc];
                                                    FieldItem field = null;
                                                    foreach (string s in fieldItems.Keys)
                                                    {
                                                        if (dc.ColumnName.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            field = fieldItems[s];
                                                            break;
                                                        }
                                                    }
                                                    if (field == null) continue;

                                                    #region Handle DBNulls
                                                    // DBNull becomes an empty string for VarChar fields
                                                    // and NULLDATE for DateTime fields. For other field
                                                    // types DBNull is kept, fails the type check in its
                                                    // case and is logged as a set error.
                                                    if (o is DBNull)
                                                    {
                                                        switch (field.Type)
                                                        {
                                                            case FieldTypeEnum.VarChar:
                                                                o = string.Empty;
                                                                break;
                                                            case FieldTypeEnum.DateTime:
                                                                o = App.NULLDATE;
                                                                break;
                                                        }
                                                    }
                                                    else if (o is DateTime)
                                                    {
                                                        // A date earlier than NULLDATE is raised to
                                                        // NULLDATE, so no earlier date reaches iTunes.
                                                        DateTime d = (DateTime)o;
                                                        
                                                        // Ignore anything before NULLDATE...
                                                        if (d < App.NULLDATE) o = App.NULLDATE;
                                                    }
                                                    #endregion

                                                    try
                                                    {
                                                        // Read before the switch so the log line below names
                                                        // the file as it was before this column changed it,
                                                        // even when the column is Location.
                                                        string previousLocation = track2.Location;
                                                        // Each case accepts only the CLR type its property
                                                        // takes: string, int, bool or DateTime. On a
                                                        // mismatch the expected field type and the actual
                                                        // type are logged, and continue skips to the next
                                                        // column without counting. An int case requires a
                                                        // boxed Int32, so a value that arrives as long or
                                                        // short fails the check.
                                                        switch (field.Field)
                                                        {
                                                            case FieldEnum.Album:
                                                                if (o is string) track2.Album = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.AlbumArtist:
                                                                if (o is string) track2.AlbumArtist = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.AlbumRating:
                                                                if (o is int) track2.AlbumRating = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Artist:
                                                                if (o is string) track2.Artist = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Artwork:
                                                                // The artwork is added from the given file. With
                                                                // moveArtwork set, the file is also queued to move
                                                                // into the track's folder after the table is done.
                                                                if (o is string)
                                                                {
                                                                    string newArtworkPath = (string)o;
                                                                    track2.AddArtworkFromFile(newArtworkPath);
                                                                    if (moveArtwork)
                                                                    {
                                                                        string currentLocation = track2.Location;
                                                                        // A path without a backslash cannot be split into
                                                                        // folder and name. The artwork is then added but not
                                                                        // queued, and continue skips the log line and the
                                                                        // count for this column.
                                                                        int artworkFolderEnd = newArtworkPath.LastIndexOf('\\');
                                                                        int trackFolderEnd = currentLocation.LastIndexOf('\\');
                                                                        if ((artworkFolderEnd < 0) || (trackFolderEnd < 0)) continue;
                                                                        // artworkFileName keeps its leading backslash. For
                                                                        // artwork "C:\Art\cover.jpg" and a track at
                                                                        // "D:\Music\a.mp3", the entry maps
                                                                        // "C:\Art\cover.jpg" to "D:\Music\cover.jpg".
                                                                        string artworkFileName = newArtworkPath.Substring(artworkFolderEnd);
                                                                        string oldArtworkPath = newArtworkPath.Substring(0, artworkFolderEnd) + artworkFileName;
                                                                        string artworkTrackPath = currentLocation.Substring(0, trackFolderEnd) + artworkFileName;
                                                                        moveArtworkDictionary[oldArtworkPath] = artworkTrackPath;
                                                                    }
                                                                }
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.BookmarkTime:
                                                                if (o is int) track2.BookmarkTime = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.BPM:
                                                                if (o is int) track2.BPM = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Category:
                                                                if (o is string) track2.Category = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Comment:
                                                                if (o is string) track2.Comment = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Compilation:
                                                                if (o is bool) track2.Compilation = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Composer:
                                                                if (o is string) track2.Composer = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Description:
                                                                if (o is string) track2.Description = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.DiscCount:
                                                                if (o is int) track2.DiscCount = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.DiscNumber:
                                                                if (o is int) track2.DiscNumber = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Enabled:
                                                                if (o is bool) track2.Enabled = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.EpisodeID:
                                                                if (o is string) track2.EpisodeID = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.EpisodeNumber:
                                                                if (o is int) track2.EpisodeNumber = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.EQ:
                                                                if (o is string) track2.EQ = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.ExcludeFromShuffle:
                                                                if (o is bool) track2.ExcludeFromShuffle = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Finish:
                                                                if (o is int) track2.Finish = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Genre:
                                                                if (o is string) track2.Genre = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Grouping:
                                                                if (o is string) track2.Grouping = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Location:
                                                                if (o is string)
                                                                {
                                                                    string oldLocation = track2.Location;
                                                                    string newLocation = (string)o;
                                                                    
                                                                    // MoveFile picks a free name and may change
                                                                    // newLocation, for example from "a.mp3" to "a
                                                                    // (1).mp3", and the track is pointed at the name it
                                                                    // chose. When MoveFile returns false nothing was
                                                                    // moved, and the column is skipped without a log
                                                                    // line.
                                                                    if (Synchronizer.MoveFile(oldLocation, ref newLocation))
                                                                    {
                                                                        try
                                                                        {
                                                                            track2.Location = newLocation;
                                                                        }
                                                                        catch
                                                                        {
                                                                            // If iTunes rejects the new location, the file is
                                                                            // moved back to its old path. The error is then
                                                                            // passed on to the catch below, which logs it as a
                                                                            // set error.
                                                                            Synchronizer.MoveFile(newLocation, ref oldLocation);
                                                                            throw;
                                                                        }
                                                                    }
                                                                    else continue;
                                                                }
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.LongDescription:
                                                                if (o is string) track2.LongDescription = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Lyrics:
                                                                if (o is string) track2.Lyrics = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Name:
                                                                if (o is string) track2.Name = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.PartOfGaplessAlbum:
                                                                if (o is bool) track2.PartOfGaplessAlbum = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.PlayedCount:
                                                                if (o is int) track2.PlayedCount = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.PlayedDate:
                                                                if (o is DateTime)
                                                                {
                                                                    DateTime iTunesDate = (DateTime)o;
                                                                    // For iTunes major version 10 and later the date is
                                                                    // converted to UTC before it is set; for older
                                                                    // versions it is set as it arrived. The same rule
                                                                    // applies to SkippedDate below.
                                                                    if (iTunesVersion.Major >= 10) track2.PlayedDate = iTunesDate.ToUniversalTime();
                                                                    else track2.PlayedDate = iTunesDate;
                                                                }
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Rating:
                                                                if (o is int) track2.Rating = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.RememberBookmark:
                                                                if (o is bool) track2.RememberBookmark = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SeasonNumber:
                                                                if (o is int) track2.SeasonNumber = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Show:
                                                                if (o is string) track2.Show = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SkippedCount:
                                                                if (o is int) track2.SkippedCount = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SkippedDate:
                                                                if (o is DateTime)
                                                                {
                                                                    DateTime iTunesDate = (DateTime)o;
                                                                    if (iTunesVersion.Major >= 10) track2.SkippedDate = iTunesDate.ToUniversalTime();
                                                                    else track2.SkippedDate = iTunesDate;
                                                                }
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortAlbum:
                                                                if (o is string) track2.SortAlbum = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortAlbumArtist:
                                                                if (o is string) track2.SortAlbumArtist = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortArtist:
                                                                if (o is string) track2.SortArtist = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortComposer:
                                                                if (o is string) track2.SortComposer = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortName:
                                                                if (o is string) track2.SortName = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.SortShow:
                                                                if (o is string) track2.SortShow = (string)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Start:
                                                                if (o is int) track2.Start = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.TrackCount:
                                                                if (o is int) track2.TrackCount = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.TrackNumber:
                                                                if (o is int) track2.TrackNumber = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Unplayed:
                                                                if (o is bool) track2.Unplayed = (bool)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.VideoKind:
                                                                // The string is prefixed with "ITVideoKind" and
                                                                // parsed as an enum member name, so a value X
                                                                // selects ITVideoKindX. An unknown name makes
                                                                // Enum.Parse throw, and the catch below logs it.
                                                                if (o is string) track2.VideoKind = (ITVideoKind)Enum.Parse(typeof(ITVideoKind), "ITVideoKind" + (string)o);
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.VolumeAdjustment:
                                                                if (o is int) track2.VolumeAdjustment = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            case FieldEnum.Year:
                                                                if (o is int) track2.Year = (int)o;
                                                                else 
                                                                { 
                                                                    Logger.WriteSetError(string.Format("Field type should be {0}, return object was of type {1}", field.Type, o.GetType()), field.Field.ToString(), o.ToString());
                                                                    continue; 
                                                                }
                                                                break;
                                                            // Fields without a case here are skipped without
                                                            // logging or counting.
                                                            default:
                                                                continue;
                                                        }

                                                        // A change is logged only after a successful write.
                                                        // Dates are written as "yyyy-MM-dd HH:mm:ss", and
                                                        // every other value with ToString.
                                                        string output = string.Empty;
                                                        if (o is DateTime)
                                                        {
                                                            DateTime od = (DateTime)o;
                                                            output = od.ToString("yyyy-MM-dd HH:mm:ss");
                                                        }
                                                        else
                                                        {
                                                            output = o.ToString();
                                                        }

                                                        Logger.WriteFileSet(previousLocation, dc.ColumnName, output);

                                                        // Counts field writes, not tracks.
                                                        nTracks++;
                                                    }
                                                    catch (Exception exe) 
                                                    { 
                                                        // A failing setter, or a failed file move, is logged
                                                        // with the field and the value, and the next column
                                                        // is still tried.
                                                        Logger.WriteSetError(exe.Message, field.Field.ToString(), o.ToString());
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion
                                    }

                                    // Artwork files are moved only after every row of the table,
                                    // once for each source path.
                                    foreach (string artworkOldLocation in moveArtworkDictionary.Keys)
                                    {
                                        string artworkNewLocation = moveArtworkDictionary[artworkOldLocation];
                                        bool done = false;
                                        int loop = 0;
                                        // Each move is tried up to 30 times with a one-second
                                        // pause after each exception, so a locked file can hold
                                        // the table for about 30 seconds before it is given up
                                        // without a message. A false return from MoveFile counts
                                        // as done.
                                        while (!done && (loop < 30))
                                        {
                                            try
                                            {
                                                Synchronizer.MoveFile(artworkOldLocation, ref artworkNewLocation);
                                                done = true;
                                            }
                                            catch
                                            {
                                                Thread.Sleep(1000);
                                                loop++;
                                            }
                                        }
                                    }
                                }

                                }
                            }
                        }

                        // Builds a lookup of existing user playlists keyed by full path: the
                        // parent names from outermost to nearest, each followed by the '\x0B'
                        // separator, then the playlist name. For "List" inside "B" inside "A" the
                        // key is A, separator, B, separator, List.
                        iTunesLib.IITPlaylistCollection iTunesPlaylists = srcObject.Playlists;
                        Dictionary<string, iTunesLib.IITUserPlaylist> iTunesPlaylistsHash = new Dictionary<string, iTunesLib.IITUserPlaylist>(iTunesPlaylists.Count);
                        foreach (iTunesLib.IITPlaylist playlist in iTunesPlaylists)
                        {
                            if (playlist is iTunesLib.IITUserPlaylist)
                            {
                                this.CheckCurrentStatus();
                                iTunesLib.IITUserPlaylist userPlaylist = (iTunesLib.IITUserPlaylist)playlist;
                                // Only playlists of the user kind whose special kind is none or
                                // folder are indexed.
                                if (userPlaylist.Kind == ITPlaylistKind.ITPlaylistKindUser)
                                {
                                    if ((userPlaylist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone) || (userPlaylist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder))
                                    {
                                        // Smart plain playlists fall into this empty branch and
                                        // are not indexed, so a management row naming one finds no
                                        // entry, and GetPlaylist creates a plain playlist under
                                        // that name.
                                        if ((userPlaylist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone) && (userPlaylist.Smart)) { }
                                        else
                                        {
                                            string path = string.Empty;
                                            iTunesLib.IITUserPlaylist parentPlaylist;
                                            for (parentPlaylist = userPlaylist.Parent; parentPlaylist != null; parentPlaylist = parentPlaylist.Parent)
                                            {
                                                path = parentPlaylist.Name + '\x0B' + path;
                                            }
                                            // Names are not escaped, and when two playlists share
                                            // the same path only the last one seen is kept.
                                            iTunesPlaylistsHash[path + playlist.Name] = userPlaylist;
                                        }
                                    }
                                }
                            }
                        }

                        // Reset for each table below. It holds the playlists whose rows asked for
                        // Shuffle, and they are handled after that table's tracks are synced.
                        List<iTunesLib.IITUserPlaylist> playToShuffleAtEnd;
                        // Each PlaylistManagement procedure returns rows that each name a target
                        // playlist and optionally one track. Rows are handled in order, and for
                        // each table the named playlists end up holding the tracks listed for
                        // them, as traced below.
                        foreach (ActionItem act in actionsPlaylistManagement)
                        {
                            this.UpdateProgress(new ProgressEventArgs("Executing playlist management: " + act.StoredProcedureName));

                            DataSet ds = null;
                            try
                            {
                                ds = worker.ExecutePlaylistManagementStoredProcedure(act.StoredProcedureName);
                            }
                            catch (Exception exa)
                            {
                                Logger.WriteError(string.Format("Playlist management stored procedure {0} failed. {1}", act.StoredProcedureName, exa.Message));
                            }
                            if (ds != null)
                            {
                                using (ds)
                                {

                                foreach (DataTable dt in ds.Tables)
                                {
                                    DataColumn fileIDCol = null;
                                    // Without a FileID column, rows can still create or delete
                                    // playlists, but no tracks are added or removed.
                                    try { fileIDCol = dt.Columns["FileID"]; } catch { }

                                        // For each table, maps a playlist's full name to the IDs
                                        // of tracks it held before this table that no row has
                                        // listed yet. Whatever remains after the last row is
                                        // removed from the playlist.
                                        Dictionary<string, List<long>> playlistIDs = new Dictionary<string, List<long>>();
                                        playToShuffleAtEnd = new List<iTunesLib.IITUserPlaylist>();
                                        int numRow = 0;
                                        int length = dt.Rows.Count;
                                        this.UpdateProgress(new ProgressEventArgs(1, length, 1));
                                        foreach(DataRow dr in dt.Rows)
                                        {
                                            numRow++;
                                            if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (numRow == length))
                                            {
                                                this.UpdateProgress(new ProgressEventArgs(numRow, "Executing playlist management: {0}", act.StoredProcedureName));
                                                progressLast = DateTime.Now;
                                            }
                                            this.CheckCurrentStatus();

                                            #region playlist management
                                            iTunesPlaylist pi;
                                            try
                                            {
                                                // The iTunesPlaylist constructor reads the row. A
                                                // row it cannot parse, or one with no name, path or
                                                // ID, is logged and skipped.
                                                pi = new iTunesPlaylist(dr);
                                                if ((pi.Name == string.Empty) && (pi.Path == string.Empty) && (pi.PlaylistID == 0))
                                                {
                                                    throw new Exception("No playlist details were returned from " + act.StoredProcedureName);
                                                }
                                            }
                                            catch (Exception exa)
                                            {
                                                Logger.WriteError(exa.Message);
                                                continue;
                                            }
                                            // Deleting needs the persistent PlaylistID. The
                                            // playlist is looked up in the source, a missing one
                                            // skips the row, and failures are logged.
                                            if (pi.Delete)
                                            {
                                                if (pi.PlaylistID == 0)
                                                {
                                                    Logger.WriteError(act.StoredProcedureName + " must provide a PlaylistID to delete a playlist");
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        int high;
                                                        int low;
                                                        Synchronizer.GetTwoIntsFromLong(pi.PlaylistID, out high, out low);
                                                        iTunesLib.IITPlaylist playlist = srcObject.Playlists.get_ItemByPersistentID(high, low);
                                                        // continue here leaves only this row, and the rest
                                                        // of the table goes on.
                                                        if (playlist == null) continue;
                                                        string deletePlaylistName = playlist.Name;
                                                        playlist.Delete();
                                                        Logger.WritePlaylistDeleted(deletePlaylistName);
                                                    }
                                                    catch (Exception exd)
                                                    {
                                                        Logger.WriteError(exd.Message);
                                                    }
                                                }
                                            }
                                            else if ((pi.Name == string.Empty) && (pi.Path == string.Empty))
                                            {
                                                // Creating or filling a playlist needs a name or a
                                                // path; an ID alone is not enough.
                                                Logger.WriteError(act.StoredProcedureName + " must provide a PlaylistName to create a playlist");
                                            }
                                            else
                                            {
                                                iTunesLib.IITUserPlaylist iTunesPlaylist = null;
                                                try
                                                {
                                                    // GetPlaylist returns the existing plain playlist
                                                    // for the full name, or creates it together with any
                                                    // missing parent folders. A creation failure is
                                                    // logged with backslashes in place of the separator,
                                                    // and the row adds nothing.
                                                    iTunesPlaylist = GetPlaylist(iTunes, srcObject, iTunesPlaylistsHash, pi.Fullname, false);
                                                }
                                                catch (Exception exx)
                                                {
                                                    Logger.WriteError(string.Format("Error creating playlist {0} in source {1}. {2}", pi.Fullname.Replace('\x0B', '\\'), srcObject.Name, exx.Message));
                                                }
                                                if (iTunesPlaylist != null)
                                                {
                                                    if (fileIDCol != null)
                                                    {
                                                        List<long> playlistTrackIDs;
                                                        // The first row for a playlist in this table takes
                                                        // its snapshot. With Rebuild every current track is
                                                        // removed and the list stays empty, so every listed
                                                        // track is added again; otherwise the current IDs
                                                        // are recorded for comparison.
                                                        if (!playlistIDs.TryGetValue(pi.Fullname, out playlistTrackIDs))
                                                        {
                                                            #region retrieving tracks from playlist to compare...
                                                            // This block runs once per playlist per table, so
                                                            // Shuffle is taken from the first row of each
                                                            // playlist only.
                                                            if (pi.Shuffle) playToShuffleAtEnd.Add(iTunesPlaylist);
                                                            List<iTunesLib.IITTrack> tracksToDelete = new List<iTunesLib.IITTrack>();
                                                            iTunesLib.IITTrackCollection playlistTracks = iTunesPlaylist.Tracks;
                                                            int playlistTracksCount = playlistTracks.Count;
                                                            playlistTrackIDs = new List<long>(playlistTracksCount);
                                                            if (playlistTracksCount > 0) this.UpdateProgress(new ProgressEventArgs(1, playlistTracksCount, 1));
                                                            for (int playlistTrackIndex = 1; playlistTrackIndex <= playlistTracksCount; playlistTrackIndex++)
                                                            {
                                                                if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (playlistTrackIndex == playlistTracksCount))
                                                                {
                                                                    this.UpdateProgress(new ProgressEventArgs(playlistTrackIndex, "Compiling playlist: {0}", pi.Name));
                                                                    progressLast = DateTime.Now;
                                                                }
                                                                this.CheckCurrentStatus();

                                                                iTunesLib.IITTrack playlistTrack = playlistTracks[playlistTrackIndex];

                                                                // Tracks are collected first and deleted in a second
                                                                // loop, so the collection being walked is not
                                                                // changed while it is read.
                                                                if (pi.Rebuild) tracksToDelete.Add(playlistTrack);
                                                                else
                                                                {
                                                                    object o = playlistTrack;
                                                                    int high;
                                                                    int low;
                                                                    iTunes.GetITObjectPersistentIDs(ref o, out high, out low);
                                                                    playlistTrackIDs.Add(Synchronizer.GetLongFromTwoInts(high, low));
                                                                }
                                                            }
                                                            playlistTracksCount = tracksToDelete.Count;
                                                            if (playlistTracksCount > 0) this.UpdateProgress(new ProgressEventArgs(1, playlistTracksCount, 1));
                                                            for (int tracksToDeleteIndex = 1; tracksToDeleteIndex <= playlistTracksCount; tracksToDeleteIndex++)
                                                            {
                                                                iTunesLib.IITTrack playlistTrack = tracksToDelete[tracksToDeleteIndex - 1];
                                                                if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (tracksToDeleteIndex == playlistTracksCount))
                                                                {
                                                                    this.UpdateProgress(new ProgressEventArgs(tracksToDeleteIndex, "Clearing playlist: {0}", pi.Name));
                                                                    progressLast = DateTime.Now;
                                                                }
                                                                this.CheckCurrentStatus();

                                                                try
                                                                {
                                                                    // Each removal failure is logged and the remaining
                                                                    // removals still go ahead.
                                                                    playlistTrack.Delete();
                                                                }
                                                                catch (Exception exr)
                                                                {
                                                                    Logger.WriteError(exr.Message);
                                                                }
                                                            }
                                                            // Restores the progress range to the table's rows,
                                                            // positioned at the current row.
                                                            this.UpdateProgress(new ProgressEventArgs(1, length, numRow));

                                                            playlistIDs.Add(pi.Fullname, playlistTrackIDs);
                                                            #endregion
                                                        }
                                                        
                                                        long trackToAddID;
                                                        try
                                                        {
                                                            trackToAddID = long.Parse((string)dr[fileIDCol], System.Globalization.NumberStyles.HexNumber);
                                                        }
                                                        catch
                                                        {
                                                            Logger.WriteError("FileID must be a valid hexadecimal number.");
                                                            continue;
                                                        }

                                                        // Worked example: the playlist holds tracks 5 and 7
                                                        // and the rows list 7 and 9. Row 7 is in the list
                                                        // and is removed from it; row 9 is not, so it is
                                                        // added from the library. After the table, 5 is
                                                        // still in the list and is deleted, which leaves 7
                                                        // and 9. A FileID listed twice is matched once and
                                                        // then added again, which gives a duplicate entry.
                                                        if (!playlistTrackIDs.Contains(trackToAddID))
                                                        {
                                                            try
                                                            {
                                                                int high, low;
                                                                GetTwoIntsFromLong(trackToAddID, out high, out low);
                                                                // Tracks to add are looked up in the source library,
                                                                // so only tracks already in it can be added; an
                                                                // unknown ID skips the row.
                                                                iTunesLib.IITTrack trackToAdd = libraryTracks.get_ItemByPersistentID(high, low);
                                                                if (trackToAdd == null) continue;
                                                                object o = trackToAdd;
                                                                iTunesPlaylist.AddTrack(ref o);
                                                            }
                                                            catch (Exception exa)
                                                            {
                                                                Logger.WriteError(exa.Message);
                                                            }
                                                        }
                                                        else playlistTrackIDs.Remove(trackToAddID);
                                                    }
                                                }
                                            }
                                            #endregion
                                        }

                                        // Removes from each touched playlist every earlier track
                                        // that no row listed. The lookup by playlistKey works
                                        // because each playlist GetPlaylist found or created is
                                        // stored in iTunesPlaylistsHash under that same full name.
                                        foreach(string playlistKey in playlistIDs.Keys)
                                        {
                                            List<long> playlistTrackIDs = playlistIDs[playlistKey];
                                            iTunesLib.IITUserPlaylist iTunesPlaylist = iTunesPlaylistsHash[playlistKey];
                                            string playlistName = iTunesPlaylist.Name;
                                            iTunesLib.IITTrackCollection iTunesTracks = iTunesPlaylist.Tracks;
                                            int index = 1;
                                            int last = playlistTrackIDs.Count;
                                            this.UpdateProgress(new ProgressEventArgs(1, last, 1));
                                            foreach(long playlistTrackID in playlistTrackIDs)
                                            {
                                                if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (index == last))
                                                {
                                                    this.UpdateProgress(new ProgressEventArgs(index, "{0}: clearing {1} of {2}", playlistName, index, last));
                                                    progressLast = DateTime.Now;
                                                }
                                                index++;
                                                this.CheckCurrentStatus();
                                                int high, low;
                                                GetTwoIntsFromLong(playlistTrackID, out high, out low);
                                                // The track is found by persistent ID through the
                                                // playlist's own collection, and Delete is called on
                                                // that object. A track already gone is skipped.
                                                iTunesLib.IITTrack iTunesTrack = iTunesTracks.get_ItemByPersistentID(high, low);
                                                if (iTunesTrack != null)
                                                {
                                                    try
                                                    {
                                                        iTunesTrack.Delete();
                                                    }
                                                    catch (Exception exe)
                                                    {
                                                        Logger.WriteError(exe.Message);
                                                    }
                                                }
                                            }
                                        }

                                        // 1-based counter for the throttled shuffle message.
                                        int playToShuffleAtEndCount = 1;
                                        int playToShuffleAtEndTotal = playToShuffleAtEnd.Count;
                                        if (playToShuffleAtEndTotal > 0) this.UpdateProgress(new ProgressEventArgs(1, playToShuffleAtEndTotal, 1));
                                        foreach (iTunesLib.IITUserPlaylist playlist in playToShuffleAtEnd)
                                        {
                                            if ((DateTime.Now > progressLast.AddSeconds(0.5)) || (playToShuffleAtEndCount == playToShuffleAtEndTotal))
                                            {
                                                this.UpdateProgress(new ProgressEventArgs(playToShuffleAtEndCount, "Shuffling {0}", playlist.Name));
                                                progressLast = DateTime.Now;
                                            }
                                            playToShuffleAtEndCount++;
                                            this.CheckCurrentStatus();

                                            // Shuffle is written false and then true for each
                                            // queued playlist, so the property is set again even
                                            // when it was already true.
                                            playlist.Shuffle = false;
                                            playlist.Shuffle = true;
                                        }
                                }

                                }
                            }
                        }
                        }
                    }
                }
            }

            return nTracks;
        }

        /// <summary>
        /// Called inside every long loop of the worker. It turns a request value in Running into a
        /// UserAbortException whose message becomes the run's result; any other status, Running
        /// included, returns with no effect.
        /// </summary>
        private void CheckCurrentStatus()
        {
            switch (Running)
            {
                case StatusEnum.CloseRequest:
                    throw new UserAbortException("User exited the application.");
                case StatusEnum.StopRequest:
                    throw new UserAbortException("User aborted.");
                case StatusEnum.ShutdownRequest:
                    throw new UserAbortException("System shutting down.");
            }
        }

        /// <summary>
        /// Attached by GetiTunes. Each row of the changed-IDs array holds source, library, playlist
        /// and track IDs, and any exception inside is swallowed so nothing escapes back into the
        /// event call from iTunes.
        /// </summary>
        private void iTunes_OnDatabaseChangedEvent(object deletedObjectIDs, object changedObjectIDs)
        {
            try
            {
                if ((changedObjectIDs != null) && (changedObjectIDs is object[,]))
                {
                    object[,] ids = (object[,])changedObjectIDs;
                    for (int i = 0, right = ids.GetLength(0); i < right; i++)
                    {
                        int src_id = (int)ids[i, 0];
                        int lib_id = (int)ids[i, 1];
                        int pl_id = (int)ids[i, 2];
                        int track_id = (int)ids[i, 3];

                        object o = iTunes.GetITObjectByID(src_id, lib_id, pl_id, track_id);
                        if (o != null)
                        {
                            int high;
                            int low;
                            iTunes.GetITObjectPersistentIDs(ref o, out high, out low);
                            long id = Synchronizer.GetLongFromTwoInts(high, low);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raised when iTunes quits. An active run is asked to stop, and the connection is released
        /// and cleared so that a later GetiTunes connects again.
        /// </summary>
        private void iTunes_OnQuittingEvent()
        {
            // Only a non-idle run is changed, so an idle instance is never left in a request state
            // that would make Start ignore the next call.
            if (this.Running != StatusEnum.Idle) this.Running = StatusEnum.StopRequest;

            if (iTunes != null)
            {
                Marshal.ReleaseComObject(iTunes);
                iTunes = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Handled the same way as quitting: an active run is asked to stop and the connection is
        /// dropped.
        /// </summary>
        private void iTunes_OnAboutToPromptUserToQuitEvent()
        {
            if (this.Running != StatusEnum.Idle) this.Running = StatusEnum.StopRequest;

            if (iTunes != null)
            {
                Marshal.ReleaseComObject(iTunes);
                iTunes = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Maps each playlist of a source to its 64-bit persistent ID. Dictionary.Add throws
        /// ArgumentException if two playlists report the same ID.
        /// </summary>
        public static Dictionary<long, iTunesLib.IITPlaylist> GetiTunesPlaylists(iTunesApp iTunes, iTunesLib.IITSource src)
        {
            Dictionary<long, iTunesLib.IITPlaylist> iTunesPlaylists = new Dictionary<long, iTunesLib.IITPlaylist>();
            foreach (iTunesLib.IITPlaylist playlist in src.Playlists)
            {
                object playlistObject = playlist;
                int intHigh;
                int intLow;
                iTunes.GetITObjectPersistentIDs(ref playlistObject, out intHigh, out intLow);
                long id = GetLongFromTwoInts(intHigh, intLow);
                iTunesPlaylists.Add(id, playlist);
            }
            return iTunesPlaylists;
        }

        # region GetPlaylist

        /// <summary>
        /// Finds or creates a user playlist (isFolder false) or folder (isFolder true) by its full
        /// path with '\x0B' separators, creating every missing ancestor folder first through
        /// recursion. Each created object is logged and stored in the hash, so later rows find it
        /// without another creation.
        /// </summary>
        private iTunesLib.IITUserPlaylist GetPlaylist(iTunesApp iTunes, iTunesLib.IITSource source, Dictionary<string, iTunesLib.IITUserPlaylist> iTunesPlaylistsHash, string playlistPath, bool isFolder)
        {
            object sourceObj = source;
            iTunesLib.IITUserPlaylist playlist = null;
            if (iTunesPlaylistsHash.TryGetValue(playlistPath, out playlist))
            {
                // An entry of the wrong kind, such as a folder found when a playlist was asked
                // for, is ignored. A new object of the wanted kind is then created and replaces
                // the hash entry.
                if (isFolder && (playlist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder)) return playlist;
                if (!isFolder && (playlist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone)) return playlist;
                playlist = null;
            }

            string path = string.Empty;
            string pName;
            // Splits at the last separator. For A, B and List joined by separators, path becomes
            // A, separator, B, and the name becomes List.
            int index = playlistPath.LastIndexOf('\x0B');
            if (index >= 0)
            {
                path = playlistPath.Substring(0, index);
                pName = playlistPath.Substring(index + 1);
            }
            else
            {
                path = string.Empty;
                pName = playlistPath;
            }

            if (path != string.Empty)
            {
                // Recursing with isFolder true resolves or creates the parent folders. For a
                // three-level path the calls go List, then B, then A, and missing objects are
                // created in the order A, B, List.
                playlist = GetPlaylist(iTunes, source, iTunesPlaylistsHash, path, true);
                if (isFolder)
                {
                    playlist = (iTunesLib.IITUserPlaylist)playlist.CreateFolder(pName);
                }
                else
                {
                    playlist = (iTunesLib.IITUserPlaylist)playlist.CreatePlaylist(pName);
                }
                
                // The log shows backslashes in place of the separators.
                string logName = path.Replace('\x0B', '\\') + '\\' + pName;
                Logger.WritePlaylistCreated(logName);

                iTunesPlaylistsHash[path + '\x0B' + pName] = playlist;
            }
            else
            {
                if (isFolder)
                {
                    // Top-level objects are created directly in the source, which the COM method
                    // takes by ref as an object.
                    playlist = (iTunesLib.IITUserPlaylist)iTunes.CreateFolderInSource(pName, ref sourceObj);
                }
                else
                {
                    playlist = (iTunesLib.IITUserPlaylist)iTunes.CreatePlaylistInSource(pName, ref sourceObj);
                }
                Logger.WritePlaylistCreated(pName);

                iTunesPlaylistsHash[pName] = playlist;
            }

            return playlist;
        }

        # endregion

        /// <summary>
        /// Combines the two 32-bit halves of an iTunes persistent ID into one long. The low half is
        /// masked so that its sign bit does not spread into the high half: high 1 and low -1 give
        /// 0x1FFFFFFFF, not -1.
        /// </summary>
        public static long GetLongFromTwoInts(int high, int low)
        {
            long lHigh = (long)high;
            long lLow = (long)low;

            lHigh <<= 32;
            lLow &= 0xffffffff;

            return lHigh | lLow;
        }

        /// <summary>
        /// Inverse of GetLongFromTwoInts. The arithmetic shift keeps the sign of the high half, and
        /// the low 32 bits wrap to a negative int when their top bit is set in the default
        /// unchecked context, so 0x1FFFFFFFF gives high 1 and low -1.
        /// </summary>
        public static void GetTwoIntsFromLong(long val, out int high, out int low)
        {
            long lHigh = val >> 32;
            long lLow  = val & 0xffffffff;
            high = (int)lHigh;
            low = (int)lLow;
        }

        /// <summary>
        /// Moves oldLocation to newLocation. If a file already exists there the target is numbered,
        /// missing folders are created, and afterwards the old folder chain is deleted while it is
        /// empty. Returns true after a move and false when nothing was moved; newLocation is
        /// updated to the name actually used.
        /// </summary>
        public static bool MoveFile(string oldLocation, ref string newLocation)
        {
            // A target that differs from the current path only in letter case counts as the same
            // file, so nothing moves.
            if (newLocation.Equals(oldLocation, StringComparison.CurrentCultureIgnoreCase)) return false;

            // The numbering is placed before the last '.'. This is also true when that dot belongs
            // to a folder name, so a file without an artworkFileName can get a suffix inside the folder
            // part.
            int index = newLocation.LastIndexOf('.');
            if (index < 0) return false;

            string before = newLocation.Substring(0, index);
            string after = newLocation.Substring(index);

            bool exists = true;
            int iteration = 0;
            // Numbering: if "C:\M\a.mp3" exists, "C:\M\a (1).mp3" is tried, then "(2)" and so on,
            // until a free name is found.
            while (File.Exists(newLocation))
            {
                newLocation = string.Format("{0} ({1}){2}", before, ++iteration, after);
                // When a numbered name equals the current file's path, the file already sits at a
                // valid numbered name, so the method returns false and leaves it in place.
                if (newLocation.Equals(oldLocation, StringComparison.CurrentCultureIgnoreCase))
                {
                    exists = false;
                    break;
                }
            }

            if (!exists) return false;
            if (File.Exists(newLocation)) return false;

            // Folders are built segment by segment from the backslash-split target. For
            // "C:\M\New\a.mp3" the folders checked are "C:\", "C:\M\" and "C:\M\New\", and each
            // missing one is created.
            string[] split = newLocation.Split('\\');
            string filename = string.Empty;
            if (split.Length > 0)
            {
                filename = split[split.Length - 1].Trim();
            }
            else
            {
                filename = split[0].Trim();
            }
            // A target whose last segment is empty or only whitespace throws, and the exception
            // reaches the caller.
            if (filename == string.Empty) throw new Exception("Invalid filename.");

            string folder = string.Empty;
            for (int i = 0, last = split.Length - 1; i < last; i++)
            {
                if (i == 0) folder = split[i] + '\\';
                else folder += split[i] + '\\';

                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            }

            // File.Move throws if the source is missing or the move fails. The exception reaches
            // the caller after any folders above have already been created.
            File.Move(oldLocation, newLocation);

            // Cleanup failures are swallowed; the move has already happened, so the method still
            // returns true.
            try
            {
                // Starting at the old file's folder, each empty folder is deleted and the check
                // moves one level up. For "C:\M\Old\a.mp3" with both folders empty, "C:\M\Old" and
                // then "C:\M" are deleted, and the loop stops at "C:".
                string checkPath = oldLocation.Substring(0, oldLocation.LastIndexOf('\\'));
                foreach (string word in checkPath.Split('\\'))
                {
                    // The segments of the original folder path only limit the number of steps. The
                    // loop stops on an empty segment, at a drive root ending in ":", or at a
                    // two-backslash server level; a path starting with two backslashes has an
                    // empty first segment, so nothing is deleted for it.
                    if ((word == string.Empty) || checkPath.EndsWith(":") || (checkPath.StartsWith(@"\\") && (checkPath.LastIndexOf('\\') == 1))) break;

                    // A folder that still holds subfolders or files ends the climb, so only
                    // folders that are now empty are removed.
                    string[] dirs = Directory.GetDirectories(checkPath, "*", SearchOption.TopDirectoryOnly);
                    if ((dirs != null) && (dirs.Length > 0)) break;
                    
                    string[] files = Directory.GetFiles(checkPath, "*", SearchOption.TopDirectoryOnly);
                    if ((files != null) && (files.Length > 0)) break;

                    Directory.Delete(checkPath);
                    checkPath = checkPath.Substring(0, checkPath.LastIndexOf('\\'));
                }
            }
            catch { }

            return true;
        }
    }
}
