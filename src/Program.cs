/*
 * Parses command-line switches, gates startup on licensing and a 30-day trial, then runs the main
 * form. Switches are matched case-insensitively, and any unknown switch or /H shows the usage text
 * and exits. When this is a first run or no license key is stored, a timestamp kept encrypted in
 * the current user's registry decides whether the trial has expired. The registration dialog is
 * then shown, any entered key is tested and saved, and all automation switches are cleared.
 */
using System;
using System.Windows.Forms;
using System.Security.AccessControl;
using Microsoft.Win32;


namespace SqlMyTunesiTunes
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			bool bStartExport = false;
			bool bExitAfterExport = false;
			bool bRunMinimized = false;
			bool bExecAfterExport = false;
			bool bAllSwitchesValid = true;

			if(args != null)
			{
				string Uargs;
				string restOfArg;
				foreach(string arg in args)
				{
					Uargs = arg.ToUpper();
					switch(Uargs)
					{
						case "/STARTEXPORT":
							bStartExport = true;
							break;
						case "/EXITAFTEREXPORT":
							bExitAfterExport = true;
							break;
						case "/RUNMINIMIZED":
							bRunMinimized = true;
							break;
						case "/EXECAFTEREXPORT":
							bExecAfterExport = true;
							break;
						case "/H":
						case "/HELP":
							bAllSwitchesValid = false;
							break;
						default:
							if(Uargs.StartsWith("/SETTINGS:"))
							{
								// Substring(10) skips the ten characters of "/SETTINGS:". For
								// example, "/Settings:Work" gives "Work.settings", a path no
								// longer prefixed with the base directory. A blank name keeps the
								// default.
								restOfArg = arg.Substring(10).Trim();
								if(restOfArg != string.Empty)
									App.SETTINGSFILENAME = restOfArg + ".settings";
							}
							else
							{
								bAllSwitchesValid = false;
							}
							break;
					} 
				}
			}

			if(!bAllSwitchesValid)
			{
				MessageBox.Show("Usage:\n\nSqlMyTunesiTunes.exe [/StartExport] [/ExitAfterExport] [/RunMinimized] [/ExecAfterExport] [/Settings:\"xxx\"]\n\nWhere xxx is the settings file to use/create.", "SqlMyTunes for iTunes", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				return;
			}

			try
			{
				if(Settings.FirstRun || Settings.LicenseKey == string.Empty)
				{
					// Starts as true, so any failure in the registry block below, which is
					// swallowed, treats the trial as expired.
					bool expired = true;
					#region Trial period
					try
					{
						RegistryKey r = Registry.CurrentUser;
						RegistryKey k = r.OpenSubKey(@"Software\BELVATOR\{99F24DC7-2813-4CD9-916D-6325B5E138E5}", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
						// When the key is missing and this is not a first run, nothing is written
						// and expired stays true.
						if(k == null) // no key found
						{
							if(Settings.FirstRun) // write tdkey
							{
								// write now
								string value = DateTime.Now.ToString("yyyyssddHHMMmm");
								k = r.CreateSubKey(@"Software\BELVATOR\{99F24DC7-2813-4CD9-916D-6325B5E138E5}", RegistryKeyPermissionCheck.ReadWriteSubTree);
								if(k != null)
									k.SetValue(@"WVI", Encryption.Encrypt(value, Encryption.Decrypt(Encryption.Passes[0], Encryption.Pass)), RegistryValueKind.String);
							}
						}
						if(k != null) // key found
						{
							// read datetime
							string val = (string)k.GetValue("WVI", string.Empty);
							DateTime dt = DateTime.ParseExact(Encryption.Decrypt(val, Encryption.Decrypt(Encryption.Passes[0], Encryption.Pass)),
								"yyyyssddHHMMmm", null);
							// Strictly more than 30 days counts as expired. For example, a
							// timestamp 31 days old expires, while one exactly 30.0 days old does
							// not.
							expired = (DateTime.Now - dt).TotalDays > 30;
						}
					}
					catch
					{
						// NOTHING
					}
					#endregion Trial period

					FirstRunForm fr = new FirstRunForm(expired);
					fr.ShowDialog();
					
					// Closing the dialog without pressing its button leaves ClickedContinue false,
					// so the app exits.
					if(!fr.ClickedContinue)
						return;
					
					// An empty key skips validation, so a trial user carries on unregistered.
					if(fr.LicenseKey != string.Empty)
					{
						if(Settings.TestLicense(fr.LicenseName, fr.LicenseKey))
						{
							Settings.LicenseKey = fr.LicenseKey;
							Settings.LicenseHolder = fr.LicenseName;
							Settings.Registered = true;
						}
						else
						{
							Settings.LicenseKey = string.Empty;
							Settings.LicenseHolder = string.Empty;
							Settings.Registered = false;
							MessageBox.Show("Sorry, your license could not be validated.", "SqlMyTunes for iTunes", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					// Clearing these means a run that showed the dialog never starts, exports or
					// minimizes automatically.
					bStartExport = false;
					bExitAfterExport = false;
					bExecAfterExport = false;
					bRunMinimized = false;
					// An expired trial with no valid license ends here, after the dialog.
					if(expired && !Settings.Registered)
					{
						return;
					}
				}
			}
			catch
			{
				// Any exception from reading or writing Settings, or from the dialog, ends the
				// program here.
				MessageBox.Show("Problem reading settings, exiting...", "SqlMyTunes for iTunes", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			SqlMyTunesiTunesForm frm = new SqlMyTunesiTunesForm(bStartExport, bExitAfterExport, bExecAfterExport);
			if(bRunMinimized) 
				frm.WindowState = FormWindowState.Minimized;

			Application.Run(frm);
		}
	}
}
