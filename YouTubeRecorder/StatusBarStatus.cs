namespace YouTubeRecorder
{
    /// <summary>
    /// The state that SetStatusBarTxt shows with the status bar's icon.
    /// </summary>
    public enum StatusBarStatus
    {
        Ready,
        Info,
        Error,
        Downloading
    }
}
