/*
 * Keeps the main window's bindable state and the commands its controls run. Most of the state
 * lives in static fields, so the single instance from GetInstance and the static command share one
 * video list, save path, quality choice and play flag. Each property setter stores the new value
 * and raises PropertyChanged only when the value differs. Commands created in the private
 * constructor exist from the first GetInstance call, while the delete, update and navigate
 * commands are built on first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Data;
using System.Windows.Forms;
using YouViewer;
using Environment = System.Environment;

namespace App
{
    /// <summary>
    /// The constructor is private, so GetInstance is the only way to get an instance.
    /// </summary>
    internal sealed class MainViewModel : INotifyPropertyChanged
    {
        private MainViewModel()
        {
            // Each command wraps a private handler and is created with true, so each starts out
            // able to run.
            this.AddVideoCommand = new RelayCommand(new Action(AddVideo), true);
            this.SaveToCommand = new RelayCommand(new Action(this.ChooseSaveFolder), true);
            this.ExploreCommand = new RelayCommand(new Action(this.OpenSaveFolder), true);
            this.ClearAllCommand = new RelayCommand(new Action(this.ClearAll), true);
            this.ExitCommand = new RelayCommand(new Action(this.Exit), true);
            // This assigns a static property from the instance constructor, so the command is null
            // until the first GetInstance call.
            PausePlayToggleCommand = new RelayCommand(new Action<object>(TogglePausePlay), true);
        }

        /// <summary>
        /// Runs once per process before any static member is used, so the collection and save path
        /// exist before the first instance is built.
        /// </summary>
        static MainViewModel()
        {
            videoList = new ObservableCollection<VideoInfoViewModel>();
            // The quality menu is built once here, and every view from
            // VideoQualityListCollectionView wraps this same list.
            qualityOptions = AppSettings.BuildMenuItems();
            selectedVideoQuality = null;
            saveTo = FormatStringHelper.GetSavePath();
            urlToAdd = "";
            isPlaying = false;
            instance = null;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The backing field is static, so replacing the list here also changes what any other code
        /// using the field sees.
        /// </summary>
        public ObservableCollection<VideoInfoViewModel> VideoList
        {
            get
            {
                return videoList;
            }
            set
            {
                bool changed = false;
                if (videoList != value)
                {
                    changed = true;
                }
                videoList = value;
                if (changed && PropertyChanged != null)
                {
                    // The property name passed to the event is looked up by number in
                    // StringResources, and the same pattern is used by every setter below.
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39621)));
                }
            }
        }

        /// <summary>
        /// Each read builds a new view over the shared quality list, grouped by a property whose
        /// name comes from StringResources. Grouping or sorting set on one returned view does not
        /// carry over to the next read.
        /// </summary>
        public static IEnumerable VideoQualityListCollectionView
        {
            get
            {
                ListCollectionView view = new ListCollectionView(qualityOptions);
                view.GroupDescriptions.Add(new PropertyGroupDescription(StringResources.Get(39407)));
                return view;
            }
        }

        public QualityOption SelectedVideoQuality
        {
            get
            {
                return selectedVideoQuality;
            }
            set
            {
                bool changed = false;
                // For strings the != check compares text, so setting the same text again raises no
                // event.
                if (selectedVideoQuality != value)
                {
                    changed = true;
                }
                selectedVideoQuality = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39640)));
                }
            }
        }

        /// <summary>
        /// The quality list's choice becomes the quality of the links added next.
        /// </summary>
        internal void QualityOptionChanged(QualityOption option)
        {
            SelectedVideoQuality = option;
        }

        public string SaveTo
        {
            get
            {
                return saveTo;
            }
            set
            {
                bool changed = false;
                if (saveTo != value)
                {
                    changed = true;
                }
                saveTo = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39559)));
                }
            }
        }

        public string UrlToAdd
        {
            get
            {
                return urlToAdd;
            }
            set
            {
                bool changed = false;
                if (urlToAdd != value)
                {
                    changed = true;
                }
                urlToAdd = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39681)));
                }
            }
        }

        /// <summary>
        /// Unlike most state here, this value is per instance, but GetInstance hands out only one
        /// instance.
        /// </summary>
        public int TotalSpeed
        {
            get
            {
                return totalSpeed;
            }
            set
            {
                bool changed = false;
                if (totalSpeed != value)
                {
                    changed = true;
                }
                totalSpeed = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39698)));
                }
            }
        }

        public RelayCommand AddVideoCommand
        {
            get
            {
                return addVideoCommand;
            }
            private set
            {
                addVideoCommand = value;
            }
        }

        /// <summary>
        /// The import is started with no result returned here, so the list is changed wherever
        /// ClipboardImporter adds items.
        /// </summary>
        private static async void AddVideo()
        {
            ClipboardImporter.StartImport();
        }

        /// <summary>
        /// The field is internal, so code that writes isPlaying directly raises no change event for
        /// this property.
        /// </summary>
        public bool IsPlay
        {
            get
            {
                return isPlaying;
            }
            set
            {
                bool changed = false;
                if (isPlaying != value)
                {
                    changed = true;
                }
                isPlaying = value;
                if (changed && PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(39719)));
                }
            }
        }

        public static RelayCommand PausePlayToggleCommand
        {
            get
            {
                return pausePlayToggleCommand;
            }
            private set
            {
                pausePlayToggleCommand = value;
            }
        }

        /// <summary>
        /// The parameter must be a boxed bool, and a null or other type throws at the cast. When it
        /// is true, playback is paused only if it is running. When it is false, playback resumes
        /// only if it is stopped. A repeated request in either state does nothing.
        /// </summary>
        private static void TogglePausePlay(object b)
        {
            bool flag = (bool)b;
            if (flag)
            {
                if (isPlaying)
                {
                    AppLifecycle.Pause();
                }
            }
            else if (!isPlaying)
            {
                AppLifecycle.Resume();
            }
        }

        public RelayCommand SaveToCommand
        {
            get
            {
                return saveToCommand;
            }
            private set
            {
                saveToCommand = value;
            }
        }

        private void ChooseSaveFolder()
        {
            // The dialog starts at the Music folder with the current save path preselected.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.RootFolder = Environment.SpecialFolder.MyMusic;
            fbd.SelectedPath = this.SaveTo;
            // The dialog's result is not read. An empty path leaves SaveTo as it was, and any
            // other path is written back through the setter, which raises a change only if the
            // path differs.
            fbd.ShowDialog();
            string text = fbd.SelectedPath;
            if (!string.IsNullOrEmpty(text))
            {
                this.SaveTo = fbd.SelectedPath;
            }
        }

        public RelayCommand ExploreCommand
        {
            get
            {
                return exploreCommand;
            }
            private set
            {
                exploreCommand = value;
            }
        }

        private void OpenSaveFolder()
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            // The program to start is looked up in StringResources, and the save path is passed to
            // it as its whole argument string.
            processStartInfo.FileName = StringResources.Get(39732);
            processStartInfo.Arguments = this.SaveTo;
            Process.Start(processStartInfo);
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                // Built on first read and reused after that.
                return deleteCommand ?? (deleteCommand = new RelayCommand(new Action<object>(this.DeleteVideo), true));
            }
        }

        private void DeleteVideo(object b)
        {
            // Arguments that are not a VideoInfoViewModel, null included, are ignored.
            if (b is VideoInfoViewModel)
            {
                VideoInfoViewModel videoInfoViewModel = (VideoInfoViewModel)b;
                VideoList.Remove(videoInfoViewModel);
            }
        }

        public RelayCommand ClearAllCommand
        {
            get
            {
                return clearAllCommand;
            }
            private set
            {
                clearAllCommand = value;
            }
        }

        private void ClearAll()
        {
            // Matches are collected first and removed in a second loop, because removing from an
            // ObservableCollection while enumerating it throws InvalidOperationException.
            List<VideoInfoViewModel> list = new List<VideoInfoViewModel>();
            foreach (VideoInfoViewModel videoInfoViewModel in VideoList)
            {
                // Items with the status a worker gives the entry it holds stay in the list. Only
                // the rest are cleared.
                if (videoInfoViewModel.Status != StringResources.Get(3504))
                {
                    list.Add(videoInfoViewModel);
                }
            }
            foreach (VideoInfoViewModel item in list)
            {
                VideoList.Remove(item);
            }
            // The temporary list is emptied after use.
            list.Clear();
        }

        public RelayCommand ExitCommand
        {
            get
            {
                return exitCommand;
            }
            private set
            {
                exitCommand = value;
            }
        }

        private void Exit()
        {
            FormatStringHelper.Shutdown();
        }

        public RelayCommand UpdateCommand
        {
            get
            {
                return updateCommand ?? (updateCommand = new RelayCommand(new Action(this.CheckForUpdates), true));
            }
        }

        private void CheckForUpdates()
        {
            UpdateManager.CheckForUpdates();
        }

        public RelayCommand NavigateCommand
        {
            get
            {
                return navigateCommand ?? (navigateCommand = new RelayCommand(new Action<object>(this.Navigate), true));
            }
        }

        private void Navigate(object b)
        {
            // A non-string argument becomes null through the as cast.
            Process.Start(b as string);
        }

        /// <summary>
        /// The instance is created lazily on the first call. Calls after that return the same
        /// object, with no locking around the check.
        /// </summary>
        public static MainViewModel GetInstance()
        {
            if (instance == null)
            {
                instance = new MainViewModel();
            }
            return instance;
        }

        /// <summary>
        /// The static fields hold state shared across the class, and the instance fields hold the
        /// commands and the total speed of the one instance.
        /// </summary>
        private static ObservableCollection<VideoInfoViewModel> videoList;
        private static List<QualityOption> qualityOptions;
        private static QualityOption selectedVideoQuality;
        private static string saveTo;
        private static string urlToAdd;
        private int totalSpeed;
        internal static bool isPlaying;
        private RelayCommand deleteCommand;
        private RelayCommand updateCommand;
        private RelayCommand navigateCommand;
        private static MainViewModel instance;
        private RelayCommand addVideoCommand;
        private static RelayCommand pausePlayToggleCommand;
        private RelayCommand saveToCommand;
        private RelayCommand exploreCommand;
        private RelayCommand clearAllCommand;
        private RelayCommand exitCommand;
    }
}
