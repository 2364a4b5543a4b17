/*
 * Provides a loading view whose IsLoading bindable property, two-way by default, controls its
 * visibility through a change callback instead of a separate binding.
 */
using Microsoft.Maui.Controls.Xaml;
using SkiaSharp.Extended.UI.Controls;

namespace Velveno.Hunter.Presenter.Controls;

public partial class Loading : ContentView
{
	public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create
    (
        nameof(IsLoading),
        typeof(bool),
        typeof(Loading),
        false,
        BindingMode.TwoWay,
        null,
        IsLoadingChanged,
        null,
        null,
        null
    );

    /// <summary>
    /// The callback mirrors the new value into isShown and IsVisible, so setting IsLoading to false
    /// hides the view and true shows it.
    /// </summary>
    static void IsLoadingChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        var view = (Loading)bindable;
        view.isShown = (bool)newvalue;
        view.IsVisible = view.isShown;
    }

    public bool IsLoading
    {
        get { return (bool)GetValue(IsLoadingProperty); }
        set { SetValue(IsLoadingProperty, value); }
    }

    private bool isShown = false;

    public Loading()
    {
        InitializeComponent();
    }
}
