// Part of the phone host (stands in for the phone): starts an app the way MAUI does on a phone
// (CreateMauiApp, the application, its window and the window's lifecycle), on the host's UI
// thread and with the Essentials stand-ins. Tests start the app in-process through this class.
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace PhoneHost;

public sealed class Phone : IDisposable
{
    readonly List<string> errors = new();

    Phone(UiThread ui, Essentials essentials)
    {
        Ui = ui;
        Essentials = essentials;
        commands = new Commands(this);
    }

    /// <summary>The phone started last (one app per process, as MAUI's statics allow).</summary>
    public static Phone Current { get; private set; }

    public UiThread Ui { get; }

    public Essentials Essentials { get; }

    public MauiApp MauiApp { get; private set; }

    public Application Application { get; private set; }

    public Window Window { get; private set; }

    /// <summary>Quiet time after a command before the screen is read.</summary>
    public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(300);

    /// <summary>Longest wait for the app to settle after a command.</summary>
    public TimeSpan MaxSettle { get; set; } = TimeSpan.FromSeconds(20);

    /// <summary>The element the last <c>type</c> focused (the next touch elsewhere unfocuses it).</summary>
    internal VisualElement Focused { get; set; }

    public bool IsSleeping { get; private set; }

    /// <summary>Exceptions that reached the UI thread (async void, timers, posted work), as text.</summary>
    public IReadOnlyList<string> Errors
    {
        get { lock (errors) return errors.ToList(); }
    }

    /// <summary>Raised for each exception that reached the UI thread.</summary>
    public event Action<Exception> Error;

    /// <summary>
    /// Installs the stand-ins in <paramref name="dataDir"/>, starts the UI thread, calls
    /// <paramref name="createMauiApp"/> on it (MauiProgram.CreateMauiApp), creates the
    /// application and its window, and waits for the first screen to settle.
    /// An exception of the app's startup is thrown (with the app's stack).
    /// </summary>
    public static Phone Start(Func<MauiApp> createMauiApp, string dataDir, PhoneOptions options = null)
    {
        Patches.Apply();
        Dialogs.Clear();
        // Popups a previous phone of this process left open.
        foreach (var popup in PopupExtensions.ShownPopups.ToList())
            popup.Close();
        var essentials = Essentials.Install(dataDir, options);
        var culture = new System.Globalization.CultureInfo(essentials.Options.Culture);
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
        HttpActivity.Start();
        var ui = new UiThread();
        var phone = new Phone(ui, essentials);
        Current = phone;
        ui.UnhandledException += phone.OnError;
        DispatcherProvider.SetCurrent(ui.Dispatcher);
        Essentials.SetMainThread(() => ui.IsCurrent, ui.Post);
        essentials.Connectivity.Raise = ui.Post;
        var timers = Timer.ActiveCount;

        ui.Invoke(() =>
        {
            phone.MauiApp = createMauiApp();
            var services = phone.MauiApp.Services;
            // As MAUI does on Android: the application, then a window in its own service scope,
            // each with a (platform-less) handler that carries its MauiContext.
            var app = services.GetService(typeof(IApplication)) as IApplication
                ?? throw new InvalidOperationException("The MauiApp has no IApplication (UseMauiApp<App>() missing?).");
            phone.Application = app as Application;
            app.Handler = new HostHandler(new MauiContext(services));
            var scope = services.CreateScope();
            var windowContext = new MauiContext(scope.ServiceProvider);
            foreach (var init in scope.ServiceProvider.GetServices<IMauiInitializeScopedService>())
                init.Initialize(scope.ServiceProvider);
            var window = app.CreateWindow(new ActivationState(windowContext));
            phone.Window = window as Window;
            window.Handler = new HostHandler(windowContext);
            phone.WatchWindow();
            // What Android does when the activity starts: OnPostCreate, then OnResume.
            window.Created();
            window.Activated();
        });
        phone.WaitIdle(timers);
        return phone;
    }

    Shell watchedShell;

