namespace IcarosConfig.Models
{
    public class IcarosSettings
    {
        /// <summary>
        /// Thumbnail position in percent of the video
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Use TimeOffset instead of Offset
        /// </summary>
        public bool PreferTime { get; set; }

        /// <summary>
        /// Thumbnail position in seconds
        /// </summary>
        public long TimeOffset { get; set; }
    }
}
