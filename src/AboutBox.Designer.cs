namespace SqlMyTunesiTunes
{
    partial class AboutBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.configurationLabel = new System.Windows.Forms.Label();
            this.licenseLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.logToClipboardCheck = new System.Windows.Forms.CheckBox();
            this.logTrackChangesCheck = new System.Windows.Forms.CheckBox();
            this.logPlaylistsCreatedCheck = new System.Windows.Forms.CheckBox();
            this.logPlaylistsDeletedCheck = new System.Windows.Forms.CheckBox();
            this.minimizeiTunesCheck = new System.Windows.Forms.CheckBox();
            this.logTrackDeletesCheck = new System.Windows.Forms.CheckBox();
            this.syncIPodBeforeCheck = new System.Windows.Forms.CheckBox();
            this.syncIPodAfterCheck = new System.Windows.Forms.CheckBox();
            this.refreshPodcastsCheck = new System.Windows.Forms.CheckBox();
            this.checkForUpdatesCheck = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 12);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.TabIndex = 0;
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new System.Drawing.Point(12, 40);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.TabIndex = 1;
            // 
            // configurationLabel
            // 
            this.configurationLabel.AutoSize = true;
            this.configurationLabel.Location = new System.Drawing.Point(12, 60);
            this.configurationLabel.Name = "configurationLabel";
            this.configurationLabel.TabIndex = 2;
            // 
            // licenseLabel
            // 
            this.licenseLabel.AutoSize = true;
            this.licenseLabel.Location = new System.Drawing.Point(12, 80);
            this.licenseLabel.Name = "licenseLabel";
            this.licenseLabel.TabIndex = 3;
            // 
            // logToClipboardCheck
            // 
            this.logToClipboardCheck.AutoSize = true;
            this.logToClipboardCheck.Location = new System.Drawing.Point(12, 110);
            this.logToClipboardCheck.Name = "logToClipboardCheck";
            this.logToClipboardCheck.Size = new System.Drawing.Size(196, 17);
            this.logToClipboardCheck.TabIndex = 4;
            this.logToClipboardCheck.Text = "Copy the log to the clipboard";
            this.logToClipboardCheck.UseVisualStyleBackColor = true;
            // 
            // logTrackChangesCheck
            // 
            this.logTrackChangesCheck.AutoSize = true;
            this.logTrackChangesCheck.Location = new System.Drawing.Point(12, 132);
            this.logTrackChangesCheck.Name = "logTrackChangesCheck";
            this.logTrackChangesCheck.Size = new System.Drawing.Size(109, 17);
            this.logTrackChangesCheck.TabIndex = 5;
            this.logTrackChangesCheck.Text = "Log track changes";
            this.logTrackChangesCheck.UseVisualStyleBackColor = true;
            // 
            // logPlaylistsCreatedCheck
            // 
            this.logPlaylistsCreatedCheck.AutoSize = true;
            this.logPlaylistsCreatedCheck.Location = new System.Drawing.Point(12, 154);
            this.logPlaylistsCreatedCheck.Name = "logPlaylistsCreatedCheck";
            this.logPlaylistsCreatedCheck.Size = new System.Drawing.Size(127, 17);
            this.logPlaylistsCreatedCheck.TabIndex = 6;
            this.logPlaylistsCreatedCheck.Text = "Log playlists created";
            this.logPlaylistsCreatedCheck.UseVisualStyleBackColor = true;
            // 
            // logPlaylistsDeletedCheck
            // 
            this.logPlaylistsDeletedCheck.AutoSize = true;
            this.logPlaylistsDeletedCheck.Location = new System.Drawing.Point(12, 176);
            this.logPlaylistsDeletedCheck.Name = "logPlaylistsDeletedCheck";
            this.logPlaylistsDeletedCheck.Size = new System.Drawing.Size(127, 17);
            this.logPlaylistsDeletedCheck.TabIndex = 7;
            this.logPlaylistsDeletedCheck.Text = "Log playlists deleted";
            this.logPlaylistsDeletedCheck.UseVisualStyleBackColor = true;
            // 
            // minimizeiTunesCheck
            // 
            this.minimizeiTunesCheck.AutoSize = true;
            this.minimizeiTunesCheck.Location = new System.Drawing.Point(12, 198);
            this.minimizeiTunesCheck.Name = "minimizeiTunesCheck";
            this.minimizeiTunesCheck.Size = new System.Drawing.Size(100, 17);
            this.minimizeiTunesCheck.TabIndex = 8;
            this.minimizeiTunesCheck.Text = "Minimize iTunes";
            this.minimizeiTunesCheck.UseVisualStyleBackColor = true;
            // 
            // logTrackDeletesCheck
            // 
            this.logTrackDeletesCheck.AutoSize = true;
            this.logTrackDeletesCheck.Location = new System.Drawing.Point(12, 220);
            this.logTrackDeletesCheck.Name = "logTrackDeletesCheck";
            this.logTrackDeletesCheck.Size = new System.Drawing.Size(108, 17);
            this.logTrackDeletesCheck.TabIndex = 9;
            this.logTrackDeletesCheck.Text = "Log track deletes";
            this.logTrackDeletesCheck.UseVisualStyleBackColor = true;
            // 
            // syncIPodBeforeCheck
            // 
            this.syncIPodBeforeCheck.AutoSize = true;
            this.syncIPodBeforeCheck.Location = new System.Drawing.Point(12, 242);
            this.syncIPodBeforeCheck.Name = "syncIPodBeforeCheck";
            this.syncIPodBeforeCheck.Size = new System.Drawing.Size(163, 17);
            this.syncIPodBeforeCheck.TabIndex = 10;
            this.syncIPodBeforeCheck.Text = "Sync iPod before the export";
            this.syncIPodBeforeCheck.UseVisualStyleBackColor = true;
            // 
            // syncIPodAfterCheck
            // 
            this.syncIPodAfterCheck.AutoSize = true;
            this.syncIPodAfterCheck.Location = new System.Drawing.Point(12, 264);
            this.syncIPodAfterCheck.Name = "syncIPodAfterCheck";
            this.syncIPodAfterCheck.Size = new System.Drawing.Size(155, 17);
            this.syncIPodAfterCheck.TabIndex = 11;
            this.syncIPodAfterCheck.Text = "Sync iPod after the export";
            this.syncIPodAfterCheck.UseVisualStyleBackColor = true;
            // 
            // refreshPodcastsCheck
            // 
            this.refreshPodcastsCheck.AutoSize = true;
            this.refreshPodcastsCheck.Location = new System.Drawing.Point(12, 286);
            this.refreshPodcastsCheck.Name = "refreshPodcastsCheck";
            this.refreshPodcastsCheck.Size = new System.Drawing.Size(131, 17);
            this.refreshPodcastsCheck.TabIndex = 12;
            this.refreshPodcastsCheck.Text = "Refresh podcast feeds";
            this.refreshPodcastsCheck.UseVisualStyleBackColor = true;
            // 
            // checkForUpdatesCheck
            // 
            this.checkForUpdatesCheck.AutoSize = true;
            this.checkForUpdatesCheck.Location = new System.Drawing.Point(12, 308);
            this.checkForUpdatesCheck.Name = "checkForUpdatesCheck";
            this.checkForUpdatesCheck.Size = new System.Drawing.Size(111, 17);
            this.checkForUpdatesCheck.TabIndex = 13;
            this.checkForUpdatesCheck.Text = "Check for updates";
            this.checkForUpdatesCheck.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(207, 330);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 14;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // AboutBox
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(294, 365);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.configurationLabel);
            this.Controls.Add(this.licenseLabel);
            this.Controls.Add(this.logToClipboardCheck);
            this.Controls.Add(this.logTrackChangesCheck);
            this.Controls.Add(this.logPlaylistsCreatedCheck);
            this.Controls.Add(this.logPlaylistsDeletedCheck);
            this.Controls.Add(this.minimizeiTunesCheck);
            this.Controls.Add(this.logTrackDeletesCheck);
            this.Controls.Add(this.syncIPodBeforeCheck);
            this.Controls.Add(this.syncIPodAfterCheck);
            this.Controls.Add(this.refreshPodcastsCheck);
            this.Controls.Add(this.checkForUpdatesCheck);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Label configurationLabel;
        private System.Windows.Forms.Label licenseLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox logToClipboardCheck;
        private System.Windows.Forms.CheckBox logTrackChangesCheck;
        private System.Windows.Forms.CheckBox logPlaylistsCreatedCheck;
        private System.Windows.Forms.CheckBox logPlaylistsDeletedCheck;
        private System.Windows.Forms.CheckBox minimizeiTunesCheck;
        private System.Windows.Forms.CheckBox logTrackDeletesCheck;
        private System.Windows.Forms.CheckBox syncIPodBeforeCheck;
        private System.Windows.Forms.CheckBox syncIPodAfterCheck;
        private System.Windows.Forms.CheckBox refreshPodcastsCheck;
        private System.Windows.Forms.CheckBox checkForUpdatesCheck;
    }
}
