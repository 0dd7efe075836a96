/*
 * Declares a callback that receives one log message string.
 */
using System.Net.Sockets;

namespace AlnoZa.SimpleLogger
{
    public delegate void LogDelegate(string message);
}
