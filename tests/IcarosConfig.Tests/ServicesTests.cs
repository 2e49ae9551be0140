/*
 * Two xUnit tests. The first saves indexed and excluded cache locations through SettingsManager,
 * reads them back through a second instance and compares a one-line text form of each location.
 * The second fills a temporary cache folder with two empty entries named the way
 * IcarosCacheManager names them, then checks that DeleteThumbnail removes only the entry of the
 * file it was given.
 */
using IcarosConfig.Models;
using IcarosConfig.Services;
using IcarosUICore.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace IcarosConfig.Tests
{
    // Under Mono the registry is Mono's own per-user store, not Windows'.
    public class ServicesTests
    {
        [Fact]
        public void CacheLocationsComeBackFromANewSettingsManager()
        {
            var settingsManager = new SettingsManager();
            var settings = settingsManager.GetCacheSettings(true);
            settings.IndexedLocations.Clear();
            settings.IndexedLocations.Add(new IndexLocation(@"C:\Videos", ThumbSize.Large, true, 2L));
            settings.IndexedLocations.Add(new IndexLocation(@"D:\Films", ThumbSize.Small, false, 5L));
            settings.ExcludedLocations.Clear();
            settings.ExcludedLocations.Add(new IndexLocation(@"C:\Videos\Private", ThumbSize.ExtraLarge, true, 0L));
            settingsManager.SaveSettings();

            var loaded = new SettingsManager().GetCacheSettings(true);

            Assert.Equal(Describe(settings.IndexedLocations), Describe(loaded.IndexedLocations));
            Assert.Equal(Describe(settings.ExcludedLocations), Describe(loaded.ExcludedLocations));
        }

        [Fact]
        public void DeleteThumbnailDeletesOnlyTheEntryOfTheFileNamed()
        {
            var settingsManager = new SettingsManager();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // DeleteThumbnail reads the folder through GetCacheSettings(false) on the same
            // manager, so this test needs that call to return the settings object changed here.
            settingsManager.GetCacheSettings(false).CacheFolder = folder;
            // DeleteThumbnail hashes Path.GetFullPath of the name, while CacheEntry hashes the raw
            // path. The two match only where an already rooted path such as "/videos/Named.mkv"
            // comes back unchanged.
            var named = CacheEntry(folder, "/videos/Named.mkv");
            var other = CacheEntry(folder, "/videos/Other.mkv");

            new IcarosCacheManager(settingsManager).DeleteThumbnail("/videos/Named.mkv");

            Assert.False(File.Exists(named));
            Assert.True(File.Exists(other));
        }

        private static IEnumerable<string> Describe(IEnumerable<IndexLocation> locations)
        {
            // Joins Path, ThumbSize, IncludeSubfolders and SubfolderDepth, for example "D:\Films
            // Small False 5", so Assert.Equal compares the lists entry by entry and in order.
            return locations.Select(l => l.Path + " " + l.ThumbSize + " " + l.IncludeSubfolders + " " + l.SubfolderDepth).ToList();
        }

        private static string CacheEntry(string folder, string source)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(source.ToLowerInvariant())).Select(b => b.ToString("x2")));
                // Any extension works here, since DeleteThumbnail matches hash + ".*"; the file
                // stays empty because only its existence is checked.
                var entry = Path.Combine(folder, hash + ".jpg");
                File.WriteAllText(entry, "");
                return entry;
            }
        }
    }
}
