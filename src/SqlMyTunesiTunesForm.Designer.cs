namespace SqlMyTunesiTunes
{
    partial class SqlMyTunesiTunesForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlMyTunesiTunesForm));
            this.syncImageList = new System.Windows.Forms.ImageList(this.components);
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.logImageList = new System.Windows.Forms.ImageList(this.components);
            this.checkImageList = new System.Windows.Forms.ImageList(this.components);
            this.playlistGroup = new System.Windows.Forms.GroupBox();
            this.syncSourceCheck = new System.Windows.Forms.CheckBox();
            this.treeOptPanel = new System.Windows.Forms.Panel();
            this.refreshTreeButton = new System.Windows.Forms.Button();
            this.refreshImageList = new System.Windows.Forms.ImageList(this.components);
            this.uncheckAllTreeButton = new System.Windows.Forms.Button();
            this.checkAllTreeButton = new System.Windows.Forms.Button();
            this.playlistTree = new System.Windows.Forms.TreeView();
            this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deselectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itunesImageList = new System.Windows.Forms.ImageList(this.components);
            this.pngImageList = new System.Windows.Forms.ImageList(this.components);
            this.fieldsGroup = new System.Windows.Forms.GroupBox();
            this.fieldsView = new System.Windows.Forms.ListView();
            this.fieldnameCol = new System.Windows.Forms.ColumnHeader();
            this.fieldsOptPanel = new System.Windows.Forms.Panel();
            this.uncheckAllFieldsButton = new System.Windows.Forms.Button();
            this.checkAllFieldsButton = new System.Windows.Forms.Button();
            this.actionsTree = new System.Windows.Forms.TreeView();
            this.actionsImageList = new System.Windows.Forms.ImageList(this.components);
            this.fieldMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.fieldTypeComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.allowNullsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sourceGroup = new System.Windows.Forms.GroupBox();
            this.refreshSourcesButton = new System.Windows.Forms.Button();
            this.exportCheck = new System.Windows.Forms.CheckBox();
            this.sourceCombo = new System.Windows.Forms.ComboBox();
            this.sqlConfigButton = new System.Windows.Forms.Button();
            this.actionsGroup = new System.Windows.Forms.GroupBox();
            this.refreshDefaultsButton = new System.Windows.Forms.Button();
            this.runSpButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.openButton = new System.Windows.Forms.Button();
            this.goButton = new System.Windows.Forms.Button();
            this.evterixLabel = new System.Windows.Forms.LinkLabel();
            this.itunesArrowImageList = new System.Windows.Forms.ImageList(this.components);
            this.menuStrip.SuspendLayout();
            this.playlistGroup.SuspendLayout();
            this.treeOptPanel.SuspendLayout();
            this.treeContextMenu.SuspendLayout();
            this.fieldsGroup.SuspendLayout();
            this.fieldsOptPanel.SuspendLayout();
            this.fieldMenuStrip.SuspendLayout();
            this.sourceGroup.SuspendLayout();
            this.actionsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // syncImageList
            // 
            this.syncImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("syncImageList.ImageStream")));
            this.syncImageList.TransparentColor = System.Drawing.Color.White;
            this.syncImageList.Images.SetKeyName(0, "go.png");
            this.syncImageList.Images.SetKeyName(1, "stop.png");
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(748, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "About";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 9F);
            this.aboutToolStripMenuItem.Image = global::SqlMyTunesiTunes.Properties.Resources.Wrench;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(80, 20);
            this.aboutToolStripMenuItem.Text = "&Settings";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(125, 53);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(560, 23);
            this.progressBar.TabIndex = 3;
            // 
            // progressLabel
            // 
            this.progressLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progressLabel.Location = new System.Drawing.Point(125, 31);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(488, 13);
            this.progressLabel.TabIndex = 2;
            this.progressLabel.Text = "Click start";
            // 
            // logImageList
            // 
            this.logImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("logImageList.ImageStream")));
            this.logImageList.TransparentColor = System.Drawing.Color.White;
            this.logImageList.Images.SetKeyName(0, "open.png");
            // 
            // checkImageList
            // 
            this.checkImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("checkImageList.ImageStream")));
            this.checkImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.checkImageList.Images.SetKeyName(0, "checked.png");
            this.checkImageList.Images.SetKeyName(1, "unchecked.png");
            // 
            // playlistGroup
            // 
            this.playlistGroup.Controls.Add(this.syncSourceCheck);
            this.playlistGroup.Controls.Add(this.treeOptPanel);
            this.playlistGroup.Controls.Add(this.playlistTree);
            this.playlistGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.playlistGroup.Location = new System.Drawing.Point(302, 89);
            this.playlistGroup.Name = "playlistGroup";
            this.playlistGroup.Size = new System.Drawing.Size(429, 401);
            this.playlistGroup.TabIndex = 8;
            this.playlistGroup.TabStop = false;
            this.playlistGroup.Text = "Playlists";
            // 
            // syncSourceCheck
            // 
            this.syncSourceCheck.AutoSize = true;
            this.syncSourceCheck.Location = new System.Drawing.Point(22, 362);
            this.syncSourceCheck.Name = "syncSourceCheck";
            this.syncSourceCheck.Size = new System.Drawing.Size(142, 17);
            this.syncSourceCheck.TabIndex = 1;
            this.syncSourceCheck.Text = "Export all source entries";
            this.syncSourceCheck.UseVisualStyleBackColor = true;
            this.syncSourceCheck.CheckedChanged += new System.EventHandler(this.syncSourceCheck_CheckedChanged);
            // 
            // treeOptPanel
            // 
            this.treeOptPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeOptPanel.Controls.Add(this.refreshTreeButton);
            this.treeOptPanel.Controls.Add(this.uncheckAllTreeButton);
            this.treeOptPanel.Controls.Add(this.checkAllTreeButton);
            this.treeOptPanel.Location = new System.Drawing.Point(340, 357);
            this.treeOptPanel.Name = "treeOptPanel";
            this.treeOptPanel.Size = new System.Drawing.Size(70, 25);
            this.treeOptPanel.TabIndex = 7;
            // 
            // refreshTreeButton
            // 
            this.refreshTreeButton.FlatAppearance.BorderSize = 0;
            this.refreshTreeButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.refreshTreeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.refreshTreeButton.ImageIndex = 0;
            this.refreshTreeButton.ImageList = this.refreshImageList;
            this.refreshTreeButton.Location = new System.Drawing.Point(0, 0);
            this.refreshTreeButton.Name = "refreshTreeButton";
            this.refreshTreeButton.Size = new System.Drawing.Size(22, 22);
            this.refreshTreeButton.TabIndex = 0;
            this.refreshTreeButton.UseVisualStyleBackColor = true;
            this.refreshTreeButton.Click += new System.EventHandler(this.refreshTreeButton_Click);
            // 
            // refreshImageList
            // 
            this.refreshImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("refreshImageList.ImageStream")));
            this.refreshImageList.TransparentColor = System.Drawing.Color.White;
            this.refreshImageList.Images.SetKeyName(0, "refresh.png");
            // 
            // uncheckAllTreeButton
            // 
            this.uncheckAllTreeButton.FlatAppearance.BorderSize = 0;
            this.uncheckAllTreeButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.uncheckAllTreeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.uncheckAllTreeButton.ImageIndex = 1;
            this.uncheckAllTreeButton.ImageList = this.checkImageList;
            this.uncheckAllTreeButton.Location = new System.Drawing.Point(44, 0);
            this.uncheckAllTreeButton.Name = "uncheckAllTreeButton";
            this.uncheckAllTreeButton.Size = new System.Drawing.Size(22, 22);
            this.uncheckAllTreeButton.TabIndex = 2;
            this.uncheckAllTreeButton.UseVisualStyleBackColor = true;
            this.uncheckAllTreeButton.Click += new System.EventHandler(this.uncheckAllTreeButton_Click);
            // 
            // checkAllTreeButton
            // 
            this.checkAllTreeButton.FlatAppearance.BorderSize = 0;
            this.checkAllTreeButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.checkAllTreeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkAllTreeButton.ImageIndex = 0;
            this.checkAllTreeButton.ImageList = this.checkImageList;
            this.checkAllTreeButton.Location = new System.Drawing.Point(22, 0);
            this.checkAllTreeButton.Name = "checkAllTreeButton";
            this.checkAllTreeButton.Size = new System.Drawing.Size(22, 22);
            this.checkAllTreeButton.TabIndex = 1;
            this.checkAllTreeButton.UseVisualStyleBackColor = true;
            this.checkAllTreeButton.Click += new System.EventHandler(this.checkAllTreeButton_Click);
            // 
            // playlistTree
            // 
            this.playlistTree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(222)))), ((int)(((byte)(231)))));
            this.playlistTree.CheckBoxes = true;
            this.playlistTree.ContextMenuStrip = this.treeContextMenu;
            this.playlistTree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.playlistTree.ImageIndex = 4;
            this.playlistTree.ImageList = this.itunesImageList;
            this.playlistTree.ItemHeight = 18;
            this.playlistTree.Location = new System.Drawing.Point(22, 25);
            this.playlistTree.Name = "playlistTree";
            this.playlistTree.SelectedImageIndex = 0;
            this.playlistTree.ShowLines = false;
            this.playlistTree.ShowRootLines = false;
            this.playlistTree.Size = new System.Drawing.Size(388, 322);
            this.playlistTree.TabIndex = 0;
            this.playlistTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.playlistTree_AfterCheck);
            this.playlistTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.playlistTree_NodeMouseClick);
            // 
            // treeContextMenu
            // 
            this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deselectAllMenuItem});
            this.treeContextMenu.Name = "treeContextMenu";
            this.treeContextMenu.Size = new System.Drawing.Size(136, 26);
            this.treeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.treeContextMenu_Opening);
            // 
            // deselectAllMenuItem
            // 
            this.deselectAllMenuItem.Image = global::SqlMyTunesiTunes.Properties.Resources.Trash;
            this.deselectAllMenuItem.Name = "deselectAllMenuItem";
            this.deselectAllMenuItem.Size = new System.Drawing.Size(135, 22);
            this.deselectAllMenuItem.Text = "Deselect All";
            this.deselectAllMenuItem.Click += new System.EventHandler(this.deselectAllMenuItem_Click);
            // 
            // itunesImageList
            // 
            this.itunesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("itunesImageList.ImageStream")));
            this.itunesImageList.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(222)))), ((int)(((byte)(231)))));
            this.itunesImageList.Images.SetKeyName(0, "itunesapps.png");
            this.itunesImageList.Images.SetKeyName(1, "itunesaudiobooks.png");
            this.itunesImageList.Images.SetKeyName(2, "itunesdj.png");
            this.itunesImageList.Images.SetKeyName(3, "itunesfilms.png");
            this.itunesImageList.Images.SetKeyName(4, "itunesfolder.png");
            this.itunesImageList.Images.SetKeyName(5, "itunesforu.png");
            this.itunesImageList.Images.SetKeyName(6, "itunesgenius.png");
            this.itunesImageList.Images.SetKeyName(7, "ituneshomeshare.png");
            this.itunesImageList.Images.SetKeyName(8, "itunesmixes.png");
            this.itunesImageList.Images.SetKeyName(9, "itunesmusic.png");
            this.itunesImageList.Images.SetKeyName(10, "itunesplaylist.png");
            this.itunesImageList.Images.SetKeyName(11, "itunespodcast.png");
            this.itunesImageList.Images.SetKeyName(12, "itunespurchased.png");
            this.itunesImageList.Images.SetKeyName(13, "itunesradio.png");
            this.itunesImageList.Images.SetKeyName(14, "itunesringtones.png");
            this.itunesImageList.Images.SetKeyName(15, "itunessmart.png");
            this.itunesImageList.Images.SetKeyName(16, "itunesstore.png");
            this.itunesImageList.Images.SetKeyName(17, "itunestv.png");
            // 
            // pngImageList
            // 
            this.pngImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("pngImageList.ImageStream")));
            this.pngImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.pngImageList.Images.SetKeyName(0, "No.png");
            // 
            // fieldsGroup
            // 
            this.fieldsGroup.Controls.Add(this.fieldsView);
            this.fieldsGroup.Controls.Add(this.fieldsOptPanel);
            this.fieldsGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fieldsGroup.Location = new System.Drawing.Point(18, 189);
            this.fieldsGroup.Name = "fieldsGroup";
            this.fieldsGroup.Size = new System.Drawing.Size(265, 501);
            this.fieldsGroup.TabIndex = 6;
            this.fieldsGroup.TabStop = false;
            this.fieldsGroup.Text = "Fields";
            // 
            // fieldsView
            // 
            this.fieldsView.AutoArrange = false;
            this.fieldsView.BackColor = System.Drawing.SystemColors.Window;
            this.fieldsView.CheckBoxes = true;
            this.fieldsView.ContextMenuStrip = this.fieldMenuStrip;
            this.fieldsView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fieldnameCol});
            this.fieldsView.FullRowSelect = true;
            this.fieldsView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.fieldsView.Location = new System.Drawing.Point(20, 25);
            this.fieldsView.MultiSelect = false;
            this.fieldsView.Name = "fieldsView";
            this.fieldsView.Size = new System.Drawing.Size(226, 423);
            this.fieldsView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.fieldsView.TabIndex = 0;
            this.fieldsView.UseCompatibleStateImageBehavior = false;
            this.fieldsView.View = System.Windows.Forms.View.Details;
            this.fieldsView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.fieldsView_ItemChecked);
            // 
            // fieldnameCol
            // 
            this.fieldnameCol.Text = "Fieldname";
            this.fieldnameCol.Width = 200;
            // 
            // fieldsOptPanel
            // 
            this.fieldsOptPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fieldsOptPanel.Controls.Add(this.uncheckAllFieldsButton);
            this.fieldsOptPanel.Controls.Add(this.checkAllFieldsButton);
            this.fieldsOptPanel.Location = new System.Drawing.Point(198, 457);
            this.fieldsOptPanel.Name = "fieldsOptPanel";
            this.fieldsOptPanel.Size = new System.Drawing.Size(48, 25);
            this.fieldsOptPanel.TabIndex = 8;
            // 
            // uncheckAllFieldsButton
            // 
            this.uncheckAllFieldsButton.FlatAppearance.BorderSize = 0;
            this.uncheckAllFieldsButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.uncheckAllFieldsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.uncheckAllFieldsButton.ImageIndex = 1;
            this.uncheckAllFieldsButton.ImageList = this.checkImageList;
            this.uncheckAllFieldsButton.Location = new System.Drawing.Point(22, 0);
            this.uncheckAllFieldsButton.Name = "uncheckAllFieldsButton";
            this.uncheckAllFieldsButton.Size = new System.Drawing.Size(22, 22);
            this.uncheckAllFieldsButton.TabIndex = 2;
            this.uncheckAllFieldsButton.UseVisualStyleBackColor = true;
            this.uncheckAllFieldsButton.Click += new System.EventHandler(this.uncheckAllFieldsButton_Click);
            // 
            // checkAllFieldsButton
            // 
            this.checkAllFieldsButton.FlatAppearance.BorderSize = 0;
            this.checkAllFieldsButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.checkAllFieldsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkAllFieldsButton.ImageIndex = 0;
            this.checkAllFieldsButton.ImageList = this.checkImageList;
            this.checkAllFieldsButton.Location = new System.Drawing.Point(0, 0);
            this.checkAllFieldsButton.Name = "checkAllFieldsButton";
            this.checkAllFieldsButton.Size = new System.Drawing.Size(22, 22);
            this.checkAllFieldsButton.TabIndex = 1;
            this.checkAllFieldsButton.UseVisualStyleBackColor = true;
            this.checkAllFieldsButton.Click += new System.EventHandler(this.checkAllFieldsButton_Click);
            // 
            // actionsTree
            // 
            this.actionsTree.CheckBoxes = true;
            this.actionsTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.actionsTree.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionsTree.ImageIndex = 0;
            this.actionsTree.ImageList = this.actionsImageList;
            this.actionsTree.Indent = 19;
            this.actionsTree.ItemHeight = 18;
            this.actionsTree.LabelEdit = true;
            this.actionsTree.Location = new System.Drawing.Point(22, 25);
            this.actionsTree.Name = "actionsTree";
            this.actionsTree.SelectedImageIndex = 0;
            this.actionsTree.ShowLines = false;
            this.actionsTree.Size = new System.Drawing.Size(322, 142);
            this.actionsTree.TabIndex = 0;
            this.actionsTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.actionsTree_AfterCheck);
            this.actionsTree.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.actionsTree_DrawNode);
            this.actionsTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.actionsTree_AfterLabelEdit);
            this.actionsTree.DoubleClick += new System.EventHandler(this.actionsTree_DoubleClick);
            this.actionsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.actionsTree_AfterSelect);
            this.actionsTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.actionsTree_KeyUp);
            this.actionsTree.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.actionsTree_BeforeLabelEdit);
            // 
            // actionsImageList
            // 
            this.actionsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("actionsImageList.ImageStream")));
            this.actionsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.actionsImageList.Images.SetKeyName(0, "Repair.png");
            this.actionsImageList.Images.SetKeyName(1, "Anchor.png");
            this.actionsImageList.Images.SetKeyName(2, "Load.png");
            this.actionsImageList.Images.SetKeyName(3, "Play.png");
            this.actionsImageList.Images.SetKeyName(4, "Save.png");
            this.actionsImageList.Images.SetKeyName(5, "Script.png");
            // 
            // fieldMenuStrip
            // 
            this.fieldMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fieldTypeComboBox,
            this.toolStripSeparator1,
            this.allowNullsMenuItem,
            this.toolStripSeparator2,
            this.closeMenuItem});
            this.fieldMenuStrip.Name = "fieldMenuStrip";
            this.fieldMenuStrip.Size = new System.Drawing.Size(182, 87);
            this.fieldMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.fieldMenuStrip_Opening);
            // 
            // fieldTypeComboBox
            // 
            this.fieldTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldTypeComboBox.Items.AddRange(new object[] {
            "VarChar",
            "Int",
            "Float",
            "Bit",
            "DateTime"});
            this.fieldTypeComboBox.Name = "fieldTypeComboBox";
            this.fieldTypeComboBox.Size = new System.Drawing.Size(121, 23);
            this.fieldTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.fieldTypeComboBox_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(178, 6);
            // 
            // allowNullsMenuItem
            // 
            this.allowNullsMenuItem.CheckOnClick = true;
            this.allowNullsMenuItem.Name = "allowNullsMenuItem";
            this.allowNullsMenuItem.Size = new System.Drawing.Size(181, 22);
            this.allowNullsMenuItem.Text = "Allow NULL values";
            this.allowNullsMenuItem.Click += new System.EventHandler(this.allowNullsMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(178, 6);
            // 
            // closeMenuItem
            // 
            this.closeMenuItem.Image = global::SqlMyTunesiTunes.Properties.Resources.Exit;
            this.closeMenuItem.Name = "closeMenuItem";
            this.closeMenuItem.Size = new System.Drawing.Size(181, 22);
            this.closeMenuItem.Text = "Close";
            this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
            // 
            // sourceGroup
            // 
            this.sourceGroup.Controls.Add(this.refreshSourcesButton);
            this.sourceGroup.Controls.Add(this.exportCheck);
            this.sourceGroup.Controls.Add(this.sourceCombo);
            this.sourceGroup.Controls.Add(this.sqlConfigButton);
            this.sourceGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sourceGroup.Location = new System.Drawing.Point(18, 89);
            this.sourceGroup.Name = "sourceGroup";
            this.sourceGroup.Size = new System.Drawing.Size(265, 88);
            this.sourceGroup.TabIndex = 5;
            this.sourceGroup.TabStop = false;
            this.sourceGroup.Text = "Source";
            // 
            // refreshSourcesButton
            // 
            this.refreshSourcesButton.ImageIndex = 0;
            this.refreshSourcesButton.ImageList = this.refreshImageList;
            this.refreshSourcesButton.Location = new System.Drawing.Point(221, 21);
            this.refreshSourcesButton.Name = "refreshSourcesButton";
            this.refreshSourcesButton.Size = new System.Drawing.Size(22, 23);
            this.refreshSourcesButton.TabIndex = 3;
            this.refreshSourcesButton.UseVisualStyleBackColor = true;
            this.refreshSourcesButton.Click += new System.EventHandler(this.refreshSourcesButton_Click);
            // 
            // exportCheck
            // 
            this.exportCheck.AutoSize = true;
            this.exportCheck.Location = new System.Drawing.Point(20, 55);
            this.exportCheck.Name = "exportCheck";
            this.exportCheck.Size = new System.Drawing.Size(113, 17);
            this.exportCheck.TabIndex = 1;
            this.exportCheck.Text = "Export this source";
            this.exportCheck.UseVisualStyleBackColor = true;
            this.exportCheck.CheckedChanged += new System.EventHandler(this.exportCheck_CheckedChanged);
            // 
            // sourceCombo
            // 
            this.sourceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sourceCombo.FormattingEnabled = true;
            this.sourceCombo.Location = new System.Drawing.Point(20, 22);
            this.sourceCombo.Name = "sourceCombo";
            this.sourceCombo.Size = new System.Drawing.Size(195, 21);
            this.sourceCombo.TabIndex = 0;
            this.sourceCombo.SelectedIndexChanged += new System.EventHandler(this.sourceCombo_SelectedIndexChanged);
            // 
            // sqlConfigButton
            // 
            this.sqlConfigButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Database;
            this.sqlConfigButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.sqlConfigButton.Location = new System.Drawing.Point(168, 50);
            this.sqlConfigButton.Name = "sqlConfigButton";
            this.sqlConfigButton.Size = new System.Drawing.Size(75, 25);
            this.sqlConfigButton.TabIndex = 2;
            this.sqlConfigButton.Text = "SQL";
            this.sqlConfigButton.UseVisualStyleBackColor = true;
            this.sqlConfigButton.Click += new System.EventHandler(this.sqlConfigButton_Click);
            // 
            // actionsGroup
            // 
            this.actionsGroup.Controls.Add(this.actionsTree);
            this.actionsGroup.Controls.Add(this.refreshDefaultsButton);
            this.actionsGroup.Controls.Add(this.runSpButton);
            this.actionsGroup.Controls.Add(this.addButton);
            this.actionsGroup.Controls.Add(this.deleteButton);
            this.actionsGroup.Controls.Add(this.upButton);
            this.actionsGroup.Controls.Add(this.downButton);
            this.actionsGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionsGroup.Location = new System.Drawing.Point(302, 503);
            this.actionsGroup.Name = "actionsGroup";
            this.actionsGroup.Size = new System.Drawing.Size(429, 187);
            this.actionsGroup.TabIndex = 9;
            this.actionsGroup.TabStop = false;
            this.actionsGroup.Text = "Actions";
            // 
            // refreshDefaultsButton
            // 
            this.refreshDefaultsButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Undo;
            this.refreshDefaultsButton.Location = new System.Drawing.Point(383, 55);
            this.refreshDefaultsButton.Name = "refreshDefaultsButton";
            this.refreshDefaultsButton.Size = new System.Drawing.Size(27, 28);
            this.refreshDefaultsButton.TabIndex = 4;
            this.refreshDefaultsButton.UseVisualStyleBackColor = true;
            this.refreshDefaultsButton.Click += new System.EventHandler(this.refreshDefaultsButton_Click);
            // 
            // runSpButton
            // 
            this.runSpButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Disaster;
            this.runSpButton.Location = new System.Drawing.Point(383, 24);
            this.runSpButton.Name = "runSpButton";
            this.runSpButton.Size = new System.Drawing.Size(27, 28);
            this.runSpButton.TabIndex = 2;
            this.runSpButton.UseVisualStyleBackColor = true;
            this.runSpButton.Click += new System.EventHandler(this.runSpButton_Click);
            // 
            // addButton
            // 
            this.addButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Script;
            this.addButton.Location = new System.Drawing.Point(353, 24);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(27, 28);
            this.addButton.TabIndex = 1;
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Erase;
            this.deleteButton.Location = new System.Drawing.Point(353, 55);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(27, 28);
            this.deleteButton.TabIndex = 3;
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // upButton
            // 
            this.upButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Up;
            this.upButton.Location = new System.Drawing.Point(353, 109);
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(27, 28);
            this.upButton.TabIndex = 5;
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // downButton
            // 
            this.downButton.Image = global::SqlMyTunesiTunes.Properties.Resources.Down;
            this.downButton.Location = new System.Drawing.Point(353, 140);
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(27, 28);
            this.downButton.TabIndex = 6;
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // openButton
            // 
            this.openButton.ImageIndex = 0;
            this.openButton.ImageList = this.logImageList;
            this.openButton.Location = new System.Drawing.Point(691, 53);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(40, 23);
            this.openButton.TabIndex = 4;
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // goButton
            // 
            this.goButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.goButton.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.goButton.ImageIndex = 0;
            this.goButton.ImageList = this.syncImageList;
            this.goButton.Location = new System.Drawing.Point(18, 31);
            this.goButton.Name = "goButton";
            this.goButton.Size = new System.Drawing.Size(98, 45);
            this.goButton.TabIndex = 1;
            this.goButton.Text = "Start";
            this.goButton.UseVisualStyleBackColor = true;
            this.goButton.Click += new System.EventHandler(this.goButton_Click);
            // 
            // evterixLabel
            // 
            this.evterixLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evterixLabel.Location = new System.Drawing.Point(615, 31);
            this.evterixLabel.Name = "evterixLabel";
            this.evterixLabel.Size = new System.Drawing.Size(116, 13);
            this.evterixLabel.TabIndex = 10;
            this.evterixLabel.TabStop = true;
            this.evterixLabel.Text = "www.musicsync.example";
            this.evterixLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.evterixLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.evterixLabel_LinkClicked);
            // 
            // itunesArrowImageList
            // 
            this.itunesArrowImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("itunesArrowImageList.ImageStream")));
            this.itunesArrowImageList.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(222)))), ((int)(((byte)(231)))));
            this.itunesArrowImageList.Images.SetKeyName(0, "itunesacross.png");
            this.itunesArrowImageList.Images.SetKeyName(1, "itunesdown.png");
            // 
            // SqlMyTunesiTunesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(748, 703);
            this.Controls.Add(this.sourceGroup);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.fieldsGroup);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.evterixLabel);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.goButton);
            this.Controls.Add(this.playlistGroup);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.actionsGroup);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(764, 741);
            this.Name = "SqlMyTunesiTunesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "SqlMyTunes";
            this.Shown += new System.EventHandler(this.SqlMyTunesiTunesForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SqlMyTunesiTunesForm_FormClosing);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.playlistGroup.ResumeLayout(false);
            this.playlistGroup.PerformLayout();
            this.treeOptPanel.ResumeLayout(false);
            this.treeContextMenu.ResumeLayout(false);
            this.fieldsGroup.ResumeLayout(false);
            this.fieldsOptPanel.ResumeLayout(false);
            this.fieldMenuStrip.ResumeLayout(false);
            this.sourceGroup.ResumeLayout(false);
            this.sourceGroup.PerformLayout();
            this.actionsGroup.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button goButton;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.Button openButton;
        private System.Windows.Forms.GroupBox playlistGroup;
        private System.Windows.Forms.TreeView playlistTree;
        private System.Windows.Forms.Button refreshTreeButton;
        private System.Windows.Forms.Button uncheckAllTreeButton;
        private System.Windows.Forms.Button checkAllTreeButton;
        private System.Windows.Forms.ImageList checkImageList;
        private System.Windows.Forms.ImageList refreshImageList;
        private System.Windows.Forms.ImageList syncImageList;
        private System.Windows.Forms.ImageList logImageList;
        private System.Windows.Forms.Panel treeOptPanel;
        private System.Windows.Forms.ContextMenuStrip treeContextMenu;
        private System.Windows.Forms.ToolStripMenuItem deselectAllMenuItem;
        private System.Windows.Forms.ImageList pngImageList;
        private System.Windows.Forms.GroupBox fieldsGroup;
        private System.Windows.Forms.Panel fieldsOptPanel;
        private System.Windows.Forms.Button uncheckAllFieldsButton;
        private System.Windows.Forms.Button checkAllFieldsButton;
        private System.Windows.Forms.ListView fieldsView;
        private System.Windows.Forms.ColumnHeader fieldnameCol;
        private System.Windows.Forms.GroupBox sourceGroup;
        private System.Windows.Forms.ComboBox sourceCombo;
        private System.Windows.Forms.ContextMenuStrip fieldMenuStrip;
        private System.Windows.Forms.ToolStripComboBox fieldTypeComboBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem allowNullsMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem closeMenuItem;
        private System.Windows.Forms.CheckBox syncSourceCheck;
        private System.Windows.Forms.CheckBox exportCheck;
        private System.Windows.Forms.GroupBox actionsGroup;
        private System.Windows.Forms.Button refreshDefaultsButton;
        private System.Windows.Forms.Button runSpButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Button sqlConfigButton;
        private System.Windows.Forms.LinkLabel evterixLabel;
        private System.Windows.Forms.Button refreshSourcesButton;
        private System.Windows.Forms.ImageList itunesImageList;
        private System.Windows.Forms.ImageList itunesArrowImageList;
        private System.Windows.Forms.TreeView actionsTree;
        private System.Windows.Forms.ImageList actionsImageList;
    }
}
