using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using Microsoft.Win32;
using NemoClient.View.PopupWindows;
using NemoClient.ViewModel;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Player for a local media file shared as content. AppUIState opens it when the media dual
    /// stream has started (after mediaFilePrepare) and closes it when the stream stops; the window
    /// drives playback through the service's media-file calls and plays the files of
    /// DataManager.MediaFilePlayList one after another.
    /// </summary>
    public partial class MediaFileShareWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MediaFileShareWindow).Name);

        private DispatcherTimer mProgressTimer = new DispatcherTimer();
        private bool mIsPlaying = false;
        private bool mIsSeeking = false;
        private long mDuration = 0;
        private long mPosition = 0;
        // Set when another file is chosen: the dual stream is stopped and, once the stop is
        // reported, started again for that file (CheckRestartDualStream).
        private bool mRestartDualStream = false;

        public MediaFileShareWindow()
        {
            InitializeComponent();
            mProgressTimer.Interval = TimeSpan.FromSeconds(1);
            mProgressTimer.Tick += ProgressTimer_Tick;
            SetTitleName();
            updateMediaNumbers();
        }

        /// <summary>
        /// The title shows the file being shared.
        /// </summary>
        public void SetTitleName()
        {
            tbTitle.Text = AppUIState.getIntance().MediaSharingFileName;
        }

        /// <summary>
        /// Shows the play list and how many files it holds.
        /// </summary>
        public void updateMediaNumbers()
        {
            ObservableCollection<DataManager.MediaFileInfo> files = DataManager.GetInstance().MediaFilePlayList;
            playList.Items.Clear();
            int count = 0;
            if (files != null)
            {
                foreach (DataManager.MediaFileInfo file in files)
                {
                    playList.Items.Add(file.mSafeFileName);
                    if (file.CurPlaying == "playing")
                    {
                        playList.SelectedIndex = count;
                    }
                    count++;
                }
            }
            tbMediaNumbers.Text = count + " file(s)";
        }

        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            if (arg == null)
            {
                return;
            }
            log.Info("onMediaFileEvent " + arg.eventType + ", duration: " + arg.duration);
            switch (arg.eventType)
            {
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_OPENED:
                    // The prepared file is played from its start.
                    mDuration = arg.duration;
                    mPosition = 0;
                    progressSlider.Maximum = mDuration > 0 ? mDuration : 1;
                    progressSlider.Value = 0;
                    NemoServiceFactory.getNemoService().mediaFileAdjustVolume((float)volumeSlider.Value);
                    NemoServiceFactory.getNemoService().mediaFileStart();
                    SetPlaying(true);
                    break;
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_COMPLETED:
                    SetPlaying(false);
                    // The next file of the list follows; after the last one the player stays
                    // stopped until the user picks a file or stops sharing.
                    int next = CurrentIndex() + 1;
                    if (next > 0 && next < PlayListCount())
                    {
                        PlayFile(next);
                    }
                    break;
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_FAILED:
                    SetPlaying(false);
                    tbTitle.Text = AppUIState.getIntance().MediaSharingFileName + " - cannot be played (" + arg.errorCode + ")";
                    break;
            }
        }

        /// <summary>
        /// Called by AppUIState when the media dual stream has stopped. Returns true when the
        /// stop was asked for by this window to change files: the stream is started again, and the
        /// window stays open.
        /// </summary>
        public bool CheckRestartDualStream()
        {
            if (!mRestartDualStream)
            {
                return false;
            }
            mRestartDualStream = false;
            AppUIState uiState = AppUIState.getIntance();
            NemoServiceFactory.getNemoService().dualStreamStart(uiState.CallIndex, uiState.DualStreamMode, DualStreamTypeManaged.DS_TYPE_MEDIA);
            return true;
        }

        private int PlayListCount()
        {
            ObservableCollection<DataManager.MediaFileInfo> files = DataManager.GetInstance().MediaFilePlayList;
            return files == null ? 0 : files.Count;
        }

        private int CurrentIndex()
        {
            ObservableCollection<DataManager.MediaFileInfo> files = DataManager.GetInstance().MediaFilePlayList;
            if (files != null)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    if (files[i].CurPlaying == "playing")
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Makes the file at index the shared one: the current file is released and the media dual
        /// stream restarted, after which AppUIState prepares the new file.
        /// </summary>
        private void PlayFile(int index)
        {
            ObservableCollection<DataManager.MediaFileInfo> files = DataManager.GetInstance().MediaFilePlayList;
            if (files == null || index < 0 || index >= files.Count)
            {
                return;
            }
            for (int i = 0; i < files.Count; i++)
            {
                files[i].CurPlaying = (i == index) ? "playing" : "";
            }
            AppUIState uiState = AppUIState.getIntance();
            uiState.MediaSharingFileName = files[index].mSafeFileName;
            uiState.MediaSharingFilePath = files[index].mFilePath;
            SetTitleName();
            updateMediaNumbers();

            SetPlaying(false);
            NemoServiceFactory.getNemoService().mediaFileStop();
            NemoServiceFactory.getNemoService().mediaFileRelease();
            mRestartDualStream = true;
            NemoServiceFactory.getNemoService().dualStreamStop(uiState.CallIndex, uiState.DualStreamMode, DualStreamTypeManaged.DS_TYPE_MEDIA);
        }

        private void SetPlaying(bool isPlaying)
        {
            mIsPlaying = isPlaying;
            btnPlayPause.Content = isPlaying ? "Pause" : "Play";
            if (isPlaying)
                mProgressTimer.Start();
            else
                mProgressTimer.Stop();
        }

        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            mPosition = Math.Min(mPosition + 1000, mDuration);
            if (!mIsSeeking)
            {
                progressSlider.Value = mPosition;
            }
            tbTime.Text = FormatTime(mPosition) + " / " + FormatTime(mDuration);
        }

        private static string FormatTime(long milliseconds)
        {
            return TimeSpan.FromMilliseconds(milliseconds).ToString(@"hh\:mm\:ss");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement video = NemoServiceFactory.getNemoService().getVideoElement4MediaFile();
            if (video != null)
            {
                if (video.Parent is Border)
                {
                    ((Border)video.Parent).Child = null;
                }
                videoBorder.Child = video;
            }
        }

        private void btnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (mIsPlaying)
            {
                NemoServiceFactory.getNemoService().mediaFilePause();
                SetPlaying(false);
            }
            else if (AppUIState.getIntance().MediaSharingFilePath.Length > 0)
            {
                NemoServiceFactory.getNemoService().mediaFileStart();
                SetPlaying(true);
            }
            else if (PlayListCount() > 0)
            {
                PlayFile(0);
            }
        }

        private void progressSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mIsSeeking = true;
        }

        private void progressSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mIsSeeking = false;
            mPosition = (long)progressSlider.Value;
            NemoServiceFactory.getNemoService().mediaFileSeek(mPosition);
        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoaded)
            {
                NemoServiceFactory.getNemoService().mediaFileAdjustVolume((float)e.NewValue);
            }
        }

        private void playList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (playList.SelectedIndex >= 0)
            {
                PlayFile(playList.SelectedIndex);
            }
        }

        private void btnAddFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            if (dlg.ShowDialog(this) != true)
            {
                return;
            }
            if (DataManager.GetInstance().MediaFilePlayList == null)
            {
                DataManager.GetInstance().MediaFilePlayList = new ObservableCollection<DataManager.MediaFileInfo>();
            }
            ObservableCollection<DataManager.MediaFileInfo> files = DataManager.GetInstance().MediaFilePlayList;
            int firstNew = files.Count;
            for (int i = 0; i < dlg.FileNames.Length; i++)
            {
                DataManager.MediaFileInfo file = new DataManager.MediaFileInfo();
                file.mSafeFileName = dlg.SafeFileNames[i];
                file.mFilePath = dlg.FileNames[i];
                file.CurPlaying = "";
                files.Add(file);
            }
            updateMediaNumbers();
            // With nothing playing (the list had been cleared) the first added file starts.
            if (AppUIState.getIntance().MediaSharingFilePath.Length == 0)
            {
                PlayFile(firstNew);
            }
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation stops the file, clears the list and refreshes this window.
            DeleteAll deleteAll = new DeleteAll();
            deleteAll.Owner = this;
            deleteAll.ShowDialog();
            if (PlayListCount() == 0)
            {
                SetPlaying(false);
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            btnStop.IsEnabled = false;
            AppUIState uiState = AppUIState.getIntance();
            NemoServiceFactory.getNemoService().mediaFileStop();
            NemoServiceFactory.getNemoService().mediaFileRelease();
            NemoServiceFactory.getNemoService().dualStreamStop(uiState.CallIndex, uiState.DualStreamMode, DualStreamTypeManaged.DS_TYPE_MEDIA);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            mProgressTimer.Stop();
            // Closed while the stream runs (PrePlayDualStream switching shares): stopped as the Stop button does.
            if (AppUIState.getIntance().DualStreamState == DualStreamStateManaged.STATE_STARTED)
                btnStop_Click(sender, null);
        }
    }
}
