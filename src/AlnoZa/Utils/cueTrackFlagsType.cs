/*
 * Lists CUE track FLAGS; the name _4CH stands for 4CH because an identifier cannot start with a
 * digit.
 */
namespace AlnoZa.Utils
{
    public enum cueTrackFlagsType
    {
        DCP,
        _4CH,
        PRE,
        SCMS,
        Unknown
    }
}
