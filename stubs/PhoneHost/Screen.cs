// Part of the phone host (stands in for the phone): what the phone would draw, as text. It walks
// the visual tree of the current page (or the shell's menu), then the popups and the dialog on
// top, and numbers what can be touched. List items are drawn through their templates (the item
// as BindingContext), since no platform handler realises them here. Run it on the UI thread.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost;

public enum ItemKind { Button, Tap, Entry, Picker, Date, Time, Check, Switch, Radio, ListItem, Toolbar, Menu, Tab, DialogButton }

/// <summary>Something on the screen that can be touched.</summary>
public sealed class ScreenItem
{
    public int Number { get; init; }
    public ItemKind Kind { get; init; }
    /// <summary>The text it shows (a tappable area or list item: all its texts joined by " · ").</summary>
    public string Text { get; init; }
    /// <summary>Other names it answers to: placeholder, x:Name, AutomationId, the label before it, a picker's title.</summary>
    public List<string> Names { get; } = new();
    public Element Element { get; init; }
    /// <summary>For a list item: the item and its list.</summary>
    public object Item { get; init; }
    public Element List { get; init; }
    /// <summary>For a span with a tap gesture.</summary>
    public Span Span { get; init; }
    /// <summary>0: page or menu; 1..n: popups; then the dialog.</summary>
    public int Layer { get; init; }
    public bool Enabled { get; init; } = true;
    public object Tag { get; init; }
}

public sealed class Screen
{
    /// <summary>Label font families that draw icons: such labels show as (icon X).</summary>
    public static HashSet<string> IconFonts { get; } = new(StringComparer.OrdinalIgnoreCase) { "VelvenoFont" };

    static readonly ConditionalWeakTable<Element, Dictionary<object, Element>> realized = new();
    static readonly object NullKey = new();

    readonly Phone phone;
    readonly StringBuilder sb = new();
    readonly List<ScreenItem> items = new();
    int layer;
    string lastLabel;
    Dictionary<object, string> names;

    public Screen(Phone phone) => this.phone = phone;

    public IReadOnlyList<ScreenItem> Items => items;

    /// <summary>The layer that takes touches: the dialog, else the top popup, else the page.</summary>
    public int TopLayer { get; private set; }

    public string Text => sb.ToString();

    /// <summary>Builds the screen (items and text) and returns the text.</summary>
    public string Render()
    {
        sb.Clear();
        items.Clear();
        layer = 0;
        var window = phone.Window;
        var root = window?.Page;
        if (phone.IsSleeping)
            sb.AppendLine("(the app is in the background: this is its last screen; resume brings it back)");
        if (root == null)
        {
            sb.AppendLine("(no page: the app gave its window no page)");
        }
        else if (root is Shell shell && shell.FlyoutIsPresented && window.Navigation.ModalStack.Count == 0)
        {
            RenderMenu(shell);
        }
        else
        {
            var page = Phone.CurrentPageOf(window);
            RenderPage(page, root);
        }

        foreach (var popup in PopupExtensions.ShownPopups.ToList())
        {
            layer++;
            sb.AppendLine();
            sb.AppendLine($"--- popup {popup.GetType().Name}{(popup.CanBeDismissedByTappingOutsideOfPopup ? "" : " (stays on a tap outside)")} ---");
            lastLabel = null;
            names = NamesOf(popup);
            Walk(popup.Content, 1);
        }

        var dialog = Dialogs.Top;
        if (dialog != null)
        {
            layer++;
            sb.AppendLine();
            sb.AppendLine($"--- {DialogName(dialog.Kind)}{(string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title)} ---");
            if (!string.IsNullOrEmpty(dialog.Message))
                sb.AppendLine("  " + dialog.Message.Replace("\n", "\n  "));
            if (dialog.Kind == DialogKind.Prompt)
                sb.AppendLine($"  (text field{(string.IsNullOrEmpty(dialog.Placeholder) ? "" : ": " + dialog.Placeholder)}) answer TEXT types it and accepts");
            foreach (var b in dialog.Buttons)
                Add(new ScreenItem { Kind = ItemKind.DialogButton, Text = b, Tag = dialog }, 1, $"< {b} >");
        }
        TopLayer = layer;
        return sb.ToString();
    }

