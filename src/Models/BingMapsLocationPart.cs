/*
 * A place's map settings, passed straight to and from its record, with latitude and longitude
 * narrowed from the record's double to float as in the area part. Unlike areas, places also carry
 * a pin icon and a flag to hide the map.
 */
using Orchard.ContentManagement;

namespace OblaTro.BingYourMaps.Models
{
    public class BingMapsLocationPart : ContentPart<BingMapsLocationRecord>
    {
        public string FriendlyName { get { return Record.FriendlyName; } set { Record.FriendlyName = value; } }
        /// <summary>
        /// A value read through this getter keeps only float precision, about seven significant
        /// digits, so 8.123456789 comes back near 8.123457.
        /// </summary>
        public float Latitude { get { return (float)Record.Latitude; } set { Record.Latitude = value; } }
        public float Longitude { get { return (float)Record.Longitude; } set { Record.Longitude = value; } }
        public int MapHeight { get { return Record.MapHeight; } set { Record.MapHeight = value; } }
        public int? MapWidth { get { return Record.MapWidth; } set { Record.MapWidth = value; } }
        public string MapType { get { return Record.MapType; } set { Record.MapType = value; } }
        public int MapZoom { get { return Record.MapZoom; } set { Record.MapZoom = value; } }
        public string PinIcon { get { return Record.PinIcon; } set { Record.PinIcon = value; } }
        public bool HideMap { get { return Record.HideMap; } set { Record.HideMap = value; } }
    }
}
