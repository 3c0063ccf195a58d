/*
 * Creates the initial SQLite schema of three tables. HashCache is looked up by a Key string and
 * holds a Hash with optional Data and owner. Reports holds one row per report with its type and
 * state. Fields holds field values linked to a report. Up creates the tables and then the indexes;
 * Down removes the tables again.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace DordeVik.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Key and Hash are capped at 255 and 128 characters, and UserId may be missing. Both
            // date columns are stored as TEXT because SQLite has no date type.
            migrationBuilder.CreateTable(
                name: "HashCache",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Hash = table.Column<string>(type: "TEXT", maxLength: 128, nullable: false),
                    Data = table.Column<string>(type: "TEXT", nullable: true),
                    UserId = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HashCache", x => x.Id);
                });

            // CreatorId and UniqueId are required, while ReportType and State are kept as plain
            // integers.
            migrationBuilder.CreateTable(
                name: "Reports",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CreatorId = table.Column<int>(type: "INTEGER", nullable: false),
                    UniqueId = table.Column<string>(type: "TEXT", nullable: false),
                    ReportType = table.Column<int>(type: "INTEGER", nullable: false),
                    CreatedDateTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    LastModyfyDateTime = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reports", x => x.Id);
                });

            // ReportModelId is nullable, so a field row may exist without a report. FieldId is a
            // plain integer with no foreign key, unlike ReportModelId.
            migrationBuilder.CreateTable(
                name: "Fields",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    FieldId = table.Column<int>(type: "INTEGER", nullable: false),
                    ReportModelId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Fields", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Fields_Reports_ReportModelId",
                        column: x => x.ReportModelId,
                        principalTable: "Reports",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateIndex(
                name: "IX_Fields_ReportModelId",
                table: "Fields",
                column: "ReportModelId");

            // This index is not declared unique, so the database accepts several rows with the
            // same Key. It and the UserId index below only speed up lookups.
            migrationBuilder.CreateIndex(
                name: "IX_HashCache_Key",
                table: "HashCache",
                column: "Key");

            migrationBuilder.CreateIndex(
                name: "IX_HashCache_UserId",
                table: "HashCache",
                column: "UserId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Fields goes first because its foreign key points at Reports, so no table is dropped
            // while another still refers to it.
            migrationBuilder.DropTable(
                name: "Fields");

            migrationBuilder.DropTable(
                name: "HashCache");

            migrationBuilder.DropTable(
                name: "Reports");
        }
    }
}
