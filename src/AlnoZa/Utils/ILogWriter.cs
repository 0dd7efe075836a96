namespace AlnoZa.Utils
{
    /// <summary>
    /// A log that the library's classes write to, one line per call; the Is*Enabled checks let
    /// callers skip building a message for a level that is off.
    /// </summary>
    public interface ILogWriter
    {
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Notice(string message);
        void Error(string message);
        bool IsTraceEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsErrorEnabled { get; }
    }
}
