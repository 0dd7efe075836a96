using System;
using System.Collections.Generic;
using System.IO;
using DirectorySync;
using FileCopyTools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DirectoryCopier and DirectoryMirror, which offer the same rules, side by side.
    /// </summary>
    public class FolderCopyTests : IDisposable, DirectoryCopier.IFileCopyReporter, DirectoryCopier.IFileNameCollector,
        DirectoryMirror.IFileSizeReporter, DirectoryMirror.IFileNameCollector
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "copy-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One list collects reports from both classes and all four interfaces.
        /// </summary>
        private readonly List<string> reported = new List<string>();

        public void ReportCopied(string fileName, long size) { reported.Add(fileName + " " + size); }
        public void Report(string fileName, long size) { reported.Add(fileName + " " + size); }
        public void Add(string fileName) { reported.Add(fileName); }

        private string Tree()
        {
            string source = Path.Combine(root, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bb");
            return source;
        }

        [Fact]
        public void TreesAreCopiedWithEachFileReported()
        {
            string source = Tree();
            DirectoryCopier.CopyDirectoryTree(source, Path.Combine(root, "copier"), this);
            DirectoryMirror.CopyDirectoryTree(source, Path.Combine(root, "mirror"), this);
            foreach (string target in new[] { "copier", "mirror" })
            {
                Assert.Equal("bb", File.ReadAllText(Path.Combine(root, target, "sub", "b.txt")));
                Assert.Contains(Path.Combine(root, target, "a.txt") + " 3", reported);
                Assert.Contains(Path.Combine(root, target, "sub", "b.txt") + " 2", reported);
            }
            // Each of the two copies reports two files. Folders are not reported.
            Assert.Equal(4, reported.Count);
        }

        [Fact]
        public void TrailingSlashesAreTrimmed()
        {
            foreach (Func<string, string> trim in new Func<string, string>[] { p => DirectoryCopier.TrimTrailingSeparators(p), p => DirectoryMirror.TrimTrailingSeparators(p) })
            {
                // Trailing slashes of either kind and outer spaces are removed. Inner separators
                // stay, an all-separator path becomes empty, and null stays null.
                Assert.Equal(@"C:\data", trim(@"C:\data\\"));
                Assert.Equal("", trim("///"));
                Assert.Equal("dir", trim(" dir/ "));
                Assert.Equal(@"C:\a/b", trim(@"C:\a/b"));
                Assert.Null(trim(null));
            }
        }

        [Fact]
        public void TheFirstFileMatchingTheNameIsDeletedIgnoringCase()
        {
            string source = Tree();
            File.WriteAllText(Path.Combine(source, "c.txt"), "");
            Assert.True(DirectoryCopier.PruneFiles(source, "A.TXT", this));
            Assert.True(DirectoryMirror.PruneFiles(source, "C.Txt", this));
            // The file is already gone, so a second prune returns false.
            Assert.False(DirectoryCopier.PruneFiles(source, "a.txt", this));
            // Only top-level files are searched, so b.txt in sub is not found.
            Assert.False(DirectoryMirror.PruneFiles(source, "b.txt", this));
            Assert.Equal(new[] { "sub" }, Array.ConvertAll(new DirectoryInfo(source).GetFileSystemInfos(), f => f.Name));
            // Each deletion is reported with the full path as found on disk, not the name that was
            // asked for.
            Assert.Equal(new[] { Path.Combine(source, "a.txt"), Path.Combine(source, "c.txt") }, reported);
        }

        [Fact]
        public void NullEmptyOrMissingInputsChangeNothing()
        {
            string source = Tree();
            string missing = Path.Combine(root, "missing");
            string target = Path.Combine(root, "target");
            // Each case: source folder, target folder, file name.
            foreach (string[] args in new[] { new[] { null, target, "a.txt" }, new[] { source, "", "" }, new[] { missing, target, "a.txt" } })
            {
                // In every case nothing is copied, deleted or reported, and the target is never
                // created.
                DirectoryCopier.CopyDirectoryTree(args[0], args[1], this);
                DirectoryMirror.CopyDirectoryTree(args[0], args[1], this);
                Assert.False(DirectoryCopier.PruneFiles(args[0], args[2], this));
                Assert.False(DirectoryMirror.PruneFiles(args[0], args[2], this));
            }
            Assert.False(Directory.Exists(target));
            Assert.Empty(reported);
            Assert.True(File.Exists(Path.Combine(source, "a.txt")));
        }

        public void Dispose()
        {
            // The trim test creates no folder, so root may not exist, and Delete throws on a
            // missing folder.
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }
    }
}
