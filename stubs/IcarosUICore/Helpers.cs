// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
using IcarosUICore.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IcarosUICore.Helpers
{
    /// <summary>
    /// Explorer's view sizes
    /// </summary>
    public enum ThumbSize { Small, Medium, Large, ExtraLarge }

    /// <summary>
    /// Explorer's view sizes in pixels
    /// </summary>
    public enum ThumbSizeCx { Small = 32, Medium = 96, Large = 256, ExtraLarge = 1024 }

    public static class ThumbSizeHelpers
    {
        /// <summary>
        /// The size whose Explorer cache file is the largest, Large where there is none
        /// </summary>
        public static ThumbSize GetMostCommonThumbSize()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Windows\Explorer");
            var result = ThumbSize.Large;
            long largest = -1;
            foreach (ThumbSizeCx size in Enum.GetValues(typeof(ThumbSizeCx)))
            {
                var cacheFile = new FileInfo(Path.Combine(folder, "thumbcache_" + (int)size + ".db"));
                if (cacheFile.Exists && cacheFile.Length > largest)
                {
                    largest = cacheFile.Length;
                    result = (ThumbSize)Enum.Parse(typeof(ThumbSize), size.ToString());
                }
            }
            return result;
        }

        public static ThumbSizeCx GetMostCommonThumbSizeCx()
        {
            return (ThumbSizeCx)Enum.Parse(typeof(ThumbSizeCx), GetMostCommonThumbSize().ToString());
        }

        public static uint ToCxSize(this ThumbSizeCx size)
        {
            return (uint)size;
        }
    }

    public static class WinVersion
    {
        public static bool IsWin8OrAbove
        {
            get { return Environment.OSVersion.Version >= new Version(6, 2); }
        }
    }

    public static class StringHelpers
    {
        public static string GetShortPath(string path)
        {
            var shortPath = new StringBuilder(260);
            NativeMethods.GetShortPathName(path, shortPath, shortPath.Capacity);
            return shortPath.ToString();
        }
    }

    public static class ExplorerHelper
    {
        /// <summary>
        /// The given paths as the flags allow them, and for a directory its entries too, walked depth levels down
        /// </summary>
        public static string[] GetFilenamesRecursively(string[] paths, int depth = 0, bool includeDirectories = true, bool includeFiles = true, bool includeHidden = false)
        {
            var result = new List<string>();
            foreach (var path in paths)
            {
                var attributes = File.GetAttributes(path);
                if (!includeHidden && (attributes & FileAttributes.Hidden) != 0)
                    continue;
                var isDirectory = (attributes & FileAttributes.Directory) != 0;
                if (isDirectory ? includeDirectories : includeFiles)
                    result.Add(path);
                if (isDirectory && depth > 0)
                    result.AddRange(GetFilenamesRecursively(Directory.GetFileSystemEntries(path), depth - 1, includeDirectories, includeFiles, includeHidden));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Has Explorer's cached thumbnail of the file made anew
        /// </summary>
        public static void RefreshThumbnail(IThumbnailCache cache, string filename)
        {
            IShellItem item;
            ISharedBitmap bitmap;
            if (NativeMethods.SHCreateItemFromParsingName(filename, IntPtr.Zero, typeof(IShellItem).GUID, out item) != 0)
                return;
            if (cache.GetThumbnail(item, ThumbSizeHelpers.GetMostCommonThumbSizeCx().ToCxSize(), NativeMethods.WTS_FORCEEXTRACTION, out bitmap, IntPtr.Zero, IntPtr.Zero) == 0)
                Marshal.ReleaseComObject(bitmap);
            Marshal.ReleaseComObject(item);
        }

        public static void RefreshExplorer()
        {
            NativeMethods.SHChangeNotify(NativeMethods.SHCNE_ASSOCCHANGED, 0, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