    void WatchWindow()
    {
        if (Window == null)
            return;
        Window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                WatchShell();
        };
        WatchShell();
    }

    // A shell's handler makes the page of the current ShellContent when it shows it; no handler
    // runs here, so the host does it (on the UI thread, after the change, as the platform would).
    void WatchShell()
    {
        if (Window.Page is not Shell shell || shell == watchedShell)
            return;
        watchedShell = shell;
        shell.Navigated += (_, _) => Ui.Post(() => RealizeShell(shell));
        shell.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Shell.CurrentItem))
                Ui.Post(() => RealizeShell(shell));
        };
        Ui.Post(() => RealizeShell(shell));
    }

    void RealizeShell(Shell shell)
    {
        if (Window.Page != shell)
            return;
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && content.Page == null)
            content.GetOrCreateContent();
    }

    void OnError(Exception e)
    {
        lock (errors)
            errors.Add(e.ToString());
        Error?.Invoke(e);
    }

    internal void ReportError(Exception e) => OnError(e);

    /// <summary>
    /// Waits until the UI thread is quiet (see <see cref="Settle"/>); given the Timer.ActiveCount
    /// from before a command, also for the short delays (Task.Delay) that the command started.
    /// </summary>
    public bool WaitIdle(long? timerBaseline = null) => Ui.Drain(Settle, MaxSettle, timerBaseline, TimerGrace);

    /// <summary>Longest wait for timers (Task.Delay) a command started.</summary>
    public TimeSpan TimerGrace { get; set; } = TimeSpan.FromSeconds(3);

    /// <summary>The page on the screen: the top modal page, else the shell's or navigation page's current page.</summary>
    public Page CurrentPage => Ui.Invoke(() => CurrentPageOf(Window));

    internal static Page CurrentPageOf(Window window)
    {
        if (window == null)
            return null;
        var modal = window.Navigation.ModalStack.LastOrDefault();
        var page = modal ?? window.Page;
        return Visible(page);
    }

    internal static Page Visible(Page page)
    {
        while (true)
        {
            switch (page)
            {
                case Shell shell when shell.CurrentPage != null:
                    return shell.CurrentPage;
                case NavigationPage nav when nav.CurrentPage != null && nav.CurrentPage != page:
                    page = nav.CurrentPage;
                    continue;
                case FlyoutPage flyout when flyout.Detail != null:
                    if (flyout.IsPresented && flyout.Flyout != null)
                        return flyout.Flyout;
                    page = flyout.Detail;
                    continue;
                case TabbedPage tabs when tabs.CurrentPage != null:
                    page = tabs.CurrentPage;
                    continue;
                default:
                    return page;
            }
        }
    }

    /// <summary>The popups shown (CommunityToolkit stand-in), the last one on top.</summary>
    public IReadOnlyList<Popup> Popups => PopupExtensions.ShownPopups.ToList();

    /// <summary>What the OS does when the user leaves the app: the window is deactivated, then stopped (App.OnSleep).</summary>
    public void Sleep()
    {
        if (IsSleeping)
            return;
        Ui.Invoke(() =>
        {
            IWindow w = Window;
            w.Deactivated();
            w.Stopped();
        });
        IsSleeping = true;
    }

    /// <summary>What the OS does when the user comes back: the window is resumed (App.OnResume), then activated.</summary>
    public void Resume()
    {
        if (!IsSleeping)
            return;
        Ui.Invoke(() =>
        {
            IWindow w = Window;
            w.Resumed();
            w.Activated();
        });
        IsSleeping = false;
    }

    /// <summary>The screen as text (see <see cref="Screen"/>).</summary>
    public string ScreenText() => Ui.Invoke(() => new Screen(this).Render());

    /// <summary>Runs one command line (see <see cref="Commands"/>), waits for the app to settle and returns what the command said.</summary>
    public string Run(string commandLine) => commands.Execute(commandLine);

    readonly Commands commands;

    /// <summary>The messenger message that a notification tap sends (MainActivity.ProcessIntentWithId).</summary>
    public static string PushMessageType { get; set; } = "Velveno.Hunter.Models.PushNotification";

    /// <summary>
    /// The tap on a push notification: what MainActivity.ProcessIntentWithId does (the
    /// "declarationId" preference, then the PushNotification message with idTake). A sleeping
    /// app comes back first, as Android restarts the activity before the new intent.
    /// </summary>
    public void Notify(string declarationId, string idTake)
    {
        var type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(PushMessageType, false))
            .FirstOrDefault(t => t != null)
            ?? throw new InvalidOperationException($"The app has no message type {PushMessageType}.");
        var send = typeof(CommunityToolkit.Mvvm.Messaging.IMessengerExtensions).GetMethods()
            .First(m => m.Name == "Send" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1
                        && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType.IsGenericParameter)
            .MakeGenericMethod(type);
        var wasSleeping = IsSleeping;
        Ui.Invoke(() =>
        {
            if (wasSleeping)
                ((IWindow)Window).Resumed();
            Microsoft.Maui.Storage.Preferences.Set("declarationId", declarationId);
            send.Invoke(null, new[] { CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, Activator.CreateInstance(type, idTake) });
            if (wasSleeping)
                ((IWindow)Window).Activated();
        });
        IsSleeping = false;
    }

    /// <summary>Stops the UI thread and gives back LocalApplicationData (the data folder stays).</summary>
    public void Dispose()
    {
        Ui.Dispose();
        // The network switch is the process's: the next phone starts online.
        Essentials.Connectivity.Set(Microsoft.Maui.Networking.NetworkAccess.Internet);
        Essentials.RestoreEnvironment();
        if (Current == this)
            Current = null;
    }
}

/// <summary>
/// The handler MAUI would get from the platform, reduced to what matters without a screen: the
/// MauiContext (services, dispatcher) that elements find through their parents. It draws nothing.
/// </summary>
sealed class HostHandler : IElementHandler
{
    public HostHandler(IMauiContext context) => MauiContext = context;

    public object PlatformView => null;

    public IElement VirtualView { get; private set; }

    public IMauiContext MauiContext { get; private set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property) { }

    public void Invoke(string command, object args = null) { }

    public void DisconnectHandler() => VirtualView = null;
}