    static string DialogName(DialogKind kind) => kind switch
    {
        DialogKind.ActionSheet => "choice",
        DialogKind.Prompt => "prompt",
        _ => "alert",
    };

    void RenderPage(Page page, Page root)
    {
        if (page == null)
        {
            sb.AppendLine("(no page)");
            return;
        }
        var title = string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"";
        var where = root is Shell s ? $"  [shell {s.CurrentState?.Location}]" : "";
        sb.AppendLine($"=== {page.GetType().Name}{title}{where} ===");
        if (page.IsBusy)
            sb.AppendLine("  (busy)");
        names = NamesOf(page);
        lastLabel = null;
        foreach (var t in page.ToolbarItems)
            Add(new ScreenItem { Kind = ItemKind.Toolbar, Text = t.Text, Element = t, Enabled = t.IsEnabled }, 1, $"(toolbar) {t.Text}");
        if (root is Shell shell)
        {
            var sections = shell.CurrentItem?.Items.Where(x => x.IsVisible).ToList() ?? new();
            if (sections.Count > 1)
                foreach (var section in sections)
                    Add(new ScreenItem { Kind = ItemKind.Tab, Text = section.Title, Element = section },
                        1, $"(tab{(section == shell.CurrentItem.CurrentItem ? ", current" : "")}) {section.Title}");
        }
        switch (page)
        {
            case ContentPage cp:
                Walk(cp.Content, 1);
                break;
            default:
                foreach (var child in Children(page))
                    Walk(child, 1);
                break;
        }
    }

    void RenderMenu(Shell shell)
    {
        sb.AppendLine($"=== menu of {shell.GetType().Name} (open; back closes it) ===");
        names = NamesOf(shell);
        lastLabel = null;
        if (shell.FlyoutHeader is View header)
            Walk(header, 1);
        if (shell.FlyoutContent is View content)
        {
            Walk(content, 1);
        }
        else
        {
            foreach (var item in shell.Items.Where(i => i.FlyoutItemIsVisible))
                Add(new ScreenItem { Kind = ItemKind.Menu, Text = item.Title, Element = item }, 1, $"(menu) {item.Title}");
        }
        if (shell.FlyoutFooter is View footer)
            Walk(footer, 1);
    }

    // ---- the visual tree ----

    static IEnumerable<Element> Children(Element e)
    {
        IEnumerable<Element> children = ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();
        if (e is Grid)
            children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
        return children;
    }

    static bool Visible(Element e) => e is not VisualElement v || v.IsVisible;

