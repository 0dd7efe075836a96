namespace Host.SinkContracts
{
    /// <summary>
    /// Takes a program's browser settings on install (Submit) and clears them on uninstall (Flush).
    /// </summary>
    public interface IMediaSink
    {
        void Submit(string path, bool firstFlag, bool secondFlag, string value);
        void Flush();
    }
}
