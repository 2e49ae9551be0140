/*
 * View model for a settings page with two folder lists from CacheSettings: folders to index and
 * folders to exclude. Its commands add a folder picked in a folder browser dialog, remove the
 * selected entries, or clear the indexed list after a confirmation prompt. The view reports the
 * splitter's pixel height through SetSplitterPixelPosition, and OnPageDrop uses that height to
 * decide which list receives dropped folders. New entries take the thumbnail size read once in the
 * constructor from ThumbSizeHelpers.GetMostCommonThumbSize.
 */
using IcarosConfig.Models;
using IcarosConfig.Services;
using IcarosUICore.BaseClasses;
using IcarosUICore.Helpers;
using IcarosUICore.Localization;
using IcarosUICore.Services;
using IcarosUICore.Services.FrameworkDialogs.FolderBrowser;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace IcarosConfig.ViewModels
{
    class CacheLocationsViewModel : NotifyPropertyBase, IDroppablePage
    {
        #region Private variables
        private IDialogService dialogs;
        /// <summary>
        /// Created on the first add command and reused for every later one.
        /// </summary>
        private FolderBrowserDialogViewModel fbdViewModel;
        /// <summary>
        /// Starts at 0, so until the view reports a height, a drop at any Y of 0 or more goes to
        /// the excluded list.
        /// </summary>
        private double splitterPixelPosition;
        private ThumbSize defThumbSize;
        #endregion

        #region Properties
        public CacheSettings Settings { get; set; }

        public double GridSplitterPosition
        {
            get { return GetPropertyValue<double>(); }
            set { SetPropertyValue<double>(value); }
        }

        public System.Windows.Visibility ShowViewSizeColumn
        {
            get { return GetPropertyValue<System.Windows.Visibility>(); }
            set { SetPropertyValue<System.Windows.Visibility>(value); }
        }
        #endregion

        #region Commands
        public ICommand AddIndexLocationCommand { get; private set; }
        public ICommand RemoveIndexLocationCommand { get; private set; }
        public ICommand RemoveExcludedLocationCommand { get; private set; }
        public ICommand ClearIndexLocationsCommand { get; private set; }
        #endregion

        #region Constructor
        public CacheLocationsViewModel(ISettingsManager settingsManager, IDialogService dialogs)
        {
            this.dialogs = dialogs;
            // The lists in these settings are edited in place by the commands and the drop
            // handler.
            this.Settings = settingsManager.GetCacheSettings(true);
            this.splitterPixelPosition = 0;
            this.GridSplitterPosition = 270;
            // The view size column is hidden on Windows 8 and later.
            this.ShowViewSizeColumn = WinVersion.IsWin8OrAbove ? Visibility.Collapsed : Visibility.Visible;
            this.defThumbSize = ThumbSizeHelpers.GetMostCommonThumbSize();
            AddIndexLocationCommand = new RelayCommand(AddIndexLocation);
            // Both remove commands share one check: their parameter is the list of selected items,
            // and they run only when it holds at least one item.
            RemoveIndexLocationCommand = new RelayCommand(RemoveIndexLocation, CanRemoveLocation);
            RemoveExcludedLocationCommand = new RelayCommand(RemoveExcludedLocation, CanRemoveLocation);
            // The clear command's parameter is the collection itself, not a selection.
            ClearIndexLocationsCommand = new RelayCommand(ClearAllIndexLocations, CanClearIndexLocations);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add a folder location to the list of index locations
        /// </summary>
        /// <param name="parameter">What ObservableCollection to add the location to</param>
        private void AddIndexLocation(object parameter)
        {
            if (fbdViewModel == null)
            {
                fbdViewModel = new FolderBrowserDialogViewModel();
                fbdViewModel.Description = TranslationManager.Instance.Translate("dlgAddDir");
            }

            // Only an OK result adds an entry, so cancelling leaves the list unchanged.
            if (dialogs.ShowFolderBrowserDialog(null, fbdViewModel) == System.Windows.Forms.DialogResult.OK)
            {
                (parameter as ObservableCollection<IndexLocation>).Add(new IndexLocation(fbdViewModel.SelectedPath, defThumbSize,
                    true, 2L));
            }
        }

        private bool CanRemoveLocation(object parameter)
        {
            return (parameter != null) && (parameter as System.Collections.IList).Count > 0;
        }

        private void RemoveIndexLocation(object parameter)
        {
            RemoveLocations(Settings.IndexedLocations, parameter);
        }

        private void RemoveExcludedLocation(object parameter)
        {
            RemoveLocations(Settings.ExcludedLocations, parameter);
        }

        private bool CanClearIndexLocations(object parameter)
        {
            return ((parameter != null) && ((parameter as System.Collections.ObjectModel.ObservableCollection<IndexLocation>).Count > 0));
        }

        private void ClearAllIndexLocations(object parameter)
        {
            // The default button is No, so the list is cleared only when the user actively chooses
            // Yes.
            if (MessageBoxResult.Yes == dialogs.ShowMessageBox(this, TranslationManager.Instance.Translate("dlgClearLocs"),
                TranslationManager.Instance.Translate("dlgcptConf"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No))
            {
                (parameter as System.Collections.ObjectModel.ObservableCollection<IndexLocation>).Clear();
            }
        }

        private void RemoveLocations(ObservableCollection<IndexLocation> col, object paraItems)
        {
            // The selected items are copied first, so removing from col does not change the
            // sequence being looped over, for example when paraItems is the selection of col's
            // view. Items not found in col are skipped, because Remove returns false.
            foreach (IndexLocation item in new List<IndexLocation>((paraItems as System.Collections.IList).Cast<IndexLocation>()))
            {
                col.Remove(item);
            }
        }

        /// <summary>
        /// Sets the "splitter", which divides both list views, to the exact pixel position
        /// </summary>
        /// <param name="heightPos">Position in pixels</param>
        public void SetSplitterPixelPosition(double heightPos)
        {
            // Only the stored height changes; GridSplitterPosition is left as it is.
            this.splitterPixelPosition = heightPos;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Handles dragging folders to cache locations
        /// </summary>
        public void OnPageDrop(object sender, Microsoft.Windows.Shell.DropEventArgs dropArgs)
        {
            // The comparison is strict. With the splitter at 300, a drop at Y=120 goes to the
            // indexed list, while a drop at Y=300 or below it goes to the excluded list.
            var addingList = splitterPixelPosition > dropArgs.DropPosition.Y ? Settings.IndexedLocations : Settings.ExcludedLocations;
            // Dropped items are expanded first. Each path is then checked, and only directories
            // are added, so plain files are skipped.
            dropArgs.Files = ExplorerHelper.GetFilenamesRecursively(dropArgs.Files);
            foreach (var path in dropArgs.Files)
            {
                if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    addingList.Add(new IndexLocation(path, defThumbSize, true, 2L));
                }
            }
        }
        #endregion

    }
}
