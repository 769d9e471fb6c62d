// Stand-in for the Xamarin.Forms.Maps package: a map view that holds its pins, type and the region it was
// last moved to; no map tiles are drawn.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite }
    public enum PinType { Place }

    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center; LatitudeDegrees = latitudeDegrees; LongitudeDegrees = longitudeDegrees;
        }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public bool IsShowingUser { get; set; }
        public MapType MapType { get; set; }
        public MapSpan VisibleRegion { get; private set; }
        /// <summary>
        /// This stub sets VisibleRegion at once, whereas in Xamarin.Forms.Maps the platform map
        /// sets it only after it has actually moved.
        /// </summary>
        public void MoveToRegion(MapSpan region) => VisibleRegion = region;
    }
}
