// Stand-in for the phone: starts the app and prints each page that appears, until stopped.
using PhoneHost;

var done = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
var phone = Phone.Start(page => Console.WriteLine($"{DateTime.Now:HH:mm:ss} page: {page.GetType().Name}"));
phone.DialogShown += (_, dialog) => Console.WriteLine($"{DateTime.Now:HH:mm:ss} dialog: {dialog}");
phone.Loop.UnhandledException += (_, ex) => Console.Error.WriteLine(ex);
Console.WriteLine("The app is running; Ctrl+C stops it.");
done.Wait();
