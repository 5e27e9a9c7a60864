/*
 * Turns a Geolocation reading into a GeoCoordinate, keeping only latitude and longitude and
 * leaving every other field unset.
 */
using System.Device.Location;
using Windows.Devices.Geolocation;

namespace sdkMapControlWP8CS
{
    public static class CoordinateConverter
    {
        public static GeoCoordinate ConvertGeocoordinate(Geocoordinate geocoordinate)
        {
            return new GeoCoordinate(geocoordinate.Latitude, geocoordinate.Longitude);
        }
    }
}
