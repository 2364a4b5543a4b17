using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Presenter;

public partial class HistoryPage : HunterPageBase<HistoryViewModel>
{
}
