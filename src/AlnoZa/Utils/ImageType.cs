/*
 * Lists image kinds: Bitmap is fixed at 0, and Icon, Cursor and EnhMetafile follow implicitly as
 * 1, 2 and 3.
 */
using System;

namespace AlnoZa.Utils
{
    [Serializable()]
    public enum ImageType
    {
        Bitmap = 0,
        Icon,
        Cursor,
        EnhMetafile
    }
}
