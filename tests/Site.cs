using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Autofac;
using OblaTro.BingYourMaps.Models;
using Orchard.ContentManagement;
using Orchard.Data;
using Orchard.Environment;

namespace OblaTro.BingYourMaps.Tests {
	// The module loaded by the host with the feature enabled and the example's content types; each call is one request.
	public class Site {
		public readonly OrchardHost Host;

		public Site(string mediaFolder = ".") {
			Host = new OrchardHost(typeof(BingMapsAreaPart).Assembly, mediaFolder);
			Host.EnableFeature();
			Host.ContentDefinitionManager.DefineType("Area", "BingMapsAreaPart");
			Host.ContentDefinitionManager.DefineType("Place", "BingMapsLocationPart");
		}

		public T Request<T>(Func<ILifetimeScope, T> work) {
			using (var request = Host.BeginRequest())
				return work(request);
		}

		public int New(string contentType) {
			return Request(r => {
				var contentManager = r.Resolve<IContentManager>();
				var item = contentManager.New(contentType);
				contentManager.Create(item);
				return item.Id;
			});
		}

		// The editor's model, after posting the form when one is given.
		public dynamic Edit(int id, string form = null) {
			return Request(r => {
				var contentManager = r.Resolve<IContentManager>();
				var item = contentManager.Get(id);
				var shapes = form == null ? contentManager.BuildEditor(item) : contentManager.UpdateEditor(item, new Updater { Form = HttpUtility.ParseQueryString(form) });
				return shapes.Single().Model;
			});
		}

		public List<dynamic> Show(int id) {
			return Request(r => r.Resolve<IContentManager>().BuildDisplay(r.Resolve<IContentManager>().Get(id)));
		}

		public void Remove(int id) {
			Request(r => {
				var contentManager = r.Resolve<IContentManager>();
				contentManager.Remove(contentManager.Get(id));
				return id;
			});
		}

		// A record table, the same for the whole run.
		public IRepository<T> Table<T>() {
			return Request(r => r.Resolve<IRepository<T>>());
		}

		// Posted fields that tick the given areas in the location editor.
		public string Ticks(params int[] areaIds) {
			return string.Concat(areaIds.Select((id, i) => "&BingMapsLocation.BingMapAreas[" + i + "].PartId=" + id + "&BingMapsLocation.BingMapAreas[" + i + "].IsMapped=true"));
		}
	}
}
