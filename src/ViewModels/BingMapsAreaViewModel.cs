namespace OblaTro.BingYourMaps.ViewModels
{
    /// <summary>
    /// An area as the location editor lists it, ticked when the location is linked to it.
    /// </summary>
    public class BingMapsAreaViewModel
    {
        public int PartId { get; set; }
        public string FriendlyName { get; set; }
        public bool IsMapped { get; set; }
    }
}
