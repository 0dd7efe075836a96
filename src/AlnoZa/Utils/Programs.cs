using System;
using System.Text.RegularExpressions;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The maker's programs: their ids, names and registry places.
    /// </summary>
    public static class Programs
    {
        public enum ID
        {
            Unknown,
            FreeStudio, FreeAudioCDBurner, FreeAudioConverter, YouTubeDownload, FreeDiscBurner,
            YouTubeToMP3Converter, FreeDVDVideoBurner, Free3GPVideoConverter, FreeVideoDub,
            FreeVideoFlipAndRotate, FreeVideoToDVDConverter, FreeVideoToFlashConverter,
            FreeVideoToiPhoneConverter, FreeVideoToiPodConverter, FreeVideoToJPGConverter,
            FreeVideoToMP3Converter, FreeYTVDownloaderClassic, FreeYouTubeToiPhoneConverter,
            FreeYouTubeToiPodConverter, FreeYouTubeToMP3ConverterClassic, FreeYouTubeUploader,
            FreeAudioCDToMP3Converter, FreeDVDVideoConverter, FreeAudioToFlashConverter,
            FreeYouTubeToDVDConverter, FreeScreenVideoRecorder, FreeUploaderForFacebook,
            FreeImageConvertAndResize, Free3DPhotoMaker, FreeVideoToAndroidConverter,
            FreeVideoToXboxConverter, FreeVideoToiPadConverter, FreeVideoToSonyPSPConverter,
            FreeVideoToHTCPhonesConverter, FreeVideoToMotorolaPhonesConverter,
            FreeVideoToNokiaPhonesConverter, FreeVideoToSamsungPhonesConverter,
            FreeVideoToAppleTVConverter, FreeVideoToBlackBerryConverter,
            FreeVideoToLGPhonesConverter, FreeVideoToCMobilePhonesConverter,
            FreeVideoToJMobilePhonesConverter, FreeVideoToNintendoConverter,
            FreeVideoToSonyPlayStationConverter, Free3DVideoMaker, FreeVideoToSonyPhonesConverter,
            FreeWebMVideoConverter, FreeMP4VideoConverter, FreeAVIVideoConverter,
            FreeVideoToTabletPCConverter, FreeHTML5VideoPlayerAndConverter,
            FreeVideoCallRecorderForSkype, FreeTorrentDownload, FreeDailymotionDownload,
            FreeInstagramDownload, FreeVideoEditor, FreeNicoVideoDownload, FreeCoubDownload,
            FreeAudioEditor, FreeGIFMaker, FreeYTVDownloader, FreeYouTubeToMP3Converter,
            HuluDownload, YouTubeMovieDownload
        }

        /// <summary>
        /// Names of the values that a program keeps under its own key.
        /// </summary>
        public enum RVN
        {
            ShowInBrowserCtxMenu
        }

        public const string CompanyName = "AlnoZa";

        /// <summary>
        /// HKEY_LOCAL_MACHINE key whose value names are lower-case program names and whose values
        /// are their install paths.
        /// </summary>
        public const string APP_PATHS_REG_KEY = @"Software\" + CompanyName + @"\AppPaths";
        public const string WORK_APP_PATHS_REGISTRY_KEY = APP_PATHS_REG_KEY;

        /// <summary>
        /// Matches the id's name ignoring case; any other name is ID.Unknown.
        /// </summary>
        public static ID GetProgramID(string name)
        {
            foreach (ID id in Enum.GetValues(typeof(ID)))
            {
                if (String.Equals(id.ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return id;
                }
            }
            return ID.Unknown;
        }

        /// <summary>
        /// The id's name with its words apart, e.g. "Free YTV Downloader", "Free Video To iPod Converter".
        /// </summary>
        public static string GetHumanName(ID id)
        {
            return Regex.Replace(id.ToString(), "(?<=[a-z])(?=i[A-Z])|(?<=[a-z])(?<![a-z]i)(?=[A-Z0-9])|(?<=[A-Z0-9])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// The program's key under Software\AlnoZa in the user's hive; empty for an unknown name.
        /// </summary>
        public static string GetRegKey(string name)
        {
            ID id = GetProgramID(name);
            return id == ID.Unknown ? "" : @"Software\" + CompanyName + @"\" + id;
        }
    }
}
