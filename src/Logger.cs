/*
 * Writes a run log as XML through one shared XmlWriter, over either an in-memory stream or a file.
 * Create (either overload) must come first. WriteHeader opens the root element, the event writers
 * add child elements, and WriteFooter closes the Result and root elements. Destroy then closes the
 * writer, can return the XML text, and disposes the stream. All event writers except the two error
 * writers check a bit in Settings.Options and return without writing when it is clear. The state
 * is static, so only one log is open at a time, and a second Create replaces both fields.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using iTunesLib;

namespace SqlMyTunesiTunes
{
    static class Logger
    {
        /// <summary>
        /// Null until Create runs, so any Write call made before Create throws a
        /// NullReferenceException.
        /// </summary>
        private static XmlWriter _logWriter;
        /// <summary>
        /// Kept apart from the writer because the writer is told not to close it. Destroy needs it
        /// after the writer is closed, to read it back and to dispose it.
        /// </summary>
        private static Stream _stream;
        
        public static void Create()
        {
            _stream = new MemoryStream();
            Initialize();
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. FileShare.None stops any other handle from
        /// opening the file while the log is open.
        /// </summary>
        public static void Create(string filename)
        {
            _stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            Initialize();
        }

        private static void Initialize()
        {
            var xws = new XmlWriterSettings();
            xws.Indent = true;
            // With CloseOutput false, closing the writer leaves the stream open. Destroy needs
            // this to rewind and read the log.
            xws.CloseOutput = false;
            _logWriter = XmlWriter.Create(_stream, xws);
        }

        /// <summary>
        /// Leaves the root element open for WriteFooter to close. Attributes must be written before
        /// any child element, so this must run before any other Write method.
        /// </summary>
        public static void WriteHeader()
        {
            _logWriter.WriteStartDocument();
            _logWriter.WriteStartElement("SqlMyTunesiTunes");

            _logWriter.WriteStartAttribute("Version");
            _logWriter.WriteString(AboutBox.AssemblyVersion);
            _logWriter.WriteEndAttribute();
            _logWriter.WriteStartAttribute("StartDateTime");
            _logWriter.WriteString(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            _logWriter.WriteEndAttribute();
            _logWriter.WriteStartAttribute("Options");
            // The options value is written in hexadecimal, so a value of 10 becomes "A".
            _logWriter.WriteString(Settings.Options.ToString("X"));
            _logWriter.WriteEndAttribute();
        }

        public static void WriteiTunesHeader(iTunesApp iTunes)
        {
            _logWriter.WriteStartElement("iTunes");

            _logWriter.WriteStartAttribute("Version");
            _logWriter.WriteString(iTunes.Version);
            _logWriter.WriteEndAttribute();

            _logWriter.WriteEndElement(); // iTunes
        }

        /// <summary>
        /// totals[0] is the exported count and totals[1] the updated count; passing null omits both
        /// attributes. The method closes two elements, so call it once, after WriteHeader and after
        /// every event write.
        /// </summary>
        public static void WriteFooter(int[] totals, string message)
        {
            _logWriter.WriteStartElement("Result");

            _logWriter.WriteStartAttribute("EndDateTime");
            _logWriter.WriteString(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            _logWriter.WriteEndAttribute();

            if (totals != null)
            {
                _logWriter.WriteStartAttribute("Exported");
                _logWriter.WriteString(totals[0].ToString());
                _logWriter.WriteEndAttribute();
                _logWriter.WriteStartAttribute("Updated");
                _logWriter.WriteString(totals[1].ToString());
                _logWriter.WriteEndAttribute();
            }

            // The message becomes the text content of Result, after its attributes.
            _logWriter.WriteString(message);

            _logWriter.WriteEndElement(); // Result
            _logWriter.WriteEndElement(); // SqlMyTunesiTunes
        }

        /// <summary>
        /// Closing the writer flushes its buffered output into the stream. The finally block
        /// disposes the stream on every path, whether the XML is returned, null is returned, or
        /// reading throws.
        /// </summary>
        public static string Destroy(bool returnXml)
        {
            _logWriter.Close();
            try
            {
                if (returnXml)
                {
                    // Rewinds to the start, because after the writer flushes, the position is at
                    // the end of the written data.
                    _stream.Position = 0;
                    var sr = new StreamReader(_stream);
                    return sr.ReadToEnd();
                }
                return null;
            }
            finally
            {
                _stream.Dispose();
            }
        }

        public static void WritePlaylistCreated(string playlist)
        {
            // Masks Options with the creation bit; a result equal to None means the flag is off,
            // and the entry is skipped.
            if ((Settings.Options & LogOptionsEnum.LogPlaylistCreation) == LogOptionsEnum.None)
                return;

            _logWriter.WriteStartElement("CreatedPlaylist");
            
            _logWriter.WriteStartAttribute("Playlist");
            _logWriter.WriteString(playlist);
            _logWriter.WriteEndAttribute();
            
            _logWriter.WriteEndElement(); // CreatedPlaylist
        }

        public static void WritePlaylistDeleted(string playlist)
        {
            if ((Settings.Options & LogOptionsEnum.LogPlaylistDeletion) == LogOptionsEnum.None)
                return;

            _logWriter.WriteStartElement("DeletedPlaylist");

            _logWriter.WriteStartAttribute("Playlist");
            _logWriter.WriteString(playlist);
            _logWriter.WriteEndAttribute();

            _logWriter.WriteEndElement(); // DeletedPlaylist
        }

        public static void WriteFileSet(string filename, string columnName, string val)
        {
            if ((Settings.Options & LogOptionsEnum.LogFileUpdateUpdate) == LogOptionsEnum.None)
                return;

            _logWriter.WriteStartElement("UpdatedFile");

            _logWriter.WriteStartAttribute("Filename");
            _logWriter.WriteString(filename);
            _logWriter.WriteEndAttribute();
            _logWriter.WriteStartAttribute("FieldName");
            _logWriter.WriteString(columnName);
            _logWriter.WriteEndAttribute();
            // The new value is written as element text after the attributes.
            _logWriter.WriteString(val);

            _logWriter.WriteEndElement(); // UpdatedFile
        }

        public static void WriteFileDeleted(string artist, string name)
        {
            if ((Settings.Options & LogOptionsEnum.LogFileUpdateDelete) == LogOptionsEnum.None)
                return;

            _logWriter.WriteStartElement("DeletedFile");

            _logWriter.WriteStartAttribute("Artist");
            _logWriter.WriteString(artist);
            _logWriter.WriteEndAttribute();
            _logWriter.WriteStartAttribute("Name");
            _logWriter.WriteString(name);
            _logWriter.WriteEndAttribute();

            _logWriter.WriteEndElement(); // DeletedFile
        }

        /// <summary>
        /// Not checked against Options, so an error is written whatever logging flags are set.
        /// </summary>
        public static void WriteError(string message)
        {
            _logWriter.WriteStartElement("Error");
            _logWriter.WriteString(message);
            _logWriter.WriteEndElement();
        }

        /// <summary>
        /// Uses the same Error element name as WriteError but adds FieldName and Value attributes,
        /// and puts the message in the text.
        /// </summary>
        public static void WriteSetError(string message, string fieldName, string value)
        {
            _logWriter.WriteStartElement("Error");

            _logWriter.WriteStartAttribute("FieldName");
            _logWriter.WriteString(fieldName);
            _logWriter.WriteEndAttribute();
            _logWriter.WriteStartAttribute("Value");
            _logWriter.WriteString(value);
            _logWriter.WriteEndAttribute();

            _logWriter.WriteString(message);
            
            _logWriter.WriteEndElement();
        }
    }
}
