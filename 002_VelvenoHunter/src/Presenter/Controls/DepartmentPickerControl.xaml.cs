/*
 * A bordered control that holds a picker named depPicker and exposes bindable label settings;
 * tapping it, or calling ForceFocus from outside, refocuses that picker.
 */
using Velveno.Hunter.Presenter.Infrastructure;


namespace Velveno.Hunter.Presenter.Controls;
[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class DepartmentPickerControl : Border
{
    /// <summary>
    /// Defaults to null, so no main label text is set until a binding or caller supplies one.
    /// </summary>
    public static readonly BindableProperty MainLabelTextProperty =
        BindableProperty.Create(nameof(MainLabelText), typeof(string), typeof(DepartmentPickerControl), null);

    public string MainLabelText
    {
        get => (string)GetValue(MainLabelTextProperty);
        set => SetValue(MainLabelTextProperty, value);
    }


    /// <summary>
    /// Defaults to true, so the sub label counts as visible unless set to false.
    /// </summary>
    public static readonly BindableProperty IsSubLabelVisibleProperty =
        BindableProperty.Create(nameof(IsSubLabelVisible), typeof(bool), typeof(DepartmentPickerControl), true);

    public bool IsSubLabelVisible
    {
        get => (bool)GetValue(IsSubLabelVisibleProperty);
        set => SetValue(IsSubLabelVisibleProperty, value);
    }

    public DepartmentPickerControl()
    {
        InitializeComponent();
    }

    private void Department_Tapped(object sender, EventArgs e)
    {
        ForceFocus();
    }

    public void ForceFocus()
    {
        // Unfocusing first means Focus starts from an unfocused picker, even when the picker
        // already holds focus.
        depPicker.Unfocus();
        depPicker.Focus();
    }
}
