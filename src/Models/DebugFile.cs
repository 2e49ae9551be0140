/*
 * Holds one file under test: its full path, the shown file name (e.g. C:\v\a.mkv gives a.mkv), two
 * thumbnail slots indexed as the comment states, and the current thumbnail and properties results
 * kept through the base class's property helpers.
 */
using IcarosUICore.BaseClasses;

namespace IcarosConfig.Models
{
    public class DebugFile : NotifyPropertyBase
    {
        public DebugFile(string filename)
        {
            Filename = filename;
            ThumbResults = new ThumbnailResult[2];
        }

        public string Filename { get; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Filename); }
        }

        /// <summary>
        /// 0 = Icaros, 1 = Explorer
        /// </summary>
        public ThumbnailResult[] ThumbResults { get; }

        public ThumbnailResult ThumbResult
        {
            get { return GetPropertyValue<ThumbnailResult>(); }
            set { SetPropertyValue(value); }
        }

        public PropertiesResult PropResult
        {
            get { return GetPropertyValue<PropertiesResult>(); }
            set { SetPropertyValue(value); }
        }
    }
}
