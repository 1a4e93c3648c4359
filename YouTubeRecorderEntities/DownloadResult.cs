/*
 * Three download outcomes; NOTHING, being listed first, is the enum's default value.
 */
namespace YouTubeRecorder.Entities
{
    public enum DownloadResult
    {
        NOTHING,
        OK,
        FAILED
    }
}
