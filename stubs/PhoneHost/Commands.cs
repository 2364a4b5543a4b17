// Part of the phone host (stands in for the phone): the touches and OS events, as commands.
// Each command acts on the UI thread the way the phone would (a tap runs the button's Clicked and
// Command, a list tap selects the item, back is the system back button...), then the host waits
// for the app to settle. Text matches are case- and accent-insensitive: exact, then prefix, then
// contained; "#N" names the item numbered N on the screen.
using System.Globalization;
using System.Reflection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;

namespace PhoneHost;

public sealed class Commands
{
    public const string Help = """
        tap TEXT             a button, tappable area, list item, menu entry or dialog button showing TEXT (or #N)
        type FIELD TEXT      types TEXT in the entry FIELD (placeholder, text, x:Name/AutomationId, label before it, or #N)
        pick FIELD ITEM      chooses ITEM in the picker FIELD
        date FIELD dd/MM/yyyy  sets the date picker FIELD (FIELD may be left out when there is one)
        check TEXT           toggles the check box / switch / radio button next to TEXT
        swipe left|right     moves a carousel to the next / previous item
        back                 the system back button
        answer TEXT          answers the dialog on top with its button TEXT (a prompt: types TEXT and accepts)
        dismiss              taps outside the popup (or dialog, or menu) on top
        gps LAT LON | gps off  sets the position / turns location off
        offline | online     switches the network (ConnectivityChanged; HTTP fails while offline)
        sleep | resume       the app goes to the background / comes back (App.OnSleep / OnResume)
        notify DECLARATION_ID [ID_TAKE]  the tap on a push notification
        wait SECONDS         lets the app run (timers) for that long
        show                 prints the screen
        help | quit
        """;

    static readonly CompareInfo Compare = CultureInfo.InvariantCulture.CompareInfo;
    const CompareOptions Loose = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

    readonly Phone phone;

    public Commands(Phone phone) => this.phone = phone;

    /// <summary>True once <c>quit</c> was given.</summary>
    public bool Quit { get; private set; }

    /// <summary>
    /// Runs one command, waits for the app to settle, and returns what the command did
    /// (an error message when it could not be done). Call it from any thread but the UI thread.
    /// </summary>
    public string Execute(string line)
    {
        line = line?.Trim() ?? "";
        if (line.Length == 0 || line.StartsWith('#'))
            return "";
        var space = line.IndexOf(' ');
        var verb = (space < 0 ? line : line[..space]).ToLowerInvariant();
        var rest = space < 0 ? "" : line[(space + 1)..].Trim();
        string result;
        var timers = Timer.ActiveCount;
        try
        {
            result = verb switch
            {
                "tap" => Tap(Unquote(rest)),
                "type" => Type(rest),
                "pick" => Pick(rest),
                "date" => Date(rest),
                "check" => Check(Unquote(rest)),
                "swipe" => Swipe(rest),
                "back" => Back(),
                "answer" => Answer(Unquote(rest)),
                "dismiss" => Dismiss(),
                "gps" => Gps(rest),
                "offline" => Network(NetworkAccess.None),
                "online" => Network(NetworkAccess.Internet),
                "sleep" => Sleep(),
                "resume" => Resume(),
                "notify" => Notify(rest),
                "wait" => Wait(rest),
                "show" => "",
                "help" => Help,
                "quit" or "exit" => QuitNow(),
                _ => $"unknown command \"{verb}\" (help lists them)",
            };
        }
        catch (CommandException e)
        {
            result = e.Message;
        }
        catch (Exception e)
        {
            // What the touch ran threw (a phone would crash or log it): report it and go on.
            phone.ReportError(e);
            result = "the app threw " + Describe(e);
        }
        if (verb != "quit" && verb != "exit" && verb != "help")
            phone.WaitIdle(timers);
        return result;
    }

    sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    static string Unquote(string s)
    {
        s = s.Trim();
        return s.Length >= 2 && s[0] == '"' && s[^1] == '"' ? s[1..^1] : s;
    }

