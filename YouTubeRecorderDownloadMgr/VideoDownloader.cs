/*
 * Writes the chosen YouTube stream's bytes into DownloadFolder under the video's full name and
 * records that path as an OK Result.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using VideoLibrary;
using YouTubeRecorder.Entities;
using System.IO;

namespace YouTubeRecorder.DownloadMgr
{
    public class VideoDownloader : Downloader
    {
        public override async Task Download()
        {
            // When the folder or the ID is missing, nothing runs and Result keeps its earlier
            // value.
            if (this.HasBeenInitialized())
            {


                // Reset to NOTHING before the lookup so a missing video is reported rather
                // than an earlier result.
                Result = new Entities.DownloadInfo() { Result = Entities.DownloadResult.NOTHING, Name = "" };
                YouTubeVideo v = await GetVideo();
                if (v != null)
                {
                    // Any existing file with the same name is overwritten.
                    System.IO.File.WriteAllBytes(this.DownloadFolder + v.FullName, v.GetBytes());
                    Result = new Entities.DownloadInfo() { Result = Entities.DownloadResult.OK, Name = this.DownloadFolder + v.FullName };
                }
                
            }
        }
    }
}
