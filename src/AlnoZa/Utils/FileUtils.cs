using System;
using System.IO;

namespace AlnoZa.Utils
{
    public static class FileUtils
    {
        public enum BrareniaFolderType
        {
            RoamingIEHelpers
        }

        /// <summary>
        /// The folder named by the type under the company's folder in the roaming application data.
        /// </summary>
        public static string GetBrareniaFolder(BrareniaFolderType type)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Programs.CompanyName, type.ToString());
        }
    }
}
