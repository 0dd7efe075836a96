/*
 * Gives each media container format an explicit int code, where -1 means same as input and 0 means
 * unknown, which is also the default.
 */
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EMediaContainerType : int
    {
        K_MEDIA_CONTAINER_SAME_AS_INPUT = -1,
        K_MEDIA_CONTAINER_UNKNOWN = 0,
        K_MEDIA_CONTAINER_MP4 = 1,
        K_MEDIA_CONTAINER_AVI = 2,
        K_MEDIA_CONTAINER_3GP = 3,
        K_MEDIA_CONTAINER_PSP = 4,
        K_MEDIA_CONTAINER_SWF = 5,
        K_MEDIA_CONTAINER_FLV = 6,
        K_MEDIA_CONTAINER_JPG = 7,
        K_MEDIA_CONTAINER_DVD = 8,
        K_MEDIA_CONTAINER_MKV = 9,
        /// <summary>
        /// Audio-only containers such as MP3, OGG, WAV and FLAC share this numbering with the video
        /// containers.
        /// </summary>
        K_MEDIA_CONTAINER_MP3 = 10,
        K_MEDIA_CONTAINER_OGG = 11,
        K_MEDIA_CONTAINER_WAV = 12,
        K_MEDIA_CONTAINER_ASF = 13,
        K_MEDIA_CONTAINER_FLAC = 14,
        K_MEDIA_CONTAINER_VOB = 15,
        K_MEDIA_CONTAINER_MOV = 16,
        K_MEDIA_CONTAINER_M2TS = 17,
        K_MEDIA_CONTAINER_WMV = 18,
        K_MEDIA_CONTAINER_M4A = 19,
        K_MEDIA_CONTAINER_ALAC = 20,
        K_MEDIA_CONTAINER_M4R = 21,
        K_MEDIA_CONTAINER_AAC = 22,
        K_MEDIA_CONTAINER_WMA = 23,
        K_MEDIA_CONTAINER_AMR = 24,
        K_MEDIA_CONTAINER_MPG = 25,
        K_MEDIA_CONTAINER_WEBM = 26,
        K_MEDIA_CONTAINER_OGV = 27,
        K_MEDIA_CONTAINER_M4B = 28,
        /// <summary>
        /// No member takes code 29, so casting a raw 29 to this type gives a value that matches no
        /// name; IMAGE and MPEG continue at 30 and 31.
        /// </summary>
        K_MEDIA_CONTAINER_IMAGE = 30,
        K_MEDIA_CONTAINER_MPEG = 31,
    }
}
