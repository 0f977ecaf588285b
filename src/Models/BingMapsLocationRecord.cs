/*
 * Stored fields of a location part. The properties are virtual for Orchard's NHibernate record
 * mapping, and the inherited Id is the owning content item's id.
 */
using Orchard.ContentManagement.Records;

namespace OblaTro.BingYourMaps.Models
{
    public class BingMapsLocationRecord : ContentPartRecord
    {
        public virtual string FriendlyName { get; set; }
        public virtual double Latitude { get; set; }
        public virtual double Longitude { get; set; }
        public virtual int MapHeight { get; set; }
        public virtual int? MapWidth { get; set; }
        public virtual string MapType { get; set; }
        public virtual int MapZoom { get; set; }
        public virtual string PinIcon { get; set; }
        public virtual bool HideMap { get; set; }
    }
}
