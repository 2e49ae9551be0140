/*
 * Outcome of one debug check: a status and error text, extended with the thumbnail image or with
 * property name and text pairs.
 */
using IcarosUICore.BaseClasses.Models;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IcarosConfig.Models
{
    public class DebugResult
    {
        public ProcessStatus DebugState { get; set; }

        /// <summary>
        /// What failed, where it failed
        /// </summary>
        public string Error { get; set; }
    }

    public class ThumbnailResult : DebugResult
    {
        public BitmapSource Thumbnail { get; set; }
    }

    public class PropertiesResult : DebugResult
    {
        public List<KeyValuePair<string, string>> Properties { get; set; }
    }
}
