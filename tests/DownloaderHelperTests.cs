using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using AlnoZa.Utils;
using AlnoZa.Utils.DownloaderHelper;
using Xunit;

namespace Tests
{
    public class DownloaderHelperTests
    {
        private static VideoFileInfo Video(uint height, ulong sizeKb, VideoFormatType format = VideoFormatType.VideoMP4, ulong id = 1)
        {
            // Width is height * 16 / 9 in integer math: 720 gives 1280, and 240 gives 426.
            return new VideoFileInfo(height * 16 / 9, height, id, sizeKb, format);
        }

        private static DownloadListItem Item(bool? isChecked)
        {
            return new DownloadListItem { UserData = isChecked == null ? null : new AdditionalInfo { Checked = isChecked.Value } };
        }

        [Fact]
        public void ResolutionClassChangesAboveEachThreshold()
        {
            // Each bound is inclusive. The class changes only at one above 240, 360, 480, 720 and
            // 1080.
            var expected = new Dictionary<uint, DisplayResolutionStandards>
            {
                { 240, DisplayResolutionStandards.LDTV240p }, { 241, DisplayResolutionStandards.SDTV360p },
                { 360, DisplayResolutionStandards.SDTV360p }, { 361, DisplayResolutionStandards.EDTV480p },
                { 480, DisplayResolutionStandards.EDTV480p }, { 481, DisplayResolutionStandards.HDTV720p },
                { 720, DisplayResolutionStandards.HDTV720p }, { 721, DisplayResolutionStandards.HDTV1080p },
                { 1080, DisplayResolutionStandards.HDTV1080p }, { 1081, DisplayResolutionStandards.Digital4K },
            };
            foreach (var pair in expected)
            {
                Assert.Equal(pair.Value, Video(pair.Key, 1).DRStandard);
                Assert.Equal(pair.Value.ToString(), Video(pair.Key, 1).GetDRStandardStr());
            }
        }

        [Fact]
        public void SizeTextIsInMegabytesUpToOneGigabyte()
        {
            // Fixes the decimal point to "." to match the expected text.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Sizes are in KB: 1572864 / 1048576 = 1.5 GB.
            Assert.Equal("1.5 GB", Video(720, 1572864).GetSizeStr());
            Assert.Equal("2 GB", Video(720, 2097152).GetSizeStr());
            // Exactly 1048576 KB, one gigabyte, still shows in megabytes.
            Assert.Equal("1024 MB", Video(720, 1048576).GetSizeStr());
            Assert.Equal("2.5 MB", Video(720, 2560).GetSizeStr());
        }

        [Fact]
        public void FormatTypeExtensionAndResolutionText()
        {
            Assert.Equal("video/mp4 .mp4", Video(720, 1, VideoFormatType.VideoMP4).GetFormatTypeStr() + " " + Video(720, 1, VideoFormatType.VideoMP4).GetFormatExtention());
            Assert.Equal("video/flv .flv", Video(720, 1, VideoFormatType.VideoFLV).GetFormatTypeStr() + " " + Video(720, 1, VideoFormatType.VideoFLV).GetFormatExtention());
            Assert.Equal("video/3gpp .3gp", Video(720, 1, VideoFormatType.Video3GP).GetFormatTypeStr() + " " + Video(720, 1, VideoFormatType.Video3GP).GetFormatExtention());
            Assert.Equal("unknown .unk", Video(720, 1, VideoFormatType.Unknown).GetFormatTypeStr() + " " + Video(720, 1, VideoFormatType.Unknown).GetFormatExtention());
            Assert.Equal("1280х720", Video(720, 1).GetResolutionStr());
        }

        [Fact]
        public void CheckedPlaylistItemsLeaveOutUncheckedAndBareItems()
        {
            AdditionalInfo playlist = new AdditionalInfo(7, true, new List<DownloadListItem>());
            // An empty playlist gives null, not an empty list.
            Assert.Null(playlist.CheckedPlaylistItems);
            DownloadListItem wanted = Item(true);
            playlist.AddPlaylistItem(wanted);
            playlist.AddPlaylistItem(Item(false));
            playlist.AddPlaylistItem(Item(null));
            // Null is not stored, so four adds leave three items. An item without UserData is
            // never counted as checked.
            playlist.AddPlaylistItem(null);
            Assert.Equal(3, playlist.PlaylistItems.Count);
            Assert.Equal(new[] { wanted }, playlist.CheckedPlaylistItems);
        }

        [Fact]
        public void SelectedFormatIsTheFileWithTheSelectedId()
        {
            AdditionalInfo info = new AdditionalInfo();
            Assert.Null(info.GetSelectedFormat());
            VideoFileInfo hd = Video(720, 1, id: 5);
            info.AddPlaylistItemFile(Video(360, 1, id: 4));
            info.AddPlaylistItemFile(hd);
            info.AddPlaylistItemFile(null);
            // No file carries the selected id yet.
            Assert.Null(info.GetSelectedFormat());
            info.SelectedItemFileId = 5;
            Assert.Same(hd, info.GetSelectedFormat());
            // The null file was not added.
            Assert.Equal(2, info.PlaylistItemFiles.Count);
        }
    }
}
