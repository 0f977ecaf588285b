/*
 * Builds an OrchardHost from the module's assembly and enables its feature once. It then compares
 * the tables that the schema builder recorded against exact column lists, and checks that both
 * parts are marked attachable.
 */
using System.Linq;
using OblaTro.BingYourMaps.Models;
using Orchard.Environment;
using Xunit;

namespace OblaTro.BingYourMaps.Tests
{
    public class FeatureTests
    {
        [Fact]
        public void EnablingTheFeatureCreatesTheThreeTablesAndMakesBothPartsAttachable()
        {
            var host = new OrchardHost(typeof(BingMapsAreaPart).Assembly, ".");

            Assert.Equal(1, host.EnableFeature());
            // Each table becomes one string of its columns joined by ", ", so a single comparison
            // covers names, types, options and column order.
            var tables = host.SchemaBuilder.Tables.ToDictionary(t => t.Name, t => string.Join(", ", t.Columns));
            Assert.Equal("Id Int32 (PrimaryKey), CenterLatitude Double, CenterLongitude Double, FriendlyName String, MapHeight Int32, "
                + "MapWidth Int32 (Nullable), MapZoom Int32, MapType String (Length 4)", tables["BingMapsAreaRecord"]);
            Assert.Equal("Id Int32 (PrimaryKey), FriendlyName String, Latitude Double, Longitude Double, MapHeight Int32, "
                + "MapWidth Int32 (Nullable), MapType String (Length 4), MapZoom Int32, PinIcon String, HideMap Boolean", tables["BingMapsLocationRecord"]);
            // Only the mapping table's key is an identity; the two record tables have plain
            // primary keys.
            Assert.Equal("Id Int32 (PrimaryKey, Identity), BingMapsAreaRecord_Id Int32, BingMapsLocationRecord_Id Int32",
                tables["BingMapsLocationAreaMappingRecord"]);
            // Three is checked so that any extra table also fails.
            Assert.Equal(3, tables.Count);
            foreach (var part in new[] { "BingMapsAreaPart", "BingMapsLocationPart" })
            {
                // Part settings are stored as strings, so the flag is compared with "True".
                Assert.Equal("True", host.ContentDefinitionManager.PartSettings[part]["ContentPartSettings.Attachable"]);
            }
        }
    }
}
