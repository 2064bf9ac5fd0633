using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace SqlMyTunesiTunes
{
    /// <summary>
    /// Shows the program's title, version, configuration and licence state, and sets the option
    /// flags of Settings.Options. The static members read the assembly's attributes and are used
    /// throughout the program.
    /// </summary>
    public partial class AboutBox : Form
    {
        private readonly Dictionary<CheckBox, UInt64> _optionChecks;

        /// <summary>
        /// running tells whether an export is under way when the box is opened; the options can't
        /// be changed then.
        /// </summary>
        public AboutBox(bool running)
        {
            InitializeComponent();

            this._optionChecks = new Dictionary<CheckBox, UInt64>
            {
                { this.logToClipboardCheck, App.LOGTOCLIPBOARD },
                { this.logTrackChangesCheck, App.LOGTRACKCHANGES },
                { this.logPlaylistsCreatedCheck, App.LOGPLAYLISTCREATED },
                { this.logPlaylistsDeletedCheck, App.LOGPLAYLISTDELETED },
                { this.minimizeiTunesCheck, App.MINIMIZEITUNES },
                { this.logTrackDeletesCheck, App.LOGTRACKDELETES },
                { this.syncIPodBeforeCheck, App.SYNCIPODBEFORE },
                { this.syncIPodAfterCheck, App.SYNCIPODAFTER },
                { this.refreshPodcastsCheck, App.REFRESHPODCASTS },
                { this.checkForUpdatesCheck, App.CHECKFORUPDATES }
            };
            foreach (KeyValuePair<CheckBox, UInt64> option in this._optionChecks)
            {
                option.Key.Checked = (Settings.Options & option.Value) != 0;
                option.Key.Enabled = !running;
            }

            this.Text = string.Format("About {0}", AssemblyTitle);
            this.titleLabel.Text = AssemblyTitle;
            this.versionLabel.Text = string.Format("Version {0}", AssemblyVersion);
            this.configurationLabel.Text = AssemblyConfiguration;
            this.licenseLabel.Text = (Settings.Registered ? string.Format("Registered to {0}", Settings.LicenseHolder) : "Unregistered");
        }

        /// <summary>
        /// Writes the ticked flags back into Settings.Options; its other bits stay as they were.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            foreach (KeyValuePair<CheckBox, UInt64> option in this._optionChecks)
            {
                Settings.Options = option.Key.Checked ? (Settings.Options | option.Value) : (Settings.Options & ~option.Value);
            }
        }

        #region Assembly attribute accessors

        public static string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                return (attributes.Length > 0) ? ((AssemblyTitleAttribute)attributes[0]).Title : string.Empty;
            }
        }

        public static string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static string AssemblyConfiguration
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
                return (attributes.Length > 0) ? ((AssemblyConfigurationAttribute)attributes[0]).Configuration : string.Empty;
            }
        }

        #endregion
    }
}
