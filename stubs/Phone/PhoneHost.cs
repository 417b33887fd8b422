// Phone-platform stand-in: starts the app as Android's MAUI host does (application, window, handlers
// with a MauiContext), gives it a landscape display, app data folder, app info and named font sizes,
// lays out the page on show, sends Loaded/Unloaded through MAUI, and answers its alerts.
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Storage;
using System.Collections.Concurrent;
using System.Reflection;

namespace Phone;

public static partial class PhoneHost
{
    static readonly UiThread Ui = new();
    static MauiContext _context;
    static bool _layoutPending;

    /// <summary>The display: 2400 x 1080 px landscape at density 2.625, so 914 x 411 (Screen) in MAUI units.</summary>
    public static DisplayInfo Display { get; } = new(2400, 1080, 2.625, DisplayOrientation.Landscape, DisplayRotation.Rotation90);
    static Rect Full => new(0, 0, Display.Width / Display.Density, Display.Height / Display.Density);
    /// <summary>The app's Application and its one Window, once started.</summary>
    public static Application App { get; private set; }
    public static Window Window { get; private set; }
    /// <summary>The app's data folder (FileSystem.AppDataDirectory).</summary>
    public static string AppDataDirectory { get; private set; }
    /// <summary>Every alert shown, in order.</summary>
    public static List<(string Title, string Message)> Alerts { get; } = new();
    /// <summary>The answers (true: accept) the user gives to the next alerts that have an accept button;
    /// with none queued the user cancels (false). A one-button alert is just closed.</summary>
    public static ConcurrentQueue<bool> Answers { get; } = new();
    /// <summary>Exceptions that escaped work on the UI thread (the app would have crashed).</summary>
    public static List<Exception> Errors { get; } = new();

    static PhoneHost()
    {
        // A phone's eight cores: the app's send loop holds a pool thread for good, and its awaits need others.
        ThreadPool.SetMinThreads(8, 8);
        DispatcherProvider.SetCurrent(Ui);
        Internal(typeof(MainThread), "SetCustomImplementation", () => !Ui.IsDispatchRequired, (Action<Action>)(a => Ui.Dispatch(a)));
        Internal(typeof(DeviceDisplay), "SetCurrent", new Essentials());
        Internal(typeof(FileSystem), "SetCurrent", new Essentials());
        Internal(typeof(AppInfo), "SetCurrent", new Essentials());
        DependencyService.Register<IFontNamedSizeService, Essentials>();
        Popup.OpenPopups.CollectionChanged += (s, e) => RequestLayout();
    }

    /// <summary>Starts the app on the UI thread: its MauiApp, Application and window, with appDataDirectory
    /// (default: $APPDATA_DIR, else a new temp folder) as its data folder; returns once the window is up.</summary>
    public static void Start(Func<MauiApp> createMauiApp, string appDataDirectory = null)
    {
        AppDataDirectory = appDataDirectory ?? Environment.GetEnvironmentVariable("APPDATA_DIR") ?? Directory.CreateTempSubdirectory("app").FullName;
        Directory.CreateDirectory(AppDataDirectory);
        Run(() =>
        {
            Alerts.Clear();
            Answers.Clear();
            Errors.Clear();
            Popup.OpenPopups.Clear();
            var mauiApp = createMauiApp();
            _context = new MauiContext(new Services(mauiApp.Services));
            App = (Application)_context.Services.GetRequiredService<IApplication>();
            App.Handler = new ElementStandIn(_context);
            App.PageAppearing += (s, page) =>
            {
                Attach(page);
                RequestLayout();
            };
            Window = (Window)((IApplication)App).CreateWindow(new ActivationState(_context));
            Window.Handler = new ElementStandIn(_context);
            Window.Page.Handler = new ViewStandIn(_context);
            if (Window.Page is Shell shell)
            {
                // Shell's platform view creates the page of the content it shows.
                void ShowContent() => ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
                ShowContent();
                shell.Navigated += (s, e) => ShowContent();
            }
            IWindow window = Window;
            window.FrameChanged(Full);
            window.Created();
            window.Activated();
            window.Resumed();
        });
    }

    /// <summary>Runs work on the UI thread and waits for it.</summary>
    public static void Run(Action work) => Ui.Run(work);
    public static T Run<T>(Func<T> work) => Ui.Run(work);

