using DordeVan.Mobile.Maui.Controls;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class ResultFeedBackPredictionPage : HunterPageBase<ResultFeedBackPredictionViewModel>
{
    /// <summary>
    /// Page behaviour comes from ResultFeedBackPredictionViewModel through HunterPageBase.
    /// </summary>
    public ResultFeedBackPredictionPage()
    {
        // Must run first so the XAML-declared controls exist before use.
        InitializeComponent();
    }
}
