namespace Velveno.Hunter.Presenter;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Xaml;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;

[XamlFilePath("Presenter/HistoryPage.xaml")]
public partial class HistoryPage : HunterPageBase<HistoryViewModel>
{
}
