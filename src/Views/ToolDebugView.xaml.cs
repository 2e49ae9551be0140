/*
 * Code-behind of the debug view. It fills the Modes and ThumbSizes lists from enum values and
 * passes the grid's selection to the view model's ItemsSelectedCommand. It also copies four view
 * model properties into controls by hand. Each time DataContext changes, the PropertyChanged
 * handler moves from the old model to the new one, so only the current model drives
 * OnViewModelChanged.
 */
using IcarosConfig.Models;
using IcarosConfig.ViewModels;
using IcarosUICore.Helpers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IcarosConfig.Views
{
    public partial class ToolDebugView : UserControl
    {
        public ToolDebugView()
        {
            InitializeComponent();
            Modes.ItemsSource = Enum.GetValues(typeof(DebugModes));
            ThumbSizes.ItemsSource = Enum.GetValues(typeof(ThumbSizeCx));
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is INotifyPropertyChanged oldModel)
                    oldModel.PropertyChanged -= OnViewModelChanged;
                if (e.NewValue is INotifyPropertyChanged newModel)
                    newModel.PropertyChanged += OnViewModelChanged;
            };
        }

        private ToolDebugViewModel ViewModel
        {
            get { return (ToolDebugViewModel)DataContext; }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sends the grid's whole current selection, not only the rows added or removed in e.
            ViewModel.ItemsSelectedCommand.Execute(Files.SelectedItems);
        }

        private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // The cases are plain strings, so each must match its view model property name
            // exactly; a renamed property would stop updating its control without any error.
            switch (e.PropertyName)
            {
                case "OnlyShowFilename":
                    FileColumn.Binding = new Binding(ViewModel.OnlyShowFilename ? "Name" : "Filename");
                    break;
                case "ItemVisible":
                    if (ViewModel.ItemVisible != null)
                        Files.ScrollIntoView(ViewModel.ItemVisible);
                    break;
                case "ItemSelected":
                    Details.Visibility = ViewModel.ItemSelected == null ? Visibility.Collapsed : Visibility.Visible;
                    break;
                case "TxtKeyRunAllButton":
                    // A resource reference, not a fixed string, so the button text follows the
                    // resource of that key if the dictionaries are swapped later.
                    RunAll.SetResourceReference(ContentProperty, ViewModel.TxtKeyRunAllButton);
                    break;
            }
        }
    }
}
