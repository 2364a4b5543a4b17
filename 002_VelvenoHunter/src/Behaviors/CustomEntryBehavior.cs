/*
 * Keeps the attached Entry from holding focus unless code asked for it: every Focused event is
 * undone unless RequestFocus or MarkExplicitFocusRequest set the flag first.
 */
namespace Velveno.Hunter.Behaviors;

public class CustomEntryBehavior : Behavior<Entry>
{
    private Entry _entry;
    private bool _explicitFocusRequest;

    /// <inheritdoc />
    protected override void OnAttachedTo(Entry entry)
    {
        _entry = entry;
        _entry.Focused += OnEntryFocused;
        base.OnAttachedTo(entry);
    }

    /// <inheritdoc />
    protected override void OnDetachingFrom(Entry entry)
    {
        _entry.Focused -= OnEntryFocused;
        _entry = null;
        base.OnDetachingFrom(entry);
    }

    public void RequestFocus()
    {
        _explicitFocusRequest = true;
        _entry.Unfocus();
        _entry.Focus();
    }

    public void MarkExplicitFocusRequest()
    {
        _explicitFocusRequest = true;
    }

    private void OnEntryFocused(object? sender, FocusEventArgs e)
    {
        if (!_explicitFocusRequest)
        {
            _entry.Unfocus();
        }
        // Reset on every focus event, so each request permits a single focus.
        _explicitFocusRequest = false;
    }
}