    void Walk(Element e, int depth)
    {
        if (e == null || !Visible(e))
            return;
        switch (e)
        {
            case Label label:
                RenderLabel(label, depth);
                return;
            case Button b:
                AddNamed(new ScreenItem { Kind = ItemKind.Button, Text = b.Text, Element = b, Enabled = b.IsEnabled }, depth,
                    $"(button) {b.Text}{ImageName(b.ImageSource, " ")}");
                return;
            case ImageButton ib:
                AddNamed(new ScreenItem { Kind = ItemKind.Button, Text = ImageName(ib.Source, "") ?? ib.AutomationId, Element = ib, Enabled = ib.IsEnabled },
                    depth, $"(image button) {ImageName(ib.Source, "")}");
                return;
            case Entry or Editor or SearchBar:
                RenderInput((InputView)e, depth);
                return;
            case Picker p:
                {
                    var choices = PickerTexts(p);
                    var selected = p.SelectedIndex >= 0 && p.SelectedIndex < choices.Count ? choices[p.SelectedIndex] : null;
                    var item = new ScreenItem { Kind = ItemKind.Picker, Text = selected ?? "", Element = p, Enabled = p.IsEnabled };
                    if (!string.IsNullOrEmpty(p.Title)) item.Names.Add(p.Title);
                    AddNamed(item, depth, $"(picker{Title(p.Title)}) {(selected ?? "-")}   choices: {string.Join(" | ", choices)}");
                    return;
                }
            case DatePicker d:
                AddNamed(new ScreenItem { Kind = ItemKind.Date, Text = FormatDate(d), Element = d, Enabled = d.IsEnabled }, depth,
                    $"(date) {FormatDate(d)}");
                return;
            case TimePicker t:
                AddNamed(new ScreenItem { Kind = ItemKind.Time, Text = t.Time?.ToString(@"hh\:mm"), Element = t, Enabled = t.IsEnabled }, depth,
                    $"(time) {t.Time?.ToString(@"hh\:mm")}");
                return;
            case CheckBox c:
                {
                    var next = NeighbourText(c);
                    var item = new ScreenItem { Kind = ItemKind.Check, Text = next ?? lastLabel ?? "", Element = c, Enabled = c.IsEnabled };
                    if (lastLabel != null) item.Names.Add(lastLabel);
                    AddNamed(item, depth, $"(check) [{(c.IsChecked ? "x" : " ")}]{(next != null ? " " + next : "")}");
                    return;
                }
            case Switch sw:
                {
                    var item = new ScreenItem { Kind = ItemKind.Switch, Text = NeighbourText(sw) ?? lastLabel ?? "", Element = sw, Enabled = sw.IsEnabled };
                    AddNamed(item, depth, $"(switch) {(sw.IsToggled ? "on" : "off")} {NeighbourText(sw)}");
                    return;
                }
            case RadioButton r:
                {
                    var text = r.Content as string ?? TextOf(r.Content as Element) ?? r.Value?.ToString();
                    AddNamed(new ScreenItem { Kind = ItemKind.Radio, Text = text, Element = r, Enabled = r.IsEnabled }, depth,
                        $"(radio) ({(r.IsChecked ? "•" : " ")}) {text}");
                    return;
                }
            case Image img:
                {
                    var name = ImageName(img.Source, "");
                    if (Tappable(img))
                        AddNamed(new ScreenItem { Kind = ItemKind.Tap, Text = name ?? "image", Element = img }, depth, $"(tap) (image {name})");
                    else if (name != null)
                        Line(depth, $"(image {name})");
                    return;
                }
            case ActivityIndicator ai:
                if (ai.IsRunning)
                    Line(depth, "(busy…)");
                return;
            case ProgressBar pb:
                Line(depth, $"(progress {pb.Progress:P0})");
                return;
            case BoxView or Microsoft.Maui.Controls.Shapes.Shape:
                return;
            case CarouselView cv:
                RenderCarousel(cv, depth);
                return;
            case ItemsView iv:
                RenderItemsView(iv, iv.ItemsSource, depth);
                return;
            case ListView lv:
                RenderListView(lv, depth);
                return;
            case IndicatorView:
                return;
            case WebView wv:
                Line(depth, $"(web page {(wv.Source as UrlWebViewSource)?.Url})");
                return;
        }

        var typeName = e.GetType().Name;
        if (typeName == "CameraView")
        {
            Line(depth, "(camera preview)");
            return;
        }
        if (typeName == "BarcodeGeneratorView")
        {
            var value = e.GetType().GetProperty("Value")?.GetValue(e);
            Line(depth, $"(QR code: {value})");
            return;
        }
        if (typeName == "SKLottieView")
            return;

        var children = Children(e).ToList();
        if (Tappable(e))
        {
            var text = TextOf(e) ?? e.AutomationId ?? typeName;
            if (!HasInteractive(e))
            {
                AddNamed(new ScreenItem { Kind = ItemKind.Tap, Text = text, Element = e, Enabled = IsEnabled(e) }, depth, $"(tap) {text}");
                return;
            }
            AddNamed(new ScreenItem { Kind = ItemKind.Tap, Text = text, Element = e, Enabled = IsEnabled(e) }, depth, $"(tap area) {text}");
            foreach (var c in children)
                Walk(c, depth + 1);
            return;
        }
        if (children.Count == 0 && e is View && e is not Layout && e is not ContentView && e is not Border && e is not ScrollView)
        {
            Line(depth, $"({typeName})");
            return;
        }
        foreach (var c in children)
            Walk(c, depth);
    }

    static bool IsEnabled(Element e) => e is not VisualElement v || v.IsEnabled;

