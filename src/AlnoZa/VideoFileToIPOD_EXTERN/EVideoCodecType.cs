/*
 * Gives each video codec an explicit int code, where -1 means same as input and 0 means unknown,
 * which is also the default.
 */
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EVideoCodecType : int
    {
        K_MEDIA_CODEC_ID_SAME_AS_INPUT = -1,
        K_MEDIA_CODEC_ID_UNKNOWN = 0,
        K_MEDIA_CODEC_ID_MJPEG = 10,
        /// <summary>
        /// Codes are grouped by tens: MPEG1, MPEG2 and MPEG4 in the 20s, H.263 and the H.264
        /// variants in the 40s, WMV in the 50s, and Theora and VP8 in the 60s.
        /// </summary>
        K_MEDIA_CODEC_ID_MPEG1 = 20,
        K_MEDIA_CODEC_ID_MPEG2 = 21,
        K_MEDIA_CODEC_ID_MPEG4 = 22,
        K_MEDIA_CODEC_ID_XVID = 30,
        K_MEDIA_CODEC_ID_H263 = 40,
        K_MEDIA_CODEC_ID_H264_BASELINE = 41,
        K_MEDIA_CODEC_ID_H264_MAIN = 42,
        K_MEDIA_CODEC_ID_H264_HIGH = 43,
        K_MEDIA_CODEC_ID_H264_HARD = 44,
        K_MEDIA_CODEC_ID_H264_LITE = 45,
        K_MEDIA_CODEC_ID_WMV2 = 50,
        K_MEDIA_CODEC_ID_WMV3 = 51,
        K_MEDIA_CODEC_ID_THEORA = 60,
        K_MEDIA_CODEC_ID_VP8 = 61,
        K_MEDIA_CODEC_ID_DVD_JAMAICA = 70,
    }
}
