/*
 * Connects the location part to Orchard's display and editor pipeline. Display builds the
 * front-end map shape from the part unless the map is hidden. The editor GET builds a view model
 * from the part, the service's area lists and the pin icons in the media folder. The POST binds
 * form data into the part and into a view model, copies the coordinates across, and updates area
 * mappings for saved items. It then rebuilds the editor through the GET path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.Services;
using OblaTro.BingYourMaps.ViewModels;
using Orchard;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Drivers;
using Orchard.ContentManagement.Handlers;
using Orchard.Media.Services;

namespace OblaTro.BingYourMaps.Drivers
{
    public class BingMapsLocationDriver : ContentPartDriver<BingMapsLocationPart>
    {
        private const string TemplateName = "Parts/BingMapsLocation";
        private readonly IBingYourMapsService _bingYourMapsService;
        private readonly IMediaService _mediaService;
        private readonly IOrchardServices _orchardServices;

        public BingMapsLocationDriver(IBingYourMapsService bingYourMapsService, IMediaService mediaService, IOrchardServices orchardServices)
        {
            _bingYourMapsService = bingYourMapsService;
            _mediaService = mediaService;
            _orchardServices = orchardServices;
        }

        /// <summary>
        /// Form field names carry this prefix, so both binding calls in the POST read the same
        /// posted fields.
        /// </summary>
        protected override string Prefix
        {
            get { return "BingMapsLocation"; }
        }

        protected override DriverResult Display(BingMapsLocationPart locationPart, string displayType, dynamic shapeHelper)
        {

            // Returning null produces no shape, so a hidden location renders nothing on the front
            // end.
            if (locationPart.HideMap)
            {
                return null;
            }

            return
                ContentShape("Parts_BingMapsLocation",
                             () => shapeHelper.Parts_BingMapsLocation(FriendlyName: locationPart.FriendlyName, Latitude: locationPart.Latitude,
                                 Longitude: locationPart.Longitude, MapHeight: locationPart.MapHeight, MapWidth: locationPart.MapWidth,
                                 MapType: locationPart.MapType, MapZoom: locationPart.MapZoom, PinIcon: locationPart.PinIcon, PinIconsFolder: GetIconsFolder()));
        }

        protected override DriverResult Editor(BingMapsLocationPart locationPart, dynamic shapeHelper)
        {
            var vm = BuildBingMapsLocationViewModel(locationPart);

            return ContentShape("Parts_BingMapsLocation_Edit",
                                () => shapeHelper.EditorTemplate(TemplateName: TemplateName, Model: vm, Prefix: this.Prefix));
        }

        protected override DriverResult Editor(BingMapsLocationPart locationPart, IUpdateModel updater, dynamic shapeHelper)
        {
            //update BingMapsLocation-Part directly from formdata
            updater.TryUpdateModel(locationPart, this.Prefix, null, null);

            //update location and area mapings
            var viewModel = new EditBingMapsLocationViewModel();
            // Binds the same posted fields a second time into the view model to get the
            // coordinates and area selections.
            updater.TryUpdateModel(viewModel, this.Prefix, null, null);

            // The view model's Latitude and Longitude replace whatever the first binding set on
            // the part.
            locationPart.Latitude = viewModel.Latitude;
            locationPart.Longitude = viewModel.Longitude;

            //update mapping if item already exists
            if (locationPart.ContentItem.Id != 0)
            {
                // A content item has Id 0 until it is first saved, so area selections posted while
                // creating a location are not mapped on that save.
                _bingYourMapsService.UpdateBingMapAreas(locationPart, viewModel);
            }

			// Reuses the GET editor, so the returned shape reflects the part as just bound.
			return Editor(locationPart, shapeHelper);
        }

        private EditBingMapsLocationViewModel BuildBingMapsLocationViewModel(BingMapsLocationPart locationPart)
        {

            // A null MapType falls back to the service default, and the same value preselects the
            // map type list below.
            var mapType = locationPart.MapType ?? _bingYourMapsService.DefaultMapType;
            // While MapType is null, the checkbox is shown unchecked whatever HideMap holds.
            var hideMap = locationPart.MapType != null ? locationPart.HideMap : false;
            // An existing location gets its areas from the location-specific query; otherwise all
            // areas are listed. A null result becomes an empty list below.
            var allAreas = _bingYourMapsService.ExistsBingMapsLocationPart(locationPart.Id)
                               ? _bingYourMapsService.GetBingMapsAreasForLocationPart(locationPart.Id)
                               : _bingYourMapsService.GetAllBingMapsAreas();

            // Coordinates use the invariant culture, so 47.6 keeps its dot rather than becoming
            // 47,6 under a comma-decimal culture. A height of 0 or less is shown as 300, so 0
            // becomes 300 while 450 stays 450.
            var vm = new EditBingMapsLocationViewModel
            {
                LatitudeStr = locationPart.Latitude.ToInvariantCultureString(),
                LongitudeStr = locationPart.Longitude.ToInvariantCultureString(),
                MapWidth = locationPart.MapWidth,
                MapHeight = locationPart.MapHeight <= 0 ? 300 : locationPart.MapHeight,
                MapZoom = locationPart.MapZoom,
                MapType = mapType,
                BingMapAreas = allAreas != null ? allAreas.ToList() : new List<BingMapsAreaViewModel>(),
                MapTypeList = _bingYourMapsService.CreateMapTypeList(mapType),
                PossiblePinIcons = GetPossiblePinIcons(),
                PinIcon = locationPart.PinIcon,
                PinIconsFolder = GetIconsFolder(),
                HideMap = hideMap,
                FriendlyName = locationPart.FriendlyName
            };

            return vm;
        }

        private IEnumerable<string> GetPossiblePinIcons()
        {
            // Looks for the icons folder among the top-level media folders, ignoring case. If the
            // folder is absent, the editor gets an empty list instead of a query on that folder.
            var pinIconsDirectory = _mediaService.GetMediaFolders(".").Where(f => f.Name.Equals(BingYourMapsService.MAPICONS_MEDIA_FOLDER, StringComparison.OrdinalIgnoreCase));
            if (pinIconsDirectory.Any())
            {
                return new List<string>(_mediaService.GetMediaFiles(BingYourMapsService.MAPICONS_MEDIA_FOLDER).Select(f => f.Name));
            }
            else
            {
                return new List<string>();
            }

        }

        private string GetIconsFolder()
        {
            // The trailing slash lets a view append an icon file name directly to this URL.
            return _mediaService.GetPublicUrl(BingYourMapsService.MAPICONS_MEDIA_FOLDER + "/");
        }
    }
}