    static string Title(string title) => string.IsNullOrEmpty(title) ? "" : " " + title;

    void RenderLabel(Label label, int depth)
    {
        var text = LabelText(label);
        if (string.IsNullOrEmpty(text))
            return;
        if (label.FormattedText != null)
        {
            foreach (var span in label.FormattedText.Spans)
                if (span.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    Add(new ScreenItem { Kind = ItemKind.Tap, Text = span.Text, Element = label, Span = span }, depth, $"(tap) {span.Text}");
        }
        if (Tappable(label))
            AddNamed(new ScreenItem { Kind = ItemKind.Tap, Text = text, Element = label, Enabled = label.IsEnabled }, depth, $"(tap) {text}");
        else
            Line(depth, text);
        if (!IsIcon(label))
            lastLabel = text;
    }

    // An icon font maps letters to pictures: a short text in such a font is an icon.
    static bool IsIcon(Label label) => label.FontFamily != null && IconFonts.Contains(label.FontFamily)
        && (label.FormattedText == null ? label.Text : string.Concat(label.FormattedText.Spans.Select(sp => sp.Text)))?.Trim().Length <= 2;

    static string LabelText(Label label)
    {
        var text = label.FormattedText != null
            ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
            : label.Text;
        if (string.IsNullOrWhiteSpace(text))
            return null;
        text = text.Trim();
        return IsIcon(label) ? $"(icon {text})" : text;
    }

    void RenderInput(InputView input, int depth)
    {
        var kind = input is Editor ? "text area" : input is SearchBar ? "search" : "entry";
        var text = input.Text ?? "";
        var shown = input is Entry { IsPassword: true } && text.Length > 0 ? new string('•', text.Length) : text;
        var item = new ScreenItem { Kind = ItemKind.Entry, Text = text, Element = input, Enabled = input.IsEnabled && !input.IsReadOnly };
        if (!string.IsNullOrEmpty(input.Placeholder))
            item.Names.Add(input.Placeholder);
        if (lastLabel != null)
            item.Names.Add(lastLabel);
        var placeholder = string.IsNullOrEmpty(input.Placeholder) ? "" : $" {input.Placeholder}";
        AddNamed(item, depth, $"({kind}{placeholder}) \"{shown}\"{(input.IsReadOnly ? " (read-only)" : "")}{(input.IsFocused ? " (focused)" : "")}");
    }

    internal static List<string> PickerTexts(Picker p)
    {
        var list = new List<string>();
        if (p.ItemsSource != null)
        {
            foreach (var o in p.ItemsSource)
                list.Add(DisplayOf(p, o));
        }
        else
        {
            list.AddRange(p.Items);
        }
        return list;
    }

    static string DisplayOf(Picker p, object o)
    {
        if (p.ItemDisplayBinding is Binding b && o != null && !string.IsNullOrEmpty(b.Path))
        {
            object v = o;
            // MAUI evaluates ItemDisplayBinding as a real binding. Here only the dotted Path is
            // followed, one public property per segment, read by reflection. The binding's
            // Converter and StringFormat are ignored, and so is any indexer in the path. A missing
            // property or a null value along the way gives an empty string.
            foreach (var part in b.Path.Split('.'))
                v = v?.GetType().GetProperty(part)?.GetValue(v);
            return v?.ToString() ?? "";
        }
        return o?.ToString() ?? "";
    }

    static string FormatDate(DatePicker d)
    {
        if (d.Date is not DateTime date)
            return "-";
        try { return date.ToString(string.IsNullOrEmpty(d.Format) ? "d" : d.Format, CultureInfo.CurrentCulture); }
        catch (FormatException) { return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture); }
    }

    internal static string ImageName(ImageSource source, string prefix) => source switch
    {
        FileImageSource f when !string.IsNullOrEmpty(f.File) => prefix + f.File,
        UriImageSource u => prefix + u.Uri,
        FontImageSource g => prefix + "glyph " + g.Glyph,
        StreamImageSource => prefix + "picture",
        null => null,
        _ => prefix + source.GetType().Name,
    };

