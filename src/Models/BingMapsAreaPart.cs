using System.Collections.Generic;
using Orchard.ContentManagement;

namespace OblaTro.BingYourMaps.Models
{
    public class BingMapsAreaPart : ContentPart<BingMapsAreaRecord>
    {
        public string FriendlyName { get { return Record.FriendlyName; } set { Record.FriendlyName = value; } }

        /// <summary>
        /// The places linked to this area; filled by the area handler on load, not stored.
        /// </summary>
        public IEnumerable<BingMapsLocationPart> BingMapsLocations { get; set; }
    }
}
