/*
 * Wraps a loading handler and drives a command's enabled state. While loading, CanExecute returns
 * false so bound controls disable themselves. Command must be set before StartLoading or
 * StopLoading is called.
 */
using CommunityToolkit.Mvvm.Input;

namespace Velveno.Hunter.Presenter.Base;

public class CanExecuteLoader : DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler
{
    readonly DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler loadingHandler;
    bool canExecute = true;

    public CanExecuteLoader(DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler loadingHandler)
    {
        this.loadingHandler = loadingHandler;
    }

    public IAsyncRelayCommand Command { get; set; } = null;

    public void StartLoading()
    {
        loadingHandler?.StartLoading();
        this.canExecute = false;
        // Bound controls read CanExecute again and disable or enable themselves.
        this.Command.NotifyCanExecuteChanged();
    }

    public void StopLoading()
    {
        loadingHandler?.StopLoading();
        // Set back to true even when loadingHandler is null, so the command re-enables after every
        // stop.
        this.canExecute = true;
        this.Command.NotifyCanExecuteChanged();
    }

    public bool CanExecute()
    {
        return this.canExecute;
    }
}
