using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IcarosConfig.Services
{
    /// <summary>
    /// The Icaros thumbnail cache: one file per thumbnail, named by the hex SHA-1 of the source's full path in lower case
    /// </summary>
    public class IcarosCacheManager : IIcarosCacheManager
    {
        private readonly ISettingsManager settingsManager;

        public IcarosCacheManager(ISettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        public void DeleteThumbnail(string filename)
        {
            var folder = settingsManager.GetCacheSettings(false).CacheFolder;
            if (!Directory.Exists(folder))
                return;

            string hash;
            using (var sha1 = SHA1.Create())
                hash = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(filename).ToLowerInvariant())).Select(b => b.ToString("x2")));

            foreach (var entry in Directory.GetFiles(folder, hash + ".*"))
                File.Delete(entry);
        }
    }
}
