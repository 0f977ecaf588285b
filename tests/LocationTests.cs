using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OblaTro.BingYourMaps.Models;
using OblaTro.BingYourMaps.ViewModels;
using Xunit;

namespace OblaTro.BingYourMaps.Tests {
	public class LocationTests {
		private readonly Site _site = new Site();

		[Fact]
		public void ANewLocationsEditorHasTheDefaultsEveryAreaUnmappedAndTheIconsOfMapicons() {
			// A fresh temporary media folder, so red.png is the only icon listed.
			var media = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			File.WriteAllText(Path.Combine(media.CreateSubdirectory("mapicons").FullName, "red.png"), "");
			var site = new Site(media.FullName);
			site.New("Area");
			site.New("Area");

			EditBingMapsLocationViewModel model = site.Request((cm, r) => cm.BuildEditor(cm.New("Place")).Single().Model);
			// A new place shows "0" for both coordinates, height 300 and map type "r", which is
			// also the selected entry.
			Assert.Equal(new object[] { "0", "0", 300, "r", "r", false, "/Media/Default/mapicons/" },
				new[] { model.LatitudeStr, model.LongitudeStr, model.MapHeight, model.MapType, model.MapTypeList.SelectedValue, model.HideMap, model.PinIconsFolder });
			Assert.Equal(new[] { false, false }, model.BingMapAreas.Select(a => a.IsMapped));
			Assert.Equal(new[] { "red.png" }, model.PossiblePinIcons);
			// A media folder without mapicons gives an empty icon list, not an error.
			Assert.Empty(_site.Edit(_site.New("Place")).PossiblePinIcons);
		}

		[Fact]
		public void TheEditorPostUnderACommaCultureKeepsTheCoordinatesAndReplacesTheAreaLinksSkippingARemovedArea() {
			int first = _site.New("Area"), second = _site.New("Area"), gone = _site.New("Area"), place = _site.New("Place");
			_site.Edit(place, Site.Ticks(first));
			_site.Remove(gone);

			// Under de-DE, 52.375 would print as "52,375"; the coordinates must still read and
			// write with a point.
			Site.InCulture("de-DE", () => {
				// The removed area is skipped, and the ticks replace the earlier link, so only the
				// second area stays linked.
				_site.Edit(place, "BingMapsLocation.FriendlyName=Dam&BingMapsLocation.LatitudeStr=52.375&BingMapsLocation.LongitudeStr=-4.5&" + Site.Ticks(gone, second));

				EditBingMapsLocationViewModel model = _site.Edit(place);
				Assert.Equal(new[] { "Dam", "52.375", "-4.5" }, new[] { model.FriendlyName, model.LatitudeStr, model.LongitudeStr });
				Assert.Equal(new[] { second }, model.BingMapAreas.Where(a => a.IsMapped).Select(a => a.PartId));
			});
		}

		[Fact]
		public void ShowGivesThePostedValuesAndNoShapeWhenTheMapIsHidden() {
			var place = _site.New("Place");
			_site.Edit(place, "BingMapsLocation.FriendlyName=Dam&BingMapsLocation.LatitudeStr=52.5&BingMapsLocation.MapHeight=250&BingMapsLocation.MapType=a&BingMapsLocation.PinIcon=red.png");

			var shape = _site.Show(place).Single();
			Assert.Equal(new object[] { "Parts_BingMapsLocation", "Dam", 52.5f, 250, "a", "red.png", "/Media/Default/mapicons/" },
				new object[] { shape.ShapeType, shape.FriendlyName, shape.Latitude, shape.MapHeight, shape.MapType, shape.PinIcon, shape.PinIconsFolder });
			// A checkbox posts "true" and its hidden "false" together; the first value wins, so
			// the map is hidden.
			_site.Edit(place, "BingMapsLocation.HideMap=true&BingMapsLocation.HideMap=false");
			Assert.Empty(_site.Show(place));
		}

		[Fact]
		public void RemovingALocationRemovesItsLinksAndRecord() {
			int area = _site.New("Area"), place = _site.New("Place");
			_site.Edit(place, Site.Ticks(area));

			_site.Remove(place);

			// The removed place is no longer among the area's places.
			Assert.Empty((IEnumerable<BingMapsLocationPart>)_site.Show(area).Single().BingMapsLocations);
			Assert.Empty(_site.Table<BingMapsLocationAreaMappingRecord>().Fetch(m => true));
			Assert.Null(_site.Table<BingMapsLocationRecord>().Get(place));
		}
	}
}
