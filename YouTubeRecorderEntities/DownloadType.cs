/*
 * Two download kinds; Audio, listed first, is the default value.
 */
namespace YouTubeRecorder.Entities
{
    public enum DownloadType
    {
        Audio,
        Video
    }
}
