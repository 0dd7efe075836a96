/*
 * Gives each audio format an explicit int code; members are declared out of numeric order, so the
 * numbers, not the position, define each code.
 */
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EAudioCodecType : int
    {
        /// <summary>
        /// The negative codes are special cases rather than formats: same as input is -3, raw is -2
        /// and unknown is -1.
        /// </summary>
        BRARENIA_AUDIO_FORMAT_SAME_AS_INPUT  = -3,
        BRARENIA_AUDIO_FORMAT_RAW            = -2,
        BRARENIA_AUDIO_FORMAT_UNKNOWN        = -1,
        BRARENIA_AUDIO_FORMAT_AMR_NB         =  3,
        BRARENIA_AUDIO_FORMAT_OGG            =  8,
        BRARENIA_AUDIO_FORMAT_WAV            =  9,
        BRARENIA_AUDIO_FORMAT_WMAV2          = 10,
        BRARENIA_AUDIO_FORMAT_MP4            = 11,
        BRARENIA_AUDIO_FORMAT_FLAC           = 12,
        BRARENIA_AUDIO_FORMAT_ALAC           = 13,
        BRARENIA_AUDIO_FORMAT_AC3            = 14,
        BRARENIA_AUDIO_FORMAT_PCM_S16LE      = 20,
        BRARENIA_AUDIO_FORMAT_PCM_S32LE      = 21,
        BRARENIA_AUDIO_FORMAT_PCM_U8         = 22,
        /// <summary>
        /// MP3 and MP2 take codes 1 and 2 even though they are declared after PCM_U8 at 22.
        /// </summary>
        BRARENIA_AUDIO_FORMAT_MP3            = 1,
        BRARENIA_AUDIO_FORMAT_MP2            = 2,
        BRARENIA_AUDIO_FORMAT_AAC_2          = 4,
        BRARENIA_AUDIO_FORMAT_VORBIS         = 23,
        BRARENIA_AUDIO_FORMAT_M4A            = 24,
        /// <summary>
        /// AAC holds 0, so an uninitialised value of this type reads as AAC, not UNKNOWN.
        /// </summary>
        BRARENIA_AUDIO_FORMAT_AAC            = 0,
        BRARENIA_AUDIO_FORMAT_M4B            = 25
    }
}
