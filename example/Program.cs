/*
 * Drives the module from the console. It loads the module assembly into the in-memory Orchard
 * host, runs its migrations, prints the tables and part settings they declared and defines two
 * content types. It then reads commands from standard input until input ends. Each line is "new
 * <type>", or "show", "edit" or "remove" followed by an item id, and edit may take a third word
 * holding a query-string form to post. Every line runs in its own request scope, so its content
 * manager starts with an empty cache and loads items from the shared repositories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using Autofac;
using Orchard.ContentManagement;
using Orchard.DisplayManagement;
using Orchard.Environment;

namespace BingYourMaps.Example {
	// The start: does Orchard's part over the module's own classes (see README). The first argument is the media folder.
	public static class Program {
		public static void Main(string[] args) {
			// The module is looked up by assembly name, and the first argument becomes the root of
			// the on-disk media folder; running with no argument throws before anything is
			// printed.
			var host = new OrchardHost(Assembly.Load("OblaTro.BingYourMaps"), args[0]);
			Console.WriteLine("feature enabled, schema version " + host.EnableFeature());
			foreach (var table in host.SchemaBuilder.Tables)
				Console.WriteLine("table " + table.Name + ": " + string.Join(", ", table.Columns));
			foreach (var part in host.ContentDefinitionManager.PartSettings)
				Console.WriteLine("part " + part.Key + ": " + string.Join(", ", part.Value.Select(s => s.Key + "=" + s.Value)));
			// An Area item holds only the area part and a Place only the location part; New makes
			// no part for a name that no registered driver handles.
			host.ContentDefinitionManager.DefineType("Area", "BingMapsAreaPart");
			host.ContentDefinitionManager.DefineType("Place", "BingMapsLocationPart");

			string line;
			while ((line = Console.ReadLine()) != null) {
				// The split stops at three words, so everything after the id stays in the form:
				// "edit 4 BingMapsArea.FriendlyName=My home" gives the form
				// "BingMapsArea.FriendlyName=My home". Blank or one-word lines are skipped.
				var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 2)
					continue;
				using (var request = host.BeginRequest()) {
					try {
						Run(request.Resolve<IContentManager>(), words);
					}
					catch (Exception e) {
						// A failing command, such as an id that is not a number, is reported, and
						// the loop goes on with the next line.
						Console.WriteLine("error: " + e.Message);
					}
				}
			}
		}

		private static void Run(IContentManager contentManager, string[] words) {
			if (words[0] == "new") {
				var created = contentManager.New(words[1]);
				contentManager.Create(created);
				Console.WriteLine(words[1] + " " + created.Id);
				return;
			}
			// Every command but new needs an id here, and int.Parse throws on anything else. That
			// exception reaches the handler in Main.
			var item = contentManager.Get(int.Parse(words[1]));
			// With a form, edit binds it through the drivers' POST editors and prints the rebuilt
			// editor shapes; edit alone prints the GET editor shapes.
			if (item == null)
				Console.WriteLine("no item " + words[1]);
			else if (words[0] == "edit")
				Print(words.Length > 2
					? contentManager.UpdateEditor(item, new Updater { Form = HttpUtility.ParseQueryString(words[2]) })
					: contentManager.BuildEditor(item));
			else if (words[0] == "show") {
				var shapes = contentManager.BuildDisplay(item);
				// An item whose drivers all return null for Display gives an empty list, reported
				// as "no shape".
				Console.Write(shapes.Count == 0 ? "no shape\n" : "");
				Print(shapes);
			}
			else if (words[0] == "remove") {
				contentManager.Remove(item);
				Console.WriteLine("removed " + item.Id);
			}
			else
				Console.WriteLine("unknown command " + words[0]);
		}

		private static void Print(IEnumerable<dynamic> shapes) {
			// Each element is cast to the host's Shape, so its named arguments are read from
			// Properties.
			foreach (Shape shape in shapes) {
				Console.WriteLine("shape " + shape.ShapeType);
				foreach (var value in shape.Properties)
					Console.WriteLine("  " + value.Key + ": " + Text(value.Value, "  ", true));
			}
		}

		// Numbers with '.', a list an entry a line, an object its properties (of a nested one only values and lists).
		private static string Text(object value, string indent, bool whole) {
			// Strings are tested before IEnumerable, or a string would print one character per
			// line. The invariant culture writes 47.6 as "47.6" whatever the current culture.
			if (value == null || value is string || value.GetType().IsPrimitive)
				return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
			// Each entry goes on its own line, one level deeper. An entry that is an object prints
			// its properties on that same line, e.g. "- FriendlyName: A Latitude: 1", because the
			// nested call's leading space is trimmed.
			if (value is IEnumerable)
				return string.Concat(((IEnumerable)value).Cast<object>().Select(entry => "\n" + indent + "- " + Text(entry, indent + "  ", false).TrimStart(' ')));
			// At the top level (whole) every property gets its own line. Nested objects keep only
			// simple, nullable and enumerable properties, so references to other objects, such as
			// a part's content item, are not followed.
			return string.Concat(value.GetType().GetProperties()
				.Where(p => whole || p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || Nullable.GetUnderlyingType(p.PropertyType) != null || typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
				.Select(p => (whole ? "\n" + indent + "  " : " ") + p.Name + ": " + Text(p.GetValue(value), indent + "  ", false)));
		}
	}
}
