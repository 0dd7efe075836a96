/*
 * Copies the files of one folder, or a whole folder tree, into a target folder, deletes a file by
 * name from one folder, and strips trailing slashes from a path. Each entry point takes object
 * arguments and casts them, and quietly returns (or returns false) on empty paths or a missing
 * source folder. CopyDirectoryTree calls CopyFilesInDirectory for each level and then recurses
 * into every subfolder, passing the same optional reporter down. The two nested interfaces are the
 * callbacks that receive each copied or deleted path.
 */
namespace FileCopyTools
{
    internal class DirectoryCopier
    {
        public static string TrimTrailingSeparators(object segment)
        {
            // The cast throws for a non-string argument, while null and empty strings come back
            // unchanged.
            string path = (string)segment;
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string result = path.Trim();
            // Surrounding whitespace is trimmed first, then cut ends at the first index of the
            // trailing run of slashes, so "C:\data//" (length 9) stops at 'a' with cut 7 and
            // returns "C:\data"; a path made only of separators becomes empty.
            int cut = -1;
            for (int i = result.Length - 1; i >= 0; i--)
            {
                if (result[i] != '\\' && result[i] != '/')
                {
                    break;
                }
                cut = i;
            }
            if (cut >= 0 && cut < result.Length)
            {
                result = result.Substring(0, cut);
            }
            return result;
        }

        public static void CopyFilesInDirectory(object sourceFolder, object targetFolder, object copyReporter)
        {
            string source = (string)sourceFolder;
            string target = (string)targetFolder;
            // A null reporter is allowed and simply skips reporting.
            IFileCopyReporter reporter = (IFileCopyReporter)copyReporter;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            if (!System.IO.Directory.Exists(source))
            {
                return;
            }
            // A missing target is created, but a missing source ends the call without copying
            // anything.
            if (!System.IO.Directory.Exists(target))
            {
                System.IO.Directory.CreateDirectory(target);
            }
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(source);
            System.IO.FileInfo[] files = directory.GetFiles();
            if (files == null)
            {
                return;
            }
            // Only files directly inside source are copied, and existing files at the destination
            // are overwritten.
            foreach (System.IO.FileInfo file in files)
            {
                string destination = System.IO.Path.Combine(target, file.Name);
                System.IO.File.Copy(file.FullName, destination, true);
                if (reporter != null)
                {
                    // The reporter gets the destination path but the size of the source file in
                    // bytes.
                    reporter.ReportCopied(destination, file.Length);
                }
            }
        }

        public static void CopyDirectoryTree(object sourceFolder, object targetFolder, object reporter)
        {
            string source = (string)sourceFolder;
            string target = (string)targetFolder;
            if (string.IsNullOrEmpty(source))
            {
                return;
            }
            if (string.IsNullOrEmpty(target))
            {
                return;
            }
            if (!System.IO.Directory.Exists(source))
            {
                return;
            }
            if (!System.IO.Directory.Exists(target))
            {
                System.IO.Directory.CreateDirectory(target);
            }
            // Files of this level are copied before any subfolder, and subfolders are then walked
            // depth-first with the same reporter.
            CopyFilesInDirectory(source, target, reporter);
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(source);
            System.IO.DirectoryInfo[] subdirectories = directory.GetDirectories();
            if (subdirectories == null)
            {
                return;
            }
            foreach (System.IO.DirectoryInfo subdirectory in subdirectories)
            {
                string destination = System.IO.Path.Combine(target, subdirectory.Name);
                if (!System.IO.Directory.Exists(destination))
                {
                    System.IO.Directory.CreateDirectory(destination);
                }
                CopyDirectoryTree(subdirectory.FullName, destination, reporter);
            }
        }

        /// <summary>
        /// Returns true only when a matching file was found and deleted; empty arguments, a missing
        /// folder or no match give false.
        /// </summary>
        public static bool PruneFiles(object folder, object name, object collector)
        {
            string directoryPath = (string)folder;
            string fileName = (string)name;
            IFileNameCollector recorder = (IFileNameCollector)collector;
            if (string.IsNullOrEmpty(directoryPath))
            {
                return false;
            }
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            if (!System.IO.Directory.Exists(directoryPath))
            {
                return false;
            }
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(directoryPath);
            System.IO.FileInfo[] files = directory.GetFiles();
            if (files == null)
            {
                return false;
            }
            foreach (System.IO.FileInfo file in files)
            {
                // The comparison ignores case, so "Readme.TXT" matches "readme.txt"; only
                // top-level files are searched and the loop returns after the first match, so at
                // most one file is deleted.
                if (string.Compare(file.Name, fileName, true) != 0)
                {
                    continue;
                }
                System.IO.File.Delete(file.FullName);
                if (recorder != null)
                {
                    recorder.Add(file.FullName);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Receives each copied file's destination path and its size in bytes.
        /// </summary>
        public interface IFileCopyReporter
        {
            void ReportCopied(string fileName, long size);
        }

        /// <summary>
        /// Receives the full path of a file that PruneFiles deleted.
        /// </summary>
        public interface IFileNameCollector
        {
            void Add(string fileName);
        }
    }
}
