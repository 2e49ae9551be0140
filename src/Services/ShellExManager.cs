/*
 * Thumbnail and property handlers are found by the file's extension in the registry, created from
 * their CLSID and initialized with a stream on the file. The Explorer variants ask the shell by
 * parsing name instead. Each public method makes its result object first and runs its work inside
 * Try, where Check turns failing HRESULTs into exceptions. A failure therefore ends as Error text
 * and a false return.
 */
using IcarosConfig.Models;
using IcarosUICore.Interop;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace IcarosConfig.Services
{
    /// <summary>
    /// Asks the handlers registered for a file's type (Icaros's, where Icaros is active for it), or Explorer, for its thumbnail and properties
    /// </summary>
    public class ShellExManager : IShellExManager
    {
        private readonly ISettingsManager settingsManager;

        public ShellExManager(ISettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        public void ReloadSettings()
        {
            settingsManager.GetIcarosSettings(true);
        }

        public bool GetThumbnailViaIcaros(DebugThumbContext dtc, out ThumbnailResult result)
        {
            // Out parameters cannot be captured in a lambda, so a local holds the same result;
            // because it is set before Try, it reaches the caller even when the work throws.
            var r = result = new ThumbnailResult();
            return Try(r, () =>
            {
                // The CLSID comes from the extension's ShellEx subkey under HKCR, so an extension
                // without that registration fails here.
                var provider = (IThumbnailProvider)CreateHandler(Registry.ClassesRoot,
                    Path.GetExtension(dtc.Filename) + @"\ShellEx\{e357fccd-a995-4576-b01f-234630154e96}", dtc.Filename);
                IntPtr hbitmap;
                int alphaType;
                var hr = provider.GetThumbnail(dtc.ThumbSize, out hbitmap, out alphaType);
                // Released before Check, so the provider is freed even when GetThumbnail failed.
                Marshal.ReleaseComObject(provider);
                Check(hr);
                r.Thumbnail = ToBitmapSource(hbitmap);
                // Frees the GDI bitmap handle the provider returned, after the BitmapSource has
                // been made from it.
                NativeMethods.DeleteObject(hbitmap);
            });
        }

        public bool GetThumbnailViaExplorer(DebugThumbContext dtc, out ThumbnailResult result)
        {
            var r = result = new ThumbnailResult();
            return Try(r, () =>
            {
                IShellItem item;
                ISharedBitmap bitmap;
                IntPtr hbitmap;
                Check(NativeMethods.SHCreateItemFromParsingName(dtc.Filename, IntPtr.Zero, typeof(IShellItem).GUID, out item));
                // SkipCache asks for forced extraction instead of the normal flag, which can
                // return a cached thumbnail.
                Check(dtc.ThumbGenerator.GetThumbnail(item, dtc.ThumbSize, dtc.SkipCache ? NativeMethods.WTS_FORCEEXTRACTION : NativeMethods.WTS_EXTRACT,
                    out bitmap, IntPtr.Zero, IntPtr.Zero));
                Check(bitmap.GetSharedBitmap(out hbitmap));
                r.Thumbnail = ToBitmapSource(hbitmap);
                Marshal.ReleaseComObject(bitmap);
                Marshal.ReleaseComObject(item);
            });
        }

        public bool GetPropertiesViaIcaros(PropertyTask task, string filename, out PropertiesResult result)
        {
            var r = result = new PropertiesResult();
            return Try(r, () =>
            {
                var store = CreateHandler(Registry.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\PropertySystem\PropertyHandlers\" + Path.GetExtension(filename), filename);
                // Added to the task before reading, so disposing the task releases the store even
                // if ReadProperties throws.
                task.Add(store);
                r.Properties = ReadProperties((IPropertyStore)store);
            });
        }

        public bool GetPropertiesViaExplorer(PropertyTask task, string filename, out PropertiesResult result)
        {
            var r = result = new PropertiesResult();
            return Try(r, () =>
            {
                IPropertyStore store;
                // The shell picks the property store for the path itself.
                Check(NativeMethods.SHGetPropertyStoreFromParsingName(filename, IntPtr.Zero, 0, typeof(IPropertyStore).GUID, out store));
                task.Add(store);
                r.Properties = ReadProperties(store);
            });
        }

        /// <summary>
        /// Any exception's message becomes result.Error and false is returned; DebugState is not
        /// set here.
        /// </summary>
        private static bool Try(DebugResult result, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                result.Error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Throws for failure HRESULTs and does nothing for success codes, including S_FALSE.
        /// </summary>
        private static void Check(int hr)
        {
            Marshal.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Creates the handler whose CLSID is the default value of the key, initialized with a read-only stream of the file
        /// </summary>
        private static object CreateHandler(RegistryKey root, string keyPath, string filename)
        {
            string clsid;
            using (var key = root.OpenSubKey(keyPath))
                clsid = key?.GetValue(null) as string;
            // A missing key or a default value that is not a string ends here, naming the full
            // path, e.g. HKEY_CLASSES_ROOT\.xyz\ShellEx\{…}.
            if (clsid == null)
                throw new InvalidOperationException("No handler is registered in " + root.Name + "\\" + keyPath);

            // new Guid throws FormatException when the stored text is not a GUID.
            var handler = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(clsid)));
            IStream stream;
            Check(NativeMethods.SHCreateStreamOnFileEx(filename, 0, 0, false, null, out stream));
            var hr = ((IInitializeWithStream)handler).Initialize(stream, 0);
            // Released before Check, so the stream is freed whether or not Initialize succeeded.
            Marshal.ReleaseComObject(stream);
            Check(hr);
            return handler;
        }

        private static BitmapSource ToBitmapSource(IntPtr hbitmap)
        {
            return Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Every property of the store: its canonical name, else its key, and its value as text
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadProperties(IPropertyStore store)
        {
            var properties = new List<KeyValuePair<string, string>>();
            uint count;
            // A failing GetCount, GetAt or GetValue aborts the whole list through Check.
            Check(store.GetCount(out count));
            for (uint i = 0; i < count; i++)
            {
                PropertyKey key;
                PropVariant value;
                string name, text;
                Check(store.GetAt(i, out key));
                Check(store.GetValue(ref key, out value));
                // Without a known canonical name, the key is shown as its format GUID in braces
                // plus its property id, e.g. {…} 4.
                if (NativeMethods.PSGetNameFromPropertyKey(ref key, out name) != 0)
                    name = key.FormatId.ToString("B") + " " + key.PropertyId;
                NativeMethods.PropVariantToStringAlloc(ref value, out text);
                // Frees the memory the PROPVARIANT owns once it has been turned into text.
                NativeMethods.PropVariantClear(ref value);
                properties.Add(new KeyValuePair<string, string>(name, text));
            }
            return properties;
        }
    }
}
