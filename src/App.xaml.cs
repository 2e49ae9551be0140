/*
 * Builds everything at startup. One SettingsManager is shared by the shell-handler manager, the
 * cache manager and both page view models, so all of them read the same loaded settings. The main
 * window is then shown.
 */
using IcarosConfig.Services;
using IcarosConfig.ViewModels;
using IcarosUICore.Services;
using System.Windows;

namespace IcarosConfig
{
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var settingsManager = new SettingsManager();
            var dialogs = new DialogService();
            var shellExManager = new ShellExManager(settingsManager);
            var cacheManager = new IcarosCacheManager(settingsManager);
            new MainWindow(settingsManager, new CacheLocationsViewModel(settingsManager, dialogs),
                new ToolDebugViewModel(shellExManager, cacheManager, settingsManager, dialogs)).Show();
        }
    }
}
