/*
 * Runs a diagnostic page that fetches thumbnails or properties for a user-built list of files
 * through one of four DebugModes and shows each file's result as it arrives. Files enter
 * DebugFiles from an open-file dialog or from drag and drop. The run and cancel commands hand a
 * snapshot list to a BackgroundWorker. RunDebuggingAsync picks a thumbnail or property loop, and
 * each loop reports every file twice through ReportProgress, once as Pending and once with its
 * final result. ReportDebuggingProgress writes those results into the matching DebugFile on the UI
 * thread, and DebuggingCompleted resets the run button and tooltip.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;

using IcarosConfig.Services;
using IcarosConfig.Models;
using IcarosUICore.BaseClasses;
using IcarosUICore.BaseClasses.Models;
using IcarosUICore.Interop;
using IcarosUICore.Localization;
using IcarosUICore.ThemeManagement;
using IcarosUICore.Services;
using IcarosUICore.Helpers;
using IcarosUICore.Services.FrameworkDialogs.OpenFile;
using Microsoft.Windows.Shell;

namespace IcarosConfig.ViewModels
{
    class ToolDebugViewModel : NotifyPropertyBase, IDroppablePage, IPageLoaded, IPageClosed
    {
        /// <summary>
        /// Both delegates let one loop serve the two generators of a kind: they return true on
        /// success and hand back the result object through the out parameter.
        /// </summary>
        delegate bool ThumbFunc(DebugThumbContext dtc, out ThumbnailResult result);
        delegate bool PropFunc(PropertyTask task, string filename, out PropertiesResult result);

        public ObservableCollection<DebugFile> SelectedFiles { get; private set; }
        public ObservableCollection<DebugFile> DebugFiles { get; private set; }
        /// <summary>
        /// Wraps DebugFiles so the grid can sort or filter it; run-all takes its file order from
        /// this view, not from DebugFiles itself.
        /// </summary>
        public CollectionViewSource CollectionView { get; private set; }

        public DebugModes DebugMode
        {
            get { return GetPropertyValue<DebugModes>(); }
            set { SetPropertyValue(value); }
        }

        public bool OnlyShowFilename
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool UseAutoScrolling
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public int SubDirDepth
        {
            get { return GetPropertyValue<int>(); }
            set { SetPropertyValue(value); }
        }

        public DebugFile ItemVisible
        {
            get { return GetPropertyValue<DebugFile>(); }
            set { SetPropertyValue(value); }
        }

        public DebugFile ItemSelected
        {
            get { return GetPropertyValue<DebugFile>(); }
            set { SetPropertyValue(value);}
        }

        public double DetailsPanelHeight
        {
            get { return GetPropertyValue<double>(); }
            set { SetPropertyValue(value); }
        }

        public ThumbSizeCx TestThumbSize
        {
            get { return GetPropertyValue<ThumbSizeCx>(); }
            set { SetPropertyValue(value); }
        }

        public string TipAutoScroll
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public string TipThumbPreview
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public string TxtKeyRunAllButton
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public Visibility ThumbColumnsVisible
        {
            get { return GetPropertyValue<Visibility>(); }
            set { SetPropertyValue(value); }
        }

        public Visibility PropColumnsVisible
        {
            get { return GetPropertyValue<Visibility>(); }
            set { SetPropertyValue(value); }
        }

        public Visibility ThumbCacheColumnVisible
        {
            get { return GetPropertyValue<Visibility>(); }
            set { SetPropertyValue(value); }
        }

        public Visibility ThumbShellexColumnVisible
        {
            get { return GetPropertyValue<Visibility>(); }
            set { SetPropertyValue(value); }
        }

        // Commands
        public ICommand ItemsSelectedCommand { get; private set; }
        public ICommand RunAllDebugCommand { get; private set; }
        public ICommand RunSelectedDebugCommand { get; private set; }
        public ICommand RefreshSelectedCommand { get; private set; }

        public ICommand AddFileCommand { get; private set; }
        public ICommand RemoveFileCommand { get; private set; }
        public ICommand ClearFilesCommand { get; private set; }

        public ICommand IncLvlValueCommand { get; private set; }
        public ICommand DecLvlValueCommand { get; private set; }

        public ICommand OpenFileLocationCommand { get; private set; }
        public ICommand DataGridEnterKeyCommand { get; private set; }
        public ICommand ClosePanelCommand { get; private set; }
        #region Fields
        OpenFileDialogViewModel ofdViewModel;
        readonly IDialogService dialogs;

        readonly IShellExManager shellExManager;
        readonly IcarosSettings settings;
        readonly IIcarosCacheManager cacheManager;

        readonly BackgroundWorker worker;
        #endregion

        /// <summary>
        /// Collections and the worker are created here and are never replaced, so the bindings made
        /// against them stay valid for the page's lifetime.
        /// </summary>
        public ToolDebugViewModel(IShellExManager shellExManager, IIcarosCacheManager cacheManager, ISettingsManager settingsManager, IDialogService dialogs)
        {
            this.dialogs = dialogs;

            this.shellExManager = shellExManager;
            this.cacheManager = cacheManager;
            this.settings = settingsManager.GetIcarosSettings();

            // Initialize mode properties
            this.TestThumbSize = ThumbSizeHelpers.GetMostCommonThumbSizeCx();

            // Initialize collections
            SelectedFiles = new ObservableCollection<DebugFile>();
            DebugFiles = new ObservableCollection<DebugFile>();
            this.CollectionView = new CollectionViewSource();
            CollectionView.Source = this.DebugFiles;
            
            // Initialize page properties
            this.OnlyShowFilename = true;
            this.UseAutoScrolling = true;
            this.SubDirDepth = 1;
            this.DetailsPanelHeight = 0;
            this.TipAutoScroll = TranslationManager.Instance.Translate("tipAutoScrollOn");
            this.TipThumbPreview = null;
            this.TxtKeyRunAllButton = "btnRunAllTest";

            // Commands
            ItemsSelectedCommand = new RelayCommand((obj) => ItemsSelected(obj));
            RunAllDebugCommand = new RelayCommand((obj) => RunAllDebugOrCancel(obj), (obj) => CanRunAllDebug(obj));
            RunSelectedDebugCommand = new RelayCommand((obj) => RunSelectedDebug(obj), (obj) => CanRunDebug(obj));
            RefreshSelectedCommand = new RelayCommand((obj) => RefreshSelected(obj));

            AddFileCommand = new RelayCommand((obj) => AddFile(obj));
            RemoveFileCommand = new RelayCommand((obj) => RemoveFile(obj), (obj) => CanRemoveFile(obj));
            ClearFilesCommand = new RelayCommand((obj) => ClearAllFiles(obj), (obj) => CanClearFiles(obj));

            // The increment and decrement commands share one handler, and the command parameter
            // picks the direction. Their CanExecute bounds keep SubDirDepth within 1..9, the same
            // range that ModifyLevelValue enforces.
            IncLvlValueCommand = new RelayCommand((obj) => ModifyLevelValue(obj), (obj) => this.SubDirDepth < 9);
            DecLvlValueCommand = new RelayCommand((obj) => ModifyLevelValue(obj), (obj) => this.SubDirDepth > 1);

            OpenFileLocationCommand = new RelayCommand((obj) => OpenFileLocation(obj));
            DataGridEnterKeyCommand = new RelayCommand((obj) => OpenFileLocation(obj));
            ClosePanelCommand = new RelayCommand((obj) => ClosePanel(obj));

            // Background worker
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += RunDebuggingAsync;
            worker.ProgressChanged += ReportDebuggingProgress;
            worker.RunWorkerCompleted += DebuggingCompleted;

            // Setup property change events
            this.PropertyChanged += PagePropertyChanged;
        }

        void RunDebuggingAsync(object sender, DoWorkEventArgs e)
        {
            // The argument is the anonymous object built in RunAllDebugOrCancel or
            // RunSelectedDebug, read through dynamic. Its member names (debugFiles, TestThumbSize,
            // skipCache, DebugMode) must stay identical in both builders and here.
            dynamic arg = e.Argument;

            if (arg == null)
                throw new ArgumentException("Debug worker received invalid arguments");

            // Reload settings
            this.shellExManager.ReloadSettings();

            // Get method arguments
            var debugFiles = arg.debugFiles;

            ThumbSizeCx thumbSize = arg.TestThumbSize;
            bool skipCache = arg.skipCache;

            var dtc = new DebugThumbContext { ThumbSize = thumbSize.ToCxSize(), SkipCache = skipCache };

            switch (arg.DebugMode)
            {
                case DebugModes.ThumbnailViaIcaros:
                    ThumbnailViaX(debugFiles, dtc, new ThumbFunc(shellExManager.GetThumbnailViaIcaros));
                    break;
                case DebugModes.ThumbnailViaExplorer:
                    // Explorer mode needs a native thumbnail cache object, which travels to each
                    // call through dtc.ThumbGenerator. It is released right after the loop,
                    // because ThumbnailViaX only breaks out on cancel and has no throw of its own.
                    dtc.ThumbGenerator = NativeMethods.GetThumbnailCache();

                    ThumbnailViaX(debugFiles, dtc, new ThumbFunc(shellExManager.GetThumbnailViaExplorer));

                    NativeMethods.ReleaseThumbnailCache(dtc.ThumbGenerator);
                    break;
                case DebugModes.PropertiesViaIcaros:
                    PropertiesViaX(debugFiles, new PropFunc(shellExManager.GetPropertiesViaIcaros));
                    break;
                case DebugModes.PropertiesViaExplorer:
                    PropertiesViaX(debugFiles, new PropFunc(shellExManager.GetPropertiesViaExplorer));
                    break;
                default:
                    break;
            }

            // Setting Cancel lets the completed event report that the run was cancelled and not
            // finished.
            if (worker.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// Shared by both thumbnail modes: the same context object is reused for every file, and
        /// only the filename, offset and timestamp are refreshed per file.
        /// </summary>
        void ThumbnailViaX(IList<DebugFile> debugFiles, DebugThumbContext dtc, ThumbFunc thumbnailFunc)
        {
            for (int i = 0; i < debugFiles.Count; i++)
            {
                var debugFile = debugFiles[i];
                var errorResult = new ThumbnailResult { DebugState = ProcessStatus.Pending };

                // Setup current item
                worker.ReportProgress((int)(((double)debugFiles.Count / i) * 100), new { file = debugFile, result = errorResult });

                // Get thumbnails
                dtc.Filename = debugFile.Filename;
                // The offset setting is stored as a percentage, and the context wants a fraction.
                // For example, a setting of 25 becomes 0.25.
                dtc.Offset = this.settings.Offset / 100.0f;
                // A timestamp is sent only when the settings prefer a fixed time, otherwise 0 is
                // used.
                dtc.Timestamp = (ulong)(this.settings.PreferTime ? this.settings.TimeOffset : 0L);

                // The out parameter replaces the Pending object, so the result reported next is
                // always the one the generator filled in.
                var hr = thumbnailFunc(dtc, out errorResult);

                errorResult.DebugState = hr ? ProcessStatus.Completed : ProcessStatus.Aborted;

                // A frozen image can be read by the UI thread even though it was created on the
                // worker thread.
                if (errorResult.Thumbnail != null)
                    errorResult.Thumbnail.Freeze();

                // Update current item
                worker.ReportProgress(i, new { file = debugFile, result = errorResult });

                // Cancel requested?
                if (worker.CancellationPending)
                    break;
            }
        }

        /// <summary>
        /// One PropertyTask serves every file in the batch and is disposed after the loop,
        /// including when a cancel breaks out of it early.
        /// </summary>
        void PropertiesViaX(IList<DebugFile> debugFiles, PropFunc propertiesFunc)
        {
            using(var pTask = new PropertyTask())
            {
                for (int i = 0; i < debugFiles.Count; i++)
                {
                    var debugFile = debugFiles[i];
                    var errorResult = new PropertiesResult { DebugState = ProcessStatus.Pending };

                    // Setup current item
                    worker.ReportProgress((int)(((double)debugFiles.Count / i) * 100), new { file = debugFile, result = errorResult });

                    // Get properties
                    var hr = propertiesFunc(pTask, debugFile.Filename, out errorResult);

                    errorResult.DebugState = hr ? ProcessStatus.Completed : ProcessStatus.Aborted;

                    // Update current item
                    worker.ReportProgress(i, new { file = debugFile, result = errorResult });

                    // Cancel requested?
                    if (worker.CancellationPending)
                        break;
                }
            }
        }

        /// <summary>
        /// Matches the reported file against DebugFiles by reference, so a file removed from the
        /// list during a run is skipped.
        /// </summary>
        void ReportDebuggingProgress(object sender, ProgressChangedEventArgs e)
        {
            dynamic state = e.UserState;

            // Get method arguments
            int i = DebugFiles.IndexOf(state.file);
            if (i < 0)
                return;
            var debugFile = DebugFiles[i];

            // Auto-scrolling follows only the Pending reports, so the grid moves to each file as
            // its work begins.
            if (UseAutoScrolling && ((ProcessStatus)state.result.DebugState) == ProcessStatus.Pending)
                this.ItemVisible = debugFile;

            if (DebugMode == DebugModes.PropertiesViaExplorer || DebugMode == DebugModes.PropertiesViaIcaros)
            {
                debugFile.PropResult = state.result as PropertiesResult;
            }
            else
            {
                // 0 = Icaros, 1 = Explorer
                int resultSetter = Convert.ToInt32(this.DebugMode == DebugModes.ThumbnailViaExplorer);
                int resultGetter = 1 - resultSetter;
                                
                debugFile.ThumbResults[resultSetter] = state.result as ThumbnailResult;
                if (debugFile.ThumbResults[resultGetter] != null)
                    debugFile.ThumbResults[resultGetter].Thumbnail = debugFile.ThumbResults[resultSetter].Thumbnail;

                debugFile.ThumbResult = debugFile.ThumbResults[resultSetter];
            }
        }

        /// <summary>
        /// Runs after both normal completion and cancellation, and puts the page back into the idle
        /// state that RunAllDebugOrCancel left.
        /// </summary>
        void DebuggingCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ItemVisible = null;
            this.SetThumbnailTip();
            this.TxtKeyRunAllButton = "btnRunAllTest";
            // The run and run-selected buttons depend on worker.IsBusy, which raises no change
            // event, so WPF is asked to query CanExecute again.
            CommandManager.InvalidateRequerySuggested();

            // Lower memory usage
            System.Diagnostics.Process.GetCurrentProcess().MinWorkingSet = System.Diagnostics.Process.GetCurrentProcess().MinWorkingSet;
        }
        
        /// <summary>
        /// Switching between the two thumbnail modes shows each file's stored result for the newly
        /// chosen generator, with no new run needed. Property modes map to -1 and leave ThumbResult
        /// as it was.
        /// </summary>
        void PagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DebugMode"))
            {
                int resultSetter = this.DebugMode == DebugModes.ThumbnailViaIcaros ? 0 :
                                    (DebugMode == DebugModes.ThumbnailViaExplorer ? 1 : -1);

                if (resultSetter != -1)
                {
                    foreach (DebugFile file in DebugFiles)
                        file.ThumbResult = file.ThumbResults[resultSetter];
                }
            }
            else if (e.PropertyName.Equals("UseAutoScrolling"))
            {
                // Keeps the auto-scroll tooltip in step with the toggle, using the same keys as
                // the constructor.
                string key = this.UseAutoScrolling ? "tipAutoScrollOn" : "tipAutoScrollOff";
                this.TipAutoScroll = TranslationManager.Instance.Translate(key);
            }
        }

        #region Command handlers
        bool CanRunAllDebug(object parameter)
        {
            return DebugFiles.Count > 0;
        }
        /// <summary>
        /// One command both starts and cancels: when the worker is busy it requests cancellation,
        /// which the loops check after each file. The file list is copied with ToList, in the
        /// view's current order, so the worker never enumerates the live collection.
        /// </summary>
        void RunAllDebugOrCancel(object parameter)
        {
            if(worker.IsBusy == false)
            {
                worker.RunWorkerAsync(
                    new
                    {
                        DebugMode = this.DebugMode,
                        TestThumbSize = this.TestThumbSize,
                        debugFiles = CollectionView.View.Cast<DebugFile>().ToList(),
                        skipCache = SkipExplorerCache()
                    });

                this.TxtKeyRunAllButton = "btnCancel";
            }
            else
                worker.CancelAsync();
        }

        /// <summary>
        /// Unlike run-all, this stays disabled during a run, because run-all's button is the one
        /// that cancels.
        /// </summary>
        bool CanRunDebug(object parameter)
        {
            return DebugFiles.Count > 0 && worker.IsBusy == false;
        }
        /// <summary>
        /// Runs only the files captured by ItemsSelected, copied so later selection changes do not
        /// affect the batch.
        /// </summary>
        void RunSelectedDebug(object parameter)
        {
            if(worker.IsBusy == false)
            {
                worker.RunWorkerAsync(
                    new
                    {
                        DebugMode = this.DebugMode,
                        TestThumbSize = this.TestThumbSize,
                        debugFiles = this.SelectedFiles.ToList(),
                        skipCache = SkipExplorerCache()
                    });

                this.TxtKeyRunAllButton = "btnCancel";
            }
        }

        /// <summary>
        /// Deletes each selected file's thumbnail from the cache manager, asks Explorer to refresh
        /// it through one shared native cache handle, and then releases that handle and refreshes
        /// Explorer once.
        /// </summary>
        void RefreshSelected(object obj)
        {
            var cache = NativeMethods.GetThumbnailCache();
            foreach (var file in this.SelectedFiles)
            {
                this.cacheManager.DeleteThumbnail(file.Filename);
                ExplorerHelper.RefreshThumbnail(cache, file.Filename);
            }

            NativeMethods.ReleaseThumbnailCache(cache);
            ExplorerHelper.RefreshExplorer();
        }

        /// <summary>
        /// The dialog view model is created once and reused, so later openings keep its earlier
        /// state. The chosen files are added to the collection given as the command parameter.
        /// </summary>
        void AddFile(object parameter)
        {
            if (ofdViewModel == null)
            {
                ofdViewModel = new OpenFileDialogViewModel();
                ofdViewModel.Title = TranslationManager.Instance.Translate("dlgAddDir");
            }

            var result = this.dialogs.ShowOpenFileDialog(null, ofdViewModel);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var collection = parameter as ObservableCollection<DebugFile>;

                foreach (string fn in ofdViewModel.FileNames)
                    collection.Add(new DebugFile(fn));
            }
        }

        bool CanRemoveFile(object parameter)
        {
            return (parameter as IList).Count > 0;
        }
        /// <summary>
        /// The parameter is the list of items to remove, and they are always removed from
        /// DebugFiles.
        /// </summary>
        void RemoveFile(object parameter)
        {
            RemoveFiles(this.DebugFiles, parameter);
        }

        bool CanClearFiles(object parameter)
        {
            return parameter != null && (parameter as ObservableCollection<DebugFile>).Count > 0;
        }
        /// <summary>
        /// Clears the collection given as the parameter only after the user answers Yes, and No is
        /// the default button.
        /// </summary>
        void ClearAllFiles(object parameter)
        {
            var result = this.dialogs.ShowMessageBox(this, TranslationManager.Instance.Translate("dlgClearLocs"), TranslationManager.Instance.Translate("dlgcptConf"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (result == MessageBoxResult.Yes)
                (parameter as ObservableCollection<DebugFile>).Clear();
        }

        /// <summary>
        /// The parameter is the grid's selected items. SelectedFiles is rebuilt from it, and the
        /// last item becomes ItemSelected, which the details panel shows.
        /// </summary>
        void ItemsSelected(object obj)
        {
            IList selectedItems = obj as IList;

            // Update current collection
            this.SelectedFiles.Clear();
            foreach (var item in selectedItems)
                this.SelectedFiles.Add(item as DebugFile);

            // Show item properties in details view
            this.ItemSelected = selectedItems.Count > 0 ? selectedItems[selectedItems.Count - 1] as DebugFile : null;
            this.SetThumbnailTip();
        }

        /// <summary>
        /// A parameter of "true" adds one, and any other value, including null, subtracts one.
        /// Results outside 1..9 are ignored, so for example 9 with "true" gives 10 and the depth
        /// stays at 9.
        /// </summary>
        void ModifyLevelValue(object parameter)
        {
            int calcValue = SubDirDepth + (((parameter as string)?.Equals("true") ?? false) ? 1 : -1);
            if (calcValue > 0 && calcValue < 10)
                SubDirDepth = calcValue;
        }

        /// <summary>
        /// Does nothing when nothing is selected or the file no longer exists. Otherwise it opens
        /// Explorer with the file selected, passing the short form of its path in quotes.
        /// </summary>
        void OpenFileLocation(object obj)
        {
            if (ItemSelected == null || !File.Exists(ItemSelected.Filename))
                return;

            string arg = "/select, \"" + StringHelpers.GetShortPath(ItemSelected.Filename) + "\"";

            Process.Start("explorer.exe", arg);
        }

        /// <summary>
        /// Clearing ItemSelected closes the details panel, since the panel displays that item.
        /// </summary>
        void ClosePanel(object obj)
        {
            ItemSelected = null;
        }

        #region Methods
        void RemoveFiles(ObservableCollection<DebugFile> col, object paraItems)
        {
            // Copying into a new list first means removals from col cannot change the sequence
            // being enumerated, even when paraItems reflects the same items.
            var itemsToRemove = new List<DebugFile>(((IList)paraItems).Cast<DebugFile>());
            foreach (DebugFile file in itemsToRemove)
                col.Remove(file);
        }

        /// <summary>
        /// Holding left Shift when a run starts asks the thumbnail generators to bypass the cache
        /// for that run.
        /// </summary>
        bool SkipExplorerCache()
        {
            return Keyboard.IsKeyDown(Key.LeftShift);
        }

        /// <summary>
        /// The tooltip is rewritten only when a thumbnail exists. Without one it keeps its previous
        /// text, filling the translated format with the image's pixel width and height.
        /// </summary>
        void SetThumbnailTip()
        {
            if (ItemSelected?.ThumbResult?.Thumbnail != null)
            {
                var thumbResult = ItemSelected.ThumbResult;
                this.TipThumbPreview = String.Format(TranslationManager.Instance.Translate("tipThumbPreview"), thumbResult.Thumbnail.PixelWidth, thumbResult.Thumbnail.PixelHeight);
            }
        }
        #endregion

        /// <summary>
        /// Dropped paths are first expanded to files down to SubDirDepth folder levels, and
        /// dropArgs.Files is replaced with that expanded list before each file is added.
        /// </summary>
        public void OnPageDrop(object sender, DropEventArgs dropArgs)
        {
            dropArgs.Files = ExplorerHelper.GetFilenamesRecursively(dropArgs.Files, this.SubDirDepth, false, true, false);

            foreach (var fn in dropArgs.Files)
            {
                this.DebugFiles.Add(new DebugFile(fn));
            }
        }

        /// <summary>
        /// Hides the version string while this page is open, and PageClosed shows it again.
        /// </summary>
        public void PageLoaded()
        {
            ThemeManager.Instance.ShowVersionString = false;
        }

        public void PageClosed()
        {
            ThemeManager.Instance.ShowVersionString = true;
        }
        #endregion
    }
}
