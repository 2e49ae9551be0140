/*
 * One immutable indexed or excluded folder: its path, its thumbnail size, and whether and how deep
 * subfolders are included; SettingsManager saves each one as a single pipe-separated string.
 */
using IcarosUICore.Helpers;

namespace IcarosConfig.Models
{
    /// <summary>
    /// A folder of the Icaros cache locations
    /// </summary>
    public class IndexLocation
    {
        public IndexLocation(string path, ThumbSize thumbSize, bool includeSubfolders, long subfolderDepth)
        {
            Path = path;
            ThumbSize = thumbSize;
            IncludeSubfolders = includeSubfolders;
            SubfolderDepth = subfolderDepth;
        }

        public string Path { get; }
        public ThumbSize ThumbSize { get; }
        public bool IncludeSubfolders { get; }
        public long SubfolderDepth { get; }
    }
}
