using Android.Content;
using CommunityToolkit.Maui.Alerts;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.ApplicationModel;

namespace Velveno.Hunter.Presenter;

public partial class LoginPage
    : HunterPageBase<LoginViewModel>
{
}
