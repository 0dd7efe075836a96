using System;
using System.IO;
using System.Reflection;
using AlnoZa.Utils;

namespace AlnoZa.SimpleLogger
{
    /// <summary>
    /// The process's one log file: Init picks the file, Instance hands out the writer, and every
    /// call appends one line with the time and the level.
    /// </summary>
    public class Log : ILogWriter
    {
        private static Log instance;
        private readonly string fileName;

        private Log(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Null or empty names the entry assembly's name with ".log" in the temp folder. False
        /// when the file cannot be opened for appending.
        /// </summary>
        public static bool Init(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof(Log).Assembly;
                fileName = Path.Combine(Path.GetTempPath(), entry.GetName().Name + ".log");
            }
            try
            {
                File.AppendAllText(fileName, "");
            }
            catch (Exception)
            {
                return false;
            }
            instance = new Log(fileName);
            return true;
        }

        public static Log Instance()
        {
            return instance;
        }

        public void LogStartRecord(string text)
        {
            Write("START", text ?? Environment.CommandLine);
        }

        public bool IsTraceEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }

        public void Trace(string message) { Write("TRACE", message); }
        public void Debug(string message) { Write("DEBUG", message); }
        public void Info(string message) { Write("INFO", message); }
        public void Notice(string message) { Write("NOTICE", message); }
        public void Error(string message) { Write("ERROR", message); }

        private void Write(string level, string message)
        {
            File.AppendAllText(fileName, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }
}
