/*
 * Lists the sources artwork can come from, plus a value for no artwork.
 */
using System.Windows.Forms;
using AlnoZa;
using AlnoZa.AppFx;



namespace AlnoZa.Utils
{
    public enum ArtworkType
    {
        Original,
        FrameAsArtwork,
        FromYoutube,
        FromLocalFile,  
        NoArtwork
    }
}
