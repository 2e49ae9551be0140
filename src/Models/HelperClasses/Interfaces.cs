using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;

namespace IcarosConfig.Models.HelperClasses
{
    #region Interfaces

    /// <summary>
    /// General interface for a required dependency
    /// </summary>
    public interface IDependency
    {
        /// <summary>
        /// Name of the dependency, can be used to show up in MessageBoxes, etc
        /// </summary>
        string DependencyName { get; }
        /// <summary>
        /// URL to where the dependency can be looked for / is hosted
        /// </summary>
        string DownloadURL { get; }
        /// <summary>
        /// Folder path where temporary files used to install the dependency are kept
        /// </summary>
        string TempPath { get; }
        /// <summary>
        /// Checks if this dependency is available or not
        /// </summary>
        /// <returns><b>true</b> for installed and available, otherwise <b>false</b></returns>
        bool CheckAvailability();
    }

    /// <summary>
    /// Interface for control of the GUI (User Interface)
    /// </summary>
    public interface IGuiManager
    {
        /// <summary>
        /// Caches the Brush used for the background
        /// </summary>
        SolidColorBrush BackgroundBrush { get; set; }

        /// <summary>
        /// Caches the Brush used for the background
        /// </summary>
        SolidColorBrush BackgroundBrush2 { get; set; }

        /// <summary>
        /// Caches the Brush used for certain highlighted foreground texts
        /// </summary>
        SolidColorBrush HighlightTextBrush { get; set; }

        /// <summary>
        /// Caches if the logo / monitor image should be shown inside the GUI
        /// </summary>
        bool ShowLogo { get; set; }

        /// <summary>
        /// Caches if the page animations should be active or not
        /// </summary>
        bool UsePageAnimations { get; set; }

        /// <summary>
        /// Caches the Width of the Window
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Caches the Height of the Window
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Caches the top-offset of the Window
        /// </summary>
        double Top { get; set; }

        /// <summary>
        /// Caches the left-offset of the Window
        /// </summary>
        double Left { get; set; }

        /// <summary>
        /// Caches the State of the window: Minimized, Normal, Maximized
        /// </summary>
        WindowState WindState { get; set; }

        /// <summary>
        /// Caches the info what localization is currently used
        /// </summary>
        CultureInfo Localization { get; set; }

        /// <summary>
        /// Loads stored settings of the GUI
        /// </summary>
        void LoadSettings();

        /// <summary>
        /// Saves current settings of the GUI
        /// </summary>
        void SaveSettings();

    }

    /// <summary>
    /// Handles a change of a Preset
    /// </summary>
    public delegate void ChangedEventHandler(object sender, PresetChangedEventArgs e);

    #endregion

}
