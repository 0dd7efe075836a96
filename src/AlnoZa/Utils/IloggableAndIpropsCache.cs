using AlnoZa.SimpleLogger;

namespace AlnoZa.Utils
{
    // Interface for loggable classes
    public interface ILoggable
    {
        /// <summary>
        /// Injects the log writer the class writes to.
        /// </summary>
        void SetLogger(ILogWriter log);
    }
    // Interface for cache of props
    public interface IPropsCache
    {
        /// <summary>
        /// Two set overloads exist, so a string value binds to the string overload rather than
        /// object.
        /// </summary>
        void set(string key, object value);
        void set(string key, string value);
        void remove(string key);
        void clear();
    }
}
