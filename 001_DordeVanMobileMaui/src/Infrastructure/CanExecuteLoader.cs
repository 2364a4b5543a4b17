/*
 * Wraps an optional loading handler and disables its async command while a load runs, re-enabling
 * it on stop. Command must be assigned before either call.
 */
using CommunityToolkit.Mvvm.Input;

namespace DordeVan.Mobile.Maui.Infrastructure
{
    public class CanExecuteLoader : ILoadingHandler
    {
        private readonly ILoadingHandler loadingHandler;

        public IAsyncRelayCommand Command { get; set; }

        private bool canExecute = true;

        public CanExecuteLoader(ILoadingHandler loadingHandler) =>
            this.loadingHandler = loadingHandler;

        public void StartLoading()
        {
            loadingHandler?.StartLoading();
            canExecute = false;
            // Makes bound controls re-query CanExecute, which now returns false.
            Command.NotifyCanExecuteChanged();
        }

        public void StopLoading()
        {
            loadingHandler?.StopLoading();
            canExecute = true;
            Command.NotifyCanExecuteChanged();
        }

        public bool CanExecute() => canExecute;
    }
}
