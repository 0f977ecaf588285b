/*
 * Checks the area part end to end through Site, where every call runs in its own request scope. A
 * posted editor form is read back by a fresh editor build, and ticks in a place's editor link it
 * to an area. Removing an area must then clear both its mapping rows and its own record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.ViewModels;
using Xunit;

namespace OblaTro.BingYourMaps.Tests {
	public class AreaTests {
		private readonly Site _site = new Site();

		[Fact]
		public void TheEditorPostSavesTheAreaAndTheLocationEditorListsItByName() {
			var area = _site.New("Area");
			// The form is parsed as a URL query string, so "+" decodes to a space and gives "Old
			// Town".
			_site.Edit(area, "BingMapsArea.FriendlyName=Old+Town&BingMapsArea.CenterLatitude=52&BingMapsArea.CenterLongitude=-4"
				+ "&BingMapsArea.MapHeight=350&BingMapsArea.MapWidth=500&BingMapsArea.MapZoom=9&BingMapsArea.MapType=a");

			// Without a form, Edit only builds the editor, so these values come back from storage
			// in a new request.
			EditBingMapsAreaViewModel model = _site.Edit(area);
			var part = model.Area;
			Assert.Equal(new object[] { "Old Town", 52f, -4f, 350, 500, 9, "a" },
				new object[] { part.FriendlyName, part.CenterLatitude, part.CenterLongitude, part.MapHeight, part.MapWidth, part.MapZoom, part.MapType });
			// Exactly one item may be selected, and it must match the stored map type.
			Assert.Equal("a", model.MapTypeList.Single(i => i.Selected).Value);
			// A new place's editor lists the existing areas, so Single passes only while this one
			// area is the only entry.
			List<BingMapsAreaViewModel> listed = _site.Edit(_site.New("Place")).BingMapAreas;
			Assert.Equal("Old Town", listed.Single().FriendlyName);
		}

		[Fact]
		public void ShowingAnAreaGivesItsLinkedPlacesAndAnEmptyListWhenItHasNone() {
			int area = _site.New("Area"), empty = _site.New("Area"), place = _site.New("Place");
			// Ticks(area) posts BingMapAreas[0].PartId and IsMapped=true for the place.
			_site.Edit(place, Site.Ticks(area));

			var shape = _site.Show(area).Single();
			Assert.Equal("Parts_BingMapsArea", shape.ShapeType);
			Assert.Equal(new[] { place }, ((IEnumerable<BingMapsLocationPart>)shape.BingMapsLocations).Select(p => p.Id));
			// An area with no links must give an empty list, not null.
			Assert.Empty((IEnumerable<BingMapsLocationPart>)_site.Show(empty).Single().BingMapsLocations);
		}

		[Fact]
		public void RemovingAnAreaRemovesItsLinksAndRecord() {
			int area = _site.New("Area"), place = _site.New("Place");
			_site.Edit(place, Site.Ticks(area));

			_site.Remove(area);

			Assert.Empty(_site.Edit(place).BingMapAreas);
			// Fetch(m => true) reads every mapping row, so no row may be left for any area.
			Assert.Empty(_site.Table<BingMapsLocationAreaMappingRecord>().Fetch(m => true));
			Assert.Null(_site.Table<BingMapsAreaRecord>().Get(area));
		}
	}
}
