/*
 * Plain data holder for a YouTube id with a description and a kind.
 */
namespace DorsaVio.Functions
{
    public class YouTubeID
    {
        public enum YouTubeType { Latest }

        public YouTubeType youTubeType { get; set; }
        public string id { get; set; }
        public string description { get; set; }
    }
}
