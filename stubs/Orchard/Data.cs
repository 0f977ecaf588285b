// Stand-in for Orchard CMS 1.x (not the real Orchard): in-memory repositories, and a schema builder and content
// definition manager that record what a migration asks.
using System;
using System.Collections.Generic;
using System.Linq;
using Orchard.ContentManagement.MetaData;
using Orchard.Data.Migration.Schema;

namespace Orchard.Data {
	public interface IRepository<T> {
		void Create(T entity);
		void Delete(T entity);
		T Get(int id);
		IEnumerable<T> Fetch(Func<T, bool> predicate);
	}

	// One table for the whole run; records are handed out as the same objects, and one created with Id 0 gets the next identity.
	public class Repository<T> : IRepository<T> {
		private static readonly System.Reflection.PropertyInfo IdProperty = typeof(T).GetProperty("Id");
		private readonly List<T> _table = new List<T>();
		private int _lastId;

		public void Create(T entity) {
			if ((int)IdProperty.GetValue(entity) == 0)
				IdProperty.SetValue(entity, ++_lastId);
			_table.Add(entity);
		}

		public void Delete(T entity) { _table.Remove(entity); }
		public T Get(int id) { return _table.FirstOrDefault(entity => (int)IdProperty.GetValue(entity) == id); }
		public IEnumerable<T> Fetch(Func<T, bool> predicate) { return _table.Where(predicate); }
	}
}

namespace Orchard.Data.Migration {
	public interface IDataMigration : IDependency { }

	// The host sets both properties, then calls the migration's Create method.
	public abstract class DataMigrationImpl : IDataMigration {
		public SchemaBuilder SchemaBuilder { get; set; }
		public IContentDefinitionManager ContentDefinitionManager { get; set; }
	}
}

namespace Orchard.Data.Migration.Schema {
	public class SchemaBuilder {
		public List<CreateTableCommand> Tables { get; } = new List<CreateTableCommand>();

		public SchemaBuilder CreateTable(string name, Action<CreateTableCommand> table) {
			var command = new CreateTableCommand { Name = name };
			table(command);
			Tables.Add(command);
			return this;
		}
	}

	public class CreateTableCommand {
		public string Name { get; set; }
		public List<CreateColumnCommand> Columns { get; } = new List<CreateColumnCommand>();

		public CreateTableCommand Column<T>(string name, Action<CreateColumnCommand> column = null) {
			var command = new CreateColumnCommand { Name = name, Type = typeof(T) };
			column?.Invoke(command);
			Columns.Add(command);
			return this;
		}

		// A part record's Id is its content item's id: a key, no identity.
		public CreateTableCommand ContentPartRecord() { return Column<int>("Id", column => column.PrimaryKey()); }
	}

	public class CreateColumnCommand {
		public string Name { get; set; }
		public Type Type { get; set; }
		public List<string> Options { get; } = new List<string>();

		public CreateColumnCommand PrimaryKey() { return With("PrimaryKey"); }
		public CreateColumnCommand Identity() { return With("Identity"); }
		public CreateColumnCommand Nullable() { return With("Nullable"); }
		public CreateColumnCommand WithLength(int length) { return With("Length " + length); }
		private CreateColumnCommand With(string option) { Options.Add(option); return this; }

		public override string ToString() {
			return Name + " " + Type.Name + (Options.Count > 0 ? " (" + string.Join(", ", Options) + ")" : "");
		}
	}
}

namespace Orchard.ContentManagement.MetaData {
	public interface IContentDefinitionManager : IDependency {
		void AlterPartDefinition(string name, Action<ContentPartDefinitionBuilder> alteration);
	}

	// Part settings as migrations set them, and content types with the part names they hold.
	public class ContentDefinitionManager : IContentDefinitionManager {
		public Dictionary<string, Dictionary<string, string>> PartSettings { get; } = new Dictionary<string, Dictionary<string, string>>();
		public Dictionary<string, string[]> Types { get; } = new Dictionary<string, string[]>();

		public void AlterPartDefinition(string name, Action<ContentPartDefinitionBuilder> alteration) {
			if (!PartSettings.ContainsKey(name))
				PartSettings[name] = new Dictionary<string, string>();
			alteration(new ContentPartDefinitionBuilder { Settings = PartSettings[name] });
		}

		public void DefineType(string name, params string[] partNames) { Types[name] = partNames; }
	}

	public class ContentPartDefinitionBuilder {
		public Dictionary<string, string> Settings { get; set; }
		public ContentPartDefinitionBuilder WithSetting(string name, string value) { Settings[name] = value; return this; }
	}
}

namespace Orchard.Core.Contents.Extensions {
	public static class MetaDataExtensions {
		public static ContentPartDefinitionBuilder Attachable(this ContentPartDefinitionBuilder builder) {
			return builder.WithSetting("ContentPartSettings.Attachable", "True");
		}
	}
}
