/*
 * Lists GPU transcoders: kGpu_None is 0 and the default, CUDA is 1 and ATI is 2.
 */
namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    public enum EGpuTranscoder : int
    {
        kGpu_None = 0,
        kGpu_CUDA,
        kGpu_ATI
    }
}
