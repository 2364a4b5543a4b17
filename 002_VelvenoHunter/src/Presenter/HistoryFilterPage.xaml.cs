/*
 * Hides the navigation bar and, on a tap, asks the CustomPickerBehavior attached to dpmPicker to
 * request focus.
 */
using DordeVan.Mobile.Maui.Controls;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Behaviors;
using Velveno.Hunter.Converters;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls.Shapes;

namespace Velveno.Hunter.Presenter;

public partial class HistoryFilterPage : HunterPageBase<HistoryFilterViewModel>
{
    /// <summary>
    /// Kept as a field so Dpm_Tapped reaches the same instance added to dpmPicker.
    /// </summary>
    private CustomPickerBehavior pickerBehavior;

    public HistoryFilterPage(HistoryFilterViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);

        // Runs after InitializeComponent, which creates dpmPicker.
        pickerBehavior = new CustomPickerBehavior();
        dpmPicker.Behaviors.Add(pickerBehavior);
    }

    private void Dpm_Tapped(object sender, EventArgs e)
    {
        pickerBehavior.RequestFocus();
    }
}
