/*
 * Edits the SQL connection settings of one iTunes source. SetControls binds the form to a source
 * and fills the controls. After that, each control's change handler writes directly into
 * Settings.SqlConfigurations under that source's ID, so there is no separate save step. The Test
 * button builds a worker from the current control values and shows the result in the read-only
 * text box. When the user closes the form it is hidden, not disposed, so the same instance can be
 * shown again.
 */
using System;
using System.Windows.Forms;

namespace SqlMyTunesiTunes
{
    public partial class SqlConfigurationForm : Form
    {
    	/// <summary>
    	/// The handlers use this source's ID to index the settings, so SetControls must set it
    	/// before any control value changes.
    	/// </summary>
    	private iTunesSource _src;
        
        public SqlConfigurationForm()
        {
            InitializeComponent();

            winAuthCheck.Tag = "Use windows authentication to create an authorized SQL connection";
            App.SetToolTip(winAuthCheck, true);
            sqlTypeCombo.Tag = "A list of supported SQL profiles";
            App.SetToolTip(sqlTypeCombo, true);
        }

        public void EnableControls(bool enable)
        {
            connGroup.Enabled = enable;
            sqlTypeCombo.Enabled = enable;
            serverBox.Enabled = enable;
            dbBox.Enabled = enable;
            // While Windows authentication is checked, the user ID and password boxes stay
            // disabled even when enable is true.
            uidBox.Enabled = winAuthCheck.Checked ? false : enable;
            pwdBox.Enabled = winAuthCheck.Checked ? false : enable;
            winAuthCheck.Enabled = enable;
            testButton.Enabled = enable;
            connText.Enabled = enable;
            sqlTypeCombo.Refresh(); //redrawing needs help
        }

        public void SetControls(iTunesSource src, SqlTypeEnum sqlType, string server, string db, string uid, string pwd, bool winAuth)
        {
        	// Assigned first because the control assignments below raise change handlers that
        	// index Settings by _src.ID.
        	_src = src;
            Text = string.Format("SQL Configuration for \"{0}\"", src.Name);
            // Any other enum value leaves the combo selection as it was.
            switch (sqlType)
            {
                case SqlTypeEnum.MicrosoftSqlServer:
                    sqlTypeCombo.SelectedIndex = 0;
                    break;
                case SqlTypeEnum.MicrosoftSqlExpress:
                    sqlTypeCombo.SelectedIndex = 1;
                    break;
            }
            sqlTypeCombo.Refresh(); //redrawing needs help

            serverBox.Text = server;
            dbBox.Text = db;
            uidBox.Text = uid;
            pwdBox.Text = pwd;
            winAuthCheck.Checked = winAuth;

            // Set here because CheckedChanged does not fire when winAuth already equals the
            // checked state.
            uidBox.Enabled = !winAuth;
            pwdBox.Enabled = !winAuth;
        }

        private void SqlConfigurationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // this is to prevent the form from being disposed by the user
            if (e.CloseReason == CloseReason.UserClosing) //user only
            {
                // Hiding the form and cancelling the close keeps the instance alive. Closes with
                // any other CloseReason go ahead normally.
                Visible = false;
                e.Cancel = true;
            }
        }

        private void sqlTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 maps to Express. Index 0, and any other index such as -1 when nothing is
            // selected, maps to SqlServer.
            switch (sqlTypeCombo.SelectedIndex)
            {
                case 1:
                    Settings.SqlConfigurations[_src.ID].Type = SqlTypeEnum.MicrosoftSqlExpress;
                    break;
                case 0:
                default:
                    Settings.SqlConfigurations[_src.ID].Type = SqlTypeEnum.MicrosoftSqlServer;
                    break;
            }
        }

        private void winAuthCheck_CheckedChanged(object sender, EventArgs e)
        {
            Settings.SqlConfigurations[_src.ID].UseWindowsAuthentication = winAuthCheck.Checked;
            uidBox.Enabled = !winAuthCheck.Checked;
            pwdBox.Enabled = !winAuthCheck.Checked;
        }

        private void serverBox_TextChanged(object sender, EventArgs e)
        {
            Settings.SqlConfigurations[_src.ID].Server = serverBox.Text;
        }

        private void dbBox_TextChanged(object sender, EventArgs e)
        {
            Settings.SqlConfigurations[_src.ID].Database = dbBox.Text;
        }

        private void uidBox_TextChanged(object sender, EventArgs e)
        {
            Settings.SqlConfigurations[_src.ID].UserID = uidBox.Text;
        }

        private void pwdBox_TextChanged(object sender, EventArgs e)
        {
            Settings.SqlConfigurations[_src.ID].Password = pwdBox.Text;
        }

        private void testButton_Click(object sender, EventArgs e)
        {
            // The test runs on the UI thread, so the button is disabled and Refresh is called to
            // paint the waiting message before the call blocks.
            testButton.Enabled = false;
            connText.Text = "Testing, please wait...";
            connText.Refresh();

            try
            {
                // Both profiles are tested with the same MicrosoftSqlServerWorker. Any other index
                // does nothing and leaves the waiting message in place.
                switch (sqlTypeCombo.SelectedIndex)
                {
                    case 0:
                    case 1:
                        // The worker gets a new source with ID 0 named TEST, plus the values
                        // currently typed in the controls, not the saved settings.
                        var src = new iTunesSource();
                        src.ID = 0;
                        src.Name = "TEST";
                        using (MicrosoftSqlServerWorker worker = new MicrosoftSqlServerWorker(src, serverBox.Text, dbBox.Text, uidBox.Text, pwdBox.Text, winAuthCheck.Checked))
                        {
                            worker.TestConnection();
                            connText.Text = "Successful.";
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                // Any exception's message is shown. The button is re-enabled on both the success
                // path and the failure path.
                connText.Text = @"Unsuccessful. " + exc.Message;
            }
            testButton.Enabled = true;
        }

        private void connText_Enter(object sender, EventArgs e)
        {
            // Sending focus to the button keeps the caret out of the read-only result box.
            testButton.Focus();
        }
    }
}
