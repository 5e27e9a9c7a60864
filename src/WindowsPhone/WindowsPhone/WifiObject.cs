/*
 * Holds one Wi-Fi hotspot as deserialized from JSON, with its location and display values.
 * shortAddress falls back to address until it is set, and SearchText returns name.
 */
namespace sdkMapControlWP8CS
{
    public class WifiObject
    {
        private string _shortAddress;

        public string name { get; set; }
        public string address { get; set; }
        public string password { get; set; }
        public double distance { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public string strDistance { get; set; }

        public string shortAddress
        {
            // Setting shortAddress to null brings back the fallback to address.
            get { return _shortAddress ?? address; }
            set { _shortAddress = value; }
        }

        public string SearchText
        {
            get { return name; }
        }
    }
}
