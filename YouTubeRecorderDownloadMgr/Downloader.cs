/*
 * Holds the shared state and YouTube lookups for the downloaders: the caller sets DownloadFolder
 * and YouTubeID, and a subclass's Download fills Result. GetVideo resolves the ID through the
 * VideoLibrary client and caches the chosen stream in theVideo. The file name, audio bitrate and
 * resolution getters call GetVideo on first use and reuse that cache afterwards.
 * HasBeenInitialized checks both inputs and also appends a trailing backslash to the folder, and
 * paths built as DownloadFolder plus a name rely on that.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VideoLibrary;
using YouTubeRecorder.Entities;
using System.IO;
using System.Net;

namespace YouTubeRecorder.DownloadMgr
{
    public abstract class Downloader
    {
        public string DownloadFolder { get; set; }
        public string YouTubeID { get; set; }
        public DownloadInfo Result { get; set; } 
        /// <summary>
        /// Holds the result of the last GetVideo call; it is null before any lookup or when none
        /// was found.
        /// </summary>
        YouTubeVideo theVideo = null;
        public void DownloadMgr()
        {
 
            Result = new DownloadInfo();
        }

        /// <summary>
        /// Subclasses override this, and the base throws, so a plain Downloader cannot download.
        /// </summary>
        public virtual Task Download()
        {
            throw new Exception("Downloader:Download() cant be called directly.");
        }
        /// <summary>
        /// Returns false if the folder or the ID is null or empty. On success it changes the folder
        /// in place so that it ends with a backslash.
        /// </summary>
        public bool HasBeenInitialized()
        {
            bool mRet = true;
            if (string.IsNullOrEmpty(this.DownloadFolder))
            {
                mRet = false;
            }
            else if (string.IsNullOrEmpty(this.YouTubeID))
            {
                mRet = false;
            }
            if (mRet == true)
            {
                if (!this.DownloadFolder.EndsWith("\\"))
                {
                    this.DownloadFolder = DownloadFolder + "\\";
                }
            }
            return mRet;
        }
        public async Task<YouTubeVideo> GetVideo()
        {
            theVideo = null;
            if (this.HasBeenInitialized())
            {
                using (var service = Client.For(YouTube.Default))
                {
                    var theVideos = await service.GetAllVideosAsync("https://www.youtube.com/watch?v=" + this.YouTubeID);
                    if (theVideos != null)
                    {
                        // Keeps MP4 streams with a known audio format. The second sort decides the
                        // order, so the highest audio bitrate wins, and because LINQ sorting is
                        // stable, resolution only breaks ties.
                        theVideos = theVideos.Where(v => v.Format == VideoFormat.Mp4 && 
                        v.AudioFormat != AudioFormat.Unknown)
                                        .OrderByDescending(v => v.Resolution)
                                        .OrderByDescending(v => v.AudioBitrate)
                                        .Take(1);
                    }
                  

                    theVideo = theVideos.FirstOrDefault();
                    // When no stream matches, the library's default video for the URL is used
                    // instead.
                    if (theVideo == null)
                    {
                        theVideo = await service.GetVideoAsync("https://www.youtube.com/watch?v=" + this.YouTubeID);
                    }
                    
                }

            }
            return theVideo;
        }
        public async Task<String> GetVideoFileName()
        {
            string mRet = "";
            if (this.theVideo == null)
            {
                this.theVideo = await this.GetVideo();
            }
            if (this.theVideo != null)
            {
                mRet = this.theVideo.FullName;
            }
            return mRet;
        }


        public async Task<int> GetAudioBitrateFromVideo()
        {
            int mRet = -1;
            if (this.theVideo == null)
            {
                this.theVideo = await this.GetVideo();
            }
            if (this.theVideo!= null)
            {
                mRet = this.theVideo.AudioBitrate;
            }
            return mRet;
        }
        public async Task<int> GetVideoResolutionFromVideo()
        {
            int mRet = -1;
            if (this.theVideo == null)
            {
                this.theVideo = await this.GetVideo();
            }
            if (this.theVideo != null)
            {
                mRet = this.theVideo.Resolution;
            }
            return mRet;
        }
        public async Task<String> GetVideoThumbnail()
        {
            string mRet = "";
            if (this.HasBeenInitialized())
            {

                // A random .jpg name in the temp folder; only the downloaded thumbnail is created.
                string tmpFileName = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), ".jpg");
                using (WebClient client = new WebClient())
                {
                    string url = string.Format("http://img.youtube.com/vi/{0}/1.jpg", this.YouTubeID);
                    await client.DownloadFileTaskAsync(new Uri(url), tmpFileName);
                }
                // Returns the path of the downloaded thumbnail, or an empty string when the inputs
                // are not set or no file was written.
                if (File.Exists(tmpFileName))
                {
                    mRet = tmpFileName;
                }
            }
            return mRet;
        }


    }
}