    /// <summary>The first token (quoted or not) and the rest.</summary>
    static (string first, string rest) Split(string s)
    {
        s = s.Trim();
        if (s.StartsWith('"'))
        {
            var end = s.IndexOf('"', 1);
            if (end > 0)
                return (s[1..end], s[(end + 1)..].Trim());
        }
        var space = s.IndexOf(' ');
        return space < 0 ? (s, "") : (s[..space], s[(space + 1)..].Trim());
    }

    // ---- screen and matching ----

    Screen Snapshot() => phone.Ui.Invoke(() =>
    {
        var screen = new Screen(phone);
        screen.Render();
        return screen;
    });

    static int Rank(string text, string query)
    {
        if (string.IsNullOrEmpty(text))
            return 0;
        text = Plain(text.Trim());
        query = Plain(query.Trim());
        if (Compare.Compare(text, query, Loose) == 0) return 3;
        if (Compare.IsPrefix(text, query, Loose)) return 2;
        if (Compare.IndexOf(text, query, Loose) >= 0) return 1;
        return 0;
    }

    // Typographic apostrophes and non-breaking spaces match their plain forms.
    static string Plain(string s) => s.Replace('\u2019', '\'').Replace('\u00A0', ' ').Replace('\u202F', ' ');

    static ScreenItem Find(Screen screen, IEnumerable<ItemKind> kinds, string query, bool namesOnly = false)
    {
        var top = screen.Items.Where(i => i.Layer == screen.TopLayer && kinds.Contains(i.Kind)).ToList();
        if (query.StartsWith('#') && int.TryParse(query[1..], out var n))
            return top.FirstOrDefault(i => i.Number == n)
                   ?? throw new CommandException($"#{n} is not something of that kind on the screen's top layer");
        ScreenItem best = null;
        var bestRank = 0;
        foreach (var item in top)
        {
            var texts = namesOnly ? item.Names : item.Names.Append(item.Text);
            var rank = texts.Select(t => Rank(t, query)).DefaultIfEmpty(0).Max();
            // Among equal ranks the more specific (shorter) text wins.
            if (rank > bestRank || rank == bestRank && rank > 0 && (item.Text?.Length ?? 0) < (best.Text?.Length ?? 0))
            {
                best = item;
                bestRank = rank;
            }
        }
        return best ?? throw new CommandException(
            $"nothing on the screen matches \"{query}\" ({string.Join(", ", kinds).ToLowerInvariant()})");
    }

    void Unfocus(Element target)
    {
        var focused = phone.Focused;
        if (focused != null && focused != target)
        {
            focused.SetValue(VisualElement.IsFocusedPropertyKey, false);
            phone.Focused = null;
        }
    }

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    static readonly ItemKind[] Touchable =
    {
        ItemKind.Button, ItemKind.Tap, ItemKind.ListItem, ItemKind.Toolbar, ItemKind.Menu, ItemKind.Tab,
        ItemKind.DialogButton, ItemKind.Check, ItemKind.Switch, ItemKind.Radio, ItemKind.Entry,
    };

    // ---- commands ----

    string Tap(string query)
    {
        if (query.Length == 0)
            throw new CommandException("tap what?");
        var screen = Snapshot();
        var item = Find(screen, Touchable, query);
        if (!item.Enabled)
            return $"[{item.Number}] {item.Text} is disabled: nothing happens";
        return phone.Ui.Invoke(() => Touch(item));
    }

