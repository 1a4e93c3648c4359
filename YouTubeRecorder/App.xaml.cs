/*
 * Declares the application class, which carries one static flag shared process-wide.
 */
using System.Windows;

namespace YouTubeRecorder
{
    public partial class App : Application
    {
        /// <summary>
        /// Starts false; nothing here resets it after it is set.
        /// </summary>
        public static bool CancelCurrentDownloads { get; set; } = false;
    }
}
