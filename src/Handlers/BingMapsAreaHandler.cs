/*
 * Stores the area part through its repository and fills each loaded area with its mapped
 * locations. When an area is removed, it deletes the area's location mappings and then its record.
 */
using System.Collections.Generic;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.Services;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Handlers;
using Orchard.Data;

namespace OblaTro.BingYourMaps.Handlers
{
    public class BingMapsAreaHandler : ContentHandler
    {
        private readonly IContentManager _contentManager;
        private readonly IBingYourMapsService _service;
        private readonly IRepository<BingMapsAreaRecord> _repository;

        public BingMapsAreaHandler(IRepository<BingMapsAreaRecord> repository, IBingYourMapsService service, IContentManager contentManager)
        {
            // The storage filter loads and saves the part's record through the repository.
            Filters.Add(StorageFilter.For(repository));
            _repository = repository;
            _contentManager = contentManager;
            _service = service;

            OnLoading<BingMapsAreaPart>(LazyLoadHandler);
            OnRemoved<BingMapsAreaPart>(AreaMappingRemovalHandler);
        }

        private void AreaMappingRemovalHandler(RemoveContentContext context, BingMapsAreaPart areaPart)
        {
            if (areaPart != null)
            {
                // Mappings are removed first, so no mapping row is left pointing at the deleted
                // area record.
                _service.RemoveMappingsForBingMapsArea(areaPart);
                _repository.Delete(areaPart.Record);
            }
        }

        private void LazyLoadHandler(LoadContentContext context, BingMapsAreaPart areaPart)
        {
            var locations = _service.GetBingMapsLocationPartsForAreaPart(areaPart.Id);

            // A null result from the service becomes an empty list, so BingMapsLocations is never
            // null after loading.
            areaPart.BingMapsLocations = locations != null ? locations : new List<BingMapsLocationPart>();
        }

    }
}