    static bool Tappable(Element e) =>
        e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static bool HasInteractive(Element e)
    {
        foreach (var c in Children(e))
        {
            if (!Visible(c) || c is VisualElement { InputTransparent: true })
                continue;
            if (c is Button or ImageButton or InputView or Picker or DatePicker or TimePicker or CheckBox or Switch or RadioButton
                or ItemsView or ListView || Tappable(c) || c is Label l && l.FormattedText?.Spans.Any(s => s.GestureRecognizers.Count > 0) == true)
                return true;
            if (HasInteractive(c))
                return true;
        }
        return false;
    }

    /// <summary>The texts of a subtree (labels, buttons, entries), joined by " · "; icons when it has no text.</summary>
    internal static string TextOf(Element e)
    {
        if (e == null)
            return null;
        var parts = new List<string>();
        var icons = new List<string>();
        Collect(e, parts, icons);
        if (parts.Count == 0)
            parts = icons;
        return parts.Count == 0 ? null : string.Join(" · ", parts);
    }

    static void Collect(Element e, List<string> parts, List<string> icons)
    {
        if (!Visible(e))
            return;
        switch (e)
        {
            case Label l:
                var t = LabelText(l);
                if (t != null)
                    (IsIcon(l) ? icons : parts).Add(t);
                return;
            case Button b:
                if (!string.IsNullOrEmpty(b.Text)) parts.Add(b.Text);
                return;
            case InputView i:
                if (!string.IsNullOrEmpty(i.Text)) parts.Add(i.Text);
                return;
            case RadioButton r:
                if (r.Content is string s && s.Length > 0)
                    parts.Add(s);
                else
                    icons.Add(r.IsChecked ? "(•)" : "( )");
                return;
            case CheckBox c:
                icons.Add(c.IsChecked ? "[x]" : "[ ]");
                return;
            case Image img when ImageName(img.Source, "") is string name:
                icons.Add($"(image {name})");
                return;
        }
        foreach (var c in Children(e))
            Collect(c, parts, icons);
    }

    /// <summary>The text of the label next to a check box or switch (next sibling first).</summary>
    static string NeighbourText(View v)
    {
        if (v.Parent is not Element parent)
            return null;
        var siblings = Children(parent).ToList();
        var i = siblings.IndexOf(v);
        for (var k = i + 1; k < siblings.Count; k++)
            if (Visible(siblings[k]) && TextOf(siblings[k]) is string t)
                return t;
        for (var k = i - 1; k >= 0; k--)
            if (Visible(siblings[k]) && TextOf(siblings[k]) is string t)
                return t;
        return null;
    }

    // ---- lists ----

    /// <summary>The view drawn for an item (made once per list and item, then kept).</summary>
    internal static Element Realize(Element list, DataTemplate template, object item)
    {
        // Unlike a platform CollectionView, which builds views only for the items in sight and
        // reuses them, each item here gets its own view from the template. The view is cached per
        // list and item, with NullKey standing for a null item, and stays until Forget drops it. A
        // DataTemplateSelector is asked only on the first render of an item, so a later change to
        // that item does not switch its template. BindingContext is also set only once.
        var cache = realized.GetOrCreateValue(list);
        var key = item ?? NullKey;
        if (cache.TryGetValue(key, out var existing))
            return existing;
        if (template is DataTemplateSelector selector)
            template = selector.SelectTemplate(item, list);
        if (template == null)
            return null;
        var content = template.CreateContent();
        var element = content switch
        {
            ViewCell vc => (Element)vc,
            Cell cell => cell,
            View view => view,
            _ => null,
        };
        if (element == null)
            return null;
        element.BindingContext = item;
        element.Parent = list;
        cache[key] = element;
        return element;
    }

    static void Forget(Element list, IEnumerable<object> keep)
    {
        if (!realized.TryGetValue(list, out var cache))
            return;
        var set = new HashSet<object>(keep.Select(k => k ?? NullKey), ReferenceEqualityComparer.Instance);
        foreach (var k in cache.Keys.ToList())
            if (!set.Contains(k))
                cache.Remove(k);
    }

