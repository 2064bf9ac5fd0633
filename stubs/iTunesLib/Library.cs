// Stand-in for the running iTunes behind the COM interface: one library per process (per
// library file), read from the XML file named by the environment variable ITUNES_LIBRARY.
// Sources, playlists and tracks live in memory; nothing is written back to the file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace iTunesLib
{
    /// <summary>
    /// Every connection reaches the same running iTunes: the library is loaded once for the file
    /// ITUNES_LIBRARY names, and again only when it names another file.
    /// </summary>
    public class iTunesAppClass : iTunesApp
    {
        private static Library _current;
        private readonly Library _library;

        public iTunesAppClass()
        {
            string path = Environment.GetEnvironmentVariable("ITUNES_LIBRARY");
            // Creating the real iTunes application object starts iTunes when it is not already
            // running; this stub never starts anything and throws when ITUNES_LIBRARY is unset or
            // empty.
            if (string.IsNullOrEmpty(path)) throw new InvalidOperationException("iTunes is not running: ITUNES_LIBRARY names no library file.");
            lock (typeof(iTunesAppClass))
            {
                if (_current == null || _current.Path != Path.GetFullPath(path)) _current = new Library(Path.GetFullPath(path));
                _library = _current;
            }
        }

        public string Version { get { return _library.Version; } }
        public IITSourceCollection Sources { get { return new SourceCollection(_library.Sources); } }
        public IITBrowserWindow BrowserWindow { get { return _library.Window; } }

        public void GetITObjectPersistentIDs(ref object iObject, out int highID, out int lowID)
        {
            long id = ((IPersistent)iObject).PersistentID;
            highID = (int)(id >> 32);
            lowID = (int)(id & 0xffffffff);
        }

        public object GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID)
        {
            foreach (Source source in _library.Sources)
            {
                if (source.ID != sourceID) continue;
                Playlist playlist = source.PlaylistList.Find(p => p.ID == playlistID) ?? source.LibraryPlaylist;
                if (trackID == 0) return (playlistID == 0) ? (object)source : playlist;
                TrackData data = source.TrackList.Find(t => t.ID == trackID);
                return (data == null) ? null : data.For(playlist);
            }
            return null;
        }

        public IITPlaylist CreatePlaylistInSource(string playlistName, ref object iSource)
        {
            return ((Source)iSource).Create(playlistName, null, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone);
        }

        public IITPlaylist CreateFolderInSource(string folderName, ref object iSource)
        {
            return ((Source)iSource).Create(folderName, null, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder);
        }

        /// <summary>There is no device to synchronize here.</summary>
        public void UpdateIPod() { }

        /// <summary>There are no podcast feeds to reach here.</summary>
        public void UpdatePodcastFeeds() { }

        public event _IiTunesEvents_OnDatabaseChangedEventEventHandler OnDatabaseChangedEvent
        {
            add { _library.DatabaseChanged += value; }
            remove { _library.DatabaseChanged -= value; }
        }

        /// <summary>No user can quit the stand-in, so these two are never raised.</summary>
        public event _IiTunesEvents_OnQuittingEventEventHandler OnQuittingEvent { add { } remove { } }
        public event _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler OnAboutToPromptUserToQuitEvent { add { } remove { } }
    }

    internal interface IPersistent
    {
        long PersistentID { get; }
    }

    internal class Library
    {
        public readonly string Path;
        public readonly string Version;
        public readonly List<Source> Sources = new List<Source>();
        public readonly BrowserWindow Window = new BrowserWindow();
        public event _IiTunesEvents_OnDatabaseChangedEventEventHandler DatabaseChanged;
        private int _lastID;
        private long _lastPersistentID;

        public Library(string path)
        {
            Path = path;
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(path);
            XmlElement root = xml.DocumentElement;
            Version = root.GetAttribute("Version");
            foreach (XmlElement xmlSource in root.GetElementsByTagName("Source"))
            {
                Source source = new Source(this, xmlSource.GetAttribute("Name"), ParseID(xmlSource));
                Sources.Add(source);
                foreach (XmlElement xmlTrack in xmlSource.SelectNodes("Track|URLTrack"))
                    source.TrackList.Add(new TrackData(source, xmlTrack, ParseID(xmlTrack)));
                LoadPlaylists(source, xmlSource, null);
            }
        }

        private void LoadPlaylists(Source source, XmlElement parentElement, UserPlaylist parent)
        {
            foreach (XmlElement element in parentElement.SelectNodes("Playlist|Folder"))
            {
                Playlist playlist;
                if (element.GetAttribute("Kind") == "Library")
                {
                    playlist = new Playlist(source, element.GetAttribute("Name"), ParseID(element), ITPlaylistKind.ITPlaylistKindLibrary, source.TrackList);
                    source.LibraryPlaylist = playlist;
                    source.PlaylistList.Add(playlist);
                    continue;
                }
                string special = (element.Name == "Folder") ? "Folder" : element.GetAttribute("SpecialKind");
                UserPlaylist user = new UserPlaylist(source, element.GetAttribute("Name"), ParseID(element), parent,
                    (ITUserPlaylistSpecialKind)Enum.Parse(typeof(ITUserPlaylistSpecialKind), "ITUserPlaylistSpecialKind" + (special == string.Empty ? "None" : special)));
                user.Smart = element.GetAttribute("Smart") == "true";
                user.Shared = element.GetAttribute("Shared") == "true";
                foreach (string trackID in element.GetAttribute("Tracks").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    user.TrackList.Add(source.TrackList.Find(t => t.PersistentID == long.Parse(trackID, NumberStyles.HexNumber)));
                source.PlaylistList.Add(user);
                LoadPlaylists(source, element, user);
            }
        }

        private long ParseID(XmlElement element)
        {
            long id = long.Parse(element.GetAttribute("ID"), NumberStyles.HexNumber);
            _lastPersistentID = Math.Max(_lastPersistentID, id);
            return id;
        }

        public int NextID() { return ++_lastID; }
        public long NextPersistentID() { return ++_lastPersistentID; }

        public void RaiseChanged(Source source, Playlist playlist, TrackData track)
        {
            _IiTunesEvents_OnDatabaseChangedEventEventHandler handler = DatabaseChanged;
            // iTunes passes deleted objects in the first array and changed objects in the second,
            // each row holding source, playlist, track and database IDs. Here the deleted array is
            // always empty, the database ID repeats the track ID, and the event is raised only
            // from a track property set. Deletions and new playlists or folders raise nothing.
            if (handler != null) handler(new object[0, 4], new object[,] { { source.ID, playlist.ID, track.ID, track.ID } });
        }
    }

    internal class BrowserWindow : IITBrowserWindow
    {
        /// <summary>
        /// Setting Minimized in iTunes minimizes or restores its browser window; this stub only
        /// stores the value and returns it.
        /// </summary>
        public bool Minimized { get; set; }
    }

    /// <summary>A 1-based, enumerable collection over a snapshot of a list.</summary>
    internal class Collection<T> : IEnumerable
    {
        protected readonly T[] Items;
        public Collection(IEnumerable<T> items) { Items = new List<T>(items).ToArray(); }
        public int Count { get { return Items.Length; } }
        public T this[int index] { get { return Items[index - 1]; } }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    internal class SourceCollection : Collection<Source>, IITSourceCollection
    {
        public SourceCollection(IEnumerable<Source> items) : base(items) { }
        IITSource IITSourceCollection.this[int index] { get { return this[index]; } }
    }

    internal class ArtworkCollection : Collection<Artwork>, IITArtworkCollection
    {
        public ArtworkCollection(IEnumerable<Artwork> items) : base(items) { }
        IITArtwork IITArtworkCollection.this[int index] { get { return this[index]; } }
    }

    internal class PlaylistCollection : Collection<Playlist>, IITPlaylistCollection
    {
        public PlaylistCollection(IEnumerable<Playlist> items) : base(items) { }
        IITPlaylist IITPlaylistCollection.this[int index] { get { return this[index]; } }
        public IITPlaylist get_ItemByPersistentID(int highID, int lowID)
        {
            foreach (Playlist p in Items) if (p.PersistentID == Join(highID, lowID)) return p;
            return null;
        }
        internal static long Join(int high, int low) { return ((long)high << 32) | ((long)low & 0xffffffff); }
    }

    internal class TrackCollection : IITTrackCollection
    {
        private readonly Playlist _playlist;
        private readonly TrackData[] _tracks;
        public TrackCollection(Playlist playlist) { _playlist = playlist; _tracks = playlist.TrackList.ToArray(); }
        public int Count { get { return _tracks.Length; } }
        public IITTrack this[int index] { get { return _tracks[index - 1].For(_playlist); } }
        public IITTrack get_ItemByPersistentID(int highID, int lowID)
        {
            foreach (TrackData t in _tracks) if (t.PersistentID == PlaylistCollection.Join(highID, lowID)) return t.For(_playlist);
            return null;
        }
        public IEnumerator GetEnumerator() { foreach (TrackData t in _tracks) yield return t.For(_playlist); }
    }

    internal class Source : IITSource, IPersistent
    {
        public readonly Library Library;
        public readonly int ID;
        public long PersistentID { get; private set; }
        public string Name { get; private set; }
        public readonly List<TrackData> TrackList = new List<TrackData>();
        public readonly List<Playlist> PlaylistList = new List<Playlist>();
        public Playlist LibraryPlaylist;

        public Source(Library library, string name, long persistentID)
        {
            Library = library;
            ID = library.NextID();
            Name = name;
            PersistentID = persistentID;
        }

        public IITPlaylistCollection Playlists { get { return new PlaylistCollection(PlaylistList); } }

        public UserPlaylist Create(string name, UserPlaylist parent, ITUserPlaylistSpecialKind kind)
        {
            UserPlaylist playlist = new UserPlaylist(this, name, Library.NextPersistentID(), parent, kind);
            PlaylistList.Add(playlist);
            return playlist;
        }
    }

    internal class Playlist : IITPlaylist, IPersistent
    {
        public readonly Source Source;
        public readonly int ID;
        public long PersistentID { get; private set; }
        public string Name { get; private set; }
        public ITPlaylistKind Kind { get; private set; }
        public readonly List<TrackData> TrackList;

        public Playlist(Source source, string name, long persistentID, ITPlaylistKind kind, List<TrackData> tracks)
        {
            Source = source;
            ID = source.Library.NextID();
            Name = name;
            PersistentID = persistentID;
            Kind = kind;
            TrackList = tracks;
        }

        public IITTrackCollection Tracks { get { return new TrackCollection(this); } }
        public int Duration { get { int d = 0; foreach (TrackData t in TrackList) d += t.Get<int>("Duration"); return d; } }
        public string Time { get { return TrackData.FormatTime(Duration); } }
        /// <summary>
        /// iTunes reports false for playlists hidden from its source list; this stub reports true
        /// for every playlist.
        /// </summary>
        public bool Visible { get { return true; } }
        public double Size { get { double s = 0; foreach (TrackData t in TrackList) s += t.Get<long>("Size"); return s; } }
        public bool Shuffle { get; set; }

        /// <summary>Removes the playlist, and a folder's contents with it, from its source.</summary>
        public void Delete()
        {
            Source.PlaylistList.Remove(this);
            foreach (Playlist child in Source.PlaylistList.ToArray())
                if (child is UserPlaylist && ((UserPlaylist)child).Parent == this) child.Delete();
        }
    }

    internal class UserPlaylist : Playlist, IITUserPlaylist
    {
        public UserPlaylist(Source source, string name, long persistentID, UserPlaylist parent, ITUserPlaylistSpecialKind kind)
            : base(source, name, persistentID, ITPlaylistKind.ITPlaylistKindUser, new List<TrackData>())
        {
            Parent = parent;
            SpecialKind = kind;
        }

        /// <summary>
        /// Smart and Shared are read-only on the iTunes interface; this stub lets callers set them.
        /// </summary>
        public bool Smart { get; set; }
        public bool Shared { get; set; }
        public ITUserPlaylistSpecialKind SpecialKind { get; private set; }
        public IITUserPlaylist Parent { get; private set; }

        public IITPlaylist CreatePlaylist(string playlistName)
        {
            return Source.Create(playlistName, this, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone);
        }

        public IITPlaylist CreateFolder(string folderName)
        {
            return Source.Create(folderName, this, ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder);
        }

        public IITTrack AddTrack(ref object iTrackToAdd)
        {
            TrackData data = ((Track)iTrackToAdd).Data;
            TrackList.Add(data);
            return data.For(this);
        }
    }

    internal class Artwork : IITArtwork
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// One track's values, shared by every playlist that holds it. Values not in the library file
    /// read as empty text, zero, false or 30 December 1899.
    /// </summary>
    internal class TrackData
    {
        public readonly Source Source;
        public readonly int ID;
        public readonly long PersistentID;
        public readonly bool IsFile;
        public readonly List<Artwork> Artwork = new List<Artwork>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public TrackData(Source source, XmlElement element, long persistentID)
        {
            Source = source;
            ID = source.Library.NextID();
            PersistentID = persistentID;
            IsFile = element.Name == "Track";
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name == "ID") continue;
                if (attribute.Name == "Size") { _values["Size"] = long.Parse(attribute.Value); continue; }
                PropertyInfo property = typeof(FileTrack).GetProperty(attribute.Name);
                Type type = property.PropertyType;
                _values[attribute.Name] = type.IsEnum ? Enum.Parse(type, attribute.Value)
                    : Convert.ChangeType(attribute.Value, type, CultureInfo.InvariantCulture);
            }
            foreach (XmlElement artwork in element.SelectNodes("Artwork"))
                Artwork.Add(new Artwork { Description = artwork.GetAttribute("Description") });
        }

        public T Get<T>(string name)
        {
            object value;
            if (_values.TryGetValue(name, out value)) return (T)value;
            if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
            if (typeof(T) == typeof(DateTime)) return (T)(object)new DateTime(1899, 12, 30);
            return default(T);
        }

        public void Set(string name, object value, Playlist from)
        {
            _values[name] = value;
            _values["ModificationDate"] = DateTime.Now;
            Source.Library.RaiseChanged(Source, from, this);
        }

        public Track For(Playlist playlist)
        {
            return IsFile ? new FileTrack(this, playlist) : new Track(this, playlist);
        }

        public static string FormatTime(int seconds)
        {
            return (seconds >= 3600) ? string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60)
                : string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }
    }

    /// <summary>A track as reached through one playlist; Delete acts on that playlist.</summary>
    internal class Track : IITTrack, IPersistent
    {
        public readonly TrackData Data;
        protected readonly Playlist From;

        public Track(TrackData data, Playlist from) { Data = data; From = from; }

        protected T Get<T>(string name) { return Data.Get<T>(name); }
        protected void Set(string name, object value) { Data.Set(name, value, From); }

        public long PersistentID { get { return Data.PersistentID; } }
        public string Name { get { return Get<string>("Name"); } set { Set("Name", value); } }
        public string Artist { get { return Get<string>("Artist"); } set { Set("Artist", value); } }
        public string Album { get { return Get<string>("Album"); } set { Set("Album", value); } }
        public IITArtworkCollection Artwork { get { return new ArtworkCollection(Data.Artwork); } }
        public int BitRate { get { return Get<int>("BitRate"); } }
        public int BPM { get { return Get<int>("BPM"); } set { Set("BPM", value); } }
        public string Comment { get { return Get<string>("Comment"); } set { Set("Comment", value); } }
        public bool Compilation { get { return Get<bool>("Compilation"); } set { Set("Compilation", value); } }
        public string Composer { get { return Get<string>("Composer"); } set { Set("Composer", value); } }
        public DateTime DateAdded { get { return Get<DateTime>("DateAdded"); } }
        public int DiscCount { get { return Get<int>("DiscCount"); } set { Set("DiscCount", value); } }
        public int DiscNumber { get { return Get<int>("DiscNumber"); } set { Set("DiscNumber", value); } }
        public int Duration { get { return Get<int>("Duration"); } }
        public string EQ { get { return Get<string>("EQ"); } set { Set("EQ", value); } }
        public bool Enabled { get { return Get<bool>("Enabled"); } set { Set("Enabled", value); } }
        public int Finish { get { return Get<int>("Finish"); } set { Set("Finish", value); } }
        public string Genre { get { return Get<string>("Genre"); } set { Set("Genre", value); } }
        public string Grouping { get { return Get<string>("Grouping"); } set { Set("Grouping", value); } }
        public string KindAsString { get { return Get<string>("KindAsString"); } }
        public DateTime ModificationDate { get { return Get<DateTime>("ModificationDate"); } }
        public int PlayedCount { get { return Get<int>("PlayedCount"); } set { Set("PlayedCount", value); } }
        public DateTime PlayedDate { get { return Get<DateTime>("PlayedDate"); } set { Set("PlayedDate", value); } }
        public int Rating { get { return Get<int>("Rating"); } set { Set("Rating", value); } }
        public int SampleRate { get { return Get<int>("SampleRate"); } }
        public int Start { get { return Get<int>("Start"); } set { Set("Start", value); } }
        public string Time { get { return TrackData.FormatTime(Duration); } }
        public int TrackCount { get { return Get<int>("TrackCount"); } set { Set("TrackCount", value); } }
        public int TrackNumber { get { return Get<int>("TrackNumber"); } set { Set("TrackNumber", value); } }
        public int VolumeAdjustment { get { return Get<int>("VolumeAdjustment"); } set { Set("VolumeAdjustment", value); } }
        public int Year { get { return Get<int>("Year"); } set { Set("Year", value); } }

        /// <summary>
        /// Through the library playlist the track leaves the library and every playlist; through
        /// any other playlist it leaves that playlist only.
        /// </summary>
        public void Delete()
        {
            if (From.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
            {
                // The library playlist is among the source's playlists, so this empties it too.
                foreach (Playlist playlist in Data.Source.PlaylistList) playlist.TrackList.RemoveAll(t => t == Data);
            }
            else From.TrackList.Remove(Data);
        }
    }

    internal class FileTrack : Track, IITFileOrCDTrack
    {
        public FileTrack(TrackData data, Playlist from) : base(data, from) { }

        public string Location { get { return Get<string>("Location"); } set { Set("Location", value); } }
        public string AlbumArtist { get { return Get<string>("AlbumArtist"); } set { Set("AlbumArtist", value); } }
        public int AlbumRating { get { return Get<int>("AlbumRating"); } set { Set("AlbumRating", value); } }
        public ITRatingKind AlbumRatingKind { get { return Get<ITRatingKind>("AlbumRatingKind"); } }
        public ITRatingKind ratingKind { get { return Get<ITRatingKind>("ratingKind"); } }
        public int BookmarkTime { get { return Get<int>("BookmarkTime"); } set { Set("BookmarkTime", value); } }
        public string Category { get { return Get<string>("Category"); } set { Set("Category", value); } }
        public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }
        public string EpisodeID { get { return Get<string>("EpisodeID"); } set { Set("EpisodeID", value); } }
        public int EpisodeNumber { get { return Get<int>("EpisodeNumber"); } set { Set("EpisodeNumber", value); } }
        public bool ExcludeFromShuffle { get { return Get<bool>("ExcludeFromShuffle"); } set { Set("ExcludeFromShuffle", value); } }
        public string LongDescription { get { return Get<string>("LongDescription"); } set { Set("LongDescription", value); } }
        public string Lyrics { get { return Get<string>("Lyrics"); } set { Set("Lyrics", value); } }
        public bool PartOfGaplessAlbum { get { return Get<bool>("PartOfGaplessAlbum"); } set { Set("PartOfGaplessAlbum", value); } }
        public bool Podcast { get { return Get<bool>("Podcast"); } }
        public DateTime ReleaseDate { get { return Get<DateTime>("ReleaseDate"); } }
        public bool RememberBookmark { get { return Get<bool>("RememberBookmark"); } set { Set("RememberBookmark", value); } }
        public int SeasonNumber { get { return Get<int>("SeasonNumber"); } set { Set("SeasonNumber", value); } }
        public string Show { get { return Get<string>("Show"); } set { Set("Show", value); } }
        public int Size64High { get { return (int)(Get<long>("Size") >> 32); } }
        public int Size64Low { get { return (int)(Get<long>("Size") & 0xffffffff); } }
        public int SkippedCount { get { return Get<int>("SkippedCount"); } set { Set("SkippedCount", value); } }
        public DateTime SkippedDate { get { return Get<DateTime>("SkippedDate"); } set { Set("SkippedDate", value); } }
        public string SortAlbum { get { return Get<string>("SortAlbum"); } set { Set("SortAlbum", value); } }
        public string SortAlbumArtist { get { return Get<string>("SortAlbumArtist"); } set { Set("SortAlbumArtist", value); } }
        public string SortArtist { get { return Get<string>("SortArtist"); } set { Set("SortArtist", value); } }
        public string SortComposer { get { return Get<string>("SortComposer"); } set { Set("SortComposer", value); } }
        public string SortName { get { return Get<string>("SortName"); } set { Set("SortName", value); } }
        public string SortShow { get { return Get<string>("SortShow"); } set { Set("SortShow", value); } }
        public bool Unplayed { get { return Get<bool>("Unplayed"); } set { Set("Unplayed", value); } }
        public ITVideoKind VideoKind { get { return Get<ITVideoKind>("VideoKind"); } set { Set("VideoKind", value); } }

        /// <summary>Adds an artwork entry from an image file, which must exist.</summary>
        public void AddArtworkFromFile(string filePath)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException("The artwork file could not be found.", filePath);
            // iTunes reads the image and stores it with the track; this stub reads nothing from
            // the file and adds an entry whose description is empty.
            Data.Artwork.Add(new Artwork { Description = string.Empty });
            Data.Set("Artwork", null, From);
        }
    }
}
