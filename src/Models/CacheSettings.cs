/*
 * Cache settings read from the registry; the location lists are observable collections that
 * SettingsManager clears and refills in place on reload.
 */
using System.Collections.ObjectModel;

namespace IcarosConfig.Models
{
    public class CacheSettings
    {
        public ObservableCollection<IndexLocation> IndexedLocations { get; } = new ObservableCollection<IndexLocation>();
        public ObservableCollection<IndexLocation> ExcludedLocations { get; } = new ObservableCollection<IndexLocation>();

        /// <summary>
        /// Folder of the Icaros thumbnail cache
        /// </summary>
        public string CacheFolder { get; set; }
    }
}