    string Touch(ScreenItem item)
    {
        Unfocus(item.Element);
        switch (item.Kind)
        {
            case ItemKind.DialogButton:
                ((Dialog)item.Tag).Answer(item.Text);
                return $"answered \"{item.Text}\"";
            case ItemKind.Button:
                ((IButtonController)item.Element).SendClicked();
                return $"tapped button \"{item.Text}\"";
            case ItemKind.Toolbar:
                ((IMenuItemController)item.Element).Activate();
                return $"tapped \"{item.Text}\"";
            case ItemKind.Tap:
                {
                    var recognizers = item.Span != null
                        ? item.Span.GestureRecognizers.OfType<TapGestureRecognizer>()
                        : ((View)item.Element).GestureRecognizers.OfType<TapGestureRecognizer>();
                    foreach (var r in recognizers.ToList())
                        SendTapped.Invoke(r, new object[] { (View)item.Element, null });
                    return $"tapped \"{item.Text}\"";
                }
            case ItemKind.ListItem:
                return TapListItem(item);
            case ItemKind.Menu:
                {
                    var shell = (Shell)phone.Window.Page;
                    shell.CurrentItem = (ShellItem)item.Element;
                    shell.FlyoutIsPresented = false;
                    return $"opened \"{item.Text}\"";
                }
            case ItemKind.Tab:
                ((Shell)phone.Window.Page).CurrentItem.CurrentItem = (ShellSection)item.Element;
                return $"opened tab \"{item.Text}\"";
            case ItemKind.Check:
            case ItemKind.Switch:
            case ItemKind.Radio:
                return Toggle(item);
            case ItemKind.Entry:
                Focus((VisualElement)item.Element);
                return "focused the field";
        }
        return "nothing happens";
    }

    string TapListItem(ScreenItem item)
    {
        switch (item.List)
        {
            case ListView lv:
                var (group, index) = ((int, int))item.Tag;
                lv.NotifyRowTapped(group, index, item.Element as Cell);
                return $"tapped list item \"{item.Text}\"";
            case SelectableItemsView cv when cv.SelectionMode == SelectionMode.Multiple:
                if (cv.SelectedItems.Contains(item.Item))
                    cv.SelectedItems.Remove(item.Item);
                else
                    cv.SelectedItems.Add(item.Item);
                return $"toggled list item \"{item.Text}\"";
            case SelectableItemsView cv:
                cv.SelectedItem = item.Item;
                return $"selected list item \"{item.Text}\"";
        }
        return "nothing happens";
    }

    void Focus(VisualElement e)
    {
        if (phone.Focused == e)
            return;
        e.SetValue(VisualElement.IsFocusedPropertyKey, true);
        phone.Focused = e;
    }

    string Type(string args)
    {
        var (field, text) = Split(args);
        if (field.Length == 0)
            throw new CommandException("type FIELD TEXT");
        text = Unquote(text);
        var screen = Snapshot();
        var item = Find(screen, new[] { ItemKind.Entry }, field);
        if (!item.Enabled)
            return $"the field [{item.Number}] is read-only or disabled";
        return phone.Ui.Invoke(() =>
        {
            var input = (InputView)item.Element;
            Unfocus(input);
            Focus(input);
            if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                text = text[..input.MaxLength];
            // The whole text is set in one assignment, so TextChanged fires once with the full
            // value, whereas typing on a phone changes it a character at a time; text longer than
            // MaxLength was cut first, as the field would refuse the extra characters.
            input.Text = text;
            return $"typed \"{text}\" in [{item.Number}] {item.Names.FirstOrDefault() ?? "field"}";
        });
    }

    string Pick(string args)
    {
        var screen = Snapshot();
        var (field, choice) = Split(args);
        ScreenItem item;
        try
        {
            item = Find(screen, new[] { ItemKind.Picker }, field);
        }
        catch (CommandException)
        {
            var pickers = screen.Items.Where(i => i.Layer == screen.TopLayer && i.Kind == ItemKind.Picker).ToList();
            if (pickers.Count != 1)
                throw;
            item = pickers[0];
            choice = args;
        }
        choice = Unquote(choice);
        return phone.Ui.Invoke(() =>
        {
            var picker = (Picker)item.Element;
            Unfocus(picker);
            var texts = Screen.PickerTexts(picker);
            var best = -1;
            var bestRank = 0;
            for (var i = 0; i < texts.Count; i++)
            {
                var r = Rank(texts[i], choice);
                if (r > bestRank)
                {
                    best = i;
                    bestRank = r;
                }
            }
            if (best < 0)
                throw new CommandException($"the picker has no \"{choice}\" (choices: {string.Join(" | ", texts)})");
            // Selects the best-ranked choice directly; a real picker first opens its list and the
            // user picks from it.
            picker.SelectedIndex = best;
            return $"picked \"{texts[best]}\"";
        });
    }

