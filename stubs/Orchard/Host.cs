// Stand-in for the host that loads an Orchard CMS 1.x module, and for the Media module's IMediaService (not the real
// Orchard): Autofac registers the module's classes, a request is a lifetime scope, the media folder is on disk.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Autofac;
using Orchard.ContentManagement;
using Orchard.ContentManagement.MetaData;
using Orchard.Data;
using Orchard.Data.Migration;
using Orchard.Data.Migration.Schema;
using Orchard.Media.Services;

namespace Orchard.Environment {
	public class OrchardHost {
		private readonly IContainer _container;

		// Every IDependency of the module is registered with its interfaces; the host hands in its own parts.
		public OrchardHost(Assembly module, string mediaFolder) {
			var builder = new ContainerBuilder();
			builder.RegisterAssemblyTypes(module).Where(type => typeof(IDependency).IsAssignableFrom(type)).AsImplementedInterfaces().InstancePerLifetimeScope();
			builder.RegisterGeneric(typeof(Repository<>)).As(typeof(IRepository<>)).SingleInstance();
			builder.RegisterInstance(ContentDefinitionManager).AsSelf().As<IContentDefinitionManager>();
			builder.RegisterType<ContentManager>().As<IContentManager>().InstancePerLifetimeScope();
			builder.RegisterType<OrchardServices>().As<IOrchardServices>();
			builder.RegisterInstance(new MediaService { Root = mediaFolder }).As<IMediaService>();
			_container = builder.Build();
		}

		public SchemaBuilder SchemaBuilder { get; } = new SchemaBuilder();
		public ContentDefinitionManager ContentDefinitionManager { get; } = new ContentDefinitionManager();

		// Runs each data migration's Create method; returns the schema version reached.
		public int EnableFeature() {
			using (var request = BeginRequest())
				return request.Resolve<IEnumerable<IDataMigration>>().Cast<DataMigrationImpl>().Max(migration => {
					migration.SchemaBuilder = SchemaBuilder;
					migration.ContentDefinitionManager = ContentDefinitionManager;
					return (int)((dynamic)migration).Create();
				});
		}

		public ILifetimeScope BeginRequest() { return _container.BeginLifetimeScope(); }
	}

	// A posted form, bound onto models by MVC's DefaultModelBinder under the request culture.
	public class Updater : IUpdateModel {
		private readonly ModelStateDictionary _modelState = new ModelStateDictionary();
		public NameValueCollection Form { get; set; }

		public bool TryUpdateModel<TModel>(TModel model, string prefix, string[] includeProperties, string[] excludeProperties) where TModel : class {
			new DefaultModelBinder().BindModel(new ControllerContext(), new ModelBindingContext {
				ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => model, typeof(TModel)),
				ModelName = prefix,
				ModelState = _modelState,
				PropertyFilter = name => (includeProperties == null || includeProperties.Contains(name)) && (excludeProperties == null || !excludeProperties.Contains(name)),
				ValueProvider = new NameValueCollectionValueProvider(Form, CultureInfo.CurrentCulture)
			});
			return _modelState.IsValid;
		}
	}
}

namespace Orchard.Media.Services {
	public class MediaFolder {
		public string Name { get; set; }
	}

	public class MediaFile {
		public string Name { get; set; }
	}

	public interface IMediaService : IDependency {
		IEnumerable<MediaFolder> GetMediaFolders(string relativePath);
		IEnumerable<MediaFile> GetMediaFiles(string relativePath);
		string GetPublicUrl(string path);
	}

	// Media folders and files under one folder on disk, served under /Media/Default/.
	public class MediaService : IMediaService {
		public string Root { get; set; }

		public IEnumerable<MediaFolder> GetMediaFolders(string relativePath) {
			return new DirectoryInfo(Path.Combine(Root, relativePath)).GetDirectories().Select(d => new MediaFolder { Name = d.Name });
		}

		public IEnumerable<MediaFile> GetMediaFiles(string relativePath) {
			return new DirectoryInfo(Path.Combine(Root, relativePath)).GetFiles().Select(f => new MediaFile { Name = f.Name });
		}

		public string GetPublicUrl(string path) { return "/Media/Default/" + path; }
	}
}
