// Part of the phone host (stands in for the phone): what the phone's OS gives MAUI Essentials.
// On plain net10.0 every Essentials API throws NotImplementedInReferenceAssemblyException; the
// hooks that replace them are internal (Preferences.SetDefault, FileSystem.SetCurrent, ...), so
// Install calls them by reflection. State is kept in a data folder, so a second start finds it.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PhoneHost;

public sealed class PhoneOptions
{
    /// <summary>AppInfo.VersionString and VersionTracking.CurrentVersion.</summary>
    public string AppVersion { get; set; } = "1.26.12";

    /// <summary>AppInfo.BuildString and VersionTracking.CurrentBuild.</summary>
    public string AppBuild { get; set; } = "126120";

    public string AppName { get; set; } = "Velveno Hunter";

    public string PackageName { get; set; } = "com.velveno.hunter";

    /// <summary>Folders holding the app package files (appsettings.json); searched before the defaults.</summary>
    public List<string> PackageDirs { get; } = new();

    /// <summary>The phone's language and region (CurrentCulture / CurrentUICulture).</summary>
    public string Culture { get; set; } = "fr-FR";

    /// <summary>Points LocalApplicationData (XDG_DATA_HOME) into the data folder.</summary>
    public bool RedirectLocalApplicationData { get; set; } = true;
}

/// <summary>The Essentials stand-ins of one phone. <see cref="Install"/> puts them in place.</summary>
public sealed class Essentials
{
    Essentials(string dataDir, PhoneOptions options)
    {
        DataDir = dataDir;
        Options = options;
        Preferences = new FilePreferences(Path.Combine(dataDir, "preferences"));
        SecureStorage = new FileSecureStorage(Path.Combine(dataDir, "securestorage.json"));
        FileSystem = new PhoneFileSystem(dataDir, options.PackageDirs);
        Connectivity = new PhoneConnectivity();
        DeviceInfo = new PhoneDeviceInfo();
        AppInfo = new PhoneAppInfo(this);
        VersionTracking = new PhoneVersionTracking(Preferences, options.AppVersion, options.AppBuild);
        Browser = new PhoneBrowser(this);
        Launcher = new PhoneLauncher(this);
        Share = new PhoneShare(this);
        Geolocation = new PhoneGeolocation();
        DeviceDisplay = new PhoneDeviceDisplay();
    }

    /// <summary>The stand-ins installed last (tests and commands reach them here).</summary>
    public static Essentials Current { get; private set; }

    public string DataDir { get; }

    public PhoneOptions Options { get; }

    public FilePreferences Preferences { get; }

    public FileSecureStorage SecureStorage { get; }

    public PhoneFileSystem FileSystem { get; }

    public PhoneConnectivity Connectivity { get; }

    public PhoneDeviceInfo DeviceInfo { get; }

    public PhoneAppInfo AppInfo { get; }

    public PhoneVersionTracking VersionTracking { get; }

    public PhoneBrowser Browser { get; }

    public PhoneLauncher Launcher { get; }

    public PhoneShare Share { get; }

    public PhoneGeolocation Geolocation { get; }

    public PhoneDeviceDisplay DeviceDisplay { get; }

    /// <summary>What the phone showed outside the app (browser, share sheet, settings), in order.</summary>
    public List<string> Notes { get; } = new();

    /// <summary>Raised for each note (the console prints it).</summary>
    public event Action<string> Noted;

    internal void Note(string text)
    {
        lock (Notes)
            Notes.Add(text);
        Noted?.Invoke(text);
    }

