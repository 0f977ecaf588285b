/*
 * Stored fields of an area part. The properties are virtual, as Orchard's NHibernate record
 * mapping needs, and the inherited Id is the owning content item's id.
 */
using Orchard.ContentManagement.Records;

namespace OblaTro.BingYourMaps.Models
{
    public class BingMapsAreaRecord : ContentPartRecord
    {
        public virtual double CenterLatitude { get; set; }
        public virtual double CenterLongitude { get; set; }
        public virtual string FriendlyName { get; set; }
        public virtual int MapHeight { get; set; }
        public virtual int? MapWidth { get; set; }
        public virtual int MapZoom { get; set; }
        public virtual string MapType { get; set; }
    }
}
