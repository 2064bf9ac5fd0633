/*
 * Declares the enumerations shared across the exporter: run status, action phases, change-log
 * kinds, SQL Server editions, exportable track fields and the column types used for them.
 */
using System;

namespace SqlMyTunesiTunes
{
	#region Core
	public enum StatusEnum
	{
		Idle,
		Running,
		StopRequest,
		CloseRequest,
		ShutdownRequest,
		FinishingSuccessful,
		FinishingNotSuccessful
	}

	public enum ActionTypeEnum
	{
		Setup,
		InsertFile,
		InsertPlaylist,
		InsertPlaylistFile,
		Finalize,
		PlaylistManagement,
		UpdatesToSource
	}
	#endregion Core

	#region Changes
	public enum ChangeTypeEnum
	{
		Added,
		Fixed,
		Removed,
		Updated,
		Improved
	}
	#endregion Changes

	#region SQL Enumerations
	/// <summary>
	/// MicrosoftSqlServer is the first member, so it is the default for an unset
	/// SqlConfiguration.Type.
	/// </summary>
	public enum SqlTypeEnum
	{
		MicrosoftSqlServer,
		MicrosoftSqlExpress
	};
	#endregion SQL Enumerations

	#region Track enumeration and lists
	/// <summary>
	/// Unassigned is the zero value, so a FieldItem whose Field is never set maps to no track
	/// field.
	/// </summary>
	public enum FieldEnum
	{
		Unassigned,
		Album,
		AlbumArtist,
		AlbumRating,
		AlbumRatingKind,
		Artist,
		Artwork,
		BitRate,
		BookmarkTime,
		BPM,
		Category,
		Comment,
		Compilation,
		Composer,
		DateAdded,
		Description,
		DiscCount,
		DiscNumber,
		Duration,
		Enabled,
		EpisodeID,
		EpisodeNumber,
		EQ,
		ExcludeFromShuffle,
		Finish,
		Genre,
		Grouping,
		Kind,
		Location,
		LongDescription,
		Lyrics,
		ModificationDate,
		Name,
		PartOfGaplessAlbum,
		PlayedCount,
		PlayedDate,
		Podcast,
		Rating,
		RatingKind,
		ReleaseDate,
		RememberBookmark,
		SampleRate,
		SeasonNumber,
		Size,
		Show,
		SkippedCount,
		SkippedDate,
		SortAlbum,
		SortAlbumArtist,
		SortArtist,
		SortComposer,
		SortName,
		SortShow,
		Start,
		Time,
		TrackCount,
		TrackNumber,
		Unplayed,
		VideoKind,
		VolumeAdjustment,
		Year
	};
	#endregion Track enumeration and lists

	#region Schema
	/// <summary>
	/// These are SQL Server column types. VarChar is the zero value, so it is the default for
	/// FieldItem.Type.
	/// </summary>
	public enum FieldTypeEnum
	{
		VarChar,
		Int,
		BigInt,
		Float,
		DateTime,
		Bit
	}
	#endregion Schema
}
