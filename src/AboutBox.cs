using System;
using System.Reflection;
using System.Windows.Forms;

namespace SqlMyTunesiTunes
{
    /// <summary>
    /// Shows the program's title, version, configuration and licence state. The static members
    /// read the assembly's attributes and are used throughout the program.
    /// </summary>
    public partial class AboutBox : Form
    {
        /// <summary>
        /// running tells whether an export is under way when the box is opened.
        /// </summary>
        public AboutBox(bool running)
        {
            InitializeComponent();

            this.Text = string.Format("About {0}", AssemblyTitle);
            this.titleLabel.Text = AssemblyTitle;
            this.versionLabel.Text = string.Format("Version {0}", AssemblyVersion);
            this.configurationLabel.Text = AssemblyConfiguration;
            this.licenseLabel.Text = (Settings.Registered ? string.Format("Registered to {0}", Settings.LicenseHolder) : "Unregistered");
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
