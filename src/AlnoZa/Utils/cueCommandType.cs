/*
 * Lists CUE sheet commands by keyword, with a trailing Unknown value.
 */
namespace AlnoZa.Utils  
{
    public enum cueCommandType
    {
        CATALOG,
        CDTEXTFILE,
        FILE,
        FLAGS,
        INDEX,
        ISRC,
        PERFORMER,
        POSTGAP,
        PREGAP,
        REM,
        SONGWRITER, 
        TITLE,
        TRACK,
        Unknown
    }
}
