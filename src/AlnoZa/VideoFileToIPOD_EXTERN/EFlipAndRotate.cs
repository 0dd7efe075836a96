/*
 * Lists flip and rotate options, with None at -1 and the rest numbered implicitly.
 */
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EFlipAndRotate : int
    {
        kFlipAndRotate_None = -1,
        /// <summary>
        /// This member is implicitly 0, so default(EFlipAndRotate) is this rotation, not None.
        /// </summary>
        kFlipAndRotate_CounterClockwise90,
        kFlipAndRotate_180,
        kFlipAndRotate_Clockwise90,

        kFlipAndRotate_VerticalFlip,
        kFlipAndRotate_HorizontalFlip,

        kFlipAndRotate_CounterClockwise90Flip,
        kFlipAndRotate_Clockwise90Flip,
    }
}
