/*
 * Defines bit flags for image loading that combine with bitwise OR; DefaultColor is zero, so
 * adding it to a combination changes nothing.
 */
using System;

namespace AlnoZa.Utils
{
    [Serializable()]
    [Flags]
    public enum LoadImageFlags
    {
        DefaultColor = 0,
        Monochrome = 0x0001,
        Color = 0x0002,
        CopyReturnOriginal = 0x0004,
        CopyDeleteOriginal = 0x0008,
        LoadFromFile = 0x0010,
        LoadTransparent = 0x0020,
        DefaultSize = 0x0040,
        VgaColor = 0x0080,
        /// <summary>
        /// Values jump from 0x0080 to 0x1000, so no member uses the bits in between.
        /// </summary>
        LoadMap3DColors = 0x1000,
        CreateDibSection = 0x2000,
        CopyFromResource = 0x4000,
        Shared = 0x8000
    }
}
