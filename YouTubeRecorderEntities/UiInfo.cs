/*
 * Settable strings describing one video for display: path, name, resolution, sample rate, image
 * URI and ID.
 */
namespace YouTubeRecorder.Entities
{
    public class UiInfo
    {
        public string FullPath { get; set; }
        public string VideoName { get; set; }
        public string VideoResolution { get; set; }
        public string AudioSampleRate { get; set; }
        public string ImgUri { get; set; }
        public string YouTubeID { get; set; }
        /// <summary>
        /// Defaults to false until something sets it.
        /// </summary>
        public bool HasBeenDownloaded { get; set; }
    }
}
