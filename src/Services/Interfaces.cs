/*
 * Contracts for settings storage, shell-handler queries and cache deletion. In ShellExManager each
 * query returns true on success and always hands back a result object, whose Error holds the
 * message on failure.
 */
using IcarosConfig.Models;

namespace IcarosConfig.Services
{
    public interface ISettingsManager
    {
        /// <summary>
        /// True when no settings were stored before this start
        /// </summary>
        bool IsFirstStart { get; }

        CacheSettings GetCacheSettings(bool reload);
        IcarosSettings GetIcarosSettings(bool reload = false);
        void SaveSettings();
    }

    public interface IShellExManager
    {
        void ReloadSettings();
        bool GetThumbnailViaIcaros(DebugThumbContext dtc, out ThumbnailResult result);
        bool GetThumbnailViaExplorer(DebugThumbContext dtc, out ThumbnailResult result);
        /// <summary>
        /// The task receives each opened property store, so the store outlives the call until the
        /// task is disposed.
        /// </summary>
        bool GetPropertiesViaIcaros(PropertyTask task, string filename, out PropertiesResult result);
        bool GetPropertiesViaExplorer(PropertyTask task, string filename, out PropertiesResult result);
    }

    public interface IIcarosCacheManager
    {
        void DeleteThumbnail(string filename);
    }
}
