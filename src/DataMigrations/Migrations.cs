/*
 * Creates version 1 of the module's schema: one table for map areas, one for map locations, and a
 * join table that pairs them. It then registers the area and location parts as attachable, so
 * either can be added to any content type.
 */
using OblaTro.BingYourMaps.Models;
using Orchard.ContentManagement.MetaData;
using Orchard.Core.Contents.Extensions;
using Orchard.Data.Migration;

namespace OblaTro.BingYourMaps.DataMigrations
{
    public class Migrations : DataMigrationImpl
    {

        public int Create()
        {

            // ContentPartRecord adds the Id column shared with the owning content item. Only
            // MapWidth may be null, and MapType holds at most four characters.
            SchemaBuilder.CreateTable("BingMapsAreaRecord", table => table
                .ContentPartRecord()
                .Column<double>("CenterLatitude")
                .Column<double>("CenterLongitude")
                .Column<string>("FriendlyName")
                .Column<int>("MapHeight")
                .Column<int>("MapWidth", column => column.Nullable())
                .Column<int>("MapZoom")
                .Column<string>("MapType", column => column.WithLength(4))
            );

            SchemaBuilder.CreateTable("BingMapsLocationRecord", table => table
                .ContentPartRecord()
                .Column<string>("FriendlyName")
                .Column<double>("Latitude")
                .Column<double>("Longitude")
                .Column<int>("MapHeight")
                .Column<int>("MapWidth", column => column.Nullable())
                .Column<string>("MapType", column => column.WithLength(4))
                .Column<int>("MapZoom")
                .Column<string>("PinIcon")
                .Column<bool>("HideMap")
            );

            // Each row pairs one area record Id with one location record Id, so a location can sit
            // in several areas and an area can hold several locations.
            SchemaBuilder.CreateTable("BingMapsLocationAreaMappingRecord", table => table
				.Column<int>("Id", column => column.PrimaryKey().Identity())
                .Column<int>("BingMapsAreaRecord_Id")
                .Column<int>("BingMapsLocationRecord_Id")
            );

			ContentDefinitionManager.AlterPartDefinition(typeof(BingMapsAreaPart).Name,
				builder => builder
					.Attachable());

			ContentDefinitionManager.AlterPartDefinition(typeof(BingMapsLocationPart).Name,
				builder => builder
					.Attachable());

            // Orchard stores this number as the module's data version.
            return 1;
        }

    }
}
