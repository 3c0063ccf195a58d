// Stand-in for the phone's part in starting the app (MauiApplication and MauiAppCompatActivity on
// Android): the window, its handler, its lifecycle, and the Shell pages that the platform renderer
// would create. No screen is drawn.
using System.Reflection;
using DordeVik;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace PhoneHost;

public sealed class Phone
{
    readonly List<Page> _appeared = new();
    IMauiContext _context = null!;

    Phone(MainLoop loop) => Loop = loop;

    public MainLoop Loop { get; }
    public MauiApp MauiApp { get; private set; } = null!;
    public Microsoft.Maui.Controls.Application App { get; private set; } = null!;
    public Window Window { get; private set; } = null!;
    public MainActivity Activity { get; private set; } = null!;

    /// <summary>
    /// Each page that has appeared, in order.
    /// </summary>
    public IReadOnlyList<Page> AppearedPages
    {
        get { lock (_appeared) return _appeared.ToList(); }
    }

    public event EventHandler<Page>? PageAppeared;

    /// <summary>
    /// The locations that the shell was sent to, in order.
    /// </summary>
    public List<string> Navigations { get; } = new();

    /// <summary>
    /// The alerts and action sheets shown, as "title: message".
    /// </summary>
    public List<string> Dialogs { get; } = new();

    /// <summary>
    /// What the user answers to an alert (title, message): its accept button by default.
    /// </summary>
    public Func<string, string, bool> AnswerAlert { get; set; } = (_, _) => true;

    /// <summary>
    /// The button the user taps in an action sheet (title, buttons): its cancel button by default.
    /// </summary>
    public Func<string, string[], string?> AnswerActionSheet { get; set; } = (_, _) => null;

    Task<bool> ShowAlert(Page page, AlertArguments args)
    {
        Record($"{args.Title}: {args.Message}");
        var answer = args.Cancel == null || AnswerAlert(args.Title, args.Message);
        args.SetResult(answer);
        return Task.FromResult(answer);
    }

    Task<string> ShowActionSheet(Page page, ActionSheetArguments args)
    {
        Record($"{args.Title}: {string.Join(", ", args.Buttons)}");
        var answer = AnswerActionSheet(args.Title, args.Buttons.ToArray()) ?? args.Cancel;
        args.SetResult(answer);
        return Task.FromResult(answer);
    }

    public event EventHandler<string>? DialogShown;

    void Record(string dialog)
    {
        lock (Dialogs) Dialogs.Add(dialog);
        DialogShown?.Invoke(this, dialog);
    }

    /// <summary>
    /// Starts the app as the phone does: the device, the main thread, MauiProgram, the window and
    /// the activity.
    /// </summary>
    public static Phone Start(Action<Page>? onPageAppeared = null)
    {
        var loop = new MainLoop();
        loop.Install();
        Android.Device.Install(typeof(App).Assembly);
        var phone = new Phone(loop);
        if (onPageAppeared != null) phone.PageAppeared += (_, page) => onPageAppeared(page);
        loop.Invoke(phone.Boot);
        return phone;
    }

    void Boot()
    {
        DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new FontNamedSizes());
        MauiApp = MauiProgram.CreateMauiApp();
        App = (Microsoft.Maui.Controls.Application)MauiApp.Services.GetRequiredService<IApplication>();
        App.PageAppearing += (_, page) => OnAppeared(page);

