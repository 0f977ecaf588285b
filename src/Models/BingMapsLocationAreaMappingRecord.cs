namespace OblaTro.BingYourMaps.Models
{
    /// <summary>
    /// One link between an area and a location.
    /// </summary>
    public class BingMapsLocationAreaMappingRecord
    {
        public virtual int Id { get; set; }
        public virtual BingMapsAreaRecord BingMapsAreaRecord { get; set; }
        public virtual BingMapsLocationRecord BingMapsLocationRecord { get; set; }
    }
}
