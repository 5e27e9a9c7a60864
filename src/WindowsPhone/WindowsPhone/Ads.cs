/*
 * Plain data holder of four string properties: flag, title, content and link.
 */
namespace sdkMapControlWP8CS
{
    public class Ads
    {
        public string flag { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string link { get; set; }
    }
}
