/*
 * Runs the main window of the downloader. A paste takes the clipboard text and extracts a YouTube
 * ID from it. It then asks an AudioDownloader for the title, thumbnail, bitrate and resolution,
 * and appends a UiInfo to lstUiInfo, the list shown in the ListView. Downloads go through
 * DownloadVideo, either for one item from a double click or for every item in turn from the
 * Download button, which may then remove entries, play a sound and shut the machine down. Settings
 * live in Properties.Settings and are saved on each change, and the static
 * App.CancelCurrentDownloads flag links the Cancel button to the download loop.
 */
using AutoUpdaterDotNET;
using Syncfusion.SfSkinManager;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Web;
using YouTubeRecorder.Entities;
using YouTubeRecorder.DownloadMgr;

namespace YouTubeRecorder
{
    public partial class MainWindow : RibbonWindow
    {
        // ===========================================================
        // Class attributes
        // ===========================================================
        #region ClassAttribs
        /// <summary>
        /// current choosen VisualStyle for style switching
        /// </summary>
        public string CurrentVisualStyle
        {
            // Every assignment, even of the same value, runs OnVisualStyleChanged again; OnLoaded
            // sets it once to Metro.
            set 
            {
                currentVisualStyle = value;
                this.OnVisualStyleChanged();
            }
            get
            {
                return this.currentVisualStyle;
            }
        }
        private string currentVisualStyle;
        #endregion

        //Class members
        private List<UiInfo> lstUiInfo = new List<UiInfo>();

        /// <summary>
        /// CTOR
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();

