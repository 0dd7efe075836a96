/*
 * Keeps the download state of one list entry: its id, its checked, removed and successful flags,
 * and its output name, folder and path. For a playlist it also holds the child entries and their
 * video file variants. Each child carries its own AdditionalInfo in UserData, and
 * CheckedPlaylistItems reads that to filter the children. The file variants gathered through
 * AddPlaylistItemFile are looked up by SelectedItemFileId when GetSelectedFormat is called.
 */
using System.Collections.Generic;

namespace AlnoZa.Utils.DownloaderHelper
{
    public class AdditionalInfo
    {
        #region Fields (12) 

        private ulong _id;
        private bool _isPlaylist;
        private bool _allItemsReadyToDownload;
        private List<DownloadListItem> _playlistItems;
        private List<VideoFileInfo> _playlistItemFiles;
        private bool _removed;
        private bool _checked;
        private bool _successful;
        private int _selectedItemFileId;
        private string _outputName;
        private string _outputDir;
        private string _outputPath;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Starts checked and not removed, with -1 as the selection. Id stays 0, both lists stay
        /// null and IsPlaylist stays false until they are set.
        /// </summary>
        public AdditionalInfo()
        {
            Removed = false;
            Checked = true;
            SelectedItemFileId = -1;
        }

        /// <summary>
        /// The list is stored as passed, with no copy and no null check, so the caller and this
        /// object share it.
        /// </summary>
        public AdditionalInfo(ulong id, bool isPlaylist, List<DownloadListItem> playlistItems) 
        {
            this.Id = id;
            this.IsPlaylist = isPlaylist;
            this.PlaylistItems = playlistItems;
            this.SelectedItemFileId = -1;
            this.Removed = false;
            this.Checked = true;
            this.AllItemsReadyToDownload = false;
        }

        #endregion Constructors 

        #region Properties (13) 

        public ulong Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool IsPlaylist
        {
            get { return _isPlaylist; }
            set { _isPlaylist = value; }
        }

        public bool AllItemsReadyToDownload
        {
            get { return _allItemsReadyToDownload; }
            set { _allItemsReadyToDownload = value; }
        }

        public List<DownloadListItem> PlaylistItems
        {
            get { return _playlistItems; }
            set { _playlistItems = value; }
        }

        /// <summary>
        /// PlaylistItems must not be null here, because reading Count on a null list throws. An
        /// empty list gives null, but children with none checked give an empty list. Children whose
        /// UserData is not an AdditionalInfo are skipped. For example, three children with two
        /// checked give a list of those two, in their original order.
        /// </summary>
        public List<DownloadListItem> CheckedPlaylistItems
        {
            get
            {
                if (PlaylistItems.Count == 0)
                {
                    return null;
                }
                List<DownloadListItem> result = new List<DownloadListItem>();
                foreach (DownloadListItem item in PlaylistItems)
                {
                    AdditionalInfo add = item.UserData as AdditionalInfo;
                    if (add != null && add.Checked)
                    {
                        result.Add(item);
                    }
                }
                return result;
            }
        }

        public List<VideoFileInfo> PlaylistItemFiles
        {
            get { return _playlistItemFiles; }
            set { _playlistItemFiles = value; }
        }

        public bool Removed
        {
            get { return _removed; }
            set { _removed = value; }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        public bool Successful
        {
            get { return _successful; }
            set { _successful = value; }
        }

        /// <summary>
        /// -1 is set by both constructors. GetSelectedFormat casts this value to ulong, so in the
        /// default unchecked context -1 becomes ulong.MaxValue.
        /// </summary>
        public int SelectedItemFileId
        {
            get { return _selectedItemFileId; }
            set { _selectedItemFileId = value; }
        }

        public string OutputName
        {
            get { return _outputName; }
            set { _outputName = value; }
        }

        /// <summary>
        /// Backed by _outputDir. Nothing in this class combines OutputName and OutputFolder into
        /// OutputPath, so each of the three must be set on its own.
        /// </summary>
        public string OutputFolder
        {
            get { return _outputDir; }
            set { _outputDir = value; }
        }

        public string OutputPath
        {
            get { return _outputPath; }
            set { _outputPath = value; }
        }

        #endregion Properties 

        #region Methods (4) 

        // Public Methods (3) 

        public void AddPlaylistItem(DownloadListItem item)
        {
            // Null items are ignored. The list is created on the first add, so this also works
            // after the parameterless constructor, which leaves the list null.
            if (item == null)
            {
                return;
            }
            if (PlaylistItems == null)
            {
                PlaylistItems = new List<DownloadListItem>();
            }
            PlaylistItems.Add(item);
        }

        /// <summary>
        /// Same lazy-create pattern as AddPlaylistItem, with null files ignored.
        /// </summary>
        public void AddPlaylistItemFile(VideoFileInfo videoFile)
        {
            if (videoFile == null)
            {
                return;
            }
            if (PlaylistItemFiles == null)
            {
                PlaylistItemFiles = new List<VideoFileInfo>();
            }
            PlaylistItemFiles.Add(videoFile);
        }

        /// <summary>
        /// Returns null when no file variants exist or when none has a matching Id.
        /// </summary>
        public VideoFileInfo GetSelectedFormat()
        {
            return GetVideoFile((ulong)SelectedItemFileId);
        }

        // Private Methods (1) 

        private VideoFileInfo GetVideoFile(ulong id)
        {
            if (PlaylistItemFiles == null)
            {
                return null;
            }
            // A linear scan in which the first match wins, so with duplicate Ids any later entries
            // are never returned.
            foreach (VideoFileInfo fInf in PlaylistItemFiles)
            {
                if (fInf.Id == id)
                {
                    return fInf;
                }
            }
            return null;
        }

        #endregion Methods 
    }
}
