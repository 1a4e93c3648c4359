/*
 * Carries one download's outcome, audio or video kind, name, numeric size and a WPF bitmap
 * thumbnail.
 */
using System.Windows.Media.Imaging;

namespace YouTubeRecorder.Entities
{
    public class DownloadInfo
    {
        public DownloadResult Result { get; set; }
        public DownloadType Type { get; set; }
        public string Name { get; set; }
        public double Size { get; set; }
        public BitmapImage Thumbnail { get; set; }
    }
}