            // Setup that reads settings and fills named controls waits for Loaded, so it runs once
            // the window's elements exist.
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Extract YouTube ID out of a given URL
        /// </summary>
        /// <param name="YouTubeUrl"></param>
        /// <returns></returns>
        public string GetYouTubeID(string YouTubeUrl)
        {
            // Returns an empty string when no ID is found, and callers treat empty as invalid.
            // Empty input, or text without "://", is rejected silently; the other failures also
            // write an error to the status bar.
            string mRet = "";

            try
            {
                //Use HTTPS
                if (!string.IsNullOrEmpty(YouTubeUrl))
                {
                    //Make sure it is an URL.
                    if (YouTubeUrl.Contains("://"))
                    {
                        YouTubeUrl = YouTubeUrl.Replace("http://", "https://");
                        if (YouTubeUrl.ToLower().Contains("youtube.com/") || YouTubeUrl.ToLower().Contains("youtube.be/") || YouTubeUrl.ToLower().Contains("youtu.be/"))
                        {
                            Uri uri = new Uri(YouTubeUrl);
                            System.Collections.Specialized.NameValueCollection q = HttpUtility.ParseQueryString(uri.Query);

                            //Generic yt URL
                            if (q.AllKeys.Contains("v"))
                            {
                                mRet = q["v"];
                            }
                            else
                            {
                                //Reduced yt URL
                                if (uri.Segments.Last().Length == 11)
                                {
                                    mRet = uri.Segments.Last();
                                }
                            }

                            if (string.IsNullOrEmpty(mRet))
                            {
                                SetStatusBarTxt("Not a valid YouTube URL.", StatusBarStatus.Error);
                            }
                        }
                        else
                        {
                            SetStatusBarTxt("Not a valid YouTube URL.", StatusBarStatus.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The Uri constructor throws on malformed text. Its message goes to the status bar
                // and the empty result is still returned.
                SetStatusBarTxt(ex.Message, StatusBarStatus.Error);
            }

            return mRet;
        }

        /// <summary>
        /// Check if List contains a video that was allready pasted to the download queue
        /// </summary>
        /// <param name="videoInfo"></param>
        /// <returns></returns>
        public bool VideoDoesExist(UiInfo videoInfo)
        {
            // Duplicates are judged only by YouTubeID; name, path and download state are not
            // compared.
            bool mRet = false;

            //Don't parallelize if it is only few downloads
            if (lstUiInfo.Count > 8)
            {
                // Above eight entries the search runs in parallel. Threads only ever write true to
                // mRet, so concurrent writes cannot disagree, and Break stops further items from
                // being scheduled once a match is seen.
                Parallel.ForEach(lstUiInfo, (video, state) =>
                {
                    if (video.YouTubeID == videoInfo.YouTubeID)
                    {
                        mRet = true;
                        state.Break();
                    }
                });
            }
            else
            {
                foreach (UiInfo item in lstUiInfo)
                {
                    if (item.YouTubeID == videoInfo.YouTubeID)
                    {
                        mRet = true;
                        break;
                    }
                }
            }


            return mRet;
        }
        
        /// <summary>
        /// Let UI process events so it will be repainted.
        /// </summary>
        protected void DoEvents()
        {
            if (Application.Current != null)
            {
                // Invoking an empty delegate at Background priority blocks until the dispatcher
                // has handled waiting work of higher priority, such as layout and rendering.
                // Changes made just before, like button visibility, therefore appear on screen
                // before the next step.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            }
        }

        /// <summary>
        /// Exit button of Backstage was clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackStageCommandButton_Exit_Click(object sender, RoutedEventArgs e)
        {
            // The application quits only on Yes; No leaves everything running.
            if (MessageBox.Show("Do you really want to exit this application ?", "Exit", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                //Exit application
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Open a "file choose" dialog to let the user select where the downloads should go to
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowseDownloadFolder_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.Description = "Choose the folder where the downloaded videos should be saved to.";

                // Cancelling the dialog keeps the previous folder, and the status is reset to
                // Ready either way.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtDownloadFolder.Text = dlg.SelectedPath;
                    // Paste and DownloadVideo read this setting again on every call, so the new
                    // folder applies to the next paste or download.
                    Properties.Settings.Default.DownloadFolder = dlg.SelectedPath;
                    Properties.Settings.Default.Save();
                }
                SetStatusBarTxt("Ready.", StatusBarStatus.Ready);
            }
        }

        /// <summary>
        /// Check if a Download Folder was selected by the user.
        /// Ask for if no fodler was chosen yet.
        /// </summary>
        private void CheckDownloadFolder()
        {
            string DownloadFolder = Properties.Settings.Default.DownloadFolder;

            // A stored folder that no longer exists counts as missing and triggers the same
            // fallback search as an empty one.
            if (string.IsNullOrEmpty(DownloadFolder) || !Directory.Exists(DownloadFolder))
            {
                // Try detecting WinX/Win7/Win8/win10 'Videos' und 'Download'" folders
                string Videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                string PublicVideos = Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos);

                // Built by appending to the Personal (Documents) path, so this candidate is a
                // Downloads folder inside Documents.
                string defaultDlFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Downloads";

                string MyPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                string PublicPictures = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);

                //Reset.
                DownloadFolder = "";

                //Win10
                if (!string.IsNullOrEmpty(Videos) && Directory.Exists(Videos))
                {
                    // Candidates are tried in the order Videos, public Videos,
                    // Documents\Downloads, Pictures, public Pictures. The first one that exists is
                    // saved, shown in the settings box, and ends the search.
                    DownloadFolder = Videos;
                    Properties.Settings.Default.DownloadFolder = DownloadFolder;
                    Properties.Settings.Default.Save();
                    txtDownloadFolder.Text = DownloadFolder;
                }
                //Win10
                else if (!string.IsNullOrEmpty(PublicVideos) && Directory.Exists(PublicVideos))
                {
                    DownloadFolder = PublicVideos;
                    Properties.Settings.Default.DownloadFolder = DownloadFolder;
                    Properties.Settings.Default.Save();
                    txtDownloadFolder.Text = DownloadFolder;
                }
                //Win10
                else if (!string.IsNullOrEmpty(defaultDlFolder) && Directory.Exists(defaultDlFolder))
                {
                    DownloadFolder = defaultDlFolder;
                    Properties.Settings.Default.DownloadFolder = DownloadFolder;
                    Properties.Settings.Default.Save();
                    txtDownloadFolder.Text = DownloadFolder;
                }
                //WinX/Win7
                else if (!string.IsNullOrEmpty(MyPictures) && Directory.Exists(MyPictures))
                {
                    DownloadFolder = MyPictures;
                    Properties.Settings.Default.DownloadFolder = DownloadFolder;
                    Properties.Settings.Default.Save();
                    txtDownloadFolder.Text = DownloadFolder;
                }
                //WinX/Win7
                else if (!string.IsNullOrEmpty(PublicPictures) && Directory.Exists(PublicPictures))
                {
                    DownloadFolder = PublicPictures;
                    Properties.Settings.Default.DownloadFolder = DownloadFolder;
                    Properties.Settings.Default.Save();
                    txtDownloadFolder.Text = DownloadFolder;
                }

                //Nothing to download yet (default) folder.
                if (string.IsNullOrEmpty(DownloadFolder) || !Directory.Exists(DownloadFolder))
                {
                    // No candidate exists, so the user is asked to pick one. DownloadVideo keeps
                    // refusing to run until an existing folder is stored.
                    MessageBox.Show("Before you can start downloading you'll have to choose a folder as your download location." + Environment.NewLine + Environment.NewLine +
                                    "To do so, go to File|Settings|Download Folder.",
                                    "Missing: download folder", MessageBoxButton.OK, MessageBoxImage.Warning);
                    SetStatusBarTxt("You need to choose a download folder.", StatusBarStatus.Error);
                    return;
                }
                else
                {
                    // Shown only when a fallback was chosen, so the user learns where files will
                    // go. A stored folder that exists skips every dialog.
                    MessageBox.Show("The videos will be downloaded to this location on your PC:" + Environment.NewLine + DownloadFolder + Environment.NewLine + Environment.NewLine + 
                                    "To change this, go to File|Settings|Download Folder.",
                                    "Current download location", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
            else
            {
                txtDownloadFolder.Text = DownloadFolder;
            }
        }

        /// <summary>
        /// Setting IsChecked to true raises the Checked handler, which saves the same value again,
        /// so the box and the stored setting stay in step.
        /// </summary>
        private void CheckRemoveFinishedDownloads()
        {
            chkRemoveFinishedDownloads.IsChecked = Properties.Settings.Default.RemoveFinishedDownloads;
        }

        /// <summary>
        /// Same as above for the sound option; its Checked handler also re-saves the value it was
        /// given.
        /// </summary>
        private void CheckPlaySoundAfterDownloads()
        {
            chkPlaySfxfterDownloads.IsChecked = Properties.Settings.Default.PlaySoundAfterDownloads;
        }

        /// <summary>
        /// The "remove finished downloads" checkbox was checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkRemoveFinishedDownloads_Checked(object sender, RoutedEventArgs e)
        {
            // Saved at once so the choice survives a restart and is read by DownloadVideo and the
            // batch loop.
            Properties.Settings.Default.RemoveFinishedDownloads = true;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The "remove finished downloads" checkbox was unchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkRemoveFinishedDownloads_Unchecked(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.RemoveFinishedDownloads = false;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The "Play sound after finished downloads" checkbox was checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPlaySfxfterDownloads_Checked(object sender, RoutedEventArgs e)
        {
            // Saved at once; PlaySound reads this setting each time it runs instead of reading the
            // checkbox.
            Properties.Settings.Default.PlaySoundAfterDownloads = true;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The "Play sound after finished downloads" checkbox was unchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkPlaySfxfterDownloads_Unchecked(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.PlaySoundAfterDownloads = false;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The shutdown choice is never written to settings. Any answer other than Yes, including
        /// Cancel or closing the box, unchecks it again; there is no Unchecked handler, so nothing
        /// further happens.
        /// </summary>
        private void chkShutdownAfterDownloads_Checked(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("This will shut down your computer after all downloads have been finished." + Environment.NewLine + Environment.NewLine + 
                "This setting will not be saved so that you don't accidentally shut down your computer the next time." + Environment.NewLine + Environment.NewLine +
                "Do you really want to shut down your system after all downloads have suceeded ?", "Shutdown", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                chkShutdownAfterDownloads.IsChecked = false;
            }
        }

        /// <summary>
        /// Download a single video, given by its YouTubeID
        /// </summary>
        /// <param name="currentDownload"></param>
        /// <returns></returns>
        private async Task DownloadVideo(UiInfo currentDownload, bool isSingleDownload = true, int cntCurrentPos = 0, int cntMaxDownloads = 0)
        {
            // Used for a single item from a double click and for each item of the batch loop.
            // isSingleDownload picks the status text and decides whether the list is updated here
            // or left to the caller. Errors are shown and swallowed, so a failed item does not
            // stop a batch.
            try
            {
                // The cancel flag is checked before anything else, so every batch item reached after
                // a cancel returns at once. It belongs to the batch, so a single download ignores it.
                if (!isSingleDownload && App.CancelCurrentDownloads)
                    return;

                // Read fresh on every call, so a folder changed between items applies to the next
                // one.
                string dir = Properties.Settings.Default.DownloadFolder;

                // Notify user that he has to choose a download folder before downloading any videos
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                {
                    SetStatusBarTxt("Missing: download folder", StatusBarStatus.Error);
                    return;
                }

                Cursor = Cursors.Wait;

                if (isSingleDownload)
                {
                    this.SetStatusBarTxt("downloading " + currentDownload.VideoName, StatusBarStatus.Downloading);
                }
                else
                {
                    this.SetStatusBarTxt("downloading file " + cntCurrentPos.ToString()  + " of " + cntMaxDownloads.ToString(), StatusBarStatus.Downloading);
                }

                // The selection is read on the UI thread before Task.Run, because code on the
                // worker thread may not touch WPF controls. Index 0 means Video; any other index
                // means Audio.
                bool contentTypeIsVideo = lbxSaveAs.SelectedIndex == 0;

                // The download runs on a pool thread so the window stays responsive. The code
                // after the await resumes on the UI thread, which is what allows it to change
                // lvDownloads. FullPath becomes the file saved, the .mp3 for audio, or empty when
                // nothing was found.
                await Task.Run(async () =>                
                {
                    if (contentTypeIsVideo)
                    {
                        VideoDownloader downloader = new VideoDownloader()
                        {
                            DownloadFolder = dir,
                            YouTubeID = currentDownload.YouTubeID,
                        };

                        await downloader.Download();
                        currentDownload.FullPath = downloader.Result.Name;
                    }
                    else
                    {
                        AudioDownloader downloader = new AudioDownloader()
                        {
                            DownloadFolder = dir,
                            YouTubeID = currentDownload.YouTubeID,
                        };

                        await downloader.Download();
                        currentDownload.FullPath = downloader.Result.Name;
                    }
                });

                // In batch mode, removal and marking are left to the caller after its loop,
                // because removing from lstUiInfo here would break the caller's foreach over it.
                if (isSingleDownload)
                {
                    // Only a finished download is removed; a failed one stays queued.
                    if (Properties.Settings.Default.RemoveFinishedDownloads == true && File.Exists(currentDownload.FullPath))
                    {
                        // List<UiInfo> raises no change notifications, so ItemsSource is detached
                        // and reattached to make the ListView show the new contents.
                        lvDownloads.ItemsSource = null;
                        lstUiInfo.Remove(currentDownload);
                        lvDownloads.ItemsSource = lstUiInfo;
                    }
                    else
                    {
                        // Mark current entry as downloaded
                        if (File.Exists(currentDownload.FullPath))
                            currentDownload.HasBeenDownloaded = true;
                    }
                }

                // Passing Ready replaces the empty text with "Ready.", so in batch mode Ready
                // flashes between items until the next status arrives.
                SetStatusBarTxt("", StatusBarStatus.Ready);
            }
            catch (Exception ex)
            {
                // A message box and the status bar both carry the error; in a batch, each failing
                // item shows its own box.
                MessageBox.Show(ex.Message, "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                SetStatusBarTxt(ex.Message, StatusBarStatus.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns, and undoes the Wait cursor set
                // above.
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Play the "done" sound if enabled in the settings
        /// </summary>
        private void PlaySound()
        {
            try
            {
                if (Properties.Settings.Default.PlaySoundAfterDownloads)
                {
                    // The relative path resolves against the process's current directory. Playback
                    // is asynchronous, and a missing file or playback error is swallowed by the
                    // empty catch.
                    var sound = new SoundPlayer("assets/sfx/done.wav");
                    sound.Play();
                }
            }
            catch {  }
        }

        /// <summary>
        /// Open our website
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Website_Click(object sender, RoutedEventArgs e)
        {
            // Opened through the shell, so the default browser handles it.
            Process.Start("https://www.recorder-vendor.example/youtube-recorder/");
        }
        
        /// <summary>
        /// Handles a double click on a ListBox item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void lvDownloads_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A downloaded entry whose file still exists is opened with the shell's default
            // program. Otherwise the item is downloaded as a single download, and the sound plays
            // afterwards in both cases.
            if (lvDownloads.SelectedItem != null)
            {
                if (lvDownloads.SelectedItem is UiInfo mInfo)
                {
                    if (mInfo.HasBeenDownloaded)
                    {
                        if (File.Exists(mInfo.FullPath))
                        {
                            try
                            {
                                //Open musicfile in default media player.
                                Process.Start(mInfo.FullPath);
                            }
                            catch
                            {
                                // Any failure to launch is reported only in the status bar.
                                this.SetStatusBarTxt("Unable to open video in default media player.", StatusBarStatus.Error);
                            }
                        }
                        else
                        {
                            //Redownload it if somehow missing
                            await this.DownloadVideo(mInfo);
                        }
                    }
                    else
                    {
                        //Download it.
                        await this.DownloadVideo(mInfo);
                    }
                    
                    //When finished finally play sound too.
                    this.PlaySound();
                }
            }
        }

        /// <summary>
        /// Pasting a new URL to the download queue
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnKeyPressed_Paste(object sender, ExecutedRoutedEventArgs e)
        {
            // Shared by Ctrl+V and the ribbon button, which passes null for e; e is never read.
            // Four awaited AudioDownloader calls run before the duplicate check, so a duplicate is
            // only detected after its details have been fetched.
            try
            {
                Cursor = Cursors.Wait;

                string dlfolder = Properties.Settings.Default.DownloadFolder;
                // Only emptiness is checked here; DownloadVideo additionally requires the folder
                // to exist.
                if (string.IsNullOrEmpty(dlfolder))
                {
                    SetStatusBarTxt("Missing: download folder.", StatusBarStatus.Error);
                    Cursor = Cursors.Arrow;
                    return;
                }

                if (Clipboard.ContainsText() == true)
                {
                    string uri = Clipboard.GetText();

                    if (!string.IsNullOrEmpty(uri))
                    {
                        string vidID = GetYouTubeID(uri);

                        if (!string.IsNullOrEmpty(vidID))
                        {
                            SetStatusBarTxt("Acquiring information from Youtube...", StatusBarStatus.Downloading);

                            // This AudioDownloader is used only to read details about the video;
                            // no download is started here.
                            var audio = new AudioDownloader()
                            {
                                YouTubeID = vidID,
                                DownloadFolder =dlfolder,
                            };

                            var info = new UiInfo()
                            {
                                VideoName = await audio.GetVideoFileName(),
                            };

                            // The path is built as folder, backslash, name. DownloadVideo, the
                            // batch loop and the double click later test it with File.Exists to
                            // decide whether the item counts as downloaded.
                            info.FullPath = audio.DownloadFolder + "\\" + info.VideoName;
                            info.ImgUri = await audio.GetVideoThumbnail();

                            int iAudioBitrate = await audio.GetAudioBitrateFromVideo();
                            // Values of 1 or less count as unknown. For example, 128 shows "Audio
                            // Bitrate: 128 kbps" and 0 shows "Audio Bitrate: unknown".
                            if (iAudioBitrate > 1)
                                info.AudioSampleRate = "Audio Bitrate: " + iAudioBitrate.ToString() + " kbps";
                            else
                                info.AudioSampleRate = "Audio Bitrate: unknown";

                            int iVideoResolution = await audio.GetVideoResolutionFromVideo();
                            // The same threshold applies to resolution: 720 shows "Resolution:
                            // 720 p". The padding spaces line the value up under the bitrate line.
                            if (iVideoResolution > 1)
                                info.VideoResolution = "Resolution:      " + iVideoResolution.ToString() + " p";
                            else
                                info.VideoResolution = "Resolution:      unknown";

                            info.YouTubeID = audio.YouTubeID;
                            info.HasBeenDownloaded = false;

                            // Only new IDs are added; the ListView is detached and reattached
                            // because the list does not notify it.
                            if (!this.VideoDoesExist(info))
                            {
                                lvDownloads.ItemsSource = null;
                                lstUiInfo.Add(info);
                                lvDownloads.ItemsSource = lstUiInfo;

                                SetStatusBarTxt("", StatusBarStatus.Ready);
                            }
                            else
                            {
                                // Shown with the Info icon rather than the error icon, and the
                                // existing entry is left untouched.
                                SetStatusBarTxt("This video is allready in your download list.", StatusBarStatus.Info);
                            }
                        }
                        else
                        {
                            // Reached when GetYouTubeID returned empty. Any error text it wrote is
                            // replaced by this message.
                            SetStatusBarTxt("Your ClipBoard does not contain a valid YouTube URL.", StatusBarStatus.Info);
                        }
                    }
                }
                else
                {
                    SetStatusBarTxt("No URL in ClipBoard to paste.", StatusBarStatus.Info);
                }
            }
            catch(Exception ex)
            {
                // Failures from the clipboard or from the AudioDownloader calls end up here. The
                // entry is not added, and the Arrow cursor comes back in the finally block.
                SetStatusBarTxt(ex.Message, StatusBarStatus.Error);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }


            
        } //Click

        /// <summary>
        /// Window was loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The update check starts before anything else, and any exception from it is
                // ignored so the window still loads.
                AutoUpdater.Start("https://www.recorder-vendor.example/downloads/youtube-recorder/update.xml");
            }
            catch { }

            // Must come before every settings read below, so the checks see values carried over
            // from the previous version.
            this.UpgradeUserSettings();

            //Ready. Rock'n'roll :-).
            this.SetStatusBarTxt("", StatusBarStatus.Ready);

            //Set visual style first!
            this.CurrentVisualStyle = "Metro";

            //Let user choose a download folder first.
            this.CheckDownloadFolder();

            //Detect saved setting to remove or retain finished downloads
            this.CheckRemoveFinishedDownloads();

            //Detect savesd setting to playg sound after all downloads finished
            this.CheckPlaySoundAfterDownloads();

            //Set application informations on click on Info button and on about page of backstage
            this.SetInfos();
        }

        /// <summary>
        /// The user changed the VisualStyle
        /// </summary>
        private void OnVisualStyleChanged()
        {
            //Update Theme in List
            VisualStyles theme;

            // When parsing fails, theme holds the enum's zero value.
            Enum.TryParse(this.CurrentVisualStyle, out theme);

            if (theme != VisualStyles.Default)
            {
                // Application-wide styling is switched on only around this call. The style set on
                // lvDownloads is always Blend; the parsed theme only decides whether it is
                // applied.
                SfSkinManager.ApplyStylesOnApplication = true;
                SkinStorage.SetVisualStyle(this.lvDownloads, VisualStyles.Blend.ToString());
                SfSkinManager.ApplyStylesOnApplication = false;
            }
        }
        
        /// <summary>
        /// Cancel current download(s)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnCancel_Click(object sender, RoutedEventArgs e)
        {
            //Cancel current download task.
            App.CancelCurrentDownloads = true;
        }

        /// <summary>
        /// Clear download list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnClearList_Click(object sender, RoutedEventArgs e)
        {
            // Emptying the list and detaching ItemsSource clears the view; nothing is reattached
            // because no entries remain.
            lstUiInfo.Clear();
            lvDownloads.ItemsSource = null;
        }

        /// <summary>
        /// Start downloading single or multiple videos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void rbtnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // lstUiInfo is created with the window, so an empty list is what normally triggers
                // this branch.
                if (lstUiInfo == null || lstUiInfo.Count == 0)
                {
                    SetStatusBarTxt("Nothing to download yet.", StatusBarStatus.Info);
                    return;
                }
                else
                {
                    //Reset cancellation flag upon new downloads
                    App.CancelCurrentDownloads = false;

                    //Switch button from download->cancellation of download
                    rbtnDownload.Visibility = Visibility.Hidden;
                    // The Download and Cancel buttons swap places for the run; DoEvents makes the
                    // swap visible before the first await.
                    rbtnCancel.Visibility = Visibility.Visible;
                    this.DoEvents();

                    // The position starts at 1 for the status text: with three items it shows
                    // "downloading file 1 of 3" through "3 of 3".
                    int cntCurrentPos = 1;
                    int cntMaxDownloads = lstUiInfo.Count;

                    //Iterate through download list and finally remove items
                    foreach (var item in lstUiInfo)
                    {
                        // This loop checks the flag only between items, and DownloadVideo checks
                        // it again when it starts.
                        if (App.CancelCurrentDownloads)
                            break;

                        // Each item is awaited before the next begins, so downloads run one at a
                        // time in list order.
                        await DownloadVideo(item, false, cntCurrentPos, cntMaxDownloads);
                        cntCurrentPos++;
                    }

                    // The post-processing below covers every entry, including those skipped by a
                    // cancel.
                    bool removeFinished = Properties.Settings.Default.RemoveFinishedDownloads;

                    // Entries to remove are gathered first and removed afterwards, because
                    // changing lstUiInfo inside its own foreach throws.
                    var delList = new List<UiInfo>();
                    lvDownloads.ItemsSource = null;

                    foreach (var item in lstUiInfo)
                    {
                        if (removeFinished)
                        {
                            // With the setting on, only entries whose file exists are collected;
                            // failed and skipped ones stay queued.
                            if (File.Exists(item.FullPath))
                                delList.Add(item);
                        }
                        else
                        {
                            // Mark current entry as downloaded
                            if (File.Exists(item.FullPath))
                                item.HasBeenDownloaded = true;
                        }
                    }

                    if (removeFinished)
                    {
                        foreach (var item in delList)
                        {
                            lstUiInfo.Remove(item);
                        }
                    }

                    lvDownloads.ItemsSource = lstUiInfo;

                    //Finally play a sound once all downloads are done
                    this.PlaySound();

                    // Read from the checkbox itself because the choice is never saved. This is
                    // reached only when nothing above threw, and a cancelled batch does not shut
                    // down.
                    if (chkShutdownAfterDownloads.IsChecked == true && !App.CancelCurrentDownloads)
                    {
                        this.ShutdownWorkStation();
                    }
                }
            }
            catch(Exception ex)
            {
                this.SetStatusBarTxt(ex.Message, StatusBarStatus.Error);
            }
            finally
            {
                // Runs on every exit, including the early return for an empty list, and puts the
                // Download button back.
                Cursor = Cursors.Arrow;

                //Switch button from cancellation of download to download after cancellation
                rbtnDownload.Visibility = Visibility.Visible;
                rbtnCancel.Visibility = Visibility.Hidden;
                this.DoEvents();
            }

        } //Click

        private void RibbonButton_PasteUri_Click(object sender, RoutedEventArgs e)
        {
            // Routes to the paste handler with no event args. The async void call is not awaited,
            // so this method returns at the handler's first await.
            this.OnKeyPressed_Paste(sender, null);
        }

        /// <summary>
        /// Disables context menu in UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibbonContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the ribbon's context menu from opening.
            e.Handled = true;
        }

        /// <summary>
        /// Set infos to backstage
        /// </summary>
        private void SetInfos()
        {
            try
            {
                // The version comes from the executing assembly, and any failure leaves the label
                // empty.
                this.lblInfoAppVer.Text= " Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Set status message and image
        /// </summary>
        /// <param name="MessageToDisplay"></param>
        /// <param name="status"></param>
        private void SetStatusBarTxt(string MessageToDisplay, StatusBarStatus status)
        {
            // All three icons are hidden first, so exactly one is visible afterwards for each
            // known state.
            imgStatus_Download.Visibility = Visibility.Hidden;
            imgStatus_Err.Visibility = Visibility.Hidden;
            imgStatus_OK.Visibility = Visibility.Hidden;

            lblStatus.Text = MessageToDisplay;

            switch (status)
            {
                case StatusBarStatus.Ready:
                    imgStatus_OK.Visibility = Visibility.Visible;
                    // Ready always shows "Ready." and ignores the message, which is why callers
                    // pass "" for it.
                    lblStatus.Text = "Ready.";
                    break;
                case StatusBarStatus.Info:
                    imgStatus_OK.Visibility = Visibility.Visible;
                    break;
                case StatusBarStatus.Error:
                    imgStatus_Err.Visibility = Visibility.Visible;
                    break;
                case StatusBarStatus.Downloading:
                    imgStatus_Download.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void ShutdownWorkStation()
        {
            try
            {
                // shutdown is started directly, without the shell or a console window; /t 0 means
                // the countdown is zero seconds.
                ProcessStartInfo proc = new ProcessStartInfo()
                {
                    FileName = "shutdown",
                    Arguments = "/sg /t 0",
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                Process p = new Process()
                {
                    StartInfo = proc
                };

                p.Start();
            }
            catch (Exception ex)
            {
                SetStatusBarTxt(ex.Message, StatusBarStatus.Error);
            }
        }

        /// <summary>
        /// Needs to be done after application was upgraded. This function acquires the old settings and stores them again.
        /// </summary>
        private void UpgradeUserSettings()
        {
            // Upgrade copies the user's values from the previous version's settings store.
            // Clearing the flag and saving limits this to a single run until the flag is true
            // again.
            if (YouTubeRecorder.Properties.Settings.Default.UpdateSettings)
            {
                try
                {
                    YouTubeRecorder.Properties.Settings.Default.Upgrade();
                    YouTubeRecorder.Properties.Settings.Default.UpdateSettings = false;
                    YouTubeRecorder.Properties.Settings.Default.Save();
                }
                catch { }
            }
        }


    }//eoc
}//eons