    string Date(string args)
    {
        args = args.Trim();
        var space = args.LastIndexOf(' ');
        var field = space < 0 ? "" : Unquote(args[..space]);
        var text = space < 0 ? args : args[(space + 1)..];
        if (!DateTime.TryParseExact(text, new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            throw new CommandException($"\"{text}\" is not a date dd/MM/yyyy");
        var screen = Snapshot();
        ScreenItem item;
        if (field.Length == 0)
        {
            var dates = screen.Items.Where(i => i.Layer == screen.TopLayer && i.Kind == ItemKind.Date).ToList();
            item = dates.Count == 1 ? dates[0] : throw new CommandException("which date? (date FIELD dd/MM/yyyy)");
        }
        else
        {
            item = Find(screen, new[] { ItemKind.Date }, field);
        }
        return phone.Ui.Invoke(() =>
        {
            var picker = (DatePicker)item.Element;
            Unfocus(picker);
            // The date is set straight on the control without opening the platform calendar; the
            // reply reads picker.Date back, so it shows the value the control kept.
            picker.Date = date;
            return $"set the date to {picker.Date:dd/MM/yyyy}";
        });
    }

    string Check(string query)
    {
        var screen = Snapshot();
        var item = Find(screen, new[] { ItemKind.Check, ItemKind.Switch, ItemKind.Radio }, query);
        if (!item.Enabled)
            return $"[{item.Number}] is disabled: nothing happens";
        return phone.Ui.Invoke(() =>
        {
            Unfocus(item.Element);
            return Toggle(item);
        });
    }

    static string Toggle(ScreenItem item)
    {
        switch (item.Element)
        {
            case CheckBox c:
                c.IsChecked = !c.IsChecked;
                return $"{(c.IsChecked ? "checked" : "unchecked")} \"{item.Text}\"";
            case Switch s:
                s.IsToggled = !s.IsToggled;
                return $"switched \"{item.Text}\" {(s.IsToggled ? "on" : "off")}";
            case RadioButton r:
                r.IsChecked = true;
                return $"chose \"{item.Text}\"";
        }
        return "nothing happens";
    }

    string Swipe(string direction)
    {
        return phone.Ui.Invoke(() =>
        {
            // The top layer: the popup on top, else the page.
            Element top = phone.Popups.LastOrDefault()?.Content ?? (Element)Phone.CurrentPageOf(phone.Window);
            var carousel = Descendants(top).OfType<CarouselView>().FirstOrDefault(c => c.IsVisible)
                ?? throw new CommandException("no carousel on the screen");
            var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
            var next = carousel.Position + (direction.Trim().ToLowerInvariant() == "right" ? -1 : 1);
            if (next < 0 || next >= count)
                return "the carousel does not move";
            carousel.Position = next;
            return $"carousel at {next + 1}/{count}";
        });
    }

    static IEnumerable<Element> Descendants(Element e)
    {
        if (e == null)
            yield break;
        yield return e;
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            foreach (var d in Descendants(c))
                yield return d;
    }

    string Back()
    {
        var dialog = Dialogs.Top;
        if (dialog != null)
        {
            if (dialog.CancelButton == null)
                return "the dialog stays";
            phone.Ui.Invoke(() => dialog.Answer(dialog.CancelButton));
            return $"back: the dialog closed (\"{dialog.CancelButton}\")";
        }
        var popup = phone.Popups.LastOrDefault();
        if (popup != null)
        {
            if (!popup.CanBeDismissedByTappingOutsideOfPopup)
                return "back: the popup stays";
            phone.Ui.InvokeAsync(() => popup.TapOutsideAsync()).GetAwaiter().GetResult();
            return "back: the popup closed";
        }
        var handled = phone.Ui.Invoke(() =>
        {
            Unfocus(null);
            if (phone.Window.Page is Shell { FlyoutIsPresented: true } shell)
            {
                shell.FlyoutIsPresented = false;
                return true;
            }
            return ((IWindow)phone.Window).BackButtonClicked();
        });
        if (handled)
            return "back";
        // Android: back on the root page sends the app to the background.
        phone.Sleep();
        return "back: nothing to go back to, so the app went to the background (resume brings it back)";
    }

    string Answer(string text)
    {
        var dialog = Dialogs.Top ?? throw new CommandException("no dialog is shown");
        if (dialog.Kind == DialogKind.Prompt && Rank(dialog.CancelButton, text) != 3)
        {
            phone.Ui.Invoke(() => dialog.Answer(text));
            return $"typed \"{text}\" and pressed \"{dialog.Buttons.FirstOrDefault()}\"";
        }
        var best = dialog.Buttons.OrderByDescending(b => Rank(b, text)).FirstOrDefault(b => Rank(b, text) > 0)
            ?? throw new CommandException($"the dialog has no button \"{text}\" (buttons: {string.Join(" | ", dialog.Buttons)})");
        phone.Ui.Invoke(() => dialog.Answer(best));
        return $"answered \"{best}\"";
    }

    string Dismiss()
    {
        var dialog = Dialogs.Top;
        if (dialog != null)
        {
            if (dialog.CancelButton == null)
                return "the dialog stays";
            phone.Ui.Invoke(() => dialog.Answer(dialog.CancelButton));
            return $"dismissed the dialog (\"{dialog.CancelButton}\")";
        }
        var popup = phone.Popups.LastOrDefault();
        if (popup != null)
        {
            if (!popup.CanBeDismissedByTappingOutsideOfPopup)
                return "tapped outside: the popup stays";
            phone.Ui.InvokeAsync(() => popup.TapOutsideAsync()).GetAwaiter().GetResult();
            return "tapped outside: the popup closed";
        }
        var closed = phone.Ui.Invoke(() =>
        {
            if (phone.Window.Page is Shell { FlyoutIsPresented: true } shell)
            {
                shell.FlyoutIsPresented = false;
                return true;
            }
            return false;
        });
        return closed ? "closed the menu" : "nothing to dismiss";
    }

    string Gps(string args)
    {
        var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 1 && parts[0].Equals("off", StringComparison.OrdinalIgnoreCase))
        {
            phone.Essentials.Geolocation.Off();
            return "location off";
        }
        if (parts.Length == 2
            && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
            && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
        {
            phone.Ui.Invoke(() => phone.Essentials.Geolocation.Set(lat, lon));
            return $"position {lat.ToString(CultureInfo.InvariantCulture)} {lon.ToString(CultureInfo.InvariantCulture)}";
        }
        throw new CommandException("gps LAT LON (e.g. gps 44.84 -0.58) or gps off");
    }

    string Network(NetworkAccess access)
    {
        phone.Essentials.Connectivity.Set(access);
        return access == NetworkAccess.Internet ? "online" : "offline (no network: HTTP requests fail)";
    }

    string Sleep()
    {
        phone.Sleep();
        return "the app is in the background";
    }

    string Resume()
    {
        phone.Resume();
        return "the app is back";
    }

    /// <summary>What MainActivity.ProcessIntentWithId does with the notification's extras.</summary>
    string Notify(string args)
    {
        var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length is < 1 or > 2)
            throw new CommandException("notify DECLARATION_ID [ID_TAKE]");
        phone.Notify(parts[0], parts.Length > 1 ? parts[1] : null);
        return $"notification tapped (id {parts[0]}, idTake {(parts.Length > 1 ? parts[1] : "none")})";
    }

    string Wait(string args)
    {
        if (!double.TryParse(args, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
            throw new CommandException("wait SECONDS");
        phone.Ui.Wait(TimeSpan.FromSeconds(seconds));
        return $"waited {seconds.ToString(CultureInfo.InvariantCulture)} s";
    }

    /// <summary>An exception as text: the innermost of reflection wrappers, its stack cut to the top.</summary>
    public static string Describe(Exception e, int lines = 25)
    {
        while (e is TargetInvocationException { InnerException: not null } or AggregateException { InnerException: not null })
            e = e.InnerException;
        var all = e.ToString().Split('\n');
        return string.Join('\n', all.Take(lines)) + (all.Length > lines ? "\n   ..." : "");
    }

    string QuitNow()
    {
        Quit = true;
        return "bye";
    }
}
