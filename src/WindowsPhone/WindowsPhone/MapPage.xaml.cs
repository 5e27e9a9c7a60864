/*
 * Builds the map from values another page left in PhoneApplicationService.Current.State. It
 * centres the map on the stored latitude and longitude, then adds one layer holding an overlay for
 * each Wi-Fi entry, which shows that entry's name.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Device.Location;

namespace sdkMapControlWP8CS
{
    public partial class MapPage : PhoneApplicationPage
    {
        public MapPage()
        {
            InitializeComponent();
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            // All three state keys must hold strings, and the coordinates are parsed using the
            // current culture.
            sampleMap.Center = new GeoCoordinate(double.Parse((string)state["latitude"]), double.Parse((string)state["longitude"]));
            MapLayer layer = new MapLayer();
            foreach (WifiObject wifi in JsonConvert.DeserializeObject<List<WifiObject>>((string)state["strAllWifi"]))
            {
                layer.Add(new MapOverlay { GeoCoordinate = new GeoCoordinate(wifi.lat, wifi.lng), Content = wifi.name });
            }
            sampleMap.Layers.Add(layer);
        }
    }
}
