/*
 * Shows the registration dialog and reports its outcome through public fields, which the caller
 * reads after ShowDialog returns. In trial mode, a background thread counts down and sends each
 * button update through UpdateButton. That handler marshals the update to the UI thread with
 * Invoke and InvokeUpdateButton, and Continue stays disabled until the countdown ends. In expired
 * mode, the button starts enabled and ValidateText switches its label between Exit and Continue.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace SqlMyTunesiTunes
{
	public partial class FirstRunForm : Form
	{
		Thread _thread;
		bool _expired;
		public bool ClickedContinue;
		public string LicenseKey = string.Empty;
		public string LicenseName = string.Empty;

		public FirstRunForm(bool expired)
		{
			this.InitializeComponent();
			_expired = expired;
			if(_expired)
			{
				this.registerLabel1.Text = "Your 30-day trial has expired.";
				this.registerLabel2.Text = "To continue, please register.";
				this.continueButton.Text = "Exit";
				this.continueButton.Enabled = true;
			}
			else
			{
				this.continueButton.Enabled = false;
				// Both handlers are wired before the thread starts, so the first countdown tick
				// never finds a null event.
				this.InvokeUpdateButton += new ContinueButtonHandler(this.FirstRunForm_InvokeUpdateButton);
				this.UpdateButton += new ContinueButtonHandler(this.FirstRunForm_UpdateButton);
				_thread = new Thread(new ThreadStart(DoContinueButton));
				_thread.Start();
			}
		}

		#region Delegates
		protected delegate void ContinueButtonHandler(bool enable, string text);

		protected event ContinueButtonHandler UpdateButton;
		/// <summary>
		/// Runs on the UI thread. It is subscribed to InvokeUpdateButton, and Refresh repaints the
		/// button at once.
		/// </summary>
		private void FirstRunForm_InvokeUpdateButton(bool enable, string text)
		{
			this.continueButton.Text = text;
			this.continueButton.Enabled = enable;
			this.continueButton.Refresh();
		}

		protected event ContinueButtonHandler InvokeUpdateButton;
		/// <summary>
		/// Runs on the countdown thread. It is subscribed to UpdateButton, and Invoke blocks until
		/// the UI thread has run InvokeUpdateButton.
		/// </summary>
		private void FirstRunForm_UpdateButton(bool enable, string text)
		{
			this.Invoke(this.InvokeUpdateButton, new object[] { enable, text });
		}
		#endregion Delegates

		#region Form events
		private void buyButton_Click(object sender, EventArgs e)
		{
			try
			{
				Process.Start("http://www.evterix.co.uk/sqlmytunesitunes.html");
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, AboutBox.AssemblyTitle);
			}
		}

		/// <summary>
		/// ClickedContinue is set whether the button reads Continue or Exit. The caller decides
		/// what to do by checking the key and whether the trial has expired.
		/// </summary>
		private void continueButton_Click(object sender, EventArgs e)
		{
			this.ClickedContinue = true;
			this.LicenseKey = this.keyBox.Text.Trim();
			this.LicenseName = this.nameBox.Text.Trim();
			this.Close();
		}
		#endregion Form events

		#region Helper
		private void DoContinueButton()
		{
			// Counts from 5 down to 0 inclusive: six one-second ticks showing "Continue (5)"
			// through "Continue (0)". Only after that is the button enabled.
			for(int i = 5; i >= 0; i--)
			{
				Thread.Sleep(1000);
				this.UpdateButton.Invoke(false, string.Format("Continue ({0})", i));
			}
			this.UpdateButton.Invoke(true, "Continue");
		}
		#endregion Helper

		/// <summary>
		/// In expired mode no thread is started, so _thread is null and nothing is aborted.
		/// </summary>
		private void FirstRunForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(_thread != null)
				_thread.Abort();
		}

		private void nameBox_TextChanged(object sender, EventArgs e)
		{
			this.ValidateText();
		}

		private void keyBox_TextChanged(object sender, EventArgs e)
		{
			this.ValidateText();
		}

		private void ValidateText()
		{
			// In trial mode the countdown owns the button text, so it is left alone here.
			if(!_expired) return;
			// Both boxes need non-blank text. For example, a name with an empty key still shows
			// Exit.
			if(nameBox.Text.Trim() != string.Empty && keyBox.Text.Trim() != string.Empty)
				continueButton.Text = "Continue";
			else
				continueButton.Text = "Exit";
		}
	}
}
