using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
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

		public T Request<T>(Func<IContentManager, ILifetimeScope, T> work) {
			using (var request = Host.BeginRequest())
				return work(request.Resolve<IContentManager>(), request);
		}

		public int New(string contentType) => Request((cm, r) => { var item = cm.New(contentType); cm.Create(item); return item.Id; });
		public List<dynamic> Show(int id) => Request((cm, r) => cm.BuildDisplay(cm.Get(id)));
		public void Remove(int id) => Request((cm, r) => { cm.Remove(cm.Get(id)); return id; });
		public IRepository<T> Table<T>() => Request((cm, r) => r.Resolve<IRepository<T>>());

		// The editor's model, after posting the form when one is given.
		public dynamic Edit(int id, string form = null) => Request((cm, r) => (form == null ? cm.BuildEditor(cm.Get(id))
			: cm.UpdateEditor(cm.Get(id), new Updater { Form = HttpUtility.ParseQueryString(form) })).Single().Model);

		// Posted fields of the location editor that tick the given areas.
		public static string Ticks(params int[] areaIds) => string.Join("&", areaIds.Select((id, i) =>
			"BingMapsLocation.BingMapAreas[" + i + "].PartId=" + id + "&BingMapsLocation.BingMapAreas[" + i + "].IsMapped=true"));

		public static void InCulture(string name, Action work) {
			var culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
			try {
				work();
			}
			finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
