/*
 * Builds the MAUI app. It registers fonts, an HTTP client factory and the app's services, mostly
 * as singletons, with AppShell as transient and ApplicationContext through AddDbContext. The built
 * provider is kept in a static property for App.GetService, and the logging service is then
 * pointed at the server's log endpoint.
 */
using System;
using CaltaLix.Interfaces;
using CommunityToolkit.Maui;
using DordeVik.Data;
using DordeVik.Interfaces;
using DordeVik.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;

namespace DordeVik;

public static class MauiProgram
{
	/// <summary>
	/// Set only after Build, so static lookups made before CreateMauiApp returns would find null.
	/// </summary>
	public static IServiceProvider Services { get; private set; }
	
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.UseMauiCommunityToolkitCamera()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
				fonts.AddFont("Verdana.ttf", "Verdana");
			});
		builder.Services.AddHttpClient();
		builder.Services.AddSingleton<IFileWorker, FileWorker>();
		builder.Services.AddSingleton<LoggingService>();
		builder.Services.AddSingleton<AuthService>();
		builder.Services.AddSingleton<CarsService>();
		builder.Services.AddSingleton<LoginStorage>();
		builder.Services.AddSingleton<ICloseApplication, CloseApplication>();
		builder.Services.AddSingleton<IUpdateService, UpdateService>();
		builder.Services.AddSingleton<DatabaseMigrationService>();
		builder.Services.AddSingleton<IReportsFactory, ReportsFactory>();
		builder.Services.AddSingleton<IServerExchange, SignalRSyncService>();
		builder.Services.AddSingleton<PhotoPickerService>();
		builder.Services.AddSingleton<ICameraSound, CameraSound>();
		// AddDbContext uses its default scoped lifetime; connection settings come from
		// ApplicationContext.OnConfiguring.
		builder.Services.AddDbContext<ApplicationContext>();
		// Transient, so each resolution creates a new shell; App receives its instance through its
		// constructor.
		builder.Services.AddTransient<AppShell>();
		MauiApp app = builder.Build();
		Services = app.Services;
		// The two strings are joined without a separator, so the address is well formed only if
		// UriServer ends with "/".
		Services.GetRequiredService<LoggingService>().SetLogServerUrl(SignalRSyncService.UriServer + "api/logs");
		return app;
	}
}
