/*
 * Exports an iTunes library to SQL Server by way of a Windows Forms front end. It lists the iTunes
 * sources in a combo box and, for the selected source, shows its fields, its playlist tree and its
 * stored-procedure actions. Each of these is bound to a per-source entry in the Settings
 * dictionaries, keyed by the source's persistent ID. Check, type and label edits write straight
 * into the FieldItem, PlaylistItem and ActionItem objects held in each control's Tag, and
 * Settings.Save runs when the form closes. Start hands the sources and optional actions to
 * Synchronizer, whose progress event is marshalled onto the UI thread through Invoke. Loading
 * happens in Shown, with _initialising keeping the combo's change handler from reloading while the
 * combo is being filled.
 */
namespace SqlMyTunesiTunes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.IO;
    using System.Data.SqlClient;

    using iTunesLib;

    public partial class SqlMyTunesiTunesForm : System.Windows.Forms.Form
    {
        #region Data members

        /// <summary>
        /// Set by the FormClosing handler once a close goes ahead; actionsTree_DrawNode checks it
        /// and stops painting while the form is torn down.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Consumed once in SqlMyTunesiTunesForm_Shown, where it is cleared before the run starts,
        /// so a later Shown event does not start another run.
        /// </summary>
        protected bool _startSyncOnStartup;
        /// <summary>
        /// Read when a run reports FinishingSuccessful; when true the handler falls through to
        /// Close instead of returning.
        /// </summary>
        protected readonly bool _exitAfterSync;
        /// <summary>
        /// Gates launching Settings.ExecuteAfterSync after a successful run; the program path must
        /// also be non-empty.
        /// </summary>
        protected readonly bool _executeAfterSync;

        /// <summary>
        /// Holds the run state: Running is read to choose between start and stop, and to decide
        /// whether a close must be deferred until the run ends.
        /// </summary>
        protected Synchronizer _synchronizer;
        /// <summary>
        /// Created here and recreated by sqlConfigButton_Click once disposed; every use first
        /// checks for null and IsDisposed.
        /// </summary>
        protected SqlConfigurationForm _sqlForm;
        /// <summary>
        /// True until the first Shown finishes loading, and again while refreshSourcesButton
        /// refills the combo. Setting sourceCombo.SelectedIndex inside FilliTunesControls raises
        /// SelectedIndexChanged, and this flag makes that handler return at once instead of
        /// starting a second load in the middle of the first.
        /// </summary>
        private bool _initialising = true;

        /// <summary>
        /// The form's own event; it gives Invoke a delegate to run on the UI thread when the
        /// synchronizer reports progress.
        /// </summary>
        protected event ProgressEventHandler UpdateProgress;

        /// <summary>
        /// Signature shared by the form's event and the handler that updates the controls.
        /// </summary>
        protected delegate void ProgressEventHandler(ProgressEventArgs e);

        #endregion Data members

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        internal SqlMyTunesiTunesForm(bool startSync, bool exitAfterSync, bool executeAfterSync)
        {
            // Must run first, because every following statement sets properties on controls the
            // designer code creates.
            this.InitializeComponent();

            // Created up front so SetConfigurationState and EnableControls can pass state to it
            // before the user ever opens it.
            this._sqlForm = new SqlConfigurationForm();

            this._startSyncOnStartup = startSync;
            this._exitAfterSync = exitAfterSync;
            this._executeAfterSync = executeAfterSync;

            // Title is "AssemblyTitle AssemblyConfiguration (status)", where status is either
            // "Registered to" plus the license holder or "Unregistered".
            this.Text = string.Format("{0} {1} ({2})", AboutBox.AssemblyTitle, AboutBox.AssemblyConfiguration, (Settings.Registered ? string.Format("Registered to {0}", Settings.LicenseHolder) : "Unregistered"));
            // The saved size is applied only when both dimensions exceed 200 pixels, so a zero or
            // tiny stored size leaves the designer size in place.
            if (Settings.MainWindowHeight > 200 && Settings.MainWindowWidth > 200)
            {
                this.Height = Settings.MainWindowHeight;
                this.Width = Settings.MainWindowWidth;
            }

            // Synchronizer progress goes to _synchronizer_UpdateProgress, which invokes this
            // form's own UpdateProgress event, handled by SqlMyTunesiTunesForm_UpdateProgress.
            this._synchronizer = new Synchronizer();
            this._synchronizer.UpdateProgress += new Synchronizer.ProgressEventHandler(this._synchronizer_UpdateProgress);
            this.UpdateProgress += new ProgressEventHandler(this.SqlMyTunesiTunesForm_UpdateProgress);

            // Each control's Tag receives its tooltip text before the matching App.SetToolTip call
            // for that control.
            this.checkAllFieldsButton.Tag = "Check All";
            this.uncheckAllFieldsButton.Tag = "Uncheck All";
            this.refreshSourcesButton.Tag = "Refresh the list of sources available from iTunes";
            App.SetToolTip(this.checkAllFieldsButton, false);
            App.SetToolTip(this.uncheckAllFieldsButton, false);
            App.SetToolTip(this.refreshSourcesButton, false);

            this.checkAllTreeButton.Tag = "Check All";
            this.uncheckAllTreeButton.Tag = "Uncheck All";
            this.refreshTreeButton.Tag = "Refresh the tree with any playlist changes you have made in iTunes since starting SqlMyTunes for iTunes";
            App.SetToolTip(this.checkAllTreeButton, false);
            App.SetToolTip(this.uncheckAllTreeButton, false);
            App.SetToolTip(this.refreshTreeButton, false);

            this.syncSourceCheck.Tag = "Export all source entries regardless as to whether they are in any of the selected playlists";
            App.SetToolTip(this.syncSourceCheck);

            this.exportCheck.Tag = "Export this source to SQL";
            App.SetToolTip(this.exportCheck);

            this.addButton.Tag = "Add a new stored procedure to the list of actions";
            this.deleteButton.Tag = "Delete the selected stored procedure from the list of actions";
            this.runSpButton.Tag = "Execute the selected stored procedure immediately without performing an export";
            this.refreshDefaultsButton.Tag = "Remove all the actions from the list and refresh the list with the default actions";
            this.upButton.Tag = "Move the selected action up the list\nActions are executed in the displayed order";
            this.downButton.Tag = "Move the selected action down the list\nActions are executed in the displayed order";
            // The same version comparison decides which page evterixLabel_LinkClicked opens, so
            // the label text and the link target stay in step.
            if (Settings.CurrentVersion < Settings.LatestVersion)
            {
                this.evterixLabel.Text = "UPDATE AVAILABLE!";
                this.evterixLabel.LinkColor = Color.Red;
            };
            App.SetToolTip(this.addButton);
            App.SetToolTip(this.deleteButton);
            App.SetToolTip(this.runSpButton);
            App.SetToolTip(this.refreshDefaultsButton);
            App.SetToolTip(this.upButton);
            App.SetToolTip(this.downButton);

            this.sourceCombo.Tag = "Contains a list of all available iTunes sources";
            App.SetToolTip(this.sourceCombo);

            this.openButton.Tag = "Open the XML log";
            App.SetToolTip(this.openButton);

            this.sqlConfigButton.Tag = "Set SQL configuration for this source.";
            App.SetToolTip(this.sqlConfigButton);

            // Settings, Start and the other controls stay disabled until Shown has loaded iTunes
            // data; Shown enables them only when at least one source was found.
            this.aboutToolStripMenuItem.Enabled = false;
            this.goButton.Enabled = false;
            this.EnableControls(false);
        }

        #endregion Constructor

        #region Methods

        #region Private

        #region Data load

        /// <summary>
        /// Passes no source to reselect, so a refilled combo selects index 0.
        /// </summary>
        private void FilliTunesControls(bool fillCombo, bool fillFields, bool fillTree)
        {
            FilliTunesControls(fillCombo, fillFields, fillTree, null);
        }

        /// <summary>
        /// Refills any of the combo, the field list and the playlist tree from a live iTunes
        /// instance. When filling the combo it also seeds missing Settings entries for each source.
        /// Any exception, from the iTunes connection or from the controls, leaves the form cleared
        /// and disabled with an error message.
        /// </summary>
        private void FilliTunesControls(bool fillCombo, bool fillFields, bool fillTree, iTunesSource selectSrc)
        {
            iTunesApp iTunes = null;

            try
            {
                // The MINIMIZEITUNES bit of Settings.Options is passed to GetiTunes.
                iTunes = this._synchronizer.GetiTunes((Settings.Options & App.MINIMIZEITUNES) != 0);

                if (fillCombo == true)
                {
                    // Emptied before refilling, so the loop below rebuilds the full list from
                    // iTunes.
                    this.sourceCombo.Items.Clear();
                    // i counts only the sources actually added, so it equals the combo position.
                    // For example, with sources A (null name), B and C and selectSrc set to C: A
                    // is skipped without incrementing, B is added at 0, and C is added at 1, so
                    // selectIndex becomes 1.
                    int selectIndex = 0;
                    int i = 0;

                    foreach (IITSource iTunesSrc in iTunes.Sources)
                    {
                        // Get source ids
                        object refObject = iTunesSrc;
                        int srcIDHigh;
                        int srcIDLow;

                        // The COM call needs the source as a ref object and returns its persistent
                        // ID as two 32-bit halves.
                        iTunes.GetITObjectPersistentIDs(ref refObject, out srcIDHigh, out srcIDLow);

                        iTunesSource src = new iTunesSource();
                        // The combined long is the key into every per-source Settings dictionary
                        // and the value compared when reselecting.
                        src.ID = Synchronizer.GetLongFromTwoInts(srcIDHigh, srcIDLow);

                        if (selectSrc != null && src.ID == selectSrc.ID)
                        {
                            selectIndex = i;
                        }

                        src.Name = iTunesSrc.Name;

                        // Sources whose Name is null are neither listed nor given Settings
                        // entries.
                        if (src.Name != null)
                        {
                            this.sourceCombo.Items.Add(src);
                            // Each missing per-source entry is seeded with defaults, so later code
                            // can index Settings.SourceOptions, SqlConfigurations, Fields,
                            // Playlists and Actions by src.ID without checking.
                            if (!Settings.SourceOptions.ContainsKey(src.ID))
                            {
                                Settings.SourceOptions.Add(src.ID, 0);
                            }
                            if (!Settings.SqlConfigurations.ContainsKey(src.ID))
                            {
                                Settings.SqlConfigurations.Add(src.ID, new SqlConfiguration());
                            }
                            if (!Settings.Fields.ContainsKey(src.ID))
                            {
                                Settings.Fields.Add(src.ID, SqlMyTunesiTunes.Settings.GetDefaultFields());
                            }
                            if (!Settings.Playlists.ContainsKey(src.ID))
                            {
                                Settings.Playlists.Add(src.ID, new Dictionary<long, PlaylistItem>());
                            }
                            if (!Settings.Actions.ContainsKey(src.ID))
                            {
                                Settings.Actions.Add(src.ID, SqlMyTunesiTunes.Settings.GetDefaultActions());
                            }

                            i++;
                        }
                    }

                    // This raises SelectedIndexChanged, which returns early while _initialising is
                    // set. With no sources in the combo, setting index 0 throws and control
                    // reaches the catch block, which disables the form.
                    this.sourceCombo.SelectedIndex = selectIndex;
                }

                // When fillCombo is false this is whatever the user has selected; the dictionaries
                // below are indexed by its ID.
                iTunesSource source = (iTunesSource) this.sourceCombo.SelectedItem;

                // Redrawing of both controls is suspended while they are filled; the finally block
                // resumes it even if filling throws.
                this.fieldsView.BeginUpdate();
                this.playlistTree.BeginUpdate();

                try
                {
                    if (fillFields == true)
                    {
                        this.FillFieldsView(iTunes, Settings.Fields[source.ID]);
                    }
                    if (fillTree == true)
                    {
                        this.RefreshTree(iTunes, Settings.Playlists[source.ID]);
                    }
                }
                finally
                {
                    this.fieldsView.EndUpdate();
                    this.playlistTree.EndUpdate();
                }

                // GetAllNodes lists parents before their children, so a checked node checks its
                // children before they are visited. Each change raises playlistTree_AfterCheck,
                // which also sets PlaylistItem.Selected, so a checked folder ends up with its
                // whole subtree selected.
                foreach (TreeNode child in GetAllNodes(this.playlistTree))
                {
                    if (child.Parent != null)
                    {
                        if (child.Parent.Checked && !child.Checked)
                        {
                            child.Checked = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The tree, field list and actions tree are cleared so no stale source data stays
                // editable, and Start and Settings are disabled until a reload succeeds.
                this.progressLabel.Text = "An error occurred communicating with iTunes. Try loading iTunes manually first.";
                this.playlistTree.Nodes.Clear();
                this.fieldsView.Items.Clear();
                this.actionsTree.Nodes.Clear();
                this.EnableControls(false);
                this.goButton.Enabled = false;
                this.aboutToolStripMenuItem.Enabled = false;
            }
        }

        #endregion Data load

        #region Event handling

        /// <summary>
        /// Invoke runs the form's handler on the UI thread and waits for it to finish, so the
        /// handler can touch controls whichever thread raised the synchronizer's event.
        /// </summary>
        private void _synchronizer_UpdateProgress(ProgressEventArgs e)
        {
            this.Invoke(UpdateProgress, new object[] {e});
        }

        /// <summary>
        /// A report is one of three kinds: a finished run, a change of the source being processed,
        /// or a plain progress step with optional text and bar values.
        /// </summary>
        private void SqlMyTunesiTunesForm_UpdateProgress(ProgressEventArgs e)
        {
            if (e.Finished)
            {
                // Only the tree is reloaded after a run, so playlist changes made during it
                // appear; SetControlDefaults then turns the Stop button back into Start and
                // re-enables the form.
                FilliTunesControls(false, false, true);
                SetControlDefaults();

                if (e.ResultingXML != null)
                {
                    try
                    {
                        // Clipboard failures are ignored so they cannot stop the close and execute
                        // handling below.
                        Clipboard.SetText(e.ResultingXML);
                    }
                    catch { }
                }

                // CloseRequest and ShutdownRequest break out to Close, which finishes the close
                // that OnFormClosing deferred. FinishingSuccessful does the same only when
                // _exitAfterSync is set. Every other final status returns and leaves the form
                // open.
                switch (e.FinalStatus)
                {
                    case StatusEnum.CloseRequest:
                    case StatusEnum.ShutdownRequest:
                        break;
                    case StatusEnum.FinishingSuccessful:
                        // Launches only when the command-line option asked for it and a program
                        // path is configured.
                        if (this._executeAfterSync == true && Settings.ExecuteAfterSync != string.Empty)
                        {
                            try
                            {
                                // With no arguments configured the one-argument overload is used;
                                // launch failures are swallowed.
                                if (Settings.ExecuteArguments == string.Empty)
                                {
                                    Process.Start(Settings.ExecuteAfterSync);
                                }
                                else
                                {
                                    Process.Start(Settings.ExecuteAfterSync, Settings.ExecuteArguments);
                                }
                            }
                            catch { }
                        }

                        // Breaking here reaches this.Close below; otherwise the return keeps the
                        // form open.
                        if (this._exitAfterSync == true)
                        {
                            break;
                        }

                        return;
                    default:
                        return;
                }
                this.Close();
            }
            else if (e.Source != null)
            {
                // Setting SelectedItem raises SelectedIndexChanged. Because the synchronizer is
                // not idle, that handler reloads the source's configuration, actions, fields and
                // tree without toggling enablement.
                this.sourceCombo.SelectedItem = e.Source;

            }
            else
            {
                // An empty ProgressText leaves the label as it was. Ampersands are doubled because
                // a Label treats a single & as a mnemonic marker and would hide it.
                if (e.ProgressText != string.Empty)
                {
                    this.progressLabel.Text = e.ProgressText.Replace("&", "&&");
                }
                // Negative bounds mean leave unchanged, so a report can update text alone.
                if (e.ProgressMin >= 0)
                {
                    this.progressBar.Minimum = e.ProgressMin;
                }
                if (e.ProgressMax >= 0)
                {
                    this.progressBar.Maximum = e.ProgressMax;
                }
                // Value is clamped because ProgressBar.Value throws when set outside
                // Minimum..Maximum. For example, with range 0..100 a value of 150 sets 100, and a
                // value of -1 is ignored.
                if (e.ProgressValue >= 0)
                {
                    if (e.ProgressValue < this.progressBar.Minimum)
                    {
                        this.progressBar.Value = this.progressBar.Minimum;
                    }
                    else if (e.ProgressValue > this.progressBar.Maximum)
                    {
                        this.progressBar.Value = this.progressBar.Maximum;
                    }
                    else
                    {
                        this.progressBar.Value = e.ProgressValue;

                    }
                }
            }
        }

        #region Controls

        /// <summary>
        /// Restores the idle look after a run: empty bar, "Start" text with image 0 of
        /// syncImageList, and enabled controls.
        /// </summary>
        private void SetControlDefaults()
        {
            this.progressBar.Value = this.progressBar.Minimum;
            this.goButton.Text = "Start";
            this.goButton.ImageIndex = 0;
            this.goButton.Enabled = true;

            this.EnableControls(true);
        }

        private void EnableControls(bool enable)
        {
            // The log button is enabled only while the log file exists on disk.
            this.openButton.Enabled = enable && File.Exists(App.LOGFILENAME);
            this.fieldsGroup.Enabled = enable;
            this.playlistGroup.Enabled = enable;
            this.actionsGroup.Enabled = enable;
            this.actionsTree.Enabled = enable;
            this.sourceGroup.Enabled = enable;
            this.sourceCombo.Refresh();
            // Re-evaluates the action buttons from the current tree selection; they sit inside
            // actionsGroup, so disabling the group already disables them.
            this.EnableActionsTreeControls();

            // Keeps an open SQL configuration window in the same enabled state as this form.
            if (this._sqlForm != null && !this._sqlForm.IsDisposed)
            {
                this._sqlForm.EnableControls(enable);
            }
        }

        #endregion Controls

        #endregion Event handling

        #endregion Private

        #region Protected

        /// <summary>
        /// This override runs before the FormClosing handlers, because base.OnFormClosing raises
        /// that event. During a run the close becomes a request to the synchronizer and is
        /// cancelled; the later finished report calls Close again, and that handler then sees an
        /// idle state. Settings are saved on every attempt, including cancelled ones.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this._synchronizer.Running != StatusEnum.Idle)
            {
                if (e.CloseReason == CloseReason.WindowsShutDown)
                {
                    this._synchronizer.Running = StatusEnum.ShutdownRequest;
                    e.Cancel = true;
                }
                else
                {
                    this._synchronizer.Running = StatusEnum.CloseRequest;
                    e.Cancel = true;
                }
            }

            Settings.Save(this.Height, this.Width);

            base.OnFormClosing(e);
        }

        #endregion Protected

        #region Events handling

        #region Controls

        /// <summary>
        /// Disabled first so a second click cannot arrive before the state changes. StartOrStopSync
        /// re-enables it when a run starts; after a stop request it stays disabled until the
        /// finished report calls SetControlDefaults.
        /// </summary>
        private void goButton_Click(object sender, EventArgs e)
        {
            this.goButton.Enabled = false;
            this.StartOrStopSync(false);
        }

        /// <summary>
        /// Idle starts a run and Running requests a stop. Any other state, such as a stop or close
        /// already requested, is ignored.
        /// </summary>
        private void StartOrStopSync(bool selectedSpOnly)
        {
            StatusEnum status = this._synchronizer.Running;
            switch (status)
            {
                case StatusEnum.Idle:
                {
                    this.EnableControls(false);
                    List<iTunesSource> sources = new List<iTunesSource>();
                    // A full run passes null actions to Synchronizer.Start; a selected-only run
                    // passes a list that may be empty.
                    List<ActionItem> actions = null;

                    // A selected-only run covers just the current source, and just the selected
                    // action when it is an UpdatesToSource or PlaylistManagement action. Group
                    // nodes, whose Tag is null, and other action types yield an empty list.
                    if (selectedSpOnly == true)
                    {
                        iTunesSource source = (iTunesSource) this.sourceCombo.SelectedItem;
                        sources.Add(source);

                        List<ActionItem> currentActions = Settings.Actions[source.ID];
                        actions = new List<ActionItem>();
                        
                        if (this.actionsTree.SelectedNode != null && this.actionsTree.SelectedNode.Tag != null)
                        {
                            ActionItem action = (ActionItem)this.actionsTree.SelectedNode.Tag;
                            if (action.Type == ActionTypeEnum.UpdatesToSource || action.Type == ActionTypeEnum.PlaylistManagement)
                            {
                                actions.Add(action);
                            }
                        }
                    }
                    else
                    {
                        // Every listed source is passed here, whatever its EXPORTSOURCE bit.
                        foreach (iTunesSource source in this.sourceCombo.Items)
                        {
                            sources.Add(source);
                        }
                    }

                    this._synchronizer.Start(App.LOGFILENAME, sources, actions);

                    // Image index 1 of syncImageList is keyed stop.png in the designer.
                    this.goButton.Text = "Stop";
                    this.goButton.ImageIndex = 1;
                    this.goButton.Enabled = true;
                }
                    break;

                case StatusEnum.Running:
                    this._synchronizer.Running = StatusEnum.StopRequest;
                    break;
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The About box is told whether a run is in progress.
            AboutBox dlg = new AboutBox(this._synchronizer.Running == StatusEnum.Running);
            dlg.ShowDialog(this);
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the log file with its associated program; a failure is shown in a message
                // box instead of propagating.
                Process.Start(App.LOGFILENAME);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AboutBox.AssemblyTitle);
            }
        }

        #region Field management

        /// <summary>
        /// Rows follow the default field set, not the stored one. A default name missing from the
        /// stored dictionary gets that default object added; stored entries with other names stay
        /// in the dictionary but are not shown.
        /// </summary>
        private void FillFieldsView(iTunesApp iTunes, Dictionary<string, FieldItem> fields)
        {
            this.fieldsView.Items.Clear();

            Dictionary<string, FieldItem> defaults = Settings.GetDefaultFields();
            foreach (FieldItem defaultField in defaults.Values)
            {
                FieldItem field;
                // The stored FieldItem, not the default, goes into the row's Tag, so later checks
                // and type edits change the object that Settings holds.
                if (!fields.TryGetValue(defaultField.Name, out field))
                {
                    field = defaultField;
                    fields.Add(field.Name, field);
                }

                ListViewItem fieldControl = new ListViewItem();
                fieldControl.Text = field.Name;
                fieldControl.Tag = field;
                fieldControl.Checked = field.Selected;
                this.fieldsView.Items.Add(fieldControl);
            }
        }

        /// <summary>
        /// FillTree builds nodes with check states taken from PlaylistItem.Selected; the loop then
        /// pushes each checked parent's state down to any unchecked child.
        /// </summary>
        private void RefreshTree(iTunesApp iTunes, Dictionary<long, PlaylistItem> playlists)
        {
            this.FillTree(iTunes, playlists);

            foreach (TreeNode child in GetAllNodes(this.playlistTree))
            {
                if (child.Parent != null)
                {
                    if (child.Parent.Checked && !child.Checked)
                    {
                        child.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the playlist tree for the selected source under a single "All" root. It reuses
        /// stored PlaylistItem objects by ID, so selections survive a refresh, and adds new ones
        /// for playlists not seen before. Nodes are created ancestors first so nested playlists
        /// land under their folders.
        /// </summary>
        private void FillTree(iTunesApp iTunes, Dictionary<long, PlaylistItem> playlists)
        {
            iTunesSource selectedSource = (iTunesSource) this.sourceCombo.SelectedItem;

            IITSource iSource = null;

            // Finds the COM source object whose persistent ID matches the selected source. If none
            // matches, the method returns before clearing, leaving the old tree in place.
            foreach (IITSource iTunesSource in iTunes.Sources)
            {
                // Get source ids
                object refObject = iTunesSource;
                int srcIDHigh;
                int srcIDLow;

                iTunes.GetITObjectPersistentIDs(ref refObject, out srcIDHigh, out srcIDLow);

                long sourceID = Synchronizer.GetLongFromTwoInts(srcIDHigh, srcIDLow);

                if (selectedSource.ID == sourceID)
                {
                    iSource = iTunesSource;
                    break;
                }
            }

            if (iSource == null)
            {
                return;
            }

            Dictionary<long, IITPlaylist> iTunesPlaylists = Synchronizer.GetiTunesPlaylists(iTunes, iSource);

            // The bucket order sets the order nodes are added: non-user or special playlists, then
            // folders, then nested playlists, then top-level plain playlists.
            List<PlaylistItem> regularPlaylists = new List<PlaylistItem>();
            List<PlaylistItem> childPlaylists = new List<PlaylistItem>();
            List<PlaylistItem> genericPlaylists = new List<PlaylistItem>();
            List<PlaylistItem> folderPlaylists = new List<PlaylistItem>();
            
            PlaylistItem current = null;
            foreach (long id in iTunesPlaylists.Keys)
            {
                IITPlaylist iTunesPlaylist = iTunesPlaylists[id];

                current = null;

                // An ID not yet in the dictionary throws KeyNotFoundException, and a new item is
                // created and stored under it.
                try
                {
                    current = playlists[id];
                }
                catch
                {
                    current = new PlaylistItem();
                    current.ID = id;
                    playlists.Add(id, current);
                }

                // Names are refreshed from iTunes on every rebuild.
                current.Name = iTunesPlaylist.Name;

                switch (iTunesPlaylist.Kind)
                {
                    case ITPlaylistKind.ITPlaylistKindUser:
                        // A user-kind playlist that is not an IITUserPlaylist goes into no bucket,
                        // so it gets no node.
                        if (iTunesPlaylist is IITUserPlaylist)
                        {
                            IITUserPlaylist iTunesUserPlaylist = (IITUserPlaylist) iTunesPlaylist;
                            switch (iTunesUserPlaylist.SpecialKind)
                            {
                                case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone:
                                    current.Smart = iTunesUserPlaylist.Smart;

                                    // A plain playlist with a parent folder goes into the nested
                                    // bucket; one without a parent goes into the top-level bucket.
                                    if (iTunesUserPlaylist.Parent != null)
                                    {
                                        childPlaylists.Add(current);
                                    }
                                    else
                                    {
                                        genericPlaylists.Add(current);
                                    }
                                    break;
                                case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder:
                                    current.Folder = true;

                                    folderPlaylists.Add(current);
                                    break;
                                // Other special user kinds, for example Podcasts or Music, go into
                                // the first bucket.
                                default:
                                    regularPlaylists.Add(current);
                                    break;
                            }
                        }
                        break;
                    // Non-user kinds also go into the first bucket; AddPlaylistToTree later skips
                    // the library kind without creating a node.
                    default:
                        regularPlaylists.Add(current);
                        break;
                }
            }

            List<PlaylistItem> allPlaylists = new List<PlaylistItem>();
            allPlaylists.AddRange(regularPlaylists);
            allPlaylists.AddRange(folderPlaylists);
            allPlaylists.AddRange(childPlaylists);
            allPlaylists.AddRange(genericPlaylists);

            this.playlistTree.Nodes.Clear();
            // Image index 4 of itunesImageList is keyed itunesfolder.png in the designer.
            TreeNode rootNode = new TreeNode("All", 4, 4);
            rootNode.Name = @"\*";

            current = null;

            // ID 0 is reserved for the root's PlaylistItem, which stores whether "All" is
            // selected.
            try
            {
                current = playlists[0];
            }
            catch
            {
                current = new PlaylistItem();
                current.ID = 0;
                playlists.Add(0, current);
            }

            current.Root = true;
            rootNode.Checked = current.Selected;
            rootNode.Tag = current;
            this.playlistTree.Nodes.Add(rootNode);

            // Each ancestor chain is walked for every playlist, so this list keeps a folder shared
            // by several playlists from getting more than one node.
            List<long> handledIDs = new List<long>();

            foreach (PlaylistItem playlistItem in allPlaylists)
            {
                IITPlaylist iTunesPlaylist = iTunesPlaylists[playlistItem.ID];
                PlaylistItem parent = null;

                if (iTunesPlaylist is IITUserPlaylist)
                {
                    List<PlaylistItem> parents = new List<PlaylistItem>();
                    IITUserPlaylist userPlaylist = (IITUserPlaylist) iTunesPlaylist;
                    // Walks the Parent chain upward, inserting at the front so the list ends
                    // outermost first. For playlist P in folder B inside folder A, the loop sees B
                    // and then A, leaving [A, B]. Each ancestor must already be in playlists from
                    // the first loop, or the indexer throws.
                    for (IITUserPlaylist currentParent = userPlaylist.Parent; currentParent != null; currentParent = currentParent.Parent)
                    {
                        object refObject = currentParent;
                        int parentIDHigh;
                        int parentIDLow;

                        iTunes.GetITObjectPersistentIDs(ref refObject, out parentIDHigh, out parentIDLow);

                        long parentID = Synchronizer.GetLongFromTwoInts(parentIDHigh, parentIDLow);

                        parents.Insert(0, playlists[parentID]);
                    }

                    // Ancestors are added outermost first so each parent node exists before its
                    // child is attached. For [A, B], A goes under the root, B under A, and parent
                    // ends as B, so P is attached under B.
                    for (int pos = 0, length = parents.Count; pos < length; pos++)
                    {
                        PlaylistItem item = parents[pos];

                        if (pos == 0)
                        {
                            parent = null;
                        }
                        else
                        {
                            parent = parents[pos - 1];
                        }

                        if (!handledIDs.Contains(item.ID))
                        {
                            this.AddPlaylistToTree(item, parent, iTunesPlaylists, rootNode);

                            handledIDs.Add(item.ID);
                        }

                        parent = item;
                    }
                }

                if (!handledIDs.Contains(playlistItem.ID))
                {
                    this.AddPlaylistToTree(playlistItem, parent, iTunesPlaylists, rootNode);

                    handledIDs.Add(playlistItem.ID);
                }

                // A playlist in a selected folder is marked selected. Its node was created above
                // with the old state; the cascade in RefreshTree then checks that node.
                if (parent != null && parent.Selected)
                {
                    playlistItem.Selected = true;
                }
            }

            // Expanded and scrolled so the root is the first visible node.
            this.playlistTree.ExpandAll();
            this.playlistTree.TopNode = rootNode;
        }

        /// <summary>
        /// Adds a playlist node beneath the node of its parent playlist, or beneath the root.
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="plparent"></param>
        /// <param name="iTunesPlaylists"></param>
        /// <param name="root"></param>
        private void AddPlaylistToTree(PlaylistItem pl, PlaylistItem plparent, Dictionary<long, IITPlaylist> iTunesPlaylists, TreeNode root)
        {
            // Defaults to the root. When a parent is given, every node is scanned for a Tag with
            // the parent's ID; this relies on each node in this tree, the root included, having a
            // PlaylistItem Tag.
            TreeNode parentNode = root;

            if (plparent != null)
            {
                List<TreeNode> nodes = GetAllNodes(this.playlistTree);
                foreach (TreeNode node in nodes)
                {
                    PlaylistItem nodePlaylist = (PlaylistItem) node.Tag;

                    if (nodePlaylist.ID == plparent.ID)
                    {
                        parentNode = node;
                        break;
                    }
                }
            }

            // The icon index is an entry of itunesImageList, whose designer keys match the kinds:
            // 13 radio, 11 podcast, 1 audiobooks, 2 dj, 6 genius, 3 films, 9 music, 15 smart, 10
            // playlist, 12 purchased, 17 tv, 5 forU and 4 folder.
            IITPlaylist iTunesPlaylist = iTunesPlaylists[pl.ID];
            int iconID = 4;
            switch (iTunesPlaylist.Kind)
            {
                case ITPlaylistKind.ITPlaylistKindUnknown:
                case ITPlaylistKind.ITPlaylistKindCD:
                case ITPlaylistKind.ITPlaylistKindDevice:
                    iconID = 4;
                    break;
                case ITPlaylistKind.ITPlaylistKindRadioTuner:
                    iconID = 13;
                    break;
                case ITPlaylistKind.ITPlaylistKindUser:
                    if (iTunesPlaylist is IITUserPlaylist)
                    {
                        IITUserPlaylist iTunesUserPlaylist = (IITUserPlaylist) iTunesPlaylist;
                        switch (iTunesUserPlaylist.SpecialKind)
                        {
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindPodcasts:
                                iconID = 11;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindAudiobooks:
                                iconID = 1;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindPartyShuffle:
                                iconID = 2;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder:
                                iconID = 4;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindGenius:
                                iconID = 6;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindMovies:
                                iconID = 3;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindVideos:
                                iconID = 3;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindMusic:
                                iconID = 9;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone:
                                if (iTunesUserPlaylist.Smart == true)
                                {
                                    iconID = 15;
                                }
                                else
                                {
                                    iconID = 10;
                                }
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindPurchases:
                                iconID = 12;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindTVShows:
                                iconID = 17;
                                break;
                            case ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindiTunesU:
                                iconID = 5;
                                break;
                            default:
                                iconID = 4;
                                break;
                        }
                    }
                    break;
                // The library and any unlisted kind return without a node. Their PlaylistItem
                // stays in the dictionary, and a child of one would be attached to the root
                // because the parent search finds no node.
                case ITPlaylistKind.ITPlaylistKindLibrary:
                    return;
                default:
                    return;
            }
            TreeNode childNode = new TreeNode(pl.Name, iconID, iconID);
            childNode.Checked = pl.Selected;
            childNode.Tag = pl;
            parentNode.Nodes.Add(childNode);
        }

        /// <summary>
        /// Returns all nodes of the tree, depth first.
        /// </summary>
        /// <param name="tv"></param>
        /// <returns></returns>
        private static List<TreeNode> GetAllNodes(TreeView tv)
        {
            // Pre-order: each node comes before its descendants. The result is a snapshot, so
            // callers can change Checked while iterating, but nodes added or removed meanwhile are
            // not reflected.
            List<TreeNode> nodes = new List<TreeNode>();

            foreach (TreeNode node in tv.Nodes)
            {
                nodes.Add(node);
                nodes.AddRange(GetAllChildNodes(node));
            }

            return nodes;
        }

        /// <summary>
        /// Returns all descendant nodes of the node, depth first.
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        private static List<TreeNode> GetAllChildNodes(TreeNode tn)
        {
            // Same pre-order walk below one node, excluding that node; the recursion is as deep as
            // the tree.
            List<TreeNode> nodes = new List<TreeNode>();

            foreach (TreeNode node in tn.Nodes)
            {
                nodes.Add(node);
                nodes.AddRange(GetAllChildNodes(node));
            }

            return nodes;
        }

        private void refreshTreeButton_Click(object sender, EventArgs e)
        {
            // Reloads only the playlist tree, reusing the stored selections for the current
            // source.
            this.FilliTunesControls(false, false, true);
        }

        /// <summary>
        /// Checking a node checks its direct children; each of those raises this handler again, so
        /// the check spreads through the whole subtree. Unchecking a node unchecks its parent, and
        /// that repeats up the ancestors, while siblings keep their state. For example, unchecking
        /// one playlist in folder B inside A unchecks B, A and the root.
        /// </summary>
        private void playlistTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            PlaylistItem item = (PlaylistItem) e.Node.Tag;
            item.Selected = e.Node.Checked;

            if (e.Node.Checked == true)
            {
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = e.Node.Checked;
                    item = (PlaylistItem) child.Tag;
                    item.Selected = true;
                }
            }
            else if (e.Node.Parent != null && e.Node.Checked == false)
            {
                if (e.Node.Parent.Checked == true)
                {
                    e.Node.Parent.Checked = false;
                    item = (PlaylistItem) e.Node.Parent.Tag;
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Each change raises playlistTree_AfterCheck, which keeps every PlaylistItem.Selected in
        /// step.
        /// </summary>
        private void checkAllTreeButton_Click(object sender, EventArgs e)
        {
            IEnumerable<TreeNode> nodes = GetAllNodes(this.playlistTree);
            foreach (TreeNode node in nodes)
            {
                node.Checked = true;
            }
        }

        /// <summary>
        /// Because the list is pre-order, each parent is unchecked before its children, and their
        /// AfterCheck calls find the parent already unchecked.
        /// </summary>
        private void uncheckAllTreeButton_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in GetAllNodes(this.playlistTree))
            {
                node.Checked = false;
            }
        }

        /// <summary>
        /// A right-click selects the node so that the context menu's Opening and Click handlers act
        /// on the clicked node.
        /// </summary>
        private void playlistTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Select the node.
                this.playlistTree.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// The menu opens only for the root or a folder node; for no selection or any other
        /// playlist it is cancelled.
        /// </summary>
        private void treeContextMenu_Opening(object sender, CancelEventArgs e)
        {
            TreeNode selected = this.playlistTree.SelectedNode;

            if (this.playlistTree.SelectedNode == null)
            {
                e.Cancel = true;
            }
            else
            {
                PlaylistItem playlist = (PlaylistItem) selected.Tag;
                if (playlist.Root == true || playlist.Folder == true)
                {
                    this.deselectAllMenuItem.Enabled = true;
                    this.deselectAllMenuItem.Visible = true;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Unchecks the selected node and all its descendants and clears their Selected flags. Each
        /// change raises playlistTree_AfterCheck, which also unchecks every ancestor of the
        /// selected node.
        /// </summary>
        private void deselectAllMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selected = this.playlistTree.SelectedNode;

            if (this.playlistTree.SelectedNode == null)
            {
                return;
            }

            selected.Checked = false;
            PlaylistItem selItem = (PlaylistItem) selected.Tag;
            selItem.Selected = false;

            foreach (TreeNode node in GetAllChildNodes(selected))
            {
                node.Checked = false;
                PlaylistItem playlist = (PlaylistItem) node.Tag;
                playlist.Selected = false;
            }
        }

        /// <summary>
        /// Each change raises fieldsView_ItemChecked, which writes the state into the row's
        /// FieldItem.
        /// </summary>
        private void checkAllFieldsButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.fieldsView.Items)
            {
                item.Checked = true;
            }
        }

        private void uncheckAllFieldsButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.fieldsView.Items)
            {
                item.Checked = false;
            }
        }

        private void refreshFieldsButton_Click(object sender, EventArgs e)
        {
            this.FilliTunesControls(false, true, false);
        }

        #endregion Field management

        #region Source management

        /// <summary>
        /// Ignored while the combo is being filled. During a run the synchronizer drives the
        /// selection, so the source is reloaded without touching enablement. When idle, controls
        /// are disabled during the load and restored afterwards.
        /// </summary>
        private void sourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._initialising == true)
            {
                return;
            }

            if (this._synchronizer.Running != StatusEnum.Idle)
            {
                // Configuration and actions read the new selection from the combo, and the fields
                // and tree are then filled for it; with fillCombo false the passed source is not
                // used to reselect.
                this.SetConfigurationState();
                this.InitializeActions(true);

                this.FilliTunesControls(false, true, true, (iTunesSource) this.sourceCombo.SelectedItem);
            }
            else
            {
                this.progressLabel.Text = "Loading source...";
                this.goButton.Enabled = false;
                this.EnableControls(false);
                this.SetConfigurationState();
                this.InitializeActions(true);

                this.FilliTunesControls(false, true, true, (iTunesSource)this.sourceCombo.SelectedItem);

                this.EnableControls(true);
                this.goButton.Enabled = true;
                this.progressLabel.Text = "Click start";
            }
        }

        /// <summary>
        /// Shows the selected source's option bits in the two checkboxes and passes its SQL
        /// settings to an open configuration window. Setting Checked raises the CheckedChanged
        /// handlers, which write the same bits back.
        /// </summary>
        private void SetConfigurationState()
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }

            iTunesSource source = (iTunesSource) this.sourceCombo.SelectedItem;
            // SourceOptions holds per-source bit flags, tested here against App.EXPORTSOURCE and
            // App.INCLUDEALLSOURCEENTRIES.
            ulong sourceSpecificOptions = Settings.SourceOptions[source.ID];
            this.exportCheck.Checked = (sourceSpecificOptions & App.EXPORTSOURCE) != 0;
            this.syncSourceCheck.Checked = (sourceSpecificOptions & App.INCLUDEALLSOURCEENTRIES) != 0;

            if (this._sqlForm != null && !this._sqlForm.IsDisposed)
            {
                SqlConfiguration sqlConfig = Settings.SqlConfigurations[source.ID];

                this._sqlForm.SetControls(source, sqlConfig.Type, sqlConfig.Server, sqlConfig.Database, sqlConfig.UserID, sqlConfig.Password, sqlConfig.UseWindowsAuthentication);
            }
        }

        #endregion Source management

        #region Field configuration

        private void fieldsView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            FieldItem field = (FieldItem) e.Item.Tag;
            // The row's Tag is the stored FieldItem, so a check change updates Settings directly.
            field.Selected = e.Item.Checked;
        }

        /// <summary>
        /// The menu opens only when exactly one field is selected, and is primed with that field's
        /// null setting and type.
        /// </summary>
        private void fieldMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (this.fieldsView.SelectedItems.Count != 1)
            {
                e.Cancel = true;
            }
            else
            {
                ListViewItem item = this.fieldsView.SelectedItems[0];
                FieldItem field = (FieldItem) item.Tag;

                this.allowNullsMenuItem.Checked = field.AllowNULL;

                // The combo positions follow the designer item order: VarChar, Int, Float, Bit,
                // DateTime.
                switch (field.Type)
                {
                    case FieldTypeEnum.VarChar:
                        this.fieldTypeComboBox.SelectedIndex = 0;
                        break;
                    case FieldTypeEnum.Int:
                        this.fieldTypeComboBox.SelectedIndex = 1;
                        break;
                    case FieldTypeEnum.Float:
                        this.fieldTypeComboBox.SelectedIndex = 2;
                        break;
                    case FieldTypeEnum.Bit:
                        this.fieldTypeComboBox.SelectedIndex = 3;
                        break;
                    case FieldTypeEnum.DateTime:
                        this.fieldTypeComboBox.SelectedIndex = 4;
                        break;
                }
            }
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            this.fieldMenuStrip.Close();
        }

        /// <summary>
        /// Maps the combo position back to a type in the same designer order and closes the menu
        /// after a choice.
        /// </summary>
        private void fieldTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.fieldsView.SelectedItems.Count != 1)
            {
                return;
            }

            ListViewItem item = this.fieldsView.SelectedItems[0];
            FieldItem field = (FieldItem) item.Tag;

            switch (this.fieldTypeComboBox.SelectedIndex)
            {
                case 0:
                    field.Type = FieldTypeEnum.VarChar;
                    break;
                case 1:
                    field.Type = FieldTypeEnum.Int;
                    break;
                case 2:
                    field.Type = FieldTypeEnum.Float;
                    break;
                case 3:
                    field.Type = FieldTypeEnum.Bit;
                    break;
                case 4:
                    field.Type = FieldTypeEnum.DateTime;
                    break;
            }

            this.fieldMenuStrip.Close();
        }

        /// <summary>
        /// With CheckOnClick set, Checked is already toggled when Click fires, so the field takes
        /// the new state.
        /// </summary>
        private void allowNullsMenuItem_Click(object sender, EventArgs e)
        {
            if (this.fieldsView.SelectedItems.Count != 1)
            {
                return;
            }

            ListViewItem item = this.fieldsView.SelectedItems[0];
            FieldItem field = (FieldItem) item.Tag;

            field.AllowNULL = this.allowNullsMenuItem.Checked;
        }

        #endregion Field configuration

        #region Source options

        private void syncSourceCheck_CheckedChanged(object sender, EventArgs e)
        {
            iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
            if (this.syncSourceCheck.Checked == true)
            {
                Settings.SourceOptions[src.ID] |= App.INCLUDEALLSOURCEENTRIES;
            }
            else
            {
                // OR then XOR clears the bit whatever its prior state. For example, options 101
                // with flag 100 become 101 after OR and 001 after XOR.
                Settings.SourceOptions[src.ID] |= App.INCLUDEALLSOURCEENTRIES;
                Settings.SourceOptions[src.ID] ^= App.INCLUDEALLSOURCEENTRIES;
            }
        }

        private void exportCheck_CheckedChanged(object sender, EventArgs e)
        {
            iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
            if (this.exportCheck.Checked == true)
            {
                Settings.SourceOptions[src.ID] |= App.EXPORTSOURCE;
            }
            else
            {
                // Same clear-bit pair for the export flag.
                Settings.SourceOptions[src.ID] |= App.EXPORTSOURCE;
                Settings.SourceOptions[src.ID] ^= App.EXPORTSOURCE;
            }

            // Reinitialize actions with updated export option.
            this.InitializeActions(false);
        }

        #endregion Source options

        #region Actions tree configuration

        /// <summary>
        /// Adds an empty, checked action to the selected group, or to the group of the selected
        /// action, and opens it for renaming. The new action is appended to the end of the source's
        /// action list. Ending the edit with an empty name removes it again in
        /// actionsTree_AfterLabelEdit.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }
            if (this.actionsTree.SelectedNode == null)
            {
                return;
            }

            iTunesSource src = (iTunesSource)this.sourceCombo.SelectedItem;
            List<ActionItem> actions = Settings.Actions[src.ID];
            
            ActionItem action = new ActionItem();
            action.Selected = true;
            action.StoredProcedureName = string.Empty;

            TreeNode node = this.actionsTree.SelectedNode;
            // Action nodes carry an ActionItem Tag and group nodes carry null, so an action node
            // is replaced by its group.
            if (node.Tag != null)
            {
                node = node.Parent;
            }

            if (node == null)
            {
                return;
            }

            // Group node names are set from ActionTypeEnum.ToString in InitializeActions, so
            // parsing the name recovers the type.
            action.Type = (ActionTypeEnum) Enum.Parse(typeof(ActionTypeEnum), node.Name);
            actions.Add(action);

            TreeNode actionNode = new TreeNode();
            actionNode.NodeFont = new Font(this.actionsTree.Font, FontStyle.Regular);
            actionNode.Text = action.StoredProcedureName;
            actionNode.ImageIndex = 5;
            actionNode.SelectedImageIndex = 5;
            actionNode.Tag = action;
            actionNode.Checked = true;
            node.Nodes.Add(actionNode);
            node.Expand();
            // The label starts empty and the user types the stored procedure name.
            actionNode.BeginEdit();
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }
            if (this.actionsTree.SelectedNode == null || this.actionsTree.SelectedNode.Tag == null)
            {
                return;
            }

            iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
            List<ActionItem> actions = Settings.Actions[src.ID];
            
            TreeNode node = this.actionsTree.SelectedNode;
            // When the last action of a group is removed, it is unchecked first.
            // actionsTree_AfterCheck then unchecks the group, so an empty group is not left
            // checked.
            if (node.Parent != null && node.Parent.Nodes.Count == 1)
            {
                node.Checked = false;
            }
            ActionItem action = (ActionItem) node.Tag;
            actions.Remove(action);
            node.Remove();
        }

        /// <summary>
        /// Moves an action one place up within its group, both in the tree and in the settings
        /// list. For example, with list [S1 Setup, F1 Finalize, S2 Setup], moving S2 up puts S1 at
        /// tree position 1, finds S1 at list index 0, then removes S2 and inserts it at 0, giving
        /// [S2, S1, F1].
        /// </summary>
        private void upButton_Click(object sender, EventArgs e)
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }

            if (this.actionsTree.SelectedNode == null || this.actionsTree.SelectedNode.Tag == null)
            {
                return;
            }

            iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
            List<ActionItem> actions = Settings.Actions[src.ID];

            TreeNode node = this.actionsTree.SelectedNode;

            if (node == null)
            {
                return;
            }

            TreeNode parent = node.Parent;
            if (parent == null)
            {
                return;
            }

            ActionItem action = (ActionItem) node.Tag;

            // A first child has no place to move to within its group.
            int targetPos = node.Index - 1;
            if (targetPos < 0)
            {
                return;
            }

            node.Remove();
            parent.Nodes.Insert(targetPos, node);

            // The settings list holds actions of all types in one sequence, so the item moves to
            // the place of the same-type action it passed in the tree.
            int newPos = actions.IndexOf((ActionItem) parent.Nodes[targetPos + 1].Tag);
            if (newPos < 0)
            {
                return;
            }

            actions.Remove(action);
            actions.Insert(newPos, action);

            this.actionsTree.SelectedNode = node;
        }

        /// <summary>
        /// Moves an action one place down within its group. Because the passed action sits after
        /// the moved one in the list, removing the moved item shifts it left by one, so inserting
        /// at its old index lands just after it. For [S1, F1, S2], moving S1 down finds S2 at 2;
        /// removal gives [F1, S2], and insertion gives [F1, S2, S1].
        /// </summary>
        private void downButton_Click(object sender, EventArgs e)
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }

            if (this.actionsTree.SelectedNode == null || this.actionsTree.SelectedNode.Tag == null)
            {
                return;
            }
            
            iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
            List<ActionItem> actions = Settings.Actions[src.ID];

            TreeNode node = this.actionsTree.SelectedNode;

            if (node == null)
            {
                return;
            }

            TreeNode parent = node.Parent;
            if (parent == null)
            {
                return;
            }

            ActionItem action = (ActionItem) node.Tag;

            int targetPos = node.Index + 1;
            if (targetPos >= parent.Nodes.Count)
            {
                return;
            }

            node.Remove();
            parent.Nodes.Insert(targetPos, node);

            // After the reinsert, the node at targetPos - 1 is the action that was passed over.
            int newPos = actions.IndexOf((ActionItem) parent.Nodes[targetPos - 1].Tag);
            if (newPos >= actions.Count)
            {
                return;
            }

            actions.Remove(action);
            actions.Insert(newPos, action);

            this.actionsTree.SelectedNode = node;
        }

        /// <summary>
        /// With populate false, only the selection check runs. With true, the tree is rebuilt:
        /// seven fixed group nodes whose Name is the ActionTypeEnum name, each stored action placed
        /// under the group matching its Type in list order, and check states restored. An action
        /// whose Type has no case here gets no node.
        /// </summary>
        public void InitializeActions(bool populate)
        {
            if (this.sourceCombo.SelectedIndex < 0)
            {
                return;
            }

            iTunesSource source = (iTunesSource)this.sourceCombo.SelectedItem;

            if (populate == true)
            {
                this.actionsTree.Nodes.Clear();

                TreeNode setupNode = new TreeNode();
                // Group nodes use bold Tahoma, while action nodes use the tree's own font, which
                // the designer sets to Courier New.
                setupNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                setupNode.Checked = false;
                setupNode.Text = "Setup";
                setupNode.Name = ActionTypeEnum.Setup.ToString();
                setupNode.ImageIndex = 0;
                setupNode.SelectedImageIndex = 0;
                setupNode.Tag = null;
                this.actionsTree.Nodes.Add(setupNode);

                TreeNode insertFileNode = new TreeNode();
                insertFileNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                insertFileNode.Checked = false;
                insertFileNode.Text = "Insert file";
                insertFileNode.Name = ActionTypeEnum.InsertFile.ToString();
                insertFileNode.ImageIndex = 2;
                insertFileNode.SelectedImageIndex = 2;
                insertFileNode.Tag = null;
                this.actionsTree.Nodes.Add(insertFileNode);

                TreeNode insertPlaylistNode = new TreeNode();
                insertPlaylistNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                insertPlaylistNode.Checked = false;
                insertPlaylistNode.Text = "Insert playlist";
                insertPlaylistNode.Name = ActionTypeEnum.InsertPlaylist.ToString();
                insertPlaylistNode.ImageIndex = 2;
                insertPlaylistNode.SelectedImageIndex = 2;
                insertPlaylistNode.Tag = null;
                this.actionsTree.Nodes.Add(insertPlaylistNode);

                TreeNode insertPlaylistFileNode = new TreeNode();
                insertPlaylistFileNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                insertPlaylistFileNode.Checked = false;
                insertPlaylistFileNode.Text = "Insert playlist file";
                insertPlaylistFileNode.Name = ActionTypeEnum.InsertPlaylistFile.ToString();
                insertPlaylistFileNode.ImageIndex = 2;
                insertPlaylistFileNode.SelectedImageIndex = 2;
                insertPlaylistFileNode.Tag = null;
                this.actionsTree.Nodes.Add(insertPlaylistFileNode);

                TreeNode finalizeNode = new TreeNode();
                finalizeNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                finalizeNode.Checked = false;
                finalizeNode.Text = "Finalize";
                finalizeNode.Name = ActionTypeEnum.Finalize.ToString();
                finalizeNode.ImageIndex = 1;
                finalizeNode.SelectedImageIndex = 1;
                finalizeNode.Tag = null;
                this.actionsTree.Nodes.Add(finalizeNode);

                TreeNode updatesNode = new TreeNode();
                updatesNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                updatesNode.Checked = false;
                updatesNode.Text = "Updates";
                updatesNode.Name = ActionTypeEnum.UpdatesToSource.ToString();
                updatesNode.ImageIndex = 4;
                updatesNode.SelectedImageIndex = 4;
                updatesNode.Tag = null;
                this.actionsTree.Nodes.Add(updatesNode);

                TreeNode playlistsNode = new TreeNode();
                playlistsNode.NodeFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
                playlistsNode.Checked = false;
                playlistsNode.Text = "Playlists";
                playlistsNode.Name = ActionTypeEnum.PlaylistManagement.ToString();
                playlistsNode.ImageIndex = 3;
                playlistsNode.SelectedImageIndex = 3;
                playlistsNode.Tag = null;
                this.actionsTree.Nodes.Add(playlistsNode);

                // The list order is kept within each group, which is the order up and down
                // maintain.
                List<ActionItem> actions = Settings.Actions[source.ID];

                foreach (ActionItem action in actions)
                {
                    TreeNode node = new TreeNode();
                    node.NodeFont = new Font(this.actionsTree.Font, FontStyle.Regular);
                    node.Text = action.StoredProcedureName;
                    node.ImageIndex = 5;
                    node.SelectedImageIndex = 5;
                    node.Tag = action;

                    switch (action.Type)
                    {
                        case ActionTypeEnum.Setup:
                            setupNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.InsertFile:
                            insertFileNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.InsertPlaylist:
                            insertPlaylistNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.InsertPlaylistFile:
                            insertPlaylistFileNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.Finalize:
                            finalizeNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.UpdatesToSource:
                            updatesNode.Nodes.Add(node);
                            break;
                        case ActionTypeEnum.PlaylistManagement:
                            playlistsNode.Nodes.Add(node);
                            break;
                    }
                }

                // Each node's check state is set from its ActionItem; groups start unchecked, so
                // the AfterCheck these changes raise do not propagate upward.
                foreach (TreeNode node in GetAllNodes(this.actionsTree))
                {
                    if (node.Tag != null)
                    {
                        ActionItem action = (ActionItem) node.Tag;
                        node.Checked = action.Selected;
                    }
                }

                // A group is checked only when it has at least one child and every child is
                // checked, so an empty group stays unchecked. Checking it raises AfterCheck, which
                // finds its children already checked.
                bool allChildrenChecked;
                foreach (TreeNode node in GetAllNodes(this.actionsTree))
                {
                    allChildrenChecked = node.Nodes.Count > 0;

                    foreach (TreeNode childNode in node.Nodes)
                    {
                        if (childNode.Checked == false)
                        {
                            allChildrenChecked = false;
                            break;
                        }
                    }

                    if (allChildrenChecked == true)
                    {
                        if (node.Checked == false)
                        {
                            node.Checked = true;
                        }
                    }
                }
            }
        }

        private void refreshDefaultsButton_Click(object sender, EventArgs e)
        {
            iTunesSource src = (iTunesSource)this.sourceCombo.SelectedItem;
            // The source's actions are replaced by a fresh default list and the tree is rebuilt
            // from it.
            Settings.Actions[src.ID] = Settings.GetDefaultActions();

            this.InitializeActions(true);
        }

        private void runSpButton_Click(object sender, EventArgs e)
        {
            // Disabled first for the same reason as the Start button; StartOrStopSync runs only
            // the selected action.
            this.goButton.Enabled = false;
            this.StartOrStopSync(true);
        }

        /// <summary>
        /// The first showing loads iTunes data; the label is painted before the blocking COM calls
        /// start. Controls are enabled only when at least one source was found, and _initialising
        /// is cleared whether or not loading succeeded.
        /// </summary>
        private void SqlMyTunesiTunesForm_Shown(object sender, EventArgs e)
        {
            if (this._initialising)
            {
                string initialMessage = "Please wait, looking for iTunes library...";
                this.progressLabel.Text = initialMessage;
                this.Refresh();

                this.FilliTunesControls(true, true, true);

                if (this.sourceCombo.Items.Count > 0)
                {
                    this.SetConfigurationState();
                    this.InitializeActions(true);

                    this.goButton.Enabled = true;
                    this.aboutToolStripMenuItem.Enabled = true;

                    this.SetControlDefaults();

                    // The label is replaced only when FilliTunesControls did not write an error
                    // message into it.
                    if (this.progressLabel.Text == initialMessage)
                    {
                        this.progressLabel.Text = "Click start";
                    }
                }

                this._initialising = false;

                this.BringToFront();
            }

            // The command-line start request is cleared before starting, so it runs at most once.
            if (this._startSyncOnStartup)
            {
                this._startSyncOnStartup = false;
                this.StartOrStopSync(false);
            }
        }

        private void sqlConfigButton_Click(object sender, EventArgs e)
        {
            // A window closed by the user is disposed, so a new one is created and primed with the
            // selected source's SQL settings.
            if (this._sqlForm == null || this._sqlForm.IsDisposed)
            {
                this._sqlForm = new SqlConfigurationForm();
                iTunesSource src = (iTunesSource)this.sourceCombo.SelectedItem;
                SqlConfiguration sqlConfig = Settings.SqlConfigurations[src.ID];

                this._sqlForm.SetControls(src, sqlConfig.Type, sqlConfig.Server, sqlConfig.Database, sqlConfig.UserID, sqlConfig.Password, sqlConfig.UseWindowsAuthentication);
            }

            this._sqlForm.Visible = true;
            this._sqlForm.BringToFront();
        }

        private void SqlMyTunesiTunesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close cancelled during a run leaves everything in place until the run ends.
            if (e.Cancel) return;

            // Stops actionsTree_DrawNode from painting while the controls are being disposed.
            this._closing = true;

            // The configuration window is closed and disposed along with this form, and the
            // synchronizer is disposed after it.
            if (this._sqlForm != null && !this._sqlForm.IsDisposed)
            {
                this._sqlForm.Close();
                this._sqlForm.Dispose();
            }

            if (this._synchronizer != null)
            {
                this._synchronizer.Dispose();
            }
        }

        #endregion Actions tree configuration

        #endregion Controls

        private void evterixLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the download page when a newer version exists and the home page otherwise;
                // failures are shown in a message box.
                if (Settings.CurrentVersion < Settings.LatestVersion)
                {
                    Process.Start("http://www.musicsync.example/sqlmytunesitunes.html");
                }
                else
                {
                    Process.Start("http://www.musicsync.example");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AboutBox.AssemblyTitle);
            }
        }

        private void refreshSourcesButton_Click(object sender, EventArgs e)
        {
            // Set around the refill so the combo's change handler does not start a second load;
            // FilliTunesControls reselects the previously selected source by ID.
            this._initialising = true;
            this.FilliTunesControls(true, true, true, (iTunesSource) this.sourceCombo.SelectedItem);
            this._initialising = false;
        }

        /// <summary>
        /// Keeps ActionItem.Selected in step with action nodes; group nodes have no Tag. Checking a
        /// node checks all its descendants, and unchecking an action unchecks its checked group,
        /// whose own AfterCheck finds no parent.
        /// </summary>
        private void actionsTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                ActionItem action = (ActionItem) e.Node.Tag;
                if (action.Selected != e.Node.Checked)
                {
                    action.Selected = e.Node.Checked;
                }
            }

            if (e.Node.Checked)
            {
                foreach (TreeNode childNode in GetAllChildNodes(e.Node))
                {
                    if (childNode.Checked != e.Node.Checked)
                    {
                        childNode.Checked = e.Node.Checked;
                    }   
                }
            }

            if (e.Node.Parent != null)
            {
                if (e.Node.Parent.Checked && !e.Node.Checked)
                {
                    e.Node.Parent.Checked = false;
                }
            }
        }

        private void actionsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.EnableActionsTreeControls();
        }

        /// <summary>
        /// No selection disables all action buttons. A group node allows only Add. An action node
        /// allows Delete, Up unless it is first in its group, Down unless it is last, and Run only
        /// for the two types StartOrStopSync accepts.
        /// </summary>
        private void EnableActionsTreeControls()
        {
            if (this.actionsTree.SelectedNode == null)
            {
                this.addButton.Enabled = false;
                this.upButton.Enabled = false;
                this.downButton.Enabled = false;
                this.deleteButton.Enabled = false;
                this.runSpButton.Enabled = false;
            }
            else
            {
                this.addButton.Enabled = true;
                if (this.actionsTree.SelectedNode.Tag != null)
                {
                    ActionItem action = (ActionItem) this.actionsTree.SelectedNode.Tag;
                    this.deleteButton.Enabled = true;
                    if (this.actionsTree.SelectedNode.PrevNode == null)
                    {
                        this.upButton.Enabled = false;
                    }
                    else
                    {
                        this.upButton.Enabled = true;
                    }
                    if (this.actionsTree.SelectedNode.NextNode == null)
                    {
                        this.downButton.Enabled = false;
                    }
                    else
                    {
                        this.downButton.Enabled = true;
                    }

                    if (action.Type == ActionTypeEnum.UpdatesToSource || action.Type == ActionTypeEnum.PlaylistManagement)
                    {
                        this.runSpButton.Enabled = true;
                    }
                    else
                    {
                        this.runSpButton.Enabled = false;
                    }
                }
                else
                {
                    this.upButton.Enabled = false;
                    this.downButton.Enabled = false;
                    this.deleteButton.Enabled = false;
                    this.runSpButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The Selected state flag, tested against DrawTreeNodeEventArgs.State below.
        /// </summary>
        const TreeNodeStates NodeSelected = TreeNodeStates.Selected;
        /// <summary>
        /// The designer sets OwnerDrawText, so this paints only the label while the system draws
        /// the checkbox and image. Nodes reporting all-zero bounds have no visible area and are
        /// skipped.
        /// </summary>
        private void actionsTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Stop drawing when tree is no longer available.
			if (this._closing || (e.Node.Bounds.Top == 0 && e.Node.Bounds.Left == 0 && e.Node.Bounds.Width == 0 && e.Node.Bounds.Height == 0))
			{
				return;
			}

			Brush textBrush;
			Brush backgroundBrush;
			// While a label is edited, text and background share the window colour, so only the
			// edit box shows.
			if (e.Node.IsEditing)
			{
				textBrush = SystemBrushes.Window;
				backgroundBrush = SystemBrushes.Window;
			}
			else if (!this.actionsTree.Enabled)
			{
				// Disabled nodes use light grey fills and grey text; these two brushes are created
				// here, unlike the system brushes in the other branches.
				Color disabledBackgroundColor = Color.FromArgb(240,240,240);
				Color disabledFontColor = Color.FromArgb(128,128,128);
				textBrush = new SolidBrush(disabledFontColor);
				backgroundBrush = new SolidBrush(disabledBackgroundColor);
			}
			else if ((e.State & TreeNodeStates.Focused) == 0 && (e.Node.IsSelected || ((e.State & NodeSelected) != 0)))
			{
				textBrush = SystemBrushes.WindowText;
				backgroundBrush = SystemBrushes.ButtonFace;
			}
			else if (!e.Node.IsEditing && (e.Node.IsSelected || ((e.State & NodeSelected) != 0)))
			{
				textBrush = SystemBrushes.HighlightText;
				backgroundBrush = SystemBrushes.Highlight;
			}
			else
			{
				textBrush = SystemBrushes.WindowText;
				backgroundBrush = SystemBrushes.Window;
			}
			Rectangle hilightBounds = e.Node.Bounds;
			// The whole node area is cleared first, and the background is then filled only as wide
			// as the text. For example, with bounds 120 pixels wide and text measuring 80, only 80
			// pixels are highlighted.
			e.Graphics.FillRectangle(SystemBrushes.Window, hilightBounds);

            // Measured with NodeFont, which every node built in this form sets.
            Size textSize = e.Graphics.MeasureString(e.Node.Text, e.Node.NodeFont).ToSize();
            hilightBounds.Size = new Size(textSize.Width, hilightBounds.Height);

            // Fills the background
			e.Graphics.FillRectangle(backgroundBrush, hilightBounds);

            Font fo = e.Node.NodeFont;
            if (fo == null)
            {
                fo = ((TreeView) sender).Font;
            }

			// The text is drawn 2 pixels below the top of the bounds.
			e.Graphics.DrawString(e.Node.Text, fo, textBrush, hilightBounds.Left,  hilightBounds.Top + 2);
			// The disabled colours are the only brushes made here, so only they are disposed.
			if (!e.Node.IsEditing && !this.actionsTree.Enabled)
			{
				textBrush.Dispose();
				backgroundBrush.Dispose();
			}
			// Focus gets a dotted black frame one pixel shorter than the bounds, so its bottom
			// edge stays inside them. The pen is disposed in the finally block.
			if ((e.State & TreeNodeStates.Focused) != 0 && !e.Node.IsEditing)
			{
                Pen focusPen = new Pen(Color.Black);
                try
                {
                    focusPen.DashStyle = DashStyle.Dot;
                    Rectangle rect = hilightBounds;
                    rect.Size = new Size(rect.Width, rect.Height - 1);
                    e.Graphics.DrawRectangle(focusPen, rect);
                }
                finally
                {
                    if (focusPen != null)
                    {
                        focusPen.Dispose();
                    }
                }
			}
        }

        /// <summary>
        /// Group nodes cannot be renamed. A null label means the edit ended without a change, and
        /// the old text is kept unless it was empty, which is the case for a just-added action.
        /// </summary>
        private void actionsTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Tag == null || (e.Label == null && (e.Node.Text.Trim() != string.Empty)))
            {
                e.CancelEdit = true;
                return;
            }

            // An empty, whitespace or unchanged empty label removes the action from Settings and
            // its node from the tree.
            if (e.Label == null ||  e.Label.Trim() == string.Empty)
            {
                // Delete node and action
                if (this.sourceCombo.SelectedIndex < 0)
                {
                    // With no selected source there is no action list to remove from, so the node
                    // stays as it is.
                    return;
                }

                iTunesSource src = (iTunesSource) this.sourceCombo.SelectedItem;
                List<ActionItem> actions = Settings.Actions[src.ID];

                ActionItem action = (ActionItem) e.Node.Tag;
                actions.Remove(action);
                e.Node.Remove();
            }
            else
            {
                ActionItem action = (ActionItem) e.Node.Tag;
                // The typed label is stored untrimmed as the procedure name.
                action.StoredProcedureName = e.Label;
            }
        }

        private void actionsTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Only action nodes, which carry an ActionItem Tag, can be edited.
            if (e.Node.Tag == null)
            {
                e.CancelEdit = true;
            }
        }

        private void actionsTree_KeyUp(object sender, KeyEventArgs e)
        {
            // F2 without modifiers starts renaming an action.
            if (e.KeyCode == Keys.F2 && !e.Shift && !e.Control && !e.Alt)
            {
                // Renaming applies only to action nodes.
                if (this.actionsTree.SelectedNode != null && this.actionsTree.SelectedNode.Tag != null)
                {
                    this.actionsTree.SelectedNode.BeginEdit();
                }
            }
        }

        private void actionsTree_DoubleClick(object sender, EventArgs e)
        {
            // A double-click starts renaming the selected action node, as F2 does.
            if (this.actionsTree.SelectedNode != null && this.actionsTree.SelectedNode.Tag != null)
            {
                this.actionsTree.SelectedNode.BeginEdit();
            }
        }

        #endregion
        #endregion

    }
}
