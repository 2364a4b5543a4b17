/*
 * Code-behind for a species list page that turns a tap in its CollectionView into a call to the
 * view model's select command, setting the chosen species first and clearing the visual selection.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Api.Client;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class SpeciesPage : HunterPageBase<SpeciesViewModel>
{
    #region Properties
    private SpeciesViewModel? _vm;
    #endregion
    #region Constructor
    public SpeciesPage(SpeciesViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();
    }
    #endregion
    #region Events
    private void SpeciesCollection_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is CollectionView cv && cv.SelectedItem != null)
        {
            // Clearing the selection raises SelectionChanged again; the null check above ends that
            // second call.
            cv.SelectedItem = null;
            if (e.CurrentSelection.First() is Species selectedSpecie)
            {
                // Looked up from BindingContext on the first tap, then reused.
                _vm ??= BindingContext as SpeciesViewModel;
                _vm.SelectedSpecies = selectedSpecie;
                _vm.SelectSpeciesCommand.Execute(null);
            }
        }
    }
    #endregion
}
