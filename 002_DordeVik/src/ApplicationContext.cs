/*
 * EF Core context backed by a SQLite file named reports.db in the directory returned by
 * FileWorker.GetValdazoPath(). It exposes field, report and hash-cache tables, and indexes the
 * hash cache by Key and by UserId.
 */
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using Microsoft.EntityFrameworkCore;
using System.IO;
using CaltaLix.Models.HashCache;

namespace DordeVik
{
	public class ApplicationContext : DbContext
	{
		public ApplicationContext() : base()
		{
			
		}

		public DbSet<FieldModel> Fields { get; set; }
		public DbSet<ReportModel> Reports { get; set; }
		public DbSet<HashCacheModel> HashCache { get; set; }

		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
			// The context is registered without options, so the provider and file path are chosen
			// here each time an instance is configured.
			optionsBuilder.UseSqlite($"Data Source={Path.Combine(FileWorker.GetValdazoPath(), "reports.db")}");
		}

		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			base.OnModelCreating(modelBuilder);
			
			// HasIndex without IsUnique creates non-unique indexes, so duplicate Key or UserId
			// values are still allowed.
			modelBuilder.Entity<HashCacheModel>()
				.HasIndex(h => h.Key)
				.HasDatabaseName("IX_HashCache_Key");
			
			modelBuilder.Entity<HashCacheModel>()
				.HasIndex(h => h.UserId)
				.HasDatabaseName("IX_HashCache_UserId");
		}
	}
}
