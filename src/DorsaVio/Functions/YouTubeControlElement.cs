using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using System.Windows.Controls;


namespace DorsaVio.Functions
{
    public class YoutTubeControlElement
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public YoutTubeControlElement(string id, string title)
        {
            ID = id;
            Title = title;
        }
    }
}
