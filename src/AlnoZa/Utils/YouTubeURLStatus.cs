/*
 * Lists statuses of a YouTube URL, mostly states of playlists and the videos in them, plus error
 * and unknown.
 */
namespace AlnoZa.Utils
{
    public enum YouTubeURLStatus
    {
        Playlist,
        NewVideoFromPlaylist,
        RecentVideoFromPlaylist,
        SkippedVideoFromPlaylist,
        DownloadedVideoFromPlaylist,
        DeletedPlaylist,
        ErrorURL,
        Unknown
    }
}
