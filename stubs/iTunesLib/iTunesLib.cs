// Stand-in for iTunes' COM type library (iTunesLib). iTunes cannot run here, so these are the
// types and members the program calls, implemented in Library.cs over a library read from the
// XML file named by the environment variable ITUNES_LIBRARY. See README.
using System;
using System.Collections;

namespace iTunesLib
{
    public enum ITPlaylistKind
    {
        ITPlaylistKindUnknown,
        ITPlaylistKindLibrary,
        ITPlaylistKindUser,
        ITPlaylistKindCD,
        ITPlaylistKindDevice,
        ITPlaylistKindRadioTuner
    }

    public enum ITUserPlaylistSpecialKind
    {
        ITUserPlaylistSpecialKindNone,
        ITUserPlaylistSpecialKindPurchases,
        ITUserPlaylistSpecialKindPartyShuffle,
        ITUserPlaylistSpecialKindPodcasts,
        ITUserPlaylistSpecialKindFolder,
        ITUserPlaylistSpecialKindVideos,
        ITUserPlaylistSpecialKindMusic,
        ITUserPlaylistSpecialKindMovies,
        ITUserPlaylistSpecialKindTVShows,
        ITUserPlaylistSpecialKindAudiobooks,
        ITUserPlaylistSpecialKindiTunesU,
        ITUserPlaylistSpecialKindGenius
    }

    public enum ITVideoKind
    {
        ITVideoKindNone,
        ITVideoKindMovie,
        ITVideoKindMusicVideo,
        ITVideoKindTVShow
    }

    public enum ITRatingKind
    {
        ITRatingKindUser,
        ITRatingKindComputed
    }

    public delegate void _IiTunesEvents_OnDatabaseChangedEventEventHandler(object deletedObjectIDs, object changedObjectIDs);
    public delegate void _IiTunesEvents_OnQuittingEventEventHandler();
    public delegate void _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler();

    /// <summary>
    /// A plain interface in this stub, with no ComImport, Guid or CoClass attributes, unlike the
    /// iTunes interop type, whose CoClass attribute lets code write new iTunesApp(); here only
    /// iTunesAppClass can be constructed.
    /// </summary>
    public interface iTunesApp
    {
        string Version { get; }
        IITSourceCollection Sources { get; }
        IITBrowserWindow BrowserWindow { get; }
        void GetITObjectPersistentIDs(ref object iObject, out int highID, out int lowID);
        object GetITObjectByID(int sourceID, int playlistID, int trackID, int databaseID);
        IITPlaylist CreatePlaylistInSource(string playlistName, ref object iSource);
        IITPlaylist CreateFolderInSource(string folderName, ref object iSource);
        void UpdateIPod();
        void UpdatePodcastFeeds();
        event _IiTunesEvents_OnDatabaseChangedEventEventHandler OnDatabaseChangedEvent;
        event _IiTunesEvents_OnQuittingEventEventHandler OnQuittingEvent;
        event _IiTunesEvents_OnAboutToPromptUserToQuitEventEventHandler OnAboutToPromptUserToQuitEvent;
    }

    public interface IITBrowserWindow
    {
        bool Minimized { get; set; }
    }

    public interface IITSource
    {
        string Name { get; }
        IITPlaylistCollection Playlists { get; }
    }

    public interface IITSourceCollection : IEnumerable
    {
        int Count { get; }
        IITSource this[int index] { get; }
    }

    public interface IITPlaylist
    {
        string Name { get; }
        ITPlaylistKind Kind { get; }
        IITTrackCollection Tracks { get; }
        int Duration { get; }
        string Time { get; }
        bool Visible { get; }
        double Size { get; }
        bool Shuffle { get; set; }
        void Delete();
    }

    public interface IITUserPlaylist : IITPlaylist
    {
        bool Smart { get; }
        bool Shared { get; }
        ITUserPlaylistSpecialKind SpecialKind { get; }
        IITUserPlaylist Parent { get; }
        IITPlaylist CreatePlaylist(string playlistName);
        IITPlaylist CreateFolder(string folderName);
        IITTrack AddTrack(ref object iTrackToAdd);
    }

    public interface IITPlaylistCollection : IEnumerable
    {
        int Count { get; }
        IITPlaylist this[int index] { get; }
        IITPlaylist get_ItemByPersistentID(int highID, int lowID);
    }

    public interface IITTrackCollection : IEnumerable
    {
        int Count { get; }
        IITTrack this[int index] { get; }
        IITTrack get_ItemByPersistentID(int highID, int lowID);
    }

    public interface IITArtwork
    {
        string Description { get; }
    }

    public interface IITArtworkCollection : IEnumerable
    {
        int Count { get; }
        IITArtwork this[int index] { get; }
    }

    /// <summary>
    /// Declares only part of the real IITTrack, which also has members such as Size, Index,
    /// PlayOrderIndex, Playlist and Play(), so code built against this stub can use only the
    /// members listed here.
    /// </summary>
    public interface IITTrack
    {
        string Name { get; set; }
        string Artist { get; set; }
        string Album { get; set; }
        IITArtworkCollection Artwork { get; }
        int BitRate { get; }
        int BPM { get; set; }
        string Comment { get; set; }
        bool Compilation { get; set; }
        string Composer { get; set; }
        DateTime DateAdded { get; }
        int DiscCount { get; set; }
        int DiscNumber { get; set; }
        int Duration { get; }
        string EQ { get; set; }
        bool Enabled { get; set; }
        int Finish { get; set; }
        string Genre { get; set; }
        string Grouping { get; set; }
        string KindAsString { get; }
        DateTime ModificationDate { get; }
        int PlayedCount { get; set; }
        DateTime PlayedDate { get; set; }
        int Rating { get; set; }
        int SampleRate { get; }
        int Start { get; set; }
        string Time { get; }
        int TrackCount { get; set; }
        int TrackNumber { get; set; }
        int VolumeAdjustment { get; set; }
        int Year { get; set; }
        void Delete();
    }

    public interface IITFileOrCDTrack : IITTrack
    {
        string Location { get; set; }
        string AlbumArtist { get; set; }
        int AlbumRating { get; set; }
        ITRatingKind AlbumRatingKind { get; }
        ITRatingKind ratingKind { get; }
        int BookmarkTime { get; set; }
        string Category { get; set; }
        string Description { get; set; }
        string EpisodeID { get; set; }
        int EpisodeNumber { get; set; }
        bool ExcludeFromShuffle { get; set; }
        string LongDescription { get; set; }
        string Lyrics { get; set; }
        bool PartOfGaplessAlbum { get; set; }
        bool Podcast { get; }
        DateTime ReleaseDate { get; }
        bool RememberBookmark { get; set; }
        int SeasonNumber { get; set; }
        string Show { get; set; }
        int Size64High { get; }
        int Size64Low { get; }
        int SkippedCount { get; set; }
        DateTime SkippedDate { get; set; }
        string SortAlbum { get; set; }
        string SortAlbumArtist { get; set; }
        string SortArtist { get; set; }
        string SortComposer { get; set; }
        string SortName { get; set; }
        string SortShow { get; set; }
        bool Unplayed { get; set; }
        ITVideoKind VideoKind { get; set; }
        void AddArtworkFromFile(string filePath);
    }
}
