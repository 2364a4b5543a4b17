using DordeVan.Mobile.Maui.Localization;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class ResultFeedBackPredictionPage : HunterPageBase<ResultFeedBackPredictionViewModel>
{
    /// <summary>
    /// The view model arrives through the constructor and is handed to the base page, which owns
    /// the binding.
    /// </summary>
    public ResultFeedBackPredictionPage(ResultFeedBackPredictionViewModel viewModel) : base(viewModel)
    {
        // Loads the XAML layout; named elements are null until this runs.
        InitializeComponent();
    }
}
