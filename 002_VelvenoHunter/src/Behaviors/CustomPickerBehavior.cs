/*
 * Keeps the attached Picker hidden and unfocused except when RequestFocus is called. That call
 * shows it and focuses it once, and OnPickerFocused hides it again and undoes any focus that was
 * not requested.
 */
namespace Velveno.Hunter.Behaviors;

public class CustomPickerBehavior : Behavior<Picker>
{
    private Picker _picker;
    private bool _explicitFocusRequest;

    /// <inheritdoc />
    protected override void OnAttachedTo(Picker picker)
    {
        _picker = picker;
        _picker.IsVisible = false;
        _picker.Focused += OnPickerFocused;
        base.OnAttachedTo(picker);
    }

    /// <inheritdoc />
    protected override void OnDetachingFrom(Picker picker)
    {
        _picker.Focused -= OnPickerFocused;
        _picker = null;
        base.OnDetachingFrom(picker);
    }

    public void RequestFocus()
    {
        _explicitFocusRequest = true;
        _picker.IsVisible = true;
        _picker.Unfocus();
        _picker.Focus();
    }

    private void OnPickerFocused(object? sender, FocusEventArgs e)
    {
        if (!_explicitFocusRequest)
        {
            _picker.Unfocus();
        }
        // Cleared after every focus event, so each RequestFocus call allows one focus.
        _explicitFocusRequest = false;
        _picker.IsVisible = false;
    }
}