    /// <summary>
    /// Installs the stand-ins with their state in <paramref name="dataDir"/> (created if needed).
    /// Call it before MauiProgram.CreateMauiApp(). Also points LocalApplicationData there.
    /// </summary>
    public static Essentials Install(string dataDir, PhoneOptions options = null)
    {
        options ??= new PhoneOptions();
        dataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(dataDir);
        var previous = new Dictionary<string, string>
        {
            ["XDG_DATA_HOME"] = Environment.GetEnvironmentVariable("XDG_DATA_HOME"),
            ["XDG_CONFIG_HOME"] = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"),
        };
        if (options.RedirectLocalApplicationData)
        {
            // Environment.SpecialFolder.LocalApplicationData / ApplicationData on Linux.
            var local = Directory.CreateDirectory(Path.Combine(dataDir, "local")).FullName;
            var config = Directory.CreateDirectory(Path.Combine(dataDir, "config")).FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", local);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }

        var e = new Essentials(dataDir, options);
        e.previousEnvironment = previous;
        Hook(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault", e.Preferences);
        Hook(typeof(Microsoft.Maui.Storage.SecureStorage), "SetDefault", e.SecureStorage);
        Hook(typeof(Microsoft.Maui.Storage.FileSystem), "SetCurrent", e.FileSystem);
        Hook(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", e.Connectivity);
        Hook(typeof(Microsoft.Maui.Devices.DeviceInfo), "SetCurrent", e.DeviceInfo);
        Hook(typeof(Microsoft.Maui.Devices.DeviceDisplay), "SetCurrent", e.DeviceDisplay);
        Hook(typeof(Microsoft.Maui.ApplicationModel.AppInfo), "SetCurrent", e.AppInfo);
        Hook(typeof(Microsoft.Maui.ApplicationModel.VersionTracking), "SetDefault", e.VersionTracking);
        Hook(typeof(Microsoft.Maui.ApplicationModel.Browser), "SetDefault", e.Browser);
        Hook(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", e.Launcher);
        Hook(typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Share), "SetDefault", e.Share);
        Hook(typeof(Microsoft.Maui.Devices.Sensors.Geolocation), "SetDefault", e.Geolocation);
        Microsoft.Maui.Controls.DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(new PhoneFontNamedSizes());
        Current = e;
        return e;
    }

    Dictionary<string, string> previousEnvironment;

    /// <summary>Gives LocalApplicationData back its place from before <see cref="Install"/>.</summary>
    public void RestoreEnvironment()
    {
        if (previousEnvironment == null || !Options.RedirectLocalApplicationData)
            return;
        foreach (var kv in previousEnvironment)
            Environment.SetEnvironmentVariable(kv.Key, kv.Value);
    }

    /// <summary>MainThread.SetCustomImplementation (internal): the phone's main thread.</summary>
    public static void SetMainThread(Func<bool> isMainThread, Action<Action> beginInvoke)
    {
        var m = typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
            ?? throw new MissingMethodException("MainThread.SetCustomImplementation");
        m.Invoke(null, new object[] { isMainThread, beginInvoke });
    }

    static void Hook(Type type, string method, object implementation)
    {
        var m = type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMethodException(type.FullName, method);
        m.Invoke(null, new[] { implementation });
    }
}

/// <summary>Preferences as JSON files (one per sharedName) in the data folder.</summary>
public sealed class FilePreferences : IPreferences
{
    readonly string folder;
    readonly object gate = new();
    readonly Dictionary<string, Dictionary<string, string>> stores = new();

    public FilePreferences(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
    }

    string FileOf(string sharedName) =>
        Path.Combine(folder, string.IsNullOrEmpty(sharedName) ? "default.json" : Sanitize(sharedName) + ".json");

    static string Sanitize(string name) => string.Concat(name.Select(c => char.IsLetterOrDigit(c) || c is '.' or '-' or '_' ? c : '_'));

    Dictionary<string, string> Store(string sharedName)
    {
        var key = sharedName ?? "";
        if (!stores.TryGetValue(key, out var store))
        {
            var file = FileOf(sharedName);
            store = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new()
                : new();
            stores[key] = store;
        }
        return store;
    }

    void Save(string sharedName)
    {
        var file = FileOf(sharedName);
        var tmp = file + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(Store(sharedName), new JsonSerializerOptions { WriteIndented = true }));
        File.Move(tmp, file, true);
    }

    public bool ContainsKey(string key, string sharedName = null)
    {
        lock (gate)
            return Store(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string sharedName = null)
    {
        lock (gate)
        {
            if (Store(sharedName).Remove(key))
                Save(sharedName);
        }
    }

    public void Clear(string sharedName = null)
    {
        lock (gate)
        {
            Store(sharedName).Clear();
            Save(sharedName);
        }
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        CheckType(typeof(T));
        lock (gate)
        {
            if (value is null)
                Store(sharedName).Remove(key);
            else
                Store(sharedName)[key] = Format(value);
            Save(sharedName);
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        CheckType(typeof(T));
        lock (gate)
        {
            if (!Store(sharedName).TryGetValue(key, out var text))
                return defaultValue;
            try
            {
                return (T)Parse(text, typeof(T));
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
    }

    // The types MAUI's Preferences accept.
    static void CheckType(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t != typeof(string) && t != typeof(int) && t != typeof(bool) && t != typeof(long) && t != typeof(double)
            && t != typeof(float) && t != typeof(DateTime) && t != typeof(DateTimeOffset))
            throw new NotSupportedException($"Value type is not supported: {t}");
    }

    static string Format(object value) => value switch
    {
        DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
        DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    };

    static object Parse(string text, Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t == typeof(string)) return text;
        if (t == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (t == typeof(bool)) return bool.Parse(text);
        if (t == typeof(long)) return long.Parse(text, CultureInfo.InvariantCulture);
        if (t == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
        if (t == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
        if (t == typeof(DateTime)) return DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
        if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
        throw new NotSupportedException(t.ToString());
    }
}

/// <summary>Secure storage as a JSON file in the data folder (nothing is encrypted: it is a stand-in).</summary>
public sealed class FileSecureStorage : ISecureStorage
{
    readonly string file;
    readonly object gate = new();
    Dictionary<string, string> values;

    public FileSecureStorage(string file) => this.file = file;

    Dictionary<string, string> Values => values ??= File.Exists(file)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new()
        : new();

    void Save()
    {
        File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        File.Move(file + ".tmp", file, true);
    }

    public Task<string> GetAsync(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentNullException(nameof(key));
        lock (gate)
            return Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
    }

    public Task SetAsync(string key, string value)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentNullException(nameof(key));
        if (value == null)
            throw new ArgumentNullException(nameof(value));
        lock (gate)
        {
            Values[key] = value;
            Save();
        }
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (gate)
        {
            var removed = Values.Remove(key);
            if (removed)
                Save();
            return removed;
        }
    }

    public void RemoveAll()
    {
        lock (gate)
        {
            Values.Clear();
            Save();
        }
    }
}

/// <summary>App data and cache folders in the data folder; package files from the app's Resources/Raw.</summary>
public sealed class PhoneFileSystem : IFileSystem
{
    readonly List<string> packageDirs;

    public PhoneFileSystem(string dataDir, IEnumerable<string> packageDirs)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "appdata")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
        this.packageDirs = packageDirs.Concat(DefaultPackageDirs()).Where(Directory.Exists).Distinct().ToList();
    }

    public string CacheDirectory { get; }

    public string AppDataDirectory { get; }

    public IReadOnlyList<string> PackageDirs => packageDirs;

    static IEnumerable<string> DefaultPackageDirs()
    {
        var baseDir = AppContext.BaseDirectory;
        yield return Path.Combine(baseDir, "Raw");
        yield return Path.Combine(baseDir, "Resources", "Raw");
        foreach (var start in new[] { baseDir, Environment.CurrentDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var raw = Path.Combine(dir.FullName, "002_VelvenoHunter", "src", "Resources", "Raw");
                if (Directory.Exists(raw))
                {
                    yield return raw;
                    break;
                }
            }
    }

    string Find(string filename)
    {
        if (string.IsNullOrWhiteSpace(filename))
            throw new ArgumentNullException(nameof(filename));
        var relative = filename.Replace('\\', '/').TrimStart('/');
        return packageDirs.Select(d => Path.Combine(d, relative)).FirstOrDefault(File.Exists);
    }

    public Task<Stream> OpenAppPackageFileAsync(string filename)
    {
        var path = Find(filename) ?? throw new FileNotFoundException(
            $"The app package file was not found (looked in {string.Join(", ", packageDirs)}).", filename);
        return Task.FromResult<Stream>(File.OpenRead(path));
    }

    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(Find(filename) != null);
}

/// <summary>Network access that the <c>offline</c>/<c>online</c> commands switch.</summary>
public sealed class PhoneConnectivity : IConnectivity
{
    NetworkAccess access = NetworkAccess.Internet;

    /// <summary>How ConnectivityChanged is raised (the phone host raises it on the UI thread).</summary>
    public Action<Action> Raise { get; set; } = a => a();

    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        access == NetworkAccess.Internet ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();

    public NetworkAccess NetworkAccess => access;

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    public void Set(NetworkAccess value)
    {
        if (access == value)
            return;
        access = value;
        var args = new ConnectivityChangedEventArgs(value, ConnectionProfiles.ToList());
        Raise(() => ConnectivityChanged?.Invoke(this, args));
    }
}

/// <summary>An Android phone.</summary>
public sealed class PhoneDeviceInfo : IDeviceInfo
{
    /// <summary>
    /// Every property returns a fixed value, whatever machine runs the host, where MAUI reads them
    /// from the device the app runs on.
    /// </summary>
    public string Model => "Pixel 7";
    public string Manufacturer => "Google";
    public string Name => "Pixel 7";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

public sealed class PhoneDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }

    /// <summary>
    /// The display never changes: one fixed 1080 by 2400 portrait screen at density 2.625 and 60
    /// Hz, where MAUI reports the real screen.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

    /// <summary>
    /// Handlers are dropped and never called, unlike MAUI, which raises this event when the
    /// screen's size, rotation or orientation changes.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}

public sealed class PhoneAppInfo : IAppInfo
{
    readonly Essentials phone;

    internal PhoneAppInfo(Essentials phone) => this.phone = phone;

    public string PackageName => phone.Options.PackageName;
    public string Name => phone.Options.AppName;
    public string VersionString => phone.Options.AppVersion;
    public Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(0, 0);
    public string BuildString => phone.Options.AppBuild;
    /// <summary>
    /// The theme is always Light here, where MAUI reports the theme the system is set to.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI() => phone.Note($"settings: the app's system settings page ({PackageName}) opened");
}

/// <summary>Version history kept in the preferences, as MAUI does.</summary>
public sealed class PhoneVersionTracking : IVersionTracking
{
    const string SharedName = "versiontracking";
    readonly IPreferences preferences;
    List<string> versions;
    List<string> builds;
    bool tracked;

    public PhoneVersionTracking(IPreferences preferences, string version, string build)
    {
        this.preferences = preferences;
        CurrentVersion = version;
        CurrentBuild = build;
    }

    public bool IsFirstLaunchEver { get; private set; }
    public bool IsFirstLaunchForCurrentVersion { get; private set; }
    public bool IsFirstLaunchForCurrentBuild { get; private set; }
    public string CurrentVersion { get; }
    public string CurrentBuild { get; }
    public string PreviousVersion => Previous(Versions, CurrentVersion);
    public string PreviousBuild => Previous(Builds, CurrentBuild);
    public string FirstInstalledVersion => Versions.FirstOrDefault();
    public string FirstInstalledBuild => Builds.FirstOrDefault();
    public IReadOnlyList<string> VersionHistory => Versions;
    public IReadOnlyList<string> BuildHistory => Builds;

    List<string> Versions { get { Track(); return versions; } }

    List<string> Builds { get { Track(); return builds; } }

    static string Previous(List<string> list, string current)
    {
        var i = list.IndexOf(current);
        return i > 0 ? list[i - 1] : null;
    }

    public void Track()
    {
        if (tracked)
            return;
        tracked = true;
        versions = Read("versions");
        builds = Read("builds");
        IsFirstLaunchEver = versions.Count == 0 && builds.Count == 0;
        IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
        IsFirstLaunchForCurrentBuild = !builds.Contains(CurrentBuild);
        if (IsFirstLaunchForCurrentVersion)
            versions.Add(CurrentVersion);
        if (IsFirstLaunchForCurrentBuild)
            builds.Add(CurrentBuild);
        preferences.Set("versions", string.Join("|", versions), SharedName);
        preferences.Set("builds", string.Join("|", builds), SharedName);
    }

    List<string> Read(string key) =>
        preferences.Get(key, "", SharedName).Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();

    public bool IsFirstLaunchForVersion(string version) => CurrentVersion == version && IsFirstLaunchForCurrentVersion;

    public bool IsFirstLaunchForBuild(string build) => CurrentBuild == build && IsFirstLaunchForCurrentBuild;
}

public sealed class PhoneBrowser : IBrowser
{
    readonly Essentials phone;

    internal PhoneBrowser(Essentials phone) => this.phone = phone;

    /// <summary>
    /// The launch options are ignored and no browser opens: the URI only becomes a note, and the
    /// result is always true.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        phone.Note($"browser: {uri}");
        return Task.FromResult(true);
    }
}

public sealed class PhoneLauncher : ILauncher
{
    readonly Essentials phone;

    internal PhoneLauncher(Essentials phone) => this.phone = phone;

    /// <summary>
    /// Every URI counts as openable here, where MAUI asks the system whether some app can handle
    /// it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        phone.Note($"launcher: {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        phone.Note($"launcher: file {request?.File?.FullPath} ({request?.Title})");
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

public sealed class PhoneShare : IShare
{
    readonly Essentials phone;

    internal PhoneShare(Essentials phone) => this.phone = phone;

    /// <summary>
    /// Nothing is shown to the user: the request only becomes a note, and the task completes at
    /// once.
    /// </summary>
    public Task RequestAsync(ShareTextRequest request)
    {
        phone.Note($"share: title \"{request.Title}\" subject \"{request.Subject}\" text \"{request.Text}\" uri {request.Uri}");
        return Task.CompletedTask;
    }

    public Task RequestAsync(ShareFileRequest request)
    {
        var f = request.File;
        var size = f != null && File.Exists(f.FullPath) ? new FileInfo(f.FullPath).Length : -1;
        phone.Note($"share: title \"{request.Title}\" file {f?.FullPath} ({f?.ContentType}, {size} bytes)");
        return Task.CompletedTask;
    }

    public Task RequestAsync(ShareMultipleFilesRequest request)
    {
        phone.Note($"share: title \"{request.Title}\" files {string.Join(", ", request.Files.Select(f => f.FullPath))}");
        return Task.CompletedTask;
    }
}

/// <summary>A position set by the <c>gps</c> command; none set means location is off.</summary>
public sealed class PhoneGeolocation : IGeolocation
{
    Location position;

    public void Set(double latitude, double longitude)
    {
        position = new Location(latitude, longitude, DateTimeOffset.UtcNow) { Accuracy = 10 };
        LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(position));
    }

    public void Off() => position = null;

    public Location Position => position;

    public bool IsListeningForeground { get; private set; }

    public bool IsEnabled => position != null;

    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;

    /// <summary>
    /// Handlers are dropped and never called, unlike MAUI, which raises this event when foreground
    /// listening fails.
    /// </summary>
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }

    public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(position);

    /// <summary>
    /// The request's accuracy and timeout and the cancellation token are ignored; the result is a
    /// copy of the set position stamped with the current time.
    /// </summary>
    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
    {
        // What Android's implementation throws when no location provider is enabled.
        if (position == null)
            throw new FeatureNotEnabledException("Location services are not enabled on device.");
        return Task.FromResult(new Location(position) { Timestamp = DateTimeOffset.UtcNow });
    }

    /// <summary>
    /// Starting to listen delivers no updates by itself: LocationChanged fires only when Set is
    /// called, whether listening or not, where MAUI sends updates from the device while listening.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
    {
        if (position == null)
            throw new FeatureNotEnabledException("Location services are not enabled on device.");
        IsListeningForeground = true;
        return Task.FromResult(true);
    }

    public void StopListeningForeground() => IsListeningForeground = false;
}

/// <summary>Device.GetNamedSize / FontSize="Default": Android's named sizes.</summary>
sealed class PhoneFontNamedSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(Microsoft.Maui.Controls.NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        Microsoft.Maui.Controls.NamedSize.Micro => 10,
        Microsoft.Maui.Controls.NamedSize.Small => 14,
        Microsoft.Maui.Controls.NamedSize.Medium => 17,
        Microsoft.Maui.Controls.NamedSize.Large => 22,
        Microsoft.Maui.Controls.NamedSize.Body => 16,
        Microsoft.Maui.Controls.NamedSize.Header => 14,
        Microsoft.Maui.Controls.NamedSize.Title => 24,
        Microsoft.Maui.Controls.NamedSize.Subtitle => 16,
        Microsoft.Maui.Controls.NamedSize.Caption => 12,
        _ => 14,
    };
}
