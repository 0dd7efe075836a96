namespace AlnoZa.Utils
{
    // Types of the maker's library that the first commit names only in signatures: bare
    // declarations, so that those signatures compile.
    public enum UIProgressState
    {
    }

    public class TagsInfo
    {
    }

    public class ConversionInfo
    {
    }

    public class HtmlGenerationSettings
    {
    }

    public class DownloadListItem
    {
        public object UserData { get; set; }
    }
}

namespace AlnoZa.Languages
{
    public interface ILocalizable
    {
    }
}

namespace AlnoZa.AppFx.ADS_pro
{
    public class GetBrareniaAdsParamsCompletedEventArgs : System.EventArgs
    {
    }
}
