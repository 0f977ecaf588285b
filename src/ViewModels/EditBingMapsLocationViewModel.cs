using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;

namespace OblaTro.BingYourMaps.ViewModels
{
    public class EditBingMapsLocationViewModel
    {
        public string FriendlyName { get; set; }

        /// <summary>
        /// Coordinates are edited as strings written with the invariant culture (ToInvariantCultureString), and read
        /// back with it, whatever the request culture; an empty or unreadable field reads as 0, the part's unset value.
        /// </summary>
        public string LatitudeStr { get; set; }
        public string LongitudeStr { get; set; }

        public float Latitude
        {
            get { return ParseInvariant(LatitudeStr); }
        }

        public float Longitude
        {
            get { return ParseInvariant(LongitudeStr); }
        }

        private static float ParseInvariant(string number)
        {
            float value;
            float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public int MapHeight { get; set; }
        public int? MapWidth { get; set; }
        public int MapZoom { get; set; }
        public string MapType { get; set; }
        public SelectList MapTypeList { get; set; }
        public string PinIcon { get; set; }
        public IEnumerable<string> PossiblePinIcons { get; set; }
        public string PinIconsFolder { get; set; }
        public bool HideMap { get; set; }
        public List<BingMapsAreaViewModel> BingMapAreas { get; set; }
    }
}
