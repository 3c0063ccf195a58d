/*
 * Sets up the application object: it logs app and device details at startup, installs process-wide
 * handlers that log unhandled and unobserved task exceptions, and opens each window on a
 * LoadingPage. That page receives the shared LoginStorage and AppShell so it can decide where to
 * go once login state is known.
 */
using System;
using System.Threading.Tasks;
using DordeVik.Helpers;
using DordeVik.Interfaces;
using DordeVik.Models;
using DordeVik.Services;
using DordeVik.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;

namespace DordeVik
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Application
	{
		private readonly ILogger<App> _loggerApp;
		private readonly AppShell _appShell;
		private readonly LoginStorage _loginStorage;

		/// <summary>
		/// Resolves from the provider stored by MauiProgram.CreateMauiApp. GetService returns null
		/// for an unregistered type, so callers check the result.
		/// </summary>
		public static T GetService<T>() => MauiProgram.Services.GetService<T>();

		public App(LoggingService loggingService, AppShell appShell, LoginStorage loginStorage)
		{
			_loggerApp = loggingService.CreateLogger<App>();
			_appShell = appShell;
			_loginStorage = loginStorage;
			
			_loggerApp.LogInformation("App started");
			_loggerApp.LogInformation("App version: {Version} (Build: {Build})", 
				AppInfo.VersionString, AppInfo.BuildString);
			_loggerApp.LogInformation("Device: {Manufacturer} {Model}, Platform: {Platform} {Version}", 
				DeviceInfo.Manufacturer, DeviceInfo.Model, DeviceInfo.Platform, DeviceInfo.VersionString);
			_loggerApp.LogInformation("Device type: {DeviceType}, Idiom: {Idiom}", 
				DeviceInfo.DeviceType, DeviceInfo.Idiom);
			
			InitializeComponent();
			// Subscribed after InitializeComponent, so a failure while loading XAML is not
			// reported through these handlers.
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
		}
		
		protected override Window CreateWindow(IActivationState? activationState)
		{
			// The shell is not shown directly; LoadingPage is given the shell instance to switch
			// to later.
			return new Window(new LoadingPage(_loginStorage, _appShell));
		}

		private void CurrentDomain_UnhandledException(object s, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is typed as object and may not derive from Exception, so the event
			// args' own text is logged instead.
			var exception = e.ExceptionObject as Exception;
			var details = exception != null ? exception.ToString() : e.ToString();
			
			_loggerApp.LogError("Unhandled==>>Domain Exception from  {Type} at {Now}:\\r\\n {Str}", s.GetType(), DateTime.Now, details);
		}
		private void TaskScheduler_UnobservedTaskException(object s, UnobservedTaskExceptionEventArgs e)
		{
			_loggerApp.LogError(e.Exception, "Unhandled==>>Task exception from {Type} at {Now}:\\r\\n ", s.GetType(), DateTime.Now);

			// Marking it observed after logging means the runtime treats the exception as handled
			// rather than applying its unobserved-exception policy.
			if (!e.Observed)
			{
				e.SetObserved();
			}
		}
		
		
		protected override void OnStart() { }
		protected override void OnSleep() { }
		protected override void OnResume() { }
	}
}
