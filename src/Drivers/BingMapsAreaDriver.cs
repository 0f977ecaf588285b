/*
 * Builds the area part's shapes. For display it makes a Parts_BingMapsArea shape carrying the
 * part's map settings, its linked locations and the public URL of the pin icon folder. For editing
 * it makes an editor template over a view model that adds the map type choices from the service.
 * The POST editor binds the form onto the part under the driver's prefix, then returns the same
 * editor shape as the GET editor.
 */
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.Services;
using OblaTro.BingYourMaps.ViewModels;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Drivers;
using Orchard.Media.Services;

namespace OblaTro.BingYourMaps.Drivers
{
    /// <summary>
    /// Content part driver for the map area part: the area's map with a pushpin for each of its places, and its editor.
    /// </summary>
    public class BingMapsAreaDriver : ContentPartDriver<BingMapsAreaPart>
    {
        private const string TemplateName = "Parts/BingMapsArea";
        private readonly IBingYourMapsService _bingYourMapsService;
        private readonly IMediaService _mediaService;

        public BingMapsAreaDriver(IBingYourMapsService bingYourMapsService, IMediaService mediaService)
        {
            _bingYourMapsService = bingYourMapsService;
            _mediaService = mediaService;
        }

        /// <summary>
        /// Form fields for this part are read under this prefix, e.g. BingMapsArea.MapZoom binds to
        /// MapZoom.
        /// </summary>
        protected override string Prefix
        {
            get { return "BingMapsArea"; }
        }

        protected override DriverResult Display(BingMapsAreaPart areaPart, string displayType, dynamic shapeHelper)
        {
            return ContentShape("Parts_BingMapsArea",
                                () => shapeHelper.Parts_BingMapsArea(FriendlyName: areaPart.FriendlyName, CenterLatitude: areaPart.CenterLatitude,
                                    CenterLongitude: areaPart.CenterLongitude, MapHeight: areaPart.MapHeight, MapWidth: areaPart.MapWidth,
                                    MapZoom: areaPart.MapZoom, MapType: areaPart.MapType, BingMapsLocations: areaPart.BingMapsLocations,
                                    PinIconsFolder: _mediaService.GetPublicUrl(BingYourMapsService.MAPICONS_MEDIA_FOLDER + "/")));
        }

        protected override DriverResult Editor(BingMapsAreaPart areaPart, dynamic shapeHelper)
        {
            var vm = new EditBingMapsAreaViewModel
            {
                Area = areaPart,
                MapTypeList = _bingYourMapsService.CreateMapTypeList(areaPart.MapType ?? _bingYourMapsService.DefaultMapType)
            };

            return ContentShape("Parts_BingMapsArea_Edit",
                                () => shapeHelper.EditorTemplate(TemplateName: TemplateName, Model: vm, Prefix: this.Prefix));
        }

        protected override DriverResult Editor(BingMapsAreaPart areaPart, IUpdateModel updater, dynamic shapeHelper)
        {
            // Binds straight onto the part, whose setters write through to its record. The editor
            // shape is returned whatever the binding result.
            updater.TryUpdateModel(areaPart, this.Prefix, null, null);

            return Editor(areaPart, shapeHelper);
        }
    }
}
