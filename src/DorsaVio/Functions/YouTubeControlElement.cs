/*
 * Holds an ID string and a title, both set by the constructor and writable afterwards.
 */
namespace DorsaVio.Functions
{
    public class YouTubeControlElement
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public YouTubeControlElement(string id, string title)
        {
            ID = id;
            Title = title;
        }
    }
}
