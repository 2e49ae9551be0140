/*
 * Inputs for one thumbnail request: the file, the size in pixels, whether Explorer's cache is
 * skipped, and the cache object serving Explorer requests.
 */
using IcarosUICore.Interop;

namespace IcarosConfig.Models
{
    public class DebugThumbContext
    {
        /// <summary>
        /// Size in pixels
        /// </summary>
        public uint ThumbSize { get; set; }
        public bool SkipCache { get; set; }
        public IThumbnailCache ThumbGenerator { get; set; }
        public string Filename { get; set; }
        public float Offset { get; set; }
        public ulong Timestamp { get; set; }
    }
}
