// Stand-in for Orchard CMS 1.x (not the real Orchard): content items and parts, the content manager of a request,
// part drivers, content handlers and dynamic shapes, all in memory.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Orchard.ContentManagement.Drivers;
using Orchard.ContentManagement.Handlers;
using Orchard.ContentManagement.MetaData;
using Orchard.ContentManagement.Records;
using Orchard.Data;
using Orchard.DisplayManagement;

namespace Orchard.ContentManagement.Records {
	public class ContentPartRecord {
		public virtual int Id { get; set; }
	}

	public class ContentItemRecord {
		public virtual int Id { get; set; }
		public virtual string ContentType { get; set; }
	}
}

namespace Orchard.ContentManagement {
	public interface IContent {
		ContentItem ContentItem { get; }
		int Id { get; }
	}

	public class ContentItem : IContent {
		public int Id { get; set; }
		public string ContentType { get; set; }
		public List<ContentPart> Parts { get; } = new List<ContentPart>();
		ContentItem IContent.ContentItem => this;
		public T As<T>() where T : class { return Parts.OfType<T>().FirstOrDefault(); }
	}

	public class ContentPart : IContent {
		public ContentItem ContentItem { get; set; }
		public int Id => ContentItem.Id;
	}

	public class ContentPart<TRecord> : ContentPart {
		public TRecord Record { get; set; }
	}

	public class ContentItemMetadata {
		public string DisplayText { get; set; }
	}

	public class ContentQuery<T> {
		private readonly Func<IEnumerable<T>> _list;
		public ContentQuery(Func<IEnumerable<T>> list) { _list = list; }
		public IEnumerable<T> List() { return _list(); }
	}

	public interface IUpdateModel {
		bool TryUpdateModel<TModel>(TModel model, string prefix, string[] includeProperties, string[] excludeProperties) where TModel : class;
	}

	public interface IContentManager : IDependency {
		ContentItem New(string contentType);
		void Create(ContentItem contentItem);
		ContentItem Get(int id);
		void Remove(ContentItem contentItem);
		ContentQuery<T> Query<T>() where T : class, IContent;
		ContentItemMetadata GetItemMetadata(IContent content);
		List<dynamic> BuildDisplay(IContent content, string displayType = "Detail");
		List<dynamic> BuildEditor(IContent content);
		List<dynamic> UpdateEditor(IContent content, IUpdateModel updater);
	}

	// One a request. An item is loaded once a request: it is cached before its Loading handlers run.
	public class ContentManager : IContentManager {
		private readonly Dictionary<int, ContentItem> _cache = new Dictionary<int, ContentItem>();
		private readonly ShapeFactory _shapeFactory = new ShapeFactory();
		private readonly IRepository<ContentItemRecord> _items;
		private readonly ContentDefinitionManager _definitions;
		private readonly Lazy<IEnumerable<IContentHandler>> _handlers;
		private readonly Lazy<IEnumerable<IContentPartDriver>> _drivers;

		public ContentManager(IRepository<ContentItemRecord> items, ContentDefinitionManager definitions,
			Lazy<IEnumerable<IContentHandler>> handlers, Lazy<IEnumerable<IContentPartDriver>> drivers) {
			_items = items;
			_definitions = definitions;
			_handlers = handlers;
			_drivers = drivers;
		}

		// Each part of the type is made by the driver for it; a part with no driver is left out.
		public ContentItem New(string contentType) {
			var item = new ContentItem { ContentType = contentType };
			foreach (var driver in _definitions.Types[contentType].Select(name => _drivers.Value.FirstOrDefault(d => d.PartType.Name == name)).Where(d => d != null)) {
				var part = (ContentPart)Activator.CreateInstance(driver.PartType);
				part.ContentItem = item;
				item.Parts.Add(part);
			}
			Handle(new ActivatedContentContext { ContentItem = item });
			return item;
		}

		public void Create(ContentItem contentItem) {
			var record = new ContentItemRecord { ContentType = contentItem.ContentType };
			_items.Create(record);
			_cache[contentItem.Id = record.Id] = contentItem;
			Handle(new CreateContentContext { ContentItem = contentItem });
		}

		public ContentItem Get(int id) {
			ContentItem item;
			if (_cache.TryGetValue(id, out item))
				return item;
			var record = _items.Get(id);
			if (record == null)
				return null;
			item = New(record.ContentType);
			_cache[item.Id = id] = item;
			Handle(new LoadContentContext { ContentItem = item });
			return item;
		}

		// The item no longer loads or lists; then the Removed handlers run.
		public void Remove(ContentItem contentItem) {
			_items.Delete(_items.Get(contentItem.Id));
			_cache.Remove(contentItem.Id);
			Handle(new RemoveContentContext { ContentItem = contentItem });
		}

		public ContentQuery<T> Query<T>() where T : class, IContent {
			return new ContentQuery<T>(() => _items.Fetch(record => true).ToList().Select(record => Get(record.Id).As<T>()).Where(part => part != null).ToList());
		}

		// No part here sets a display text.
		public ContentItemMetadata GetItemMetadata(IContent content) { return new ContentItemMetadata(); }

