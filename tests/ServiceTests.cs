/*
 * Tests the module's service, resolved through WithService inside one request, after content has
 * been set up by Site's own earlier requests. It covers map type listing, title formatting,
 * lookups by part or record id, and link queries from both sides. It also covers argument checks
 * on null, overloads that take parts or records, and float formatting that stays
 * culture-invariant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Autofac;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.Services;
using OblaTro.BingYourMaps.ViewModels;
using Orchard.ContentManagement;
using Xunit;

namespace OblaTro.BingYourMaps.Tests {
	public class ServiceTests {
		private readonly Site _site = new Site();

		/// <summary>
		/// Request needs a result type, so the lambda returns 0. The service and the content
		/// manager come from the same request scope.
		/// </summary>
		private void WithService(Action<IBingYourMapsService, IContentManager> work) {
			_site.Request((cm, r) => { work(r.Resolve<IBingYourMapsService>(), cm); return 0; });
		}

		[Fact]
		public void MapTypesAndTitles() {
			WithService((service, contentManager) => {
				var list = service.CreateMapTypeList("be");
				// Items are compared as text plus value, in this exact order.
				Assert.Equal(new[] { "Auto auto", "Aerial a", "Birdseye be", "Road r" }, list.Select(i => i.Text + " " + i.Value));
				// A null item gives a null title; otherwise the item's Id fills {0}.
				Assert.Null(service.GetTitle(null, "Item {0}"));
				var item = contentManager.New("Place");
				contentManager.Create(item);
				Assert.Equal("Item " + item.Id, service.GetTitle(item, "Item {0}"));
			});
		}

		[Fact]
		public void LookUpsFindPartsByPartOrRecordIdAndGiveNullForUnknownIds() {
			int area = _site.New("Area"), place = _site.New("Place");
			WithService((service, contentManager) => {
				// For items made by Site.New, looking up by part id and by record id yields the
				// same number.
				Assert.Equal(new[] { area, area, place, place }, new[] { service.GetBingMapsAreaByPartId(area).Id, service.GetBingMapsAreaByRecordId(area).Record.Id,
					service.GetBingMapsLocationByPartId(place).Id, service.GetBingMapsLocationByRecordId(place).Record.Id });
				Assert.True(service.ExistsBingMapsAreaPart(area) && service.ExistsBingMapsLocationPart(place));
				// Each existence check only holds for its own part type, so an area id is no
				// location and a place id is no area.
				Assert.False(service.ExistsBingMapsAreaPart(place) || service.ExistsBingMapsLocationPart(area));
				Assert.Null(service.GetBingMapsLocationByRecordId(99));
				// Asking the location-side queries about an area id gives null rather than an
				// empty list.
				Assert.Null(service.GetBingMapsAreasForLocationPart(area));
				Assert.Null(service.GetBingMapsAreaPartsForLocationPart(area));
				Assert.Null(service.GetBingMapsLocationPartsForAreaPart(place));
			});
		}

		[Fact]
		public void LinksAreFoundFromBothSidesThroughEveryOverloadAndNullArgumentsLeaveThem() {
			int linked = _site.New("Area"), other = _site.New("Area"), place = _site.New("Place");
			_site.Edit(place, Site.Ticks(linked));
			WithService((service, contentManager) => {
				var location = service.GetBingMapsLocationByPartId(place);
				BingMapsAreaPart area = service.GetBingMapsAreaByPartId(linked), unlinked = service.GetBingMapsAreaByPartId(other);
				Assert.Equal("areaPart cannot be null", Assert.Throws<ArgumentException>(() => service.RemoveMappingsForBingMapsArea(null)).Message);
				Assert.Equal("locationPart cannot be null", Assert.Throws<ArgumentException>(() => service.RemoveMappingsForBingMapsLocation(null)).Message);
				// A null location with a non-empty list and a real location with no list must both
				// return quietly. The link made earlier must survive, which the asserts below
				// check.
				service.UpdateBingMapAreas(null, new EditBingMapsLocationViewModel { BingMapAreas = new List<BingMapsAreaViewModel> { new BingMapsAreaViewModel() } });
				service.UpdateBingMapAreas(location, new EditBingMapsLocationViewModel());

				Assert.Equal(new[] { linked }, service.GetBingMapsAreaPartsForLocationPart(place).Select(a => a.Id));
				Assert.Equal(new[] { place }, service.GetBingMapsLocationPartsForAreaPart(linked).Select(l => l.Id));
				// All four overloads, mixing parts and records, must agree for a linked pair and
				// for an unlinked one.
				Assert.True(service.IsLocationMappedToArea(location, area) && service.IsLocationMappedToArea(location.Record, area.Record)
					&& service.IsLocationMappedToArea(location.Record, area) && service.IsLocationMappedToArea(location, area.Record));
				Assert.False(service.IsLocationMappedToArea(location, unlinked) || service.IsLocationMappedToArea(location.Record, unlinked.Record)
					|| service.IsLocationMappedToArea(location.Record, unlinked) || service.IsLocationMappedToArea(location, unlinked.Record));
			});
		}

		[Fact]
		public void BothInvariantFormsWriteAPointUnderACommaCulture() {
			// de-DE uses a comma as its decimal separator, so default formatting would write
			// "52,5".
			Site.InCulture("de-DE", () => {
				Assert.Equal("52.5", 52.5f.ToInvariantCultureString());
				// The helper overload is called on a null HtmlHelper, so its result must not
				// depend on the helper instance.
				Assert.Equal("-4.25", ((HtmlHelper)null).ToInvariantCultureString(-4.25f).ToString());
			});
		}
	}
}
