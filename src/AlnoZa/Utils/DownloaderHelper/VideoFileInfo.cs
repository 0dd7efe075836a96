using System;
using System.Xml.XPath;

namespace AlnoZa.Utils.DownloaderHelper
{
    /// <summary>
    ///     Информация о доступном к скачиванию файле
    /// </summary>
    public class VideoFileInfo
    {
        private uint _frameWidth;
        private uint _frameHeight;
        private ulong _id;
        private VideoFormatType _videoFormat;
        private int _size;

        /// <summary>
        ///     Ширина фрейма видео
        /// </summary>
        public uint FrameWidth
        {
            get { return _frameWidth; }
            set { _frameWidth = value; }
        }

        /// <summary>
        ///     Высота фрейма видео
        /// </summary>
        public uint FrameHeight
        {
            get { return _frameHeight; }
            set { _frameHeight = value; }
        }

        /// <summary>
        ///     Id файла
        /// </summary>
        public ulong Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        ///     Формат видео файла
        /// </summary>
        public VideoFormatType VideoFormat
        {
            get { return _videoFormat; }
            set { _videoFormat = value; }
        }

        /// <summary>
        ///     Размер файла в КБайтах
        /// </summary>
        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public VideoFileInfo(uint frameWidth, uint frameHeight, ulong id, ulong size, VideoFormatType videoFormat)
        {
            FrameWidth = frameWidth;
            FrameHeight = frameHeight;
            Id = id;
            VideoFormat = videoFormat;
            // The kilobyte count is cast from ulong to int, so only sizes that fit in an int carry
            // over unchanged.
            Size = (int) size;
        }

        /// <summary>
        /// This is worked out from FrameHeight on each read, so it follows any later change to the
        /// height.
        /// </summary>
        public DisplayResolutionStandards DRStandard
        {
            get { return GetDRStandard(FrameHeight); }
        }

        public override string ToString()
        {
            string retStr = string.Format("formatType: {0}. displayResolution: {1}. size: {2}", GetFormatTypeStr(),
                GetDRStandardStr(), GetSizeStr());
            return retStr;
        }

        /// <summary>
        ///     Возвращает строковое представление типа разрешения
        /// </summary>
        public string GetDRStandardStr()
        {
            // These thresholds match GetDRStandard; if one list changes, change the other so the
            // text and the enum value stay the same.
            if (FrameHeight <= 240)
                return "LDTV240p";
            else if (FrameHeight <= 360)
                return "SDTV360p";
            else if (FrameHeight <= 480)
                return "EDTV480p";
            else if (FrameHeight <= 720)
                return "HDTV720p";
            else if (FrameHeight <= 1080)
                return "HDTV1080p";
            else
                return "Digital4K";
        }

        /// <summary>
        ///     Возвращает тип разрешения, произведя соответствие на основе значения высоты в пикселях
        ///     временной области
        /// </summary>
        public static DisplayResolutionStandards GetDRStandard(uint frameHeight)
        {
            // Each class is an upper bound on the height, so 361 to 480 maps to EDTV480p, and
            // anything above 1080 maps to Digital4K.
            if (frameHeight <= 240)
                return DisplayResolutionStandards.LDTV240p;
            else if (frameHeight <= 360)
                return DisplayResolutionStandards.SDTV360p;
            else if (frameHeight <= 480)
                return DisplayResolutionStandards.EDTV480p;
            else if (frameHeight <= 720)
                return DisplayResolutionStandards.HDTV720p;
            else if (frameHeight <= 1080)
                return DisplayResolutionStandards.HDTV1080p;
            else
                return DisplayResolutionStandards.Digital4K;
        }

        /// <summary>
        ///     Значение формата видео в строковом формате
        /// </summary>
        public string GetFormatTypeStr()
        {
            // Formats without a case here fall back to "unknown", and GetFormatExtention gives
            // ".unk" for the same formats; add new formats to both switches.
            switch (VideoFormat)
            {
                case VideoFormatType.Video3GP:
                    return "video/3gpp";
                case VideoFormatType.VideoFLV:
                    return "video/flv";
                case VideoFormatType.VideoMP4:
                    return "video/mp4";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        ///     Возвращает расширение файла
        /// </summary>
        public string GetFormatExtention()
        {
            switch (VideoFormat)
            {
                case VideoFormatType.Video3GP:
                    return ".3gp";
                case VideoFormatType.VideoFLV:
                    return ".flv";
                case VideoFormatType.VideoMP4:
                    return ".mp4";
                default:
                    return ".unk";
            }
        }

        /// <summary>
        ///     Возвращает размер в виде удобной для чтения строки со впомогательными единицами измерения
        /// </summary>
        public string GetSizeStr()
        {
            double size = Size/1024f; // переводим в мегабайты

            // Size is in kilobytes, so dividing twice by 1024 gives gigabytes; 1,572,864 KB
            // becomes 1536 MB and then 1.5 GB.
            double sizeRounded = Math.Round(size/1024, 1); // переводим в гигабайты и округляем до 1 знака после запятой

            // The gigabyte form is used only when the rounded value is above 1, so a file that
            // rounds to exactly 1.0 GB is still shown in megabytes, for example 1024 MB.
            if (sizeRounded > 1) // если уже более 1 гигабайта 
            {
                // Whole gigabyte values are printed without a fractional part, so 2.0 is shown as
                // "2 GB" rather than "2. GB".
                if ((sizeRounded - (int) sizeRounded) != 0) // если число имеет хотя бы 1 знак после запятой
                    return string.Format("{0:#.#} GB", sizeRounded);
                return string.Format("{0:#} GB", sizeRounded);
            }
            else
                return string.Format("{0:#.#} MB", size);
        }

        /// <summary>
        ///     Возвращает строковое представление разрешения.
        /// </summary>
        public string GetResolutionStr()
        {
            // The separator between width and height is the character used in this literal, so
            // compare against the same character when parsing the text back.
            return string.Format("{0}х{1}", FrameWidth, FrameHeight);
        }
    }
}
