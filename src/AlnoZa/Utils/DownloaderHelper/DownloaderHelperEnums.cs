/*
 * Enumerations for resolution tiers, list item fields, video container formats and video hosts.
 * Each has an Unknown value of -1 where one is declared. The other values start at 0, and the
 * resolution values rise with the resolution.
 */
using System;

namespace AlnoZa.Utils.DownloaderHelper
{
    public enum DisplayResolutionStandards
    {
        Unknown = -1,
        LDTV240p = 0,
        SDTV360p = 1,
        EDTV480p = 2,
        HDTV720p = 3,
        HDTV1080p = 4,
        Digital4K = 5
    }

    public enum ListItemField
    {
        Cover = 0,
        Title = 1,
        Duration = 2,
        UrlType = 3,
        VideosCount = 4,
        State = 5,
        Status = 6,
        Progress = 7,
        Format = 8
    }

    public enum VideoFormatType
    {
        Unknown = -1,
        VideoMP4 = 0,
        /// <summary>
        /// Implicitly 1, so Video3GP is 2.
        /// </summary>
        VideoFLV,
        Video3GP
    }

    public enum VideoHost
    {
        Unknown = -1,
        YouTube = 0,
        DailyMotion = 1,
        MegaVideo = 2,
        Vimeo = 3,
        GoogleVideo = 4,
        NicoVideo = 5
    }
}
