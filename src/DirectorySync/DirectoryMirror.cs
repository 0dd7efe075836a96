/*
 * Copies directory contents, one level or a whole tree, and deletes a named file, working directly
 * on the file system. CopyDirectoryTree copies each level's files through CopyFiles, then recurses
 * into every subdirectory, creating target folders as it goes. Optional callbacks receive each
 * copied file's path and size, or the deleted file's path. Arguments arrive as object and are cast
 * to string or to the nested interfaces. TrimTrailingSeparators only normalises path text and uses
 * no shared state.
 */
using System;
using System.IO;

namespace DirectorySync
{
    internal class DirectoryMirror
    {
        #region Static Methods

        public static string TrimTrailingSeparators(object path)
        {
            // Null or empty input is returned unchanged; whitespace-only input passes this check
            // and becomes empty after the trim.
            if (string.IsNullOrEmpty((string)path))
            {
                return (string)path;
            }

            string result = ((string)path).Trim();
            // cut ends as the lowest index of the trailing separator run, or -1 if there is none.
            // For example, " C:\data\/ " trims to "C:\data\/", where indices 7 and 8 are
            // separators, so cut is 7 and the result is "C:\data". A string made only of
            // separators becomes empty.
            int cut = -1;
            int index = result.Length - 1;

            while (index >= 0 && (result[index] == '\\' || result[index] == '/'))
            {
                cut = index;
                index--;
            }

            if (cut >= 0 && cut < result.Length)
            {
                result = result.Substring(0, cut);
            }

            return result;
        }

        /// <summary>
        /// Copies only the top-level files and overwrites existing targets. It returns silently
        /// when either path is empty or the source is missing. A reporter that does not implement
        /// IFileSizeReporter throws InvalidCastException at the first copied file.
        /// </summary>
        public static void CopyFiles(object source, object target, object reporter)
        {
            string sourcePath = (string)source;
            string targetPath = (string)target;

            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetPath))
            {
                return;
            }

            if (!Directory.Exists(sourcePath))
            {
                return;
            }

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            DirectoryInfo directory = new DirectoryInfo(sourcePath);
            FileInfo[] files = directory.GetFiles();
            if (files == null)
            {
                return;
            }

            foreach (FileInfo file in files)
            {
                string destination = Path.Combine(targetPath, file.Name);
                File.Copy(file.FullName, destination, true);

                // The size reported is the source file's length, paired with the destination path.
                if (reporter != null)
                {
                    ((IFileSizeReporter)reporter).Report(destination, file.Length);
                }
            }
        }

        /// <summary>
        /// Works depth-first: each level's files are copied before its subdirectories are entered,
        /// and each subdirectory's target folder is created before the recursive call.
        /// </summary>
        public static void CopyDirectoryTree(object source, object target, object reporter)
        {
            string sourcePath = (string)source;
            string targetPath = (string)target;

            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetPath))
            {
                return;
            }

            if (!Directory.Exists(sourcePath))
            {
                return;
            }

            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            CopyFiles(sourcePath, targetPath, reporter);

            DirectoryInfo directory = new DirectoryInfo(sourcePath);
            DirectoryInfo[] subdirectories = directory.GetDirectories();
            if (subdirectories == null)
            {
                return;
            }

            foreach (DirectoryInfo subdirectory in subdirectories)
            {
                string destination = Path.Combine(targetPath, subdirectory.Name);
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }

                CopyDirectoryTree(subdirectory.FullName, destination, reporter);
            }
        }

        /// <summary>
        /// Returns true after deleting the first file whose name matches ignoring case, and any
        /// later matches stay in place. Invalid input or no match returns false.
        /// </summary>
        public static bool PruneFiles(object directory, object fileName, object collector)
        {
            string directoryPath = (string)directory;
            string name = (string)fileName;

            if (string.IsNullOrEmpty(directoryPath) || string.IsNullOrEmpty(name))
            {
                return false;
            }

            if (!Directory.Exists(directoryPath))
            {
                return false;
            }

            DirectoryInfo info = new DirectoryInfo(directoryPath);
            FileInfo[] files = info.GetFiles();
            if (files == null)
            {
                return false;
            }

            foreach (FileInfo file in files)
            {
                // The ignoreCase overload compares by the current culture's rules.
                if (string.Compare(file.Name, name, true) != 0)
                {
                    continue;
                }

                File.Delete(file.FullName);

                // The collector hears of the path only after the delete has succeeded.
                if (collector != null)
                {
                    ((IFileNameCollector)collector).Add(file.FullName);
                }

                return true;
            }

            return false;
        }

        #endregion Static Methods

        #region Interfaces

        /// <summary>
        /// Receives the full path of each file PruneFiles deletes.
        /// </summary>
        public interface IFileNameCollector
        {
            void Add(string fileName);
        }

        /// <summary>
        /// Receives each copied file's destination path and its source length in bytes.
        /// </summary>
        public interface IFileSizeReporter
        {
            void Report(string fileName, long size);
        }

        #endregion Interfaces
    }
}
