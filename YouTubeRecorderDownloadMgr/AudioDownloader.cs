/*
 * Makes an MP3 of a YouTube video's audio by downloading the MP4 through a VideoDownloader,
 * reading it with Media Foundation, encoding the audio to MP3 in the same folder and then deleting
 * the MP4. Result stays NOTHING unless encoding finishes, when it becomes OK with the MP3 path.
 */
using System;
using System.Threading.Tasks;
using NAudio.Wave;
using System.IO;
using VideoLibrary;
using YouTubeRecorder.Entities;
using NAudio.MediaFoundation;

namespace YouTubeRecorder.DownloadMgr
{
    public class AudioDownloader : Downloader
    {
        /// <summary>
        /// Started here for the Media Foundation reader and encoder used in Download.
        /// </summary>
        public  AudioDownloader() : base()
        {
            MediaFoundationApi.Startup();
        }

        public override async Task Download()
        {
            try
            {
                Result = new Entities.DownloadInfo() { Result = Entities.DownloadResult.NOTHING, Name = "" };
                VideoDownloader video = new VideoDownloader();
                video.DownloadFolder = this.DownloadFolder;
                video.YouTubeID = this.YouTubeID;
                await video.Download();
                if (video.Result.Result == Entities.DownloadResult.OK)
                {

                    // This instance does its own lookup, because each downloader keeps its own
                    // cached video, and gets -1 if no video is found.
                    int bitrate = await GetAudioBitrateFromVideo();
                    int desiredAudioBitRate = bitrate * 1024;
                    string vidFilePath = await GetVideoFileName();
                    // The MP3 takes the video's file name with .mp4 swapped for .mp3, or with .mp3
                    // appended if the name had no .mp4.
                    string outFileName = vidFilePath.Replace(".mp4", ".mp3");
                    if (!outFileName.EndsWith(".mp3"))
                    {
                        outFileName = outFileName + ".mp3";
                    }
                    using (var reader = new MediaFoundationReader(video.Result.Name))
                    {

                        // Only rates from 64 to 384 times 1024 are used: a bitrate of 192 gives
                        // 196608 and is kept, while -1 gives -1024 and falls back to 192000.
                        if (desiredAudioBitRate >= 65536 && desiredAudioBitRate <= 393216)
                        {
                            MediaFoundationEncoder.EncodeToMp3(reader, this.DownloadFolder + outFileName, desiredAudioBitRate);

                        }
                        else
                        { 
                            MediaFoundationEncoder.EncodeToMp3(reader, this.DownloadFolder + outFileName, 192000);
                        }


                    }


                        // A failed delete of the MP4 is ignored, so a finished MP3 is still
                        // reported as OK.
                        try
                    {
                        File.Delete(video.Result.Name);
                    }
                    catch
                    {
                    }
                    Result = new Entities.DownloadInfo() { Result = Entities.DownloadResult.OK, Name = this.DownloadFolder + outFileName };
                }

            }
            catch (Exception ex)
            {
                // Any failure leaves Result at NOTHING, is written to the console and is passed on
                // to the caller.
                Console.WriteLine(ex.ToString());
                throw;
            }
        }

    }

}
