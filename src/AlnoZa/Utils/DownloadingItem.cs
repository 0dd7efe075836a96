/*
 * Holds one URL string, given to the constructor and still writable through the public setter.
 */
namespace AlnoZa.Utils
{
    public class DownloadingItem
    {
        #region Properties (1) 

        public string Url { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        public DownloadingItem(string url) 
        {
            Url = url;
        }

        #endregion Constructors 
    }
}
