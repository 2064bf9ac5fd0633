/*
 * Keeps the program's configuration in static fields on one class. The static constructor fills
 * them from an XML file the first time any member is touched, and Save writes them back only when
 * called. Loading reads the root attributes, the global settings, and for each source its database
 * connection, fields, playlists and actions. When the update-check bit is set in Options, loading
 * may also make a blocking web request for newer version data at most once a week. The five
 * per-source dictionaries share source-ID keys, and Save walks SourceOptions to reach them, so
 * code adding a source must fill all five.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace SqlMyTunesiTunes
{
    /// <summary>
    /// Every member is static, so the whole configuration is one process-wide instance that every
    /// caller reads and changes directly.
    /// </summary>
    internal static class Settings
    {
        #region Fields

        /// <summary>
        /// The static constructor reads this path and Save overwrites it. A relative value resolves
        /// against the process's current directory at the moment of each access.
        /// </summary>
        private static string Filename = App.SETTINGSFILENAME;

        /// <summary>
        /// Stays true only when no settings file existed at load. It turns false as soon as the
        /// file opens, even if later parsing fails and most values keep their defaults.
        /// </summary>
        public static bool FirstRun = true;

        /// <summary>
        /// Time of the last remote version check, saved and read back with the pattern
        /// yyyyMMddHHmmss. It is private, so only the constructor and Save touch it.
        /// </summary>
        private static DateTime LastEvterixUpdate = DateTime.MinValue;
        /// <summary>
        /// Window size read from the file. 0 means nothing was recorded, and it is also what
        /// Int32.TryParse leaves on text that is not a number. Save writes its own parameters, not
        /// these fields.
        /// </summary>
        public static int MainWindowHeight = 0;
        public static int MainWindowWidth = 0;

        /// <summary>
        /// If TestLicense rejects the pair read from the file, LicenseKey and LicenseHolder are
        /// both reset to empty and Registered is set to false.
        /// </summary>
        public static string LicenseKey = string.Empty;
        public static bool Registered = false;
        public static string LicenseHolder = string.Empty;
        /// <summary>
        /// Global bit flags, stored as hexadecimal text in the Options element and tested with
        /// bitwise AND against App constants such as CHECKFORUPDATES. The initial value stays when
        /// no file exists or loading stops before the Options element is parsed.
        /// </summary>
        public static UInt64 Options = 46;
        /// <summary>
        /// This value and the four below are replaced only when their element exists in the file.
        /// Otherwise the initial value shown here stays.
        /// </summary>
        public static int WaitTillSyncIPodBeforeExport = 5000;
        public static int WaitTillRefreshPodcastFeeds = 5000;
        public static int WaitAfterRefreshPodcastFeeds = 0;
        public static int PodcastRefreshIterations = 1;
        public static int WaitBetweenPodcastRefreshIterations = 30000;
        /// <summary>
        /// Per-source flags keyed by source ID, read and written as hex. Its key set decides which
        /// sources are saved. A key here that is missing from SqlConfigurations, Fields, Playlists
        /// or Actions makes Save throw and stop.
        /// </summary>
        public static Dictionary<long, UInt64> SourceOptions = new Dictionary<long, UInt64>();

        /// <summary>
        /// Connection settings per source. Passwords are held decrypted in memory and are encrypted
        /// only when Save writes them.
        /// </summary>
        public static Dictionary<long, SqlConfiguration> SqlConfigurations = new Dictionary<long, SqlConfiguration>();
        /// <summary>
        /// Field choices per source. The inner key is the field's display name, which is also the
        /// element text in the file, so names must be unique within a source.
        /// </summary>
        public static Dictionary<long, Dictionary<string, FieldItem>> Fields = new Dictionary<long, Dictionary<string, FieldItem>>();
        /// <summary>
        /// Playlist choices per source. The inner key is the playlist ID, which is written to the
        /// file as hexadecimal text.
        /// </summary>
        public static Dictionary<long, Dictionary<long, PlaylistItem>> Playlists = new Dictionary<long, Dictionary<long, PlaylistItem>>();
        /// <summary>
        /// Ordered action lists per source. Unlike the dictionaries, a list keeps repeats, and file
        /// order is preserved on both read and write.
        /// </summary>
        public static Dictionary<long, List<ActionItem>> Actions = new Dictionary<long, List<ActionItem>>();

        /// <summary>
        /// Filled from the ExecuteAfterExport element and written back to it. The field and element
        /// names differ, so a rename must change both places.
        /// </summary>
        public static string ExecuteAfterSync = string.Empty;
        public static string ExecuteArguments = string.Empty;

        #region Version stuff

        /// <summary>
        /// Versions are compared as integers: the dots are removed and the digits right-padded with
        /// zeros to four places. Text 1.2.5 becomes "125", then 1250; text 1.3 becomes 1300.
        /// CurrentVersion is set only when a settings file was found, so on a first run both stay
        /// 0.
        /// </summary>
        public static int CurrentVersion = 0;
        public static int LatestVersion = 0;
        /// <summary>
        /// Change notes from the remote feed, keyed by the packed version number. A version that
        /// appears with no Type attribute still gets an empty list.
        /// </summary>
        public static Dictionary<int, List<VersionChange>> VersionChanges = new Dictionary<int, List<VersionChange>>();

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before the first use of any Settings member. A single try with an empty catch
        /// wraps all loading, so the first exception ends the load: fields already assigned keep
        /// their values and the rest keep their defaults. For example, a root with no Version
        /// attribute throws at the first Int32.Parse, leaving every default except FirstRun.
        /// </summary>
        static Settings()
        {
            #region Parse options

            // Nothing is reported on failure. The file is either fully read, read up to the
            // failing element, or skipped when absent.
            try
            {
                // Read the settings
                if (File.Exists(Filename))
                {
                    // FileShare.ReadWrite lets the file open here even while another handle has it
                    // open for writing.
                    using (FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // Set before any parsing, so a file that exists but fails to parse still
                        // counts as not the first run.
                        FirstRun = false;

                        // Read the XML
                        XmlDocument xml = new XmlDocument();
                        // With no resolver, the parser does not fetch external DTDs or entities
                        // named in the document, so loading needs only the local file.
                        xml.XmlResolver = null;
                        xml.Load(stream);

                        // Base
                        XmlElement xmlSqlMyTunesiTunes = xml["SqlMyTunesiTunes"];
                        // The root element and its Version attribute are required. If the root is
                        // not named SqlMyTunesiTunes, xmlSqlMyTunesiTunes is null and the load
                        // ends here. The packed value is used only in the backward-compatibility
                        // test below.
                        int settingVersion = Int32.Parse(xmlSqlMyTunesiTunes.Attributes["Version"].InnerText.Replace(".", string.Empty).PadRight(4, '0'));

                        // Each optional root attribute is read only when present, so files without
                        // it keep the default.
                        XmlAttribute xmlSqlMyTunesiTunesAttribute = xmlSqlMyTunesiTunes.Attributes["License"];
                        if (xmlSqlMyTunesiTunesAttribute != null)
                        {
                            LicenseKey = xmlSqlMyTunesiTunesAttribute.InnerText;
                        }

                        xmlSqlMyTunesiTunesAttribute = xmlSqlMyTunesiTunes.Attributes["Owner"];
                        if (xmlSqlMyTunesiTunesAttribute != null)
                        {
                            LicenseHolder = xmlSqlMyTunesiTunesAttribute.InnerText;
                        }

                        xmlSqlMyTunesiTunesAttribute = xmlSqlMyTunesiTunes.Attributes["MainWindowHeight"];
                        if (xmlSqlMyTunesiTunesAttribute != null)
                        {
                            // TryParse writes 0 to the field when the text is not a number, so a
                            // bad value resets the size instead of keeping an earlier one.
                            Int32.TryParse(xmlSqlMyTunesiTunesAttribute.InnerText, out MainWindowHeight);
                        }

                        xmlSqlMyTunesiTunesAttribute = xmlSqlMyTunesiTunes.Attributes["MainWindowWidth"];
                        if (xmlSqlMyTunesiTunesAttribute != null)
                        {
                            Int32.TryParse(xmlSqlMyTunesiTunesAttribute.InnerText, out MainWindowWidth);
                        }

                        // The pair is tested only after both attributes are read. A rejected pair
                        // is wiped, so the next Save writes empty License and Owner attributes.
                        if (!TestLicense(LicenseHolder, LicenseKey))
                        {
                            LicenseKey = string.Empty;
                            LicenseHolder = string.Empty;
                            Settings.Registered = false;
                        }
                        else
                        {
                            // Registered is true only when TestLicense accepted the exact pair
                            // from the file.
                            Settings.Registered = true;
                        }

                        // Settings
                        XmlElement xmlSettings = xmlSqlMyTunesiTunes["Settings"];

                        // Required element. AllowHexSpecifier takes bare hex digits with no 0x
                        // prefix and no surrounding white space, so "1FF" gives 511, the form Save
                        // writes with ToString("X"). A missing element throws here and stops the
                        // load.
                        Options = UInt64.Parse(xmlSettings["Options"].InnerText, NumberStyles.AllowHexSpecifier);

                        // CurrentVersion comes from the running assembly, not the file.
                        // LatestVersion starts equal to it and is replaced only by the stored or
                        // fetched value below.
                        CurrentVersion = Int32.Parse(AboutBox.AssemblyVersion.Replace(".", string.Empty).PadRight(4, '0'));
                        LatestVersion = CurrentVersion;

                        // Backward compatibility
                        if (settingVersion < 1250)
                        {
                            // Files saved by builds that pack below 1250 get the update-check bit
                            // forced on. The check below then runs for them even if their stored
                            // flags had it off.
                            Options = Options | App.CHECKFORUPDATES;
                        }

                        // Get latest version
                        if ((Options & App.CHECKFORUPDATES) > 0)
                        {
                            // The stored LatestVersion is read only when update checks are
                            // enabled, in its own try, so a bad number is ignored and the assembly
                            // version stays.
                            try
                            {
                                // The element is optional. When it is absent, LatestVersion stays
                                // equal to CurrentVersion unless the feed below sets it.
                                XmlElement xmlLatestVersion = xmlSettings["LatestVersion"];
                                if (xmlLatestVersion != null)
                                {
                                    LatestVersion = Int32.Parse(xmlLatestVersion.InnerText);
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                XmlElement xmlLastEvterixUpdate = xmlSettings["LastEvterixUpdate"];
                                if (xmlLastEvterixUpdate != null)
                                {
                                    // The inner try keeps a bad timestamp from skipping the fetch.
                                    // LastEvterixUpdate stays at MinValue, so the seven-day test
                                    // below passes.
                                    try
                                    {
                                        LastEvterixUpdate = DateTime.ParseExact(xmlLastEvterixUpdate.InnerText, "yyyyMMddHHmmss", null);
                                    }
                                    catch { }
                                }

                                // The check runs when at least 7 days have passed. Because
                                // LastEvterixUpdate starts at MinValue, the first run with bit
                                // 512 set always checks.
                                if ((DateTime.Now - LastEvterixUpdate).TotalDays >= 7)
                                {
                                    // The timestamp moves forward before the request, so a failed
                                    // request still counts as a check. Once Save writes the new
                                    // time, the next attempt waits another seven days.
                                    LastEvterixUpdate = DateTime.Now;

                                    Uri URL = new Uri(App.UPDATESURL);

                                    // GetResponse blocks, so the first code that touches Settings
                                    // waits on this request inside the static constructor. Any
                                    // network or parse error lands in the catch below and cuts
                                    // short only the update step.
                                    System.Net.WebRequest r = System.Net.WebRequest.Create(URL);
                                    System.Net.WebResponse s = r.GetResponse();
                                    XmlDocument xmlUpdates = null;

                                    using (Stream stream2 = s.GetResponseStream())
                                    {
                                        xmlUpdates = new XmlDocument();
                                        // Same resolver setting as for the local file, applied to
                                        // the downloaded document.
                                        xmlUpdates.XmlResolver = null;
                                        xmlUpdates.Load(stream2);
                                    }

                                    // A missing Evterix or Applications element throws and ends
                                    // only the update step. The settings below are still read.
                                    XmlElement xmlEvterix = xmlUpdates["Evterix"];

                                    foreach (XmlElement xmlApplication in xmlEvterix["Applications"])
                                    {
                                        // Only direct children named Application are looked at,
                                        // and of those only the one whose Name attribute matches.
                                        // If several match, the last one's CurrentVersion wins and
                                        // their changes are merged.
                                        if (xmlApplication.Name != "Application") continue;

                                        xmlSqlMyTunesiTunesAttribute = xmlApplication.Attributes["Name"];
                                        if (xmlSqlMyTunesiTunesAttribute == null || xmlSqlMyTunesiTunesAttribute.InnerText != "SqlMyTunesiTunes") continue;

                                        XmlAttribute xmlCurrentVersion = xmlApplication.Attributes["CurrentVersion"];

                                        // A matching application must have a CurrentVersion
                                        // attribute. Without it the null reference ends the update
                                        // step, and LatestVersion keeps its earlier value.
                                        LatestVersion = Int32.Parse(xmlCurrentVersion.InnerText.Replace(".", string.Empty).PadRight(4, '0'));

                                        XmlElement xmlChanges = xmlApplication["Changes"];

                                        // A matching application without a Changes element throws
                                        // here. LatestVersion from the line above is already set
                                        // by then.
                                        foreach (XmlElement xmlChange in xmlChanges)
                                        {
                                            if (xmlChange.Name != "Change") continue;

                                            int version = 0;
                                            // A fresh object for each Change element. It is added
                                            // only when both Version and Type are present.
                                            VersionChange change = new VersionChange();

                                            xmlSqlMyTunesiTunesAttribute = xmlChange.Attributes["Version"];
                                            if (xmlSqlMyTunesiTunesAttribute != null)
                                            {
                                                // Changes without a Version attribute are dropped.
                                                // Versions pack the same way as above, so different
                                                // texts that pack to the same number share one list.
                                                version = Int32.Parse(xmlSqlMyTunesiTunesAttribute.InnerText.Replace(".", string.Empty).PadRight(4, '0'));

                                                List<VersionChange> changes;
                                                if (!VersionChanges.TryGetValue(version, out changes))
                                                {
                                                    changes = new List<VersionChange>();
                                                }

                                                // Storing the list back each time does nothing when
                                                // it already existed and registers it when new. The
                                                // key therefore appears even if no change is added
                                                // below.
                                                VersionChanges[version] = changes;

                                                xmlSqlMyTunesiTunesAttribute = xmlChange.Attributes["Type"];
                                                if (xmlSqlMyTunesiTunesAttribute != null)
                                                {
                                                    // Enum.Parse is case-sensitive and throws on an
                                                    // unknown name. That aborts the rest of the feed,
                                                    // but changes already added stay.
                                                    change.ChangeType = (ChangeTypeEnum)Enum.Parse(typeof(ChangeTypeEnum), xmlSqlMyTunesiTunesAttribute.InnerText);
                                                    change.Description = xmlChange.InnerText;

                                                    // Description is the element's whole inner text, so
                                                    // any child markup contributes only its text.
                                                    changes.Add(change);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Wait for iPod sync before export
                        {
                            // From here on each element is optional, but one that is present must
                            // parse. A non-numeric value throws out of the whole load, and the
                            // Sources section is then never read.
                            XmlElement xmlTemp = xmlSettings["WaitTillSyncIPodBeforeExport"];
                            if (xmlTemp != null)
                            {
                                WaitTillSyncIPodBeforeExport = Int32.Parse(xmlTemp.InnerText);
                            }

                            xmlTemp = xmlSettings["WaitTillRefreshPodcastFeeds"];
                            if (xmlTemp != null)
                            {
                                WaitTillRefreshPodcastFeeds = Int32.Parse(xmlTemp.InnerText);
                            }

                            xmlTemp = xmlSettings["WaitAfterRefreshPodcastFeeds"];
                            if (xmlTemp != null)
                            {
                                WaitAfterRefreshPodcastFeeds = Int32.Parse(xmlTemp.InnerText);
                            }

                            xmlTemp = xmlSettings["PodcastRefreshIterations"];
                            if (xmlTemp != null)
                            {
                                PodcastRefreshIterations = Int32.Parse(xmlTemp.InnerText);
                            }

                            xmlTemp = xmlSettings["WaitBetweenPodcastRefreshIterations"];
                            if (xmlTemp != null)
                            {
                                WaitBetweenPodcastRefreshIterations = Int32.Parse(xmlTemp.InnerText);
                            }

                            xmlTemp = xmlSettings["ExecuteAfterExport"];
                            if (xmlTemp != null)
                            {
                                // Reads ExecuteAfterExport into ExecuteAfterSync. The text is
                                // taken as is, with no trimming.
                                ExecuteAfterSync = xmlTemp.InnerText;
                            }

                            xmlTemp = xmlSettings["ExecuteArguments"];
                            if (xmlTemp != null)
                            {
                                ExecuteArguments = xmlTemp.InnerText;
                            }

                            // Only Playlists is emptied here. Because the constructor runs once,
                            // the other dictionaries are still empty from their initializers.
                            Playlists.Clear();

                            // The Sources element is required: if it is missing, the foreach over
                            // null throws and no source is loaded. A Source element with no ID
                            // attribute is skipped entirely.
                            foreach (XmlElement xmlSource in xmlSettings["Sources"])
                            {
                                if (xmlSource.Name != "Source") continue;

                                xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["ID"];
                                if (xmlSqlMyTunesiTunesAttribute != null)
                                {
                                    // HexNumber allows surrounding white space and reads the
                                    // digits as a 64-bit two's-complement pattern, so Save's
                                    // ToString("X") round-trips negative IDs too. For example,
                                    // "1A" gives 26.
                                    long sourceID = long.Parse(xmlSqlMyTunesiTunesAttribute.InnerText, System.Globalization.NumberStyles.HexNumber);

                                    // SourceOptions is the dictionary Save iterates, so the ID
                                    // is added to it only after the other four per-source
                                    // dictionaries below hold it.
                                    ulong sourceOptions;
                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["Options"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        // Same bare-hex form as the global Options. A missing
                                        // attribute gives the source no flags, that is 0.
                                        sourceOptions = UInt64.Parse(xmlSqlMyTunesiTunesAttribute.InnerText, NumberStyles.AllowHexSpecifier);
                                    }
                                    else
                                    {
                                        sourceOptions = 0;
                                    }

                                    // Attributes missing from the Source element leave
                                    // SqlConfiguration's own defaults in place.
                                    SqlConfiguration sqlConfig = new SqlConfiguration();

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["Type"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        // The type name must match exactly. An unknown name ends
                                        // the load for this source and every later one.
                                        sqlConfig.Type = (SqlTypeEnum)Enum.Parse(typeof(SqlTypeEnum), xmlSqlMyTunesiTunesAttribute.InnerText);
                                    }

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["Server"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        sqlConfig.Server = xmlSqlMyTunesiTunesAttribute.InnerText;
                                    }

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["DB"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        sqlConfig.Database = xmlSqlMyTunesiTunesAttribute.InnerText;
                                    }

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["UID"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        sqlConfig.UserID = xmlSqlMyTunesiTunesAttribute.InnerText;
                                    }

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["PWD"];
                                    // An empty PWD attribute, which Save writes for an empty
                                    // password, is not decrypted and leaves the default. The
                                    // decryption key is itself made by decrypting Passes[0] with
                                    // Pass, and Save builds it the same way, so both sides must
                                    // stay in step.
                                    if (xmlSqlMyTunesiTunesAttribute != null && xmlSqlMyTunesiTunesAttribute.InnerText != string.Empty)
                                    {
                                        sqlConfig.Password = Encryption.Decrypt(xmlSqlMyTunesiTunesAttribute.InnerText, Encryption.Decrypt(Encryption.Passes[0], Encryption.Pass));
                                    }

                                    xmlSqlMyTunesiTunesAttribute = xmlSource.Attributes["WinAuth"];
                                    if (xmlSqlMyTunesiTunesAttribute != null)
                                    {
                                        // Boolean.Parse accepts True or False in any letter case,
                                        // which matches the bool.ToString output Save writes.
                                        sqlConfig.UseWindowsAuthentication = Boolean.Parse(xmlSqlMyTunesiTunesAttribute.InnerText);
                                    }

                                    // The ID goes into SqlConfigurations, Fields, Playlists and
                                    // Actions in that order, and into SourceOptions last. A throw
                                    // partway through leaves the earlier dictionaries holding the
                                    // ID while SourceOptions lacks it, so Save will not write that
                                    // source.
                                    Settings.SqlConfigurations.Add(sourceID, sqlConfig);

                                    Dictionary<string, FieldItem> fields = new Dictionary<string, FieldItem>();
                                    Settings.Fields.Add(sourceID, fields);

                                    // Each source needs a Fields element. Elements not named Field
                                    // are skipped.
                                    foreach (XmlElement xmlField in xmlSource["Fields"])
                                    {
                                        if (xmlField.Name != "Field") continue;

                                        FieldItem field = new FieldItem();
                                        // The element text becomes both the field's name and its
                                        // dictionary key, so two Field elements with the same text
                                        // throw at Add and end the load.
                                        field.Name = xmlField.InnerText;

                                        xmlSqlMyTunesiTunesAttribute = xmlField.Attributes["ID"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            // FieldEnum and FieldTypeEnum names must match
                                            // exactly, as Save writes them with ToString.
                                            field.Field = (FieldEnum)Enum.Parse(typeof(FieldEnum), xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        xmlSqlMyTunesiTunesAttribute = xmlField.Attributes["Type"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            field.Type = (FieldTypeEnum)Enum.Parse(typeof(FieldTypeEnum), xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        xmlSqlMyTunesiTunesAttribute = xmlField.Attributes["AllowNULL"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            field.AllowNULL = Boolean.Parse(xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        xmlSqlMyTunesiTunesAttribute = xmlField.Attributes["Selected"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            field.Selected = Boolean.Parse(xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        fields.Add(field.Name, field);
                                    }

                                    Dictionary<long, PlaylistItem> playlists = new Dictionary<long, PlaylistItem>();
                                    Settings.Playlists.Add(sourceID, playlists);

                                    // Each source needs a Playlists element, and each Playlist's
                                    // text holds its hex ID.
                                    foreach (XmlElement xmlPlaylist in xmlSource["Playlists"])
                                    {
                                        if (xmlPlaylist.Name != "Playlist") continue;

                                        PlaylistItem playlist = new PlaylistItem();

                                        try
                                        {
                                            // A playlist whose text is not valid hex is skipped on
                                            // its own. This is the only per-item error that does
                                            // not end the load; a duplicate ID still throws at Add
                                            // below.
                                            playlist.ID = long.Parse(xmlPlaylist.InnerText, System.Globalization.NumberStyles.HexNumber);
                                        }
                                        catch 
                                        {
                                            continue;
                                        }

                                        xmlSqlMyTunesiTunesAttribute = xmlPlaylist.Attributes["Selected"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            playlist.Selected = Boolean.Parse(xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        playlists.Add(playlist.ID, playlist);
                                    }

                                    List<ActionItem> actions = new List<ActionItem>();
                                    Settings.Actions.Add(sourceID, actions);

                                    // Each source needs an Actions element. Actions are appended
                                    // in file order, and repeats are kept.
                                    foreach (XmlElement xmlAction in xmlSource["Actions"])
                                    {
                                        if (xmlAction.Name != "Action") continue;

                                        ActionItem action = new ActionItem();
                                        // The stored procedure name is the element text, kept as
                                        // written.
                                        action.StoredProcedureName = xmlAction.InnerText;

                                        xmlSqlMyTunesiTunesAttribute = xmlAction.Attributes["Type"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            action.Type = (ActionTypeEnum)Enum.Parse(typeof(ActionTypeEnum), xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        xmlSqlMyTunesiTunesAttribute = xmlAction.Attributes["Selected"];
                                        if (xmlSqlMyTunesiTunesAttribute != null)
                                        {
                                            action.Selected = Boolean.Parse(xmlSqlMyTunesiTunesAttribute.InnerText);
                                        }

                                        actions.Add(action);
                                    }

                                    // Add throws on a duplicate source ID, which ends the load
                                    // through the outer catch.
                                    SourceOptions.Add(sourceID, sourceOptions);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            #endregion
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Returns a new list on each call, holding five actions in this order: Setup, InsertFile,
        /// InsertPlaylist, InsertPlaylistFile, Finalize. Each one names the matching SqlWorker
        /// default procedure. Selected is left at ActionItem's default, and nothing else holds the
        /// list, so callers may change it freely.
        /// </summary>
        public static List<ActionItem> GetDefaultActions()
        {
            List<ActionItem> actions = new List<ActionItem>();

            ActionItem action = new ActionItem();
            action.Type = ActionTypeEnum.Setup;
            // Each entry pairs one action type with its default procedure name. Adding a type here
            // means adding one more block in the same form.
            action.StoredProcedureName = SqlWorker.DefaultSetupStoredProcedure;
            actions.Add(action);

            action = new ActionItem();
            action.Type = ActionTypeEnum.InsertFile;
            action.StoredProcedureName = SqlWorker.DefaultInsertFileStoredProcedure;
            actions.Add(action);

            action = new ActionItem();
            action.Type = ActionTypeEnum.InsertPlaylist;
            action.StoredProcedureName = SqlWorker.DefaultInsertPlaylistStoredProcedure;
            actions.Add(action);

            action = new ActionItem();
            action.Type = ActionTypeEnum.InsertPlaylistFile;
            action.StoredProcedureName = SqlWorker.DefaultInsertPlaylistFileStoredProcedure;
            actions.Add(action);

            action = new ActionItem();
            action.Type = ActionTypeEnum.Finalize;
            action.StoredProcedureName = SqlWorker.DefaultFinalizeStoredProcedure;
            actions.Add(action);

            return actions;
        }

        /// <summary>
        /// Builds a new dictionary of 60 fields, each keyed by the same text stored in its Name.
        /// The result can go straight into Fields for a source and survives Save and load
        /// unchanged. AllowNULL is never set here, so every entry keeps FieldItem's default for it.
        /// </summary>
        public static Dictionary<string, FieldItem> GetDefaultFields()
        {
            Dictionary<string, FieldItem> fields = new Dictionary<string, FieldItem>();

            // Every entry follows the same steps. A new field needs a FieldEnum value, a unique
            // name and a type, because a repeated name makes Add throw.
            FieldItem field = new FieldItem();
            field.Name = "Album";
            field.Field = FieldEnum.Album;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Album Artist";
            field.Field = FieldEnum.AlbumArtist;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Album Rating";
            field.Field = FieldEnum.AlbumRating;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Album Rating Kind";
            field.Field = FieldEnum.AlbumRatingKind;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Artist";
            field.Field = FieldEnum.Artist;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            // Entries without a Selected line, like this one, keep FieldItem's default Selected
            // value instead of being preselected.
            field = new FieldItem();
            field.Name = "Artwork";
            field.Field = FieldEnum.Artwork;
            field.Type = FieldTypeEnum.Bit;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Bit Rate";
            field.Field = FieldEnum.BitRate;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Bookmark Time";
            field.Field = FieldEnum.BookmarkTime;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "BPM";
            field.Field = FieldEnum.BPM;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Category";
            field.Field = FieldEnum.Category;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Comment";
            field.Field = FieldEnum.Comment;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Compilation";
            field.Field = FieldEnum.Compilation;
            field.Type = FieldTypeEnum.Bit;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Composer";
            field.Field = FieldEnum.Composer;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            // Five entries use the DateTime type: Date Added, Modification Date, Played Date,
            // Release Date and Skipped Date.
            field = new FieldItem();
            field.Name = "Date Added";
            field.Field = FieldEnum.DateAdded;
            field.Type = FieldTypeEnum.DateTime;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Description";
            field.Field = FieldEnum.Description;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Disc Count";
            field.Field = FieldEnum.DiscCount;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Disc Number";
            field.Field = FieldEnum.DiscNumber;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Duration";
            field.Field = FieldEnum.Duration;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Enabled";
            field.Field = FieldEnum.Enabled;
            field.Type = FieldTypeEnum.Bit;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Episode ID";
            field.Field = FieldEnum.EpisodeID;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Episode Number";
            field.Field = FieldEnum.EpisodeNumber;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "EQ";
            field.Field = FieldEnum.EQ;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Exclude From Shuffle";
            field.Field = FieldEnum.ExcludeFromShuffle;
            field.Type = FieldTypeEnum.Bit;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Finish";
            field.Field = FieldEnum.Finish;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Genre";
            field.Field = FieldEnum.Genre;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Grouping";
            field.Field = FieldEnum.Grouping;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Kind";
            field.Field = FieldEnum.Kind;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Location";
            field.Field = FieldEnum.Location;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Long Description";
            field.Field = FieldEnum.LongDescription;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Lyrics";
            field.Field = FieldEnum.Lyrics;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Modification Date";
            field.Field = FieldEnum.ModificationDate;
            field.Type = FieldTypeEnum.DateTime;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Name";
            field.Field = FieldEnum.Name;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Part Of Gapless Album";
            field.Field = FieldEnum.PartOfGaplessAlbum;
            field.Type = FieldTypeEnum.Bit;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Played Count";
            field.Field = FieldEnum.PlayedCount;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Played Date";
            field.Field = FieldEnum.PlayedDate;
            field.Type = FieldTypeEnum.DateTime;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Podcast";
            field.Field = FieldEnum.Podcast;
            field.Type = FieldTypeEnum.Bit;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Rating";
            field.Field = FieldEnum.Rating;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Rating Kind";
            field.Field = FieldEnum.RatingKind;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Release Date";
            field.Field = FieldEnum.ReleaseDate;
            field.Type = FieldTypeEnum.DateTime;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Remember Bookmark";
            field.Field = FieldEnum.RememberBookmark;
            field.Type = FieldTypeEnum.Bit;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sample Rate";
            field.Field = FieldEnum.SampleRate;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Season Number";
            field.Field = FieldEnum.SeasonNumber;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Show";
            field.Field = FieldEnum.Show;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            // Size is the only entry typed BigInt; every other numeric entry uses Int.
            field = new FieldItem();
            field.Name = "Size";
            field.Field = FieldEnum.Size;
            field.Type = FieldTypeEnum.BigInt;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Skipped Count";
            field.Field = FieldEnum.SkippedCount;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Skipped Date";
            field.Field = FieldEnum.SkippedDate;
            field.Type = FieldTypeEnum.DateTime;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Album";
            field.Field = FieldEnum.SortAlbum;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Album Artist";
            field.Field = FieldEnum.SortAlbumArtist;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Artist";
            field.Field = FieldEnum.SortArtist;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Composer";
            field.Field = FieldEnum.SortComposer;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Name";
            field.Field = FieldEnum.SortName;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Sort Show";
            field.Field = FieldEnum.SortShow;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Start";
            field.Field = FieldEnum.Start;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            // Time is typed VarChar, not Int like Duration above.
            field = new FieldItem();
            field.Name = "Time";
            field.Field = FieldEnum.Time;
            field.Type = FieldTypeEnum.VarChar;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Track Count";
            field.Field = FieldEnum.TrackCount;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Track Number";
            field.Field = FieldEnum.TrackNumber;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Unplayed";
            field.Field = FieldEnum.Unplayed;
            field.Type = FieldTypeEnum.Bit;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Video Kind";
            field.Field = FieldEnum.VideoKind;
            field.Type = FieldTypeEnum.VarChar;
            field.Selected = true;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Volume Adjustment";
            field.Field = FieldEnum.VolumeAdjustment;
            field.Type = FieldTypeEnum.Int;
            fields.Add(field.Name, field);

            field = new FieldItem();
            field.Name = "Year";
            field.Field = FieldEnum.Year;
            field.Type = FieldTypeEnum.Int;
            field.Selected = true;
            fields.Add(field.Name, field);

            // The caller owns the returned dictionary; each call builds new FieldItem objects.
            return fields;
        }

        /// <summary>
        /// Rewrites the whole file from the in-memory state. The two parameters hide the static
        /// size fields of the same names, so the values passed in are written and the fields stay
        /// unchanged. Every error is swallowed, so the caller gets no sign of failure.
        /// </summary>
        public static void Save(int MainWindowHeight, int MainWindowWidth)
        {
            try
            {
                // Save the settings
                using (FileStream stream = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // Declared outside the try so the finally block can close whatever writer was
                    // created.
                    XmlWriter writer = null;

                    try
                    {
                        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                        // Indentation only changes layout; the loader does not depend on white
                        // space.
                        xmlWriterSettings.Indent = true;

                        writer = XmlWriter.Create(stream, xmlWriterSettings);
                        writer.WriteStartDocument();

                        writer.WriteStartElement("SqlMyTunesiTunes");

                        writer.WriteStartAttribute("Version");
                        // Writes the running assembly's version. On the next load this becomes
                        // settingVersion, so the backward-compatibility step reacts only to files
                        // saved by builds that pack below 1250.
                        writer.WriteString(AboutBox.AssemblyVersion);
                        writer.WriteEndAttribute();

                        writer.WriteStartAttribute("License");
                        // The license fields are written as held in memory, so a pair wiped at
                        // load is saved empty.
                        writer.WriteString(Settings.LicenseKey);
                        writer.WriteEndAttribute();

                        writer.WriteStartAttribute("Owner");
                        writer.WriteString(Settings.LicenseHolder);
                        writer.WriteEndAttribute();

                        writer.WriteStartAttribute("MainWindowHeight");
                        writer.WriteString(MainWindowHeight.ToString());
                        writer.WriteEndAttribute();

                        writer.WriteStartAttribute("MainWindowWidth");
                        writer.WriteString(MainWindowWidth.ToString());
                        writer.WriteEndAttribute();

                        writer.WriteStartElement("Settings");

                        writer.WriteStartElement("Options");
                        // Uppercase hex with no prefix, the form the loader's AllowHexSpecifier
                        // parse expects; 511 is written as 1FF.
                        writer.WriteString(Options.ToString("X"));
                        writer.WriteEndElement();

                        writer.WriteStartElement("LastEvterixUpdate");
                        // Written even when no check has happened, in which case MinValue is
                        // stored and the next load's check still runs.
                        writer.WriteString(LastEvterixUpdate.ToString("yyyyMMddHHmmss"));
                        writer.WriteEndElement();

                        writer.WriteStartElement("LatestVersion");
                        // Always written, but read back only when update checks are enabled.
                        writer.WriteString(LatestVersion.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("WaitTillSyncIPodBeforeExport");
                        writer.WriteString(WaitTillSyncIPodBeforeExport.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("WaitTillRefreshPodcastFeeds");
                        writer.WriteString(WaitTillRefreshPodcastFeeds.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("WaitAfterRefreshPodcastFeeds");
                        writer.WriteString(WaitAfterRefreshPodcastFeeds.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("PodcastRefreshIterations");
                        writer.WriteString(PodcastRefreshIterations.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("WaitBetweenPodcastRefreshIterations");
                        writer.WriteString(WaitBetweenPodcastRefreshIterations.ToString());
                        writer.WriteEndElement();

                        writer.WriteStartElement("ExecuteAfterExport");
                        // ExecuteAfterSync goes to the ExecuteAfterExport element, the name the
                        // loader reads.
                        writer.WriteString(ExecuteAfterSync);
                        writer.WriteEndElement();

                        writer.WriteStartElement("ExecuteArguments");
                        writer.WriteString(ExecuteArguments);
                        writer.WriteEndElement();

                        writer.WriteStartElement("Sources");

                        // Only IDs in SourceOptions are written. The indexers below throw
                        // KeyNotFoundException if another per-source dictionary lacks the ID,
                        // which ends the save through the outer catch.
                        foreach (long sourceID in SourceOptions.Keys)
                        {
                            writer.WriteStartElement("Source");

                            writer.WriteStartAttribute("ID");
                            // Same hex form the loader's HexNumber parse reads back, including for
                            // negative IDs.
                            writer.WriteString(sourceID.ToString("X"));
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("Options");
                            writer.WriteString(SourceOptions[sourceID].ToString("X"));
                            writer.WriteEndAttribute();

                            SqlConfiguration config = SqlConfigurations[sourceID];

                            writer.WriteStartAttribute("Type");
                            writer.WriteString(config.Type.ToString());
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("Server");
                            writer.WriteString(config.Server);
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("DB");
                            writer.WriteString(config.Database);
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("UID");
                            writer.WriteString(config.UserID);
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("PWD");

                            // Save the password
                            if (config.Password != string.Empty)
                            {
                                // The key is built exactly as at load. Changing either side stops
                                // saved passwords from being read back.
                                writer.WriteString(Encryption.Encrypt(config.Password, Encryption.Decrypt(Encryption.Passes[0], Encryption.Pass)));
                            }
                            else
                            {
                                writer.WriteString(string.Empty);
                            }

                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("WinAuth");
                            // bool.ToString gives True or False, which Boolean.Parse reads back.
                            writer.WriteString(config.UseWindowsAuthentication.ToString());
                            writer.WriteEndAttribute();

                            // Fields, Playlists and Actions are each written as one wrapper
                            // element of items inside the Source element.
                            Dictionary<string, FieldItem> fields = Fields[sourceID];

                            writer.WriteStartElement("Fields");

                            foreach (FieldItem field in fields.Values)
                            {
                                writer.WriteStartElement("Field");

                                writer.WriteStartAttribute("ID");
                                writer.WriteString(field.Field.ToString());
                                writer.WriteEndAttribute();

                                writer.WriteStartAttribute("Type");
                                writer.WriteString(field.Type.ToString());
                                writer.WriteEndAttribute();

                                writer.WriteStartAttribute("AllowNULL");
                                writer.WriteString(field.AllowNULL.ToString());
                                writer.WriteEndAttribute();

                                writer.WriteStartAttribute("Selected");
                                writer.WriteString(field.Selected.ToString());
                                writer.WriteEndAttribute();

                                // The name is written as element text after the attributes. The
                                // loader reads InnerText for the name and the attributes for
                                // everything else.
                                writer.WriteString(field.Name);

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();

                            Dictionary<long, PlaylistItem> playlists = Playlists[sourceID];

                            writer.WriteStartElement("Playlists");

                            foreach (PlaylistItem playlist in playlists.Values)
                            {
                                writer.WriteStartElement("Playlist");

                                writer.WriteStartAttribute("Selected");
                                writer.WriteString(playlist.Selected.ToString());
                                writer.WriteEndAttribute();

                                // The playlist ID goes out as hex text, the element content the
                                // loader parses with HexNumber.
                                writer.WriteString(playlist.ID.ToString("X"));

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();

                            List<ActionItem> actions = Actions[sourceID];

                            writer.WriteStartElement("Actions");

                            foreach (ActionItem action in actions)
                            {
                                writer.WriteStartElement("Action");

                                writer.WriteStartAttribute("Type");
                                writer.WriteString(action.Type.ToString());
                                writer.WriteEndAttribute();

                                writer.WriteStartAttribute("Selected");
                                writer.WriteString(action.Selected.ToString());
                                writer.WriteEndAttribute();

                                // The procedure name is the element text, and the list's order is
                                // the order written.
                                writer.WriteString(action.StoredProcedureName);

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // These three calls close Sources, Settings and the root element, in that
                        // order.
                        writer.WriteEndElement();

                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                    finally
                    {
                        // Closing the writer in finally flushes buffered XML into the stream
                        // before the using block disposes it. Without this the file could end up
                        // empty or cut short.
                        if (writer != null)
                        {
                            writer.Close();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Encrypts the name with a key made by decrypting Passes[1] with Pass, hashes the result
        /// with TextToMD5, and requires an exact, case-sensitive string match with the key. The
        /// constructor calls it once at load to decide Registered.
        /// </summary>
        public static bool TestLicense(string name, string key)
        {
            return (Encryption.TextToMD5(Encryption.Encrypt(name, Encryption.Decrypt(Encryption.Passes[1], Encryption.Pass))) == key);
        }

        #endregion
    }
}
