/*
 * Manages Bing Maps area and location content parts and the link records that pair a location with
 * an area, many to many. Part lookups go through the content manager: each loads every part of one
 * type and filters in memory, either by part id or by backing record id. Link records live in a
 * separate repository and are matched by record reference, so part ids from view models are
 * resolved to parts before any link is read or written. For location editing, area view models
 * come from GetBingMapsAreasForLocationPart, or from GetAllBingMapsAreas when no links are wanted.
 * UpdateBingMapAreas writes the ticks back by replacing all of that location's links, and the
 * Remove methods clear every link of one part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.ViewModels;
using Orchard;
using Orchard.Data;
using Orchard.ContentManagement;
using Orchard.Exceptions;

namespace OblaTro.BingYourMaps.Services
{
    /// <summary>
    /// Holds no state of its own beyond the injected content manager and link repository, so each
    /// call reads current data.
    /// </summary>
    public class BingYourMapsService : IBingYourMapsService
    {
        public const string MAPICONS_MEDIA_FOLDER = "mapicons";

        public const double DefaultLatitude = 37.219047;
        public const double DefaultLongitude = -4.531175;
        public const int DefaultZoom = 8;

        private readonly IContentManager _contentManager;
        /// <summary>
        /// Each record pairs one location record with one area record; the lookups here match on
        /// those record references, not on part ids.
        /// </summary>
        private IRepository<BingMapsLocationAreaMappingRecord> _recordMappingsRepository;

        public BingYourMapsService(IContentManager contentManager, IRepository<BingMapsLocationAreaMappingRecord> mappingRecordRepository)
        {
            _contentManager = contentManager;
            _recordMappingsRepository = mappingRecordRepository;
        }

        /// <summary>
        /// Matches the value of the "Road" entry in CreateMapTypeList, so passing it there
        /// preselects Road.
        /// </summary>
        public string DefaultMapType { get { return "r"; } }

        /// <summary>
        /// Entries are display name to map type code. SelectList reads each KeyValuePair's Value as
        /// the option value and its Key as the text. mapType preselects the entry whose code equals
        /// it, so "a" selects Aerial; an unknown code leaves nothing selected.
        /// </summary>
        public SelectList CreateMapTypeList(string mapType)
        {
            var mapTypes = new Dictionary<string, string>
            {
                { "Auto", "auto" },
                { "Aerial", "a" },
                { "Birdseye", "be" },
                { "Road", "r" }
            };
            return new SelectList(mapTypes, "Value", "Key", mapType);
        }

        /// <summary>
        /// Returns null for null content. Otherwise it returns the metadata display text, falling
        /// back to defaultText formatted with the content id, so "Area {0}" with id 12 gives "Area
        /// 12".
        /// </summary>
        public string GetTitle(IContent content, string defaultText)
        {
            if (content == null)
            {
                return null;
            }

            var displayText = _contentManager.GetItemMetadata(content).DisplayText;
            return displayText ?? String.Format(defaultText, content.Id);
        }

        /// <summary>
        /// Loads every area part and filters in memory, returning null when nothing matches. The
        /// part id is the content item id, whereas GetBingMapsAreaByRecordId compares the backing
        /// record's id, which is what link records hold.
        /// </summary>
        public BingMapsAreaPart GetBingMapsAreaByPartId(int areaPartId)
        {
            return _contentManager.Query<BingMapsAreaPart>().List().Where(area => area.Id == areaPartId).FirstOrDefault();
        }

        public BingMapsAreaPart GetBingMapsAreaByRecordId(int areaRecordId)
        {
            return _contentManager.Query<BingMapsAreaPart>().List().Where(areaPart => areaPart.Record.Id == areaRecordId).FirstOrDefault();
        }

        /// <summary>
        /// Same load-all-then-filter pattern as the area lookups. By part id here, by record id
        /// below.
        /// </summary>
        public BingMapsLocationPart GetBingMapsLocationByPartId(int locationPartId)
        {
            return _contentManager.Query<BingMapsLocationPart>().List().Where(location => location.Id == locationPartId).FirstOrDefault();
        }

        public BingMapsLocationPart GetBingMapsLocationByRecordId(int locationRecordId)
        {
            return _contentManager.Query<BingMapsLocationPart>().List().Where(locationPart => locationPart.Record.Id == locationRecordId).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the location does not exist. Otherwise it returns one view model per
        /// area in the site, with IsMapped set when a link ties that area to this location; for
        /// areas 3, 5 and 7 with one link to 5, only 5 is ticked. Non-fatal errors are rethrown as
        /// OrchardException with a localized message and the original as the inner exception.
        /// </summary>
        public IEnumerable<BingMapsAreaViewModel> GetBingMapsAreasForLocationPart(int locationPartId)
        {
            try
            {
                var locationPart = GetBingMapsLocationByPartId(locationPartId);
                if (locationPart == null)
                {
                    return null;
                }

                // Get the id of all the areas mapped to the location
                var mappedAreaRecordsIds =
                    _recordMappingsRepository.Fetch(mapping => mapping.BingMapsLocationRecord == locationPart.Record)

                .Select(mapping => mapping.BingMapsAreaRecord.Id);

                // Return all the areas and check the ones that are mapped
                return _contentManager.Query<BingMapsAreaPart>().List().ToList().Select(areaPart => new BingMapsAreaViewModel()
                {
                    PartId = areaPart.Id,
                    FriendlyName = areaPart.FriendlyName,
                    IsMapped = mappedAreaRecordsIds.Contains(areaPart.Record.Id)
                });
            }
            catch (Exception exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
                throw new OrchardException(new Orchard.Localization.LocalizedString("An error occurred when attempting to query all BingMaps Areas for a Location"), exc);
            }
        }

        /// <summary>
        /// Same view model shape as above, but every IsMapped is false, so no area starts ticked.
        /// </summary>
        public IEnumerable<BingMapsAreaViewModel> GetAllBingMapsAreas()
        {
            try
            {
                return _contentManager.Query<BingMapsAreaPart>().List().ToList().Select(areaPart => new BingMapsAreaViewModel()
                {
                    PartId = areaPart.Id,
                    FriendlyName = areaPart.FriendlyName,
                    IsMapped = false
                });
            }
            catch (Exception exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
                throw new OrchardException(new Orchard.Localization.LocalizedString("An error occurred when attempting to query all BingMaps Areas for a Location"), exc);
            }
        }

        /// <summary>
        /// Reads this location's links and turns each area record id into its area part. The ids
        /// are materialized first, but the part lookups run only when the result is enumerated.
        /// Returns null when the location is missing or when a non-fatal OrchardException is
        /// caught; other exception types propagate.
        /// </summary>
        public IEnumerable<BingMapsAreaPart> GetBingMapsAreaPartsForLocationPart(int locationPartId)
        {
            try
            {
                var locationPart = GetBingMapsLocationByPartId(locationPartId);
                if (locationPart == null)
                {
                    return null;
                }

                var areaPartIds = _recordMappingsRepository.Fetch(mapping => mapping.BingMapsLocationRecord == locationPart.Record)
                        .Select(mapping => mapping.BingMapsAreaRecord.Id)
                        .ToList();

                return areaPartIds.Select(id => GetBingMapsAreaByRecordId(id));
            }
            catch (OrchardException exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Mirror of GetBingMapsAreaPartsForLocationPart. It starts from an area and resolves the
        /// location records linked to it.
        /// </summary>
        public IEnumerable<BingMapsLocationPart> GetBingMapsLocationPartsForAreaPart(int areaPartId)
        {
            try
            {
                var areaPart = GetBingMapsAreaByPartId(areaPartId);
                if (areaPart == null)
                {
                    return null;
                }

                var locationPartIds = _recordMappingsRepository.Fetch(mapping => mapping.BingMapsAreaRecord == areaPart.Record)
                        .Select(mapping => mapping.BingMapsLocationRecord.Id)
                        .ToList();

                return locationPartIds.Select(id => GetBingMapsLocationByRecordId(id));
            }
            catch (OrchardException exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Does nothing when the location part or the view model's area list is null, so existing
        /// links stay as they are. Otherwise it deletes every link of the location, then creates
        /// one link per ticked area that still exists; ticks on areas 4 and 9, with 9 already
        /// removed, leave a single link to 4. A non-fatal OrchardException is caught and the method
        /// returns normally.
        /// </summary>
        public void UpdateBingMapAreas(BingMapsLocationPart locationPart, EditBingMapsLocationViewModel viewModel)
        {
            if (locationPart != null && viewModel.BingMapAreas != null)
            {
                try
                {
                    IEnumerable<int> mappedAreaIds = viewModel.BingMapAreas.Where(vmArea => vmArea.IsMapped).Select(vmArea => vmArea.PartId);

                    // The ticked areas are resolved before the old links go; an area removed meanwhile is skipped.
                    var mappedAreas = mappedAreaIds.Select(GetBingMapsAreaByPartId).Where(area => area != null).ToList();

                    _recordMappingsRepository.Fetch(mapping => mapping.BingMapsLocationRecord == locationPart.Record)
                        .ToList() // Immediate materialization is important to avoid lazy deletion of records.
                        .ForEach(record => _recordMappingsRepository.Delete(record));

                    mappedAreas.ForEach(mappedArea =>
                        _recordMappingsRepository.Create(new BingMapsLocationAreaMappingRecord()
                        {
                            BingMapsLocationRecord = locationPart.Record,
                            BingMapsAreaRecord = mappedArea.Record
                        }));
                }
                catch (OrchardException exc)
                {
                    if (exc.IsFatal())
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// True when at least one link record matches both record references. The overloads below
        /// unwrap parts to records and forward here, so any part passed to them must be non-null.
        /// </summary>
        public bool IsLocationMappedToArea(BingMapsLocationRecord locationRecord, BingMapsAreaRecord areaRecord)
        {
            var record = _recordMappingsRepository.Fetch(
                mapping => mapping.BingMapsLocationRecord == locationRecord && mapping.BingMapsAreaRecord == areaRecord)
                .FirstOrDefault();
            return record != null;
        }

        public bool IsLocationMappedToArea(BingMapsLocationPart locationPart, BingMapsAreaPart areaPart)
        {
            return IsLocationMappedToArea(locationPart.Record, areaPart.Record);
        }

        public bool IsLocationMappedToArea(BingMapsLocationRecord locationRecord, BingMapsAreaPart areaPart)
        {
            return IsLocationMappedToArea(locationRecord, areaPart.Record);
        }

        public bool IsLocationMappedToArea(BingMapsLocationPart locationPart, BingMapsAreaRecord areaRecord)
        {
            return IsLocationMappedToArea(locationPart.Record, areaRecord);
        }

        /// <summary>
        /// Both existence checks reuse the load-all part lookups, so each costs a full query of
        /// that part type.
        /// </summary>
        public bool ExistsBingMapsAreaPart(int areaPartId)
        {
            var bingMapsArea = GetBingMapsAreaByPartId(areaPartId);
            return (bingMapsArea != null);
        }

        public bool ExistsBingMapsLocationPart(int locationPartId)
        {
            var bingMapsLocation = GetBingMapsLocationByPartId(locationPartId);
            return (bingMapsLocation != null);
        }

        /// <summary>
        /// The null check sits outside the try, so the ArgumentException always reaches the caller.
        /// Afterwards no link record references this area; a non-fatal OrchardException is caught
        /// and the method returns normally.
        /// </summary>
        public void RemoveMappingsForBingMapsArea(BingMapsAreaPart areaPart)
        {
            if (areaPart == null)
                throw new ArgumentException("areaPart cannot be null");

            try
            {
                _recordMappingsRepository.Fetch(mapping => mapping.BingMapsAreaRecord == areaPart.Record)
                    .ToList()
                    .ForEach(record => _recordMappingsRepository.Delete(record));
            }
            catch (OrchardException exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Mirror of RemoveMappingsForBingMapsArea, keyed on the location's record, with the same
        /// null check and exception handling.
        /// </summary>
        public void RemoveMappingsForBingMapsLocation(BingMapsLocationPart locationPart)
        {
            if (locationPart == null)
                throw new ArgumentException("locationPart cannot be null");

            try
            {
                _recordMappingsRepository.Fetch(mapping => mapping.BingMapsLocationRecord == locationPart.Record)
                    .ToList()
                    .ForEach(record => _recordMappingsRepository.Delete(record));
            }
            catch (OrchardException exc)
            {
                if (exc.IsFatal())
                {
                    throw;
                }
            }
        }
    }
}
