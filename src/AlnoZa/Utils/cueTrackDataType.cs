/*
 * Lists CUE TRACK data types; where a CUE keyword has a slash, the name uses an underscore.
 */
namespace AlnoZa.Utils
{
    public enum cueTrackDataType
    {
        AUDIO,
        CDG,
        MODE1_2048,
        MODE1_2352,
        MODE2_2336,
        MODE2_2352,
        CDI_2336,
        CDI_2352,
        Unknown
    }
}
