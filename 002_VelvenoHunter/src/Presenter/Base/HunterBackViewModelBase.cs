/*
 * View-model base that exposes a back command using the injected navigation service. Subclasses
 * override BackAsync to change what back does.
 */
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Presenter;
using DordeVan.Mobile.Maui.Services;
using System.Threading.Tasks;

namespace Velveno.Hunter.Presenter.Base;

public class HunterBackViewModelBase : HunterPageViewModelBase
{
    protected readonly INavigationService navigationService;

    public HunterBackViewModelBase(INavigationService navigationService)
    {
        this.navigationService = navigationService;
    }

    /// <summary>
    /// The getter builds a new command on every read.
    /// </summary>
    public IAsyncRelayCommand BackCommand => new AsyncRelayCommand(BackAsync);

    protected virtual Task BackAsync() =>
        navigationService.NavigateBack();
}
