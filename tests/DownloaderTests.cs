/*
 * Checks the video downloader against a store of small text files standing in for streams. Each
 * test instance makes its own temporary store, points YOUTUBE_STANDIN at it, and fills it before
 * any test runs, so every test starts from the same two videos. Dispose removes the whole store,
 * including whatever the downloader wrote into its downloads folder.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using YouTubeRecorder.DownloadMgr;
using YouTubeRecorder.Entities;

namespace YouTubeRecorder.Tests
{
    /// <summary>
    /// Runs the downloaders against a video store in a temporary folder, named by YOUTUBE_STANDIN.
    /// </summary>
    public class DownloaderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory().FullName;
        private readonly string downloads;

        public DownloaderTests()
        {
            Environment.SetEnvironmentVariable("YOUTUBE_STANDIN", root);
            downloads = Directory.CreateDirectory(Path.Combine(root, "downloads")).FullName;
            // Sorted by ordinal name, the first stream here is Lecture.1080p.0k.mp4, because '1'
            // sorts before '3' and '7'. Among the mp4 streams with audio, 192k beats 128k, so the
            // 360p file is the one expected.
            Store("lecture1", "Lecture.720p.128k.mp4", "Lecture.360p.192k.mp4", "Lecture.1080p.0k.mp4", "Lecture.1080p.160k.webm");
            Store("talk0001", "Talk.1080p.0k.mp4", "Talk.480p.96k.webm");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Store(string id, params string[] streams)
        {
            Directory.CreateDirectory(Path.Combine(root, id));
            foreach (string stream in streams)
            {
                File.WriteAllText(Path.Combine(root, id, stream), "bytes of " + stream);
            }
        }

        private VideoDownloader Video(string id)
        {
            return new VideoDownloader() { DownloadFolder = downloads, YouTubeID = id };
        }

        [Fact]
        public async Task Download_SavesTheMp4WithTheHighestAudioBitrate()
        {
            var downloader = Video("lecture1");

            await downloader.Download();

            Assert.Equal(DownloadResult.OK, downloader.Result.Result);
            // The expected path is built with a backslash, so this assertion holds only where that
            // is the path separator.
            Assert.Equal(downloads + "\\Lecture.mp4", downloader.Result.Name);
            Assert.Equal("bytes of Lecture.360p.192k.mp4", File.ReadAllText(downloader.Result.Name));
        }

        [Fact]
        public async Task Details_AreThoseOfTheChosenStream_OrEmptyWhenNotInitialized()
        {
            var downloader = Video("lecture1");
            Assert.Equal("Lecture.mp4", await downloader.GetVideoFileName());
            Assert.Equal(192, await downloader.GetAudioBitrateFromVideo());
            Assert.Equal(360, await downloader.GetVideoResolutionFromVideo());

            // An empty ID and an empty download folder each count as not initialized: each query
            // gives "" or -1.
            foreach (var empty in new[] { Video(""), new VideoDownloader() { DownloadFolder = "", YouTubeID = "lecture1" } })
            {
                Assert.Equal("", await empty.GetVideoFileName());
                Assert.Equal(-1, await empty.GetAudioBitrateFromVideo());
                Assert.Equal(-1, await empty.GetVideoResolutionFromVideo());
            }
        }

        [Fact]
        public async Task Download_TakesTheDefaultStream_WhenNoMp4CarriesAudio()
        {
            // Talk's only mp4 has a 0k audio bitrate, so the first stream in name order, the 1080p
            // mp4, is expected.
            var downloader = Video("talk0001");

            await downloader.Download();

            Assert.Equal(DownloadResult.OK, downloader.Result.Result);
            Assert.Equal("bytes of Talk.1080p.0k.mp4", File.ReadAllText(downloader.Result.Name));
        }

        [Fact]
        public async Task Download_OfAnUnknownVideo_WritesNothing()
        {
            var downloader = Video("unknown1");

            await downloader.Download();

            Assert.Equal(DownloadResult.NOTHING, downloader.Result.Result);
            // Only the downloads folder itself may match, so no file was written beside it either.
            Assert.Equal(new[] { downloads }, Directory.GetFileSystemEntries(root, "downloads*"));
        }

        [Fact]
        public async Task GetVideoThumbnail_SavesTheImageOfTheVideo()
        {
            // The port stays within 47000 to 47999; a process ID of 12345, for example, gives
            // 47345.
            int port = 47000 + Environment.ProcessId % 1000;
            using var host = new HttpListener();
            host.Prefixes.Add("http://+:" + port + "/");
            host.Start();
            Task serve = Task.Run(async () =>
            {
                var context = await host.GetContextAsync();
                byte[] image = System.Text.Encoding.ASCII.GetBytes("image at " + context.Request.Url.AbsolutePath);
                await context.Response.OutputStream.WriteAsync(image);
                context.Response.Close();
            });
            // The downloader's web requests go through this proxy, so the listener answers them,
            // and its reply echoes the requested path.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);

            string path = await Video("lecture1").GetVideoThumbnail();
            await serve;

            Assert.EndsWith(".jpg", path);
            Assert.Equal("image at /vi/lecture1/1.jpg", File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
