/*
 * Binds each page to its view model and relays window events to them. A tab change calls
 * PageClosed on the left page's view model and then PageLoaded on the entered one. File drops go
 * to the selected page, and closing the window saves the settings.
 */
using IcarosConfig.Models;
using IcarosConfig.Services;
using IcarosConfig.ViewModels;
using Microsoft.Windows.Shell;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IcarosConfig
{
    /// <summary>
    /// Hosts the pages, hands them drops and tells them when they are entered and left
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly ISettingsManager settingsManager;

        internal MainWindow(ISettingsManager settingsManager, CacheLocationsViewModel cacheLocations, ToolDebugViewModel toolDebug)
        {
            InitializeComponent();
            this.settingsManager = settingsManager;
            CacheLocations.DataContext = cacheLocations;
            ToolDebug.DataContext = toolDebug;
            Version.Text = "v" + GetType().Assembly.GetName().Version;
            // The welcome panel shows only on a first start, and its Done button hides it.
            Welcome.Visibility = settingsManager.IsFirstStart ? Visibility.Visible : Visibility.Collapsed;
            Welcome.BtnDone.Click += (sender, e) => Welcome.Visibility = Visibility.Collapsed;
        }

        private void OnPageChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections of the pages' own lists bubble up to here too
            if (e.Source != Pages)
                return;
            foreach (TabItem tab in e.RemovedItems)
                ((tab.Content as FrameworkElement)?.DataContext as IPageClosed)?.PageClosed();
            foreach (TabItem tab in e.AddedItems)
                ((tab.Content as FrameworkElement)?.DataContext as IPageLoaded)?.PageLoaded();
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            // Drops always go to the selected tab, and the drop position is measured relative to
            // that tab's content.
            var page = (FrameworkElement)((TabItem)Pages.SelectedItem).Content;
            // A drop whose data is not a file list gives null here and is ignored.
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
                (page.DataContext as IDroppablePage)?.OnPageDrop(this, new DropEventArgs { Files = files, DropPosition = e.GetPosition(page) });
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Persists the cache settings that were changed during the session.
            settingsManager.SaveSettings();
        }
    }
}