    void RenderItemsView(ItemsView iv, IEnumerable source, int depth)
    {
        var list = source?.Cast<object>().ToList() ?? new List<object>();
        var selectable = iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None;
        var grouped = iv is GroupableItemsView { IsGrouped: true };
        if (iv is StructuredItemsView sv)
            RenderHeader(sv.Header, sv.HeaderTemplate, iv, depth);
        if (list.Count == 0)
        {
            RenderEmpty(iv.EmptyView, iv.EmptyViewTemplate, depth);
        }
        var all = new List<object>();
        foreach (var entry in list)
        {
            if (grouped && entry is IEnumerable group && entry is not string)
            {
                var gv = (GroupableItemsView)iv;
                all.Add(entry);
                if (gv.GroupHeaderTemplate != null)
                {
                    var header = Realize(iv, gv.GroupHeaderTemplate, entry);
                    var text = TextOf(CellView(header));
                    if (text != null)
                        Line(depth, $"## {text}");
                }
                else
                {
                    Line(depth, $"## {entry}");
                }
                foreach (var item in group)
                {
                    all.Add(item);
                    RenderItem(iv, iv.ItemTemplate, item, selectable, IsSelected(iv, item), depth + 1);
                }
                continue;
            }
            all.Add(entry);
            RenderItem(iv, iv.ItemTemplate, entry, selectable, IsSelected(iv, entry), depth);
        }
        Forget(iv, all);
        if (iv is StructuredItemsView fv)
            RenderHeader(fv.Footer, fv.FooterTemplate, iv, depth);
    }

    static bool IsSelected(ItemsView iv, object item) => iv is SelectableItemsView s &&
        (s.SelectionMode == SelectionMode.Single && Equals(s.SelectedItem, item)
         || s.SelectionMode == SelectionMode.Multiple && s.SelectedItems?.Contains(item) == true);

    void RenderHeader(object header, DataTemplate template, Element list, int depth)
    {
        if (header is View v)
            Walk(v, depth);
        else if (template != null && header != null)
            Walk(CellView(Realize(list, template, header)), depth);
        else if (header is string s)
            Line(depth, s);
    }

    void RenderEmpty(object empty, DataTemplate template, int depth)
    {
        if (empty is View v)
            Walk(v, depth);
        else if (empty is string s)
            Line(depth, s);
        else if (template != null)
            Line(depth, "(empty)");
        else
            Line(depth, "(empty list)");
    }

    static View CellView(Element e) => e switch
    {
        ViewCell vc => vc.View,
        View v => v,
        _ => null,
    };

    void RenderItem(Element list, DataTemplate template, object item, bool selectable, bool selected, int depth)
        => RenderItem(list, template == null ? null : Realize(list, template, item), item, selectable, selected, depth, null);

    void RenderItem(Element list, Element element, object item, bool selectable, bool selected, int depth, object tag)
    {
        string text;
        View view = null;
        switch (element)
        {
            case TextCell tc:
                text = string.IsNullOrEmpty(tc.Detail) ? tc.Text : $"{tc.Text} · {tc.Detail}";
                break;
            case Cell and not ViewCell:
                text = element.ToString();
                break;
            default:
                view = CellView(element);
                text = view != null ? TextOf(view) : item?.ToString();
                break;
        }
        if (view != null && !Visible(view))
            return;
        var mark = selected ? " (selected)" : "";
        var interactive = view != null && (HasInteractive(view) || Tappable(view));
        if (selectable)
            Add(new ScreenItem { Kind = ItemKind.ListItem, Text = text ?? "", Element = element, Item = item, List = list, Tag = tag }, depth, $"• {text}{mark}");
        else if (!interactive || Tappable(view))
        {
            if (!interactive)
                Line(depth, $"• {text}{mark}");
        }
        if (interactive)
        {
            var saveLabel = lastLabel;
            var saveNames = names;
            names = NamesOf(view);
            if (selectable)
                foreach (var c in Children(view))
                    Walk(c, depth + 1);
            else if (Tappable(view))
                Walk(view, depth);
            else
            {
                Line(depth, "•");
                foreach (var c in Children(view))
                    Walk(c, depth + 1);
            }
            names = saveNames;
            lastLabel = saveLabel;
        }
    }