		/// <summary>
		/// Orchard returns one content shape with the driver shapes placed in its zones. This stub
		/// returns the driver shapes as a flat list in driver order, and the display type only
		/// selects Display over Editor.
		/// </summary>
		public List<dynamic> BuildDisplay(IContent content, string displayType = "Detail") { return Shapes(content, displayType, null); }
		public List<dynamic> BuildEditor(IContent content) { return Shapes(content, null, null); }
		public List<dynamic> UpdateEditor(IContent content, IUpdateModel updater) { return Shapes(content, null, updater); }

		private List<dynamic> Shapes(IContent content, string displayType, IUpdateModel updater) {
			return _drivers.Value.Select(driver => driver.Build(content.ContentItem, displayType, updater, _shapeFactory))
				.OfType<ContentShapeResult>().Select(result => result.Build()).ToList();
		}

		private void Handle(ContentContextBase context) {
			foreach (var handler in _handlers.Value)
				handler.Handle(context);
		}
	}
}

namespace Orchard.ContentManagement.Drivers {
	public class DriverResult { }

	public class ContentShapeResult : DriverResult {
		private readonly Func<dynamic> _shapeBuilder;
		public ContentShapeResult(Func<dynamic> shapeBuilder) { _shapeBuilder = shapeBuilder; }
		public dynamic Build() { return _shapeBuilder(); }
	}

	public interface IContentPartDriver : IDependency {
		Type PartType { get; }
		// Display for a display type, the editor POST for an updater, else the editor.
		DriverResult Build(ContentItem contentItem, string displayType, IUpdateModel updater, dynamic shapeHelper);
	}

	// Runs the part's Display and Editor methods for an item that holds the part; a null result gives no shape.
	public abstract class ContentPartDriver<TPart> : IContentPartDriver where TPart : ContentPart {
		public Type PartType => typeof(TPart);
		protected virtual string Prefix => "";
		protected virtual DriverResult Display(TPart part, string displayType, dynamic shapeHelper) { return null; }
		protected virtual DriverResult Editor(TPart part, dynamic shapeHelper) { return null; }
		protected virtual DriverResult Editor(TPart part, IUpdateModel updater, dynamic shapeHelper) { return null; }

		// The shape type names the shape for placement; the builder makes the shape.
		protected ContentShapeResult ContentShape(string shapeType, Func<dynamic> shapeBuilder) { return new ContentShapeResult(shapeBuilder); }

		public DriverResult Build(ContentItem contentItem, string displayType, IUpdateModel updater, dynamic shapeHelper) {
			var part = contentItem.As<TPart>();
			if (part == null)
				return null;
			return displayType != null ? Display(part, displayType, shapeHelper)
				: updater != null ? Editor(part, updater, shapeHelper) : Editor(part, shapeHelper);
		}
	}
}

namespace Orchard.ContentManagement.Handlers {
	public class ContentContextBase {
		public ContentItem ContentItem { get; set; }
	}
	public class ActivatedContentContext : ContentContextBase { }
	public class CreateContentContext : ContentContextBase { }
	public class LoadContentContext : ContentContextBase { }
	public class RemoveContentContext : ContentContextBase { }

	public interface IContentHandler : IDependency {
		void Handle(ContentContextBase context);
	}

	// Passes each step of an item's life to the filters, in the order they were added.
	public abstract class ContentHandler : IContentHandler {
		protected List<Action<ContentContextBase>> Filters { get; } = new List<Action<ContentContextBase>>();
		protected void OnLoading<TPart>(Action<LoadContentContext, TPart> handler) where TPart : class { On(handler); }
		protected void OnRemoved<TPart>(Action<RemoveContentContext, TPart> handler) where TPart : class { On(handler); }

		private void On<TContext, TPart>(Action<TContext, TPart> handler) where TContext : ContentContextBase where TPart : class {
			Filters.Add(context => {
				var part = context.ContentItem.As<TPart>();
				if (context is TContext && part != null)
					handler((TContext)context, part);
			});
		}

		public void Handle(ContentContextBase context) { Filters.ForEach(filter => filter(context)); }
	}

	public static class StorageFilter {
		// A blank record on activation, stored under the item's id on create, fetched on load.
		public static Action<ContentContextBase> For<TRecord>(IRepository<TRecord> repository) where TRecord : ContentPartRecord, new() {
			return context => {
				var part = context.ContentItem.As<ContentPart<TRecord>>();
				if (part == null)
					return;
				if (context is ActivatedContentContext)
					part.Record = new TRecord();
				else if (context is CreateContentContext) {
					part.Record.Id = context.ContentItem.Id;
					repository.Create(part.Record);
				}
				else if (context is LoadContentContext)
					part.Record = repository.Get(context.ContentItem.Id);
			};
		}
	}
}

namespace Orchard.DisplayManagement {
	// shapeHelper.Parts_X(Name: value, ...) makes a shape of type Parts_X with those values.
	public class ShapeFactory : DynamicObject {
		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result) {
			var names = binder.CallInfo.ArgumentNames;
			var shape = new Shape { ShapeType = binder.Name };
			for (var i = 0; i < names.Count; i++)
				shape.Properties[names[i]] = args[args.Length - names.Count + i];
			result = shape;
			return true;
		}
	}

	public class Shape : DynamicObject {
		public string ShapeType { get; set; }
		public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

		/// <summary>
		/// Reading a property that was never set throws a binder error in this stub, whereas
		/// Orchard's shapes give a null-like value.
		/// </summary>
		public override bool TryGetMember(GetMemberBinder binder, out object result) {
			return Properties.TryGetValue(binder.Name, out result);
		}
	}
}
