/*
 * Stores the location part through its repository. When a location is removed, it deletes the
 * location's area mappings and then its record.
 */
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.Services;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Handlers;
using Orchard.Data;

namespace OblaTro.BingYourMaps.Handlers
{
    public class BingMapsLocationHandler : ContentHandler
    {
        private readonly IContentManager _contentManager;
        private readonly IBingYourMapsService _service;
        private readonly IRepository<BingMapsLocationRecord> _repository;

        public BingMapsLocationHandler(IRepository<BingMapsLocationRecord> repository, IBingYourMapsService service, IContentManager contentManager)
        {
            // Without this filter, the part's record would not be persisted with the content item.
            Filters.Add(StorageFilter.For(repository));
            _repository = repository;
            _contentManager = contentManager;
            _service = service;

            OnRemoved<BingMapsLocationPart>(LocationMappingRemovalHandler);
        }

        private void LocationMappingRemovalHandler(RemoveContentContext context, BingMapsLocationPart locationPart)
        {
            if (locationPart != null)
            {
                // Mappings are removed before the record, so none reference the deleted location.
                // Unlike the area handler, this handler loads nothing when the part loads.
                _service.RemoveMappingsForBingMapsLocation(locationPart);
                _repository.Delete(locationPart.Record);
            }
        }
    }
}
