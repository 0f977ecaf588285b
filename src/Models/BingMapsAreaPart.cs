/*
 * Exposes an area's map settings, each property reading and writing the matching record field. The
 * coordinates are kept as double in the record and narrowed to float here.
 */
using System.Collections.Generic;
using Orchard.ContentManagement;

namespace OblaTro.BingYourMaps.Models
{
    public class BingMapsAreaPart : ContentPart<BingMapsAreaRecord>
    {
        public string FriendlyName { get { return Record.FriendlyName; } set { Record.FriendlyName = value; } }
        /// <summary>
        /// The cast rounds to float precision: a stored 47.6062095 reads back as about 47.60621,
        /// and setting that value stores it widened back to double.
        /// </summary>
        public float CenterLatitude { get { return (float)Record.CenterLatitude; } set { Record.CenterLatitude = value; } }
        public float CenterLongitude { get { return (float)Record.CenterLongitude; } set { Record.CenterLongitude = value; } }
        public int MapHeight { get { return Record.MapHeight; } set { Record.MapHeight = value; } }
        public int? MapWidth { get { return Record.MapWidth; } set { Record.MapWidth = value; } }
        public int MapZoom { get { return Record.MapZoom; } set { Record.MapZoom = value; } }
        public string MapType { get { return Record.MapType; } set { Record.MapType = value; } }

        /// <summary>
        /// The places linked to this area; filled by the area handler on load, not stored.
        /// </summary>
        public IEnumerable<BingMapsLocationPart> BingMapsLocations { get; set; }
    }
}