    /// <summary>Waits until condition (tested on the UI thread) holds; TimeoutException after timeoutMs.</summary>
    public static void WaitUntil(Func<bool> condition, int timeoutMs = 5000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!Run(condition))
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("condition not met" + string.Concat(Errors.Select(e => "\n" + e)));
            Thread.Sleep(20);
        }
    }

    /// <summary>The page on top of Shell's navigation stack.</summary>
    public static Page CurrentPage => Run(() => Shell.Current?.CurrentPage ?? Window?.Page);

    /// <summary>What the user sees on top: the last open popup, else the current page.</summary>
    public static Element Screen => Run(() => (Element)Popup.OpenPopups.LastOrDefault() ?? CurrentPage);

    /// <summary>The element named name (x:Name) in scope (default: Screen), also inside its user controls.</summary>
    public static T Find<T>(string name, Element scope = null) where T : Element => Run(() =>
    {
        scope ??= Screen;
        return (T)(scope.FindByName(name) ?? Descendants(scope).Select(e => e.FindByName(name)).FirstOrDefault(e => e != null)
            ?? throw new KeyNotFoundException($"no {name} on {scope}"));
    });

    internal static void Fault(Exception e)
    {
        lock (Errors) Errors.Add(e);
        Console.Error.WriteLine("UI thread: " + e);
    }

    static IEnumerable<Element> Descendants(Element e) =>
        ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));

    // Gives each view under root that has none its platform view (a handler), as the platform does
    // for a page it shows (at once, so that an alert from its OnAppearing is shown) or a view added.
    static void Attach(Element root)
    {
        foreach (var view in Descendants(root).Prepend(root).OfType<IView>().Where(v => v.Handler == null))
            view.Handler = new ViewStandIn(_context);
    }

    /// <summary>Like the platform's layout pass: on the next turn of the UI thread, lays the current page
    /// out to the display and each open popup to its Size (unset: the display).</summary>
    static void RequestLayout()
    {
        if (_layoutPending) return;
        _layoutPending = true;
        Ui.Dispatch(() =>
        {
            _layoutPending = false;
            if (CurrentPage is { } page) Lay(page, Full);
            foreach (var popup in Popup.OpenPopups.ToList())
                if (popup.Content is { } content)
                {
                    var size = popup.Size.IsZero ? Full.Size : popup.Size;
                    Lay(content, new Rect(0, 0, Math.Min(size.Width, Full.Width), Math.Min(size.Height, Full.Height)));
                }
        });
    }

    static void Lay(VisualElement root, Rect bounds)
    {
        Attach(root);
        ((IView)root).Measure(bounds.Width, bounds.Height);
        ((IView)root).Arrange(bounds);
    }

    static void Internal(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    static Task<bool> Alert(Page page, AlertArguments alert)
    {
        Alerts.Add((alert.Title, alert.Message));
        var answer = new TaskCompletionSource<bool>();
        bool accept = alert.Accept != null && Answers.TryDequeue(out var yes) && yes;
        Ui.Dispatch(() => answer.SetResult(accept));
        return answer.Task;
    }

    /// <summary>The app's services, plus the phone's answer to DisplayAlert (MAUI's keyed hook for it).</summary>
    sealed class Services(IServiceProvider app) : IKeyedServiceProvider
    {
        public object GetService(Type type) => app.GetService(type);
        public object GetKeyedService(Type type, object key) => "Microsoft.Maui.Controls.DisplayAlert".Equals(key)
            ? new Func<Page, AlertArguments, Task<bool>>(Alert) : ((IKeyedServiceProvider)app).GetKeyedService(type, key);
        public object GetRequiredKeyedService(Type type, object key) =>
            GetKeyedService(type, key) ?? throw new InvalidOperationException($"no service {type} for {key}");
    }

    /// <summary>Handler of the application and the window: no platform object, only the MauiContext.</summary>
    sealed class ElementStandIn : ElementHandler<IElement, object>
    {
        public ElementStandIn(IMauiContext context) : base(new PropertyMapper<IElement>()) => SetMauiContext(context);
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>Handler of a view: measures and arranges its children as a platform layout does, and asks
    /// for a new layout pass on any command (InvalidateMeasure, a layout's Add/Remove/Clear ...).</summary>
    sealed class ViewStandIn : ViewHandler<IView, object>
    {
        public ViewStandIn(IMauiContext context) : base(new PropertyMapper<IView>(), new Commands()) => SetMauiContext(context);

        sealed class Commands : CommandMapper
        {
            public override Action<IElementHandler, IElement, object> GetCommand(string key) => (handler, view, args) => RequestLayout();
        }

        protected override object CreatePlatformView() => new();

        public override Size GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            var view = VirtualView;
            var size = view is ICrossPlatformLayout layout ? layout.CrossPlatformMeasure(widthConstraint, heightConstraint) : Size.Zero;
            return new Size(Fit(view.Width, size.Width, view.MinimumWidth, view.MaximumWidth, widthConstraint),
                Fit(view.Height, size.Height, view.MinimumHeight, view.MaximumHeight, heightConstraint));
        }

        // As MAUI's platforms resolve a length: the explicit request (unset: NaN) else the measured one,
        // within the minimum, maximum and constraint.
        static double Fit(double request, double measured, double min, double max, double constraint)
        {
            var length = double.IsNaN(request) ? measured : request;
            if (max < length) length = max;
            if (min > length) length = min;
            return Math.Min(length, constraint);
        }

        public override void PlatformArrange(Rect frame)
        {
            if (VirtualView is ICrossPlatformLayout layout)
                layout.CrossPlatformArrange(new Rect(0, 0, frame.Width, frame.Height));
        }
    }
}
