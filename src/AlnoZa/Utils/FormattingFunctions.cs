using System;

namespace AlnoZa.Utils
{
    public static class FormattingFunctions
    {
        /// <summary>
        /// "1.2.3.4" reads "1.2.3 build 4".
        /// </summary>
        public static string GetVerboseVersion(string version)
        {
            // Throws on null or malformed input. With fewer than four parts, Build or Revision is
            // -1, so "1.2.3" reads "1.2.3 build -1".
            Version parsed = new Version(version);
            return String.Format("{0}.{1}.{2} build {3}", parsed.Major, parsed.Minor, parsed.Build, parsed.Revision);
        }
    }
}
