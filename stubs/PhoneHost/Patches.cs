// Part of the phone host (stands in for the phone): the two things that have no hook at all on
// plain net10.0, patched with Harmony. Permissions (BasePlatformPermission throws) are granted as
// a user would grant them; DisplayAlert / DisplayActionSheet / DisplayPrompt (which without a
// platform window would never be answered) become pending dialogs that the screen shows and the
// `answer` command completes.
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost;

public enum DialogKind { Alert, ActionSheet, Prompt }

/// <summary>A dialog the app asked for (DisplayAlert and the like), waiting for an answer.</summary>
public sealed class Dialog
{
    readonly Action<string> complete;

    internal Dialog(DialogKind kind, string title, string message, IEnumerable<string> buttons, Action<string> complete)
    {
        Kind = kind;
        Title = title;
        Message = message;
        Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
        this.complete = complete;
    }

    public DialogKind Kind { get; }

    public string Title { get; }

    public string Message { get; }

    /// <summary>The buttons (for a prompt: accept then cancel).</summary>
    public IReadOnlyList<string> Buttons { get; }

    /// <summary>The button a tap outside or the back button gives (the cancel one).</summary>
    public string CancelButton { get; internal set; }

    public string Placeholder { get; internal set; }

    /// <summary>Answers with a button's text (case-insensitive; a prompt also takes "accept-button text").</summary>
    public bool Answer(string text)
    {
        if (!Dialogs.Remove(this))
            return false;
        complete(text);
        return true;
    }
}

public static class Dialogs
{
    static readonly List<Dialog> pending = new();

    /// <summary>Pending dialogs, the last one on top.</summary>
    public static IReadOnlyList<Dialog> Pending
    {
        get { lock (pending) return pending.ToList(); }
    }

    public static Dialog Top
    {
        get { lock (pending) return pending.LastOrDefault(); }
    }

    public static event Action<Dialog> Shown;

    internal static void Add(Dialog d)
    {
        lock (pending)
            pending.Add(d);
        Shown?.Invoke(d);
    }

    internal static bool Remove(Dialog d)
    {
        lock (pending)
            return pending.Remove(d);
    }

    public static void Clear()
    {
        lock (pending)
            pending.Clear();
    }
}

public static class Patches
{
    static bool applied;

    /// <summary>Patches permissions and dialogs (once per process).</summary>
    public static void Apply()
    {
        if (applied)
            return;
        applied = true;
        var harmony = new Harmony("phonehost");
        var basePermission = typeof(Permissions.BasePlatformPermission);
        Patch(harmony, basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.CheckStatusAsync)), nameof(Granted));
        Patch(harmony, basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.RequestAsync)), nameof(Granted));
        Patch(harmony, basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.ShouldShowRationale)), nameof(NoRationale));
        Patch(harmony, basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.EnsureDeclared)), nameof(Declared));

        var page = typeof(Page);
        Patch(harmony, page.GetMethod(nameof(Page.DisplayAlertAsync),
            new[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(FlowDirection) }), nameof(Alert));
        Patch(harmony, page.GetMethod(nameof(Page.DisplayActionSheetAsync),
            new[] { typeof(string), typeof(string), typeof(string), typeof(FlowDirection), typeof(string[]) }), nameof(ActionSheet));
        Patch(harmony, page.GetMethod(nameof(Page.DisplayPromptAsync),
            new[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(Keyboard), typeof(string) }), nameof(Prompt));

        // Offline: HTTP requests fail as they do on a phone without network.
        var sockets = typeof(System.Net.Http.SocketsHttpHandler);
        Patch(harmony, sockets.GetMethod("SendAsync", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
            new[] { typeof(System.Net.Http.HttpRequestMessage), typeof(CancellationToken) }), nameof(OfflineAsync));
        Patch(harmony, sockets.GetMethod("Send", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
            new[] { typeof(System.Net.Http.HttpRequestMessage), typeof(CancellationToken) }), nameof(OfflineSync));
    }

    static bool Offline => Essentials.Current?.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.None;

    static Exception NoNetwork(System.Net.Http.HttpRequestMessage request) => new System.Net.Http.HttpRequestException(
        $"Network is unreachable (the phone is offline) ({request.RequestUri?.Authority})",
        new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.NetworkUnreachable));

    static bool OfflineAsync(System.Net.Http.HttpRequestMessage request, ref Task<System.Net.Http.HttpResponseMessage> __result)
    {
        if (!Offline)
            return true;
        __result = Task.FromException<System.Net.Http.HttpResponseMessage>(NoNetwork(request));
        return false;
    }

    static bool OfflineSync(System.Net.Http.HttpRequestMessage request)
    {
        if (Offline)
            throw NoNetwork(request);
        return true;
    }

    static void Patch(Harmony harmony, MethodInfo original, string prefix)
    {
        if (original == null)
            throw new MissingMethodException("PhoneHost.Patches: a patched method is missing for " + prefix);
        harmony.Patch(original, prefix: new HarmonyMethod(typeof(Patches).GetMethod(prefix, BindingFlags.Static | BindingFlags.NonPublic)));
    }

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }

    static bool NoRationale(ref bool __result)
    {
        __result = false;
        return false;
    }

    /// <summary>
    /// Returning false skips the check, so no permission has to be declared, whereas on Android
    /// MAUI throws a PermissionException for a permission missing from the manifest.
    /// </summary>
    static bool Declared() => false;

    static bool Alert(string title, string message, string accept, string cancel, ref Task<bool> __result)
    {
        if (string.IsNullOrEmpty(cancel))
            throw new ArgumentNullException(nameof(cancel));
        var args = new AlertArguments(title, message, accept, cancel);
        Dialogs.Add(new Dialog(DialogKind.Alert, title, message, new[] { accept, cancel },
            answer => args.SetResult(accept != null && string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase)))
        { CancelButton = cancel });
        __result = args.Result.Task;
        return false;
    }

    static bool ActionSheet(string title, string cancel, string destruction, string[] buttons, ref Task<string> __result)
    {
        var args = new ActionSheetArguments(title, cancel, destruction, buttons);
        var all = new List<string>();
        if (destruction != null) all.Add(destruction);
        all.AddRange(args.Buttons ?? Array.Empty<string>());
        if (cancel != null) all.Add(cancel);
        Dialogs.Add(new Dialog(DialogKind.ActionSheet, title, null, all, answer => args.SetResult(answer)) { CancelButton = cancel });
        __result = args.Result.Task;
        return false;
    }

    static bool Prompt(string title, string message, string accept, string cancel, string placeholder, string initialValue, ref Task<string> __result)
    {
        // Max length and keyboard are not passed on (-1 and null), so an answer is taken as typed
        // with no length limit, whereas MAUI limits the entry to maxLength.
        var args = new PromptArguments(title, message, accept, cancel, placeholder, -1, null, initialValue);
        // "answer TEXT" types TEXT and presses accept; "answer CANCEL" presses cancel.
        Dialogs.Add(new Dialog(DialogKind.Prompt, title, message, new[] { accept, cancel },
            answer => args.SetResult(string.Equals(answer, cancel, StringComparison.OrdinalIgnoreCase) ? null : answer))
        { CancelButton = cancel, Placeholder = placeholder });
        __result = args.Result.Task;
        return false;
    }
}