        _context = new MauiContext(new PhoneServices(MauiApp.Services, this));
        App.Handler = new ElementHandler(_context);
        Window = (Window)((IApplication)App).CreateWindow(new ActivationState(_context));
        Window.Handler = new ElementHandler(_context);
        Window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page)) OnPageSet(Window.Page);
        };
        // A page's text inputs get their handlers as soon as it joins the window, before it appears.
        Window.DescendantAdded += (_, e) =>
        {
            if (e.Element is InputView { Handler: null } input) input.Handler = new ViewHandler(_context);
        };
        OnPageSet(Window.Page);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();

        Activity = new MainActivity();
        Activity.Create();
    }

    void OnAppeared(Page page)
    {
        SubscribeDialogs();
        // The renderer gives a page shown on screen its handler; Shell keeps none here, since its
        // navigation would then wait for a renderer.
        if (page is not Shell && page.Handler == null) page.Handler = new ViewHandler(_context);
        lock (_appeared) _appeared.Add(page);
        PageAppeared?.Invoke(this, page);
    }

    void OnPageSet(Page? page)
    {
        if (page is Shell shell)
        {
            // The renderer enables the shell on screen, so its own alerts can be shown.
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)!
                .SetValue(shell, true);
            shell.Navigated -= Shell_Navigated;
            shell.Navigated += Shell_Navigated;
            shell.Navigating -= Shell_Navigating;
            shell.Navigating += Shell_Navigating;
            Loop.Dispatch(() => CreateShellContent(shell));
        }
    }

    /// <summary>
    /// What the platform's window handler does: it subscribes the window's alert manager to the
    /// phone's dialogs, again whenever a page appears, since MAUI drops it when the window's page changes.
    /// </summary>
    void SubscribeDialogs()
    {
        if (Window?.Handler == null) return;
        var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Window)!;
        var subscription = alertManager.GetType().GetField("_subscription", BindingFlags.NonPublic | BindingFlags.Instance)!;
        if (subscription.GetValue(alertManager) == null)
        {
            alertManager.GetType().GetMethod("Subscribe")!.Invoke(alertManager, null);
        }
    }

    void Shell_Navigated(object? sender, ShellNavigatedEventArgs e) => CreateShellContent((Shell)sender!);

    /// <summary>
    /// Shell tells that it navigated only once the new section's page has appeared, so the page is
    /// created as soon as the section is switched, as the renderer does.
    /// </summary>
    void Shell_Navigating(object? sender, ShellNavigatingEventArgs e)
    {
        lock (Navigations) Navigations.Add(e.Target?.Location.OriginalString ?? "");
        Loop.Dispatch(() => CreateShellContent((Shell)sender!));
    }

    /// <summary>
    /// What the platform renderer does when Shell shows a section: it creates its content page.
    /// </summary>
    static void CreateShellContent(Shell shell)
    {
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
        {
            content.GetOrCreateContent();
        }
    }

    /// <summary>
    /// Waits until the page of the given type has appeared, or throws after the timeout.
    /// </summary>
    public T WaitFor<T>(TimeSpan? timeout = null) where T : Page
    {
        var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
        while (DateTime.UtcNow < end)
        {
            if (AppearedPages.OfType<T>().LastOrDefault() is { } page) return page;
            Thread.Sleep(20);
        }
        throw new TimeoutException($"{typeof(T).Name} did not appear; appeared: " +
                                   string.Join(", ", AppearedPages.Select(z => z.GetType().Name)));
    }

    /// <summary>
    /// The app's services, with the phone's alert and action sheet dialogs that MAUI looks up by key.
    /// </summary>
    sealed class PhoneServices(IServiceProvider services, Phone phone) : IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>(phone.ShowAlert),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>(phone.ShowActionSheet),
            _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} {serviceKey}");
    }

    /// <summary>
    /// The handler of a page on screen: with no screen here it draws nothing.
    /// </summary>
    sealed class ViewHandler(IMauiContext context) : IViewHandler
    {
        public object? PlatformView { get; } = new();
        public object? ContainerView => null;
        public bool HasContainer { get; set; }
        public IView? VirtualView { get; private set; }
        public IMauiContext? MauiContext { get; private set; } = context;
        IElement? IElementHandler.VirtualView => VirtualView;

        public Size GetDesiredSize(double widthConstraint, double heightConstraint) => new(widthConstraint, heightConstraint);
        public void PlatformArrange(Rect frame) { }
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = (IView)view;
        public void UpdateValue(string property) { }
        /// <summary>
        /// A focus request moves the focus to the view; there is no keyboard to show.
        /// </summary>
        public void Invoke(string command, object? args = null)
        {
            if (command == nameof(IView.Focus) && args is FocusRequest request && VirtualView != null)
            {
                VirtualView.IsFocused = true;
                request.TrySetResult(true);
            }
            else if (command == nameof(IView.Unfocus) && VirtualView != null)
            {
                VirtualView.IsFocused = false;
            }
        }

        public void DisconnectHandler() { }
    }

    /// <summary>
    /// The font sizes that Android gives the named sizes, in device-independent units.
    /// </summary>
#pragma warning disable CS0612, CS0618
    sealed class FontNamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14
        };
    }
#pragma warning restore CS0612, CS0618

    /// <summary>
    /// The handler of the app and of its window, which on the phone joins them to the platform: here
    /// it only carries the MAUI context through which Shell creates its pages from the services.
    /// </summary>
    sealed class ElementHandler(IMauiContext context) : IWindowHandler
    {
        public object PlatformView { get; } = new();
        public IElement? VirtualView { get; private set; }
        public IMauiContext? MauiContext { get; private set; } = context;
        IWindow IWindowHandler.VirtualView => (IWindow)VirtualView!;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() { }
    }
}
