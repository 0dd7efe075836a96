using System.Collections.Generic;
using AlnoZa.Utils;

namespace Host.QueryContracts
{
    /// <summary>
    /// A program's handler in the browser: Query on install, Reset on uninstall.
    /// </summary>
    public interface IMediaQuery
    {
        IList<object> Query(string path, bool firstFlag, bool secondFlag, string filter);
        void Reset();
        void SetLogWriter(ILogWriter logWriter);
    }
}
