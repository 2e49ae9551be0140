using IcarosConfig.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IcarosConfig.Views
{
    public partial class CacheLocationsView : UserControl
    {
        public CacheLocationsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tells the view model where the splitter stands, so that a drop above it adds to the indexed locations
        /// </summary>
        private void OnSplitterMoved(object sender, EventArgs e)
        {
            (DataContext as CacheLocationsViewModel)?.SetSplitterPixelPosition(Splitter.TranslatePoint(new Point(), this).Y);
        }
    }
}