    void RenderListView(ListView lv, int depth)
    {
        if (lv.Header is View header)
            Walk(header, depth);
        else if (lv.Header is string hs)
            Line(depth, hs);
        // ListView makes its own cells (TemplatedItems); NotifyRowTapped uses the same ones.
        var cells = lv.TemplatedItems;
        if (cells.Count == 0)
            Line(depth, "(empty list)");
        if (lv.IsGroupingEnabled)
        {
            for (var g = 0; g < cells.Count; g++)
            {
                var group = ((ITemplatedItemsList<Cell>)cells).GetGroup(g);
                var h = group.HeaderContent;
                var text = h is TextCell tc ? tc.Text : TextOf(CellView(h));
                if (text != null)
                    Line(depth, $"## {text}");
                for (var i = 0; i < group.Count; i++)
                {
                    var cell = group[i];
                    RenderItem(lv, cell, cell.BindingContext, true, Equals(lv.SelectedItem, cell.BindingContext), depth + 1, (g, i));
                }
            }
        }
        else
        {
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                RenderItem(lv, cell, cell.BindingContext, true, Equals(lv.SelectedItem, cell.BindingContext), depth, (0, i));
            }
        }
        if (lv.Footer is View footer)
            Walk(footer, depth);
        else if (lv.Footer is string fs)
            Line(depth, fs);
    }

    void RenderCarousel(CarouselView cv, int depth)
    {
        var list = cv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        if (list.Count == 0)
        {
            RenderEmpty(cv.EmptyView, cv.EmptyViewTemplate, depth);
            return;
        }
        // Only the item at Position is drawn. The position is clamped to the list, so a Position
        // of 7 with 3 items draws the third item as "3/3".
        var position = Math.Clamp(cv.Position, 0, list.Count - 1);
        var item = list[position];
        Line(depth, $"(carousel {position + 1}/{list.Count}; swipe left/right)");
        var element = cv.ItemTemplate == null ? null : Realize(cv, cv.ItemTemplate, item);
        var view = CellView(element);
        if (view == null)
            Line(depth + 1, item?.ToString());
        else
            Walk(view, depth + 1);
        Forget(cv, list);
    }

    // ---- names (x:Name, AutomationId) ----

    static readonly FieldInfo NameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);

    static Dictionary<object, string> NamesOf(Element root)
    {
        var result = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
        if (root == null)
            return result;
        if (NameScope.GetNameScope(root) is NameScope scope && NameScopeValues?.GetValue(scope) is Dictionary<object, string> values)
            foreach (var kv in values)
                result[kv.Key] = kv.Value;
        return result;
    }

    void AddNamed(ScreenItem item, int depth, string line)
    {
        var e = item.Element;
        if (e != null)
        {
            if (names != null && names.TryGetValue(e, out var n)) item.Names.Add(n);
            if (!string.IsNullOrEmpty(e.AutomationId)) item.Names.Add(e.AutomationId);
            if (!string.IsNullOrEmpty(e.StyleId) && e.StyleId != e.GetType().FullName) item.Names.Add(e.StyleId);
        }
        Add(item, depth, line);
    }

    void Add(ScreenItem item, int depth, string line)
    {
        // Touches go through an input-transparent view: it is drawn, not numbered.
        if (item.Element is VisualElement { InputTransparent: true } && item.Kind != ItemKind.ListItem)
        {
            Line(depth, line);
            return;
        }
        var numbered = new ScreenItem
        {
            Number = items.Count + 1,
            Kind = item.Kind,
            Text = item.Text,
            Element = item.Element,
            Item = item.Item,
            List = item.List,
            Span = item.Span,
            Layer = layer,
            Enabled = item.Enabled,
            Tag = item.Tag,
        };
        numbered.Names.AddRange(item.Names.Distinct());
        items.Add(numbered);
        Line(depth, $"[{numbered.Number}] {line}{(item.Enabled ? "" : " (disabled)")}");
    }

    void Line(int depth, string text)
    {
        var indent = new string(' ', depth * 2);
        sb.Append(indent).AppendLine(text?.Replace("\r", "").Replace("\n", "\n" + indent + "  "));
    }
}
