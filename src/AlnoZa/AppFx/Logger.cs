using AlnoZa.SimpleLogger;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    public static class Logger
    {
        /// <summary>
        /// The log file is named by fileName, or by the entry assembly when it is empty; null when
        /// that file cannot be written.
        /// </summary>
        public static ILogWriter GetLogger(string fileName)
        {
            return Log.Init(fileName) ? Log.Instance() : null;
        }
    }
}
