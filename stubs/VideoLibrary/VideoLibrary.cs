/*
 * Stand-in for the VideoLibrary package, which is not served here, and for the video service it
 * talks to. The service is a folder on this machine, the store, named by the environment variable
 * YOUTUBE_STANDIN. A video's streams are the files in the store's subfolder named by its ID, each
 * named <title>.<resolution>p.<audio bitrate>k.<extension>, e.g. Lecture.720p.128k.mp4.
 * Only the members that the download manager calls are here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VideoLibrary
{
    public enum VideoFormat
    {
        Mp4,
        WebM
    }

    public enum AudioFormat
    {
        Unknown,
        Aac,
        Vorbis
    }

    public class YouTube
    {
        public static readonly YouTube Default = new YouTube();
    }

    public class Client : IDisposable
    {
        public static Client For(YouTube service)
        {
            return new Client();
        }

        /// <summary>
        /// The streams of the video that the URL's v= value names, in ordinal name order; none
        /// when the store has no folder of that name.
        /// </summary>
        public Task<IEnumerable<YouTubeVideo>> GetAllVideosAsync(string videoUri)
        {
            string store = Environment.GetEnvironmentVariable("YOUTUBE_STANDIN");
            if (string.IsNullOrEmpty(store))
            {
                throw new InvalidOperationException("YOUTUBE_STANDIN does not name the video store.");
            }
            string id = new Uri(videoUri).Query.TrimStart('?').Split('&')
                .Where(p => p.StartsWith("v=")).Select(p => p.Substring(2)).FirstOrDefault() ?? "";
            string folder = Path.Combine(store, id);
            IEnumerable<YouTubeVideo> videos = Directory.Exists(folder)
                ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => new YouTubeVideo(f)).ToList()
                : new List<YouTubeVideo>();
            return Task.FromResult(videos);
        }

        /// <summary>
        /// The service's default stream: the first one, or null when the video has none.
        /// </summary>
        public async Task<YouTubeVideo> GetVideoAsync(string videoUri)
        {
            return (await GetAllVideosAsync(videoUri)).FirstOrDefault();
        }

        public void Dispose()
        {
        }
    }

    public class YouTubeVideo
    {
        private readonly string path;

        internal YouTubeVideo(string path)
        {
            this.path = path;
            // Read from the right, so that the title may hold dots.
            string[] parts = Path.GetFileName(path).Split('.');
            int n = parts.Length;
            Format = parts[n - 1] == "mp4" ? VideoFormat.Mp4 : VideoFormat.WebM;
            AudioBitrate = int.Parse(parts[n - 2].TrimEnd('k'));
            Resolution = int.Parse(parts[n - 3].TrimEnd('p'));
            AudioFormat = AudioBitrate == 0 ? AudioFormat.Unknown
                : Format == VideoFormat.Mp4 ? AudioFormat.Aac : AudioFormat.Vorbis;
            FullName = string.Join(".", parts, 0, n - 3) + "." + parts[n - 1];
        }

        public VideoFormat Format { get; }
        public AudioFormat AudioFormat { get; }
        public int Resolution { get; }
        public int AudioBitrate { get; }
        public string FullName { get; }

        public byte[] GetBytes()
        {
            return File.ReadAllBytes(path);
        }
    }
}
