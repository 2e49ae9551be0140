/*
 * Reads and writes settings under HKCU\Software\Icaros and caches one CacheSettings and one
 * IcarosSettings object that every caller shares. The getters read the registry on first use or on
 * reload, refilling the same objects. Absent keys, or values of another type, give defaults.
 * Saving writes only the cache settings.
 */
using IcarosConfig.Models;
using IcarosUICore.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace IcarosConfig.Services
{
    /// <summary>
    /// Keeps the settings in HKCU\Software\Icaros, where the Icaros shell extension reads them
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private const string KeyPath = @"Software\Icaros";
        private CacheSettings cacheSettings;
        private IcarosSettings icarosSettings;

        public SettingsManager()
        {
            // Checked once here; after SaveSettings runs on close the key exists, so the next
            // start reports false.
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                IsFirstStart = key == null;
        }

        public bool IsFirstStart { get; }

        public CacheSettings GetCacheSettings(bool reload)
        {
            if (cacheSettings == null || reload)
            {
                // A reload reuses this object and refills its collections in place, so references
                // already handed out see the new values.
                cacheSettings = cacheSettings ?? new CacheSettings();
                using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    cacheSettings.CacheFolder = Read(key, "CacheFolder",
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Icaros\Cache"));
                    ReadLocations(key, "IndexedLocations", cacheSettings.IndexedLocations);
                    ReadLocations(key, "ExcludedLocations", cacheSettings.ExcludedLocations);
                }
            }
            return cacheSettings;
        }

        public IcarosSettings GetIcarosSettings(bool reload = false)
        {
            if (icarosSettings == null || reload)
            {
                icarosSettings = icarosSettings ?? new IcarosSettings();
                using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    icarosSettings.Offset = Read(key, "ThumbnailOffset", 0);
                    icarosSettings.PreferTime = Read(key, "PreferTime", 0) != 0;
                    // Only a QWORD value matches long; a DWORD boxes as int, fails the type test
                    // and gives 0.
                    icarosSettings.TimeOffset = Read(key, "TimeOffset", 0L);
                }
            }
            return icarosSettings;
        }

        public void SaveSettings()
        {
            var settings = GetCacheSettings(false);
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue("CacheFolder", settings.CacheFolder);
                WriteLocations(key, "IndexedLocations", settings.IndexedLocations);
                WriteLocations(key, "ExcludedLocations", settings.ExcludedLocations);
            }
        }

        private static T Read<T>(RegistryKey key, string name, T defaultValue)
        {
            // Gives the default when the key is null, the value is absent, or the value does not
            // box to T, e.g. a string read with default 0.
            return key?.GetValue(name) is T value ? value : defaultValue;
        }

        // One string per location: path|view size|include subfolders (0 or 1)|subfolder depth
        private static void ReadLocations(RegistryKey key, string name, ObservableCollection<IndexLocation> locations)
        {
            locations.Clear();
            // An absent value just empties the list. For example, D:\Videos|2|1|3 gives size 2,
            // subfolders on and depth 3, while an entry with fewer than four parts throws.
            foreach (var parts in Read(key, name, new string[0]).Select(location => location.Split('|')))
                locations.Add(new IndexLocation(parts[0], (ThumbSize)int.Parse(parts[1]), parts[2] == "1", long.Parse(parts[3])));
        }

        private static void WriteLocations(RegistryKey key, string name, ObservableCollection<IndexLocation> locations)
        {
            // Written as REG_MULTI_SZ in collection order, replacing the whole stored list.
            key.SetValue(name, locations.Select(location => string.Join("|", location.Path, (int)location.ThumbSize,
                location.IncludeSubfolders ? 1 : 0, location.SubfolderDepth)).ToArray(), RegistryValueKind.MultiString);
        }
    }
}
