/*
 * Declares the service contract for relating location parts to area parts. It covers building a
 * map type list, looking up areas and locations, listing areas, updating a location's area
 * mappings from its edit view model, removing a given area's or location's mappings, and checking
 * whether a location is mapped to an area. Extending Orchard's IDependency lets Orchard's
 * container resolve an implementation by this interface.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.ViewModels;
using Orchard;
using Orchard.ContentManagement;

namespace OblaTro.BingYourMaps.Services {
	public interface IBingYourMapsService : IDependency {
		string DefaultMapType { get; }
		SelectList CreateMapTypeList(string mapType);
		void UpdateBingMapAreas(BingMapsLocationPart bingMapsLocationPart, EditBingMapsLocationViewModel viewModel);
		void RemoveMappingsForBingMapsArea(BingMapsAreaPart areaPart);
		void RemoveMappingsForBingMapsLocation(BingMapsLocationPart locationPart);
		string GetTitle(IContent content, string defaultTitle);
		/// <summary>
		/// Areas and locations can be fetched either by part id or by record id, so callers must
		/// pass the kind of id the method names.
		/// </summary>
		BingMapsAreaPart GetBingMapsAreaByPartId(int bingMapsAreaPartId);
		BingMapsAreaPart GetBingMapsAreaByRecordId(int bingMapsAreaRecordId);
		BingMapsLocationPart GetBingMapsLocationByPartId(int bingMapsLocationPartId);
		BingMapsLocationPart GetBingMapsLocationByRecordId(int bingMapsLocationRecordId);
		/// <summary>
		/// These area listings return view models, while the PartsFor methods below return the
		/// parts themselves.
		/// </summary>
		IEnumerable<BingMapsAreaViewModel> GetAllBingMapsAreas();
		IEnumerable<BingMapsAreaViewModel> GetBingMapsAreasForLocationPart(int bingMapsLocationPartId);
		IEnumerable<BingMapsAreaPart> GetBingMapsAreaPartsForLocationPart(int bingMapsLocationPartId);
		IEnumerable<BingMapsLocationPart> GetBingMapsLocationPartsForAreaPart(int bingMapsAreaPartId);
		/// <summary>
		/// Four overloads cover every pairing of record and part for location and area, so callers
		/// can check a mapping without converting first.
		/// </summary>
		bool IsLocationMappedToArea(BingMapsLocationRecord locationRecord, BingMapsAreaRecord areaRecord);
		bool IsLocationMappedToArea(BingMapsLocationPart locationPart, BingMapsAreaPart areaPart);
		bool IsLocationMappedToArea(BingMapsLocationRecord locationRecord, BingMapsAreaPart areaPart);
		bool IsLocationMappedToArea(BingMapsLocationPart locationPart, BingMapsAreaRecord areaRecord);
		bool ExistsBingMapsAreaPart(int areaPartId);
		bool ExistsBingMapsLocationPart(int locationPartId);
	}
}
