// Replaces the maker's IcarosUICore library, which can't be had: only the members IcarosConfig calls.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace IcarosUICore.Interop
{
    // COM interfaces are declared only up to the last method called.
    [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellItem
    {
    }

    [ComImport, Guid("091162a4-bc96-411f-aae8-c5122cd03363"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISharedBitmap
    {
        [PreserveSig] int GetSharedBitmap(out IntPtr hbitmap);
    }

    [ComImport, Guid("f676c15d-596a-4ce2-8234-33996f445db1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IThumbnailCache
    {
        [PreserveSig] int GetThumbnail(IShellItem item, uint size, uint flags, out ISharedBitmap bitmap, IntPtr cacheFlags, IntPtr thumbnailId);
    }

    [ComImport, Guid("e357fccd-a995-4576-b01f-234630154e96"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IThumbnailProvider
    {
        [PreserveSig] int GetThumbnail(uint size, out IntPtr hbitmap, out int alphaType);
    }

    [ComImport, Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithStream
    {
        [PreserveSig] int Initialize(IStream stream, uint mode);
    }

    [ComImport, Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyStore
    {
        [PreserveSig] int GetCount(out uint count);
        [PreserveSig] int GetAt(uint index, out PropertyKey key);
        [PreserveSig] int GetValue(ref PropertyKey key, out PropVariant value);
    }

    public struct PropertyKey
    {
        public Guid FormatId;
        public uint PropertyId;
    }

    public struct PropVariant
    {
        public ushort Type, Reserved1, Reserved2, Reserved3;
        public IntPtr Value, Value2;
    }

    public static class NativeMethods
    {
        public const uint WTS_EXTRACT = 0, WTS_FORCEEXTRACTION = 4;
        public const int SHCNE_ASSOCCHANGED = 0x08000000;

        public static IThumbnailCache GetThumbnailCache()
        {
            // CLSID_LocalThumbnailCache
            return (IThumbnailCache)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("50ef4544-ac9f-4a8e-b21b-8a26180db13f")));
        }

        public static void ReleaseThumbnailCache(IThumbnailCache cache)
        {
            Marshal.ReleaseComObject(cache);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, [MarshalAs(UnmanagedType.LPStruct)] Guid iid, out IShellItem item);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetPropertyStoreFromParsingName(string path, IntPtr bindContext, int flags, [MarshalAs(UnmanagedType.LPStruct)] Guid iid, out IPropertyStore store);

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateStreamOnFileEx(string file, uint mode, uint attributes, bool create, IStream template, out IStream stream);

        [DllImport("propsys.dll", CharSet = CharSet.Unicode)]
        public static extern int PSGetNameFromPropertyKey(ref PropertyKey key, out string name);

        [DllImport("propsys.dll", CharSet = CharSet.Unicode)]
        public static extern int PropVariantToStringAlloc(ref PropVariant value, out string text);

        [DllImport("ole32.dll")]
        public static extern int PropVariantClear(ref PropVariant value);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hobject);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint GetShortPathName(string path, StringBuilder shortPath, int size);
    }
}
