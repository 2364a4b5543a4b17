/*
 * Base page view model with overridable lifecycle hooks, a loading flag and cached async commands.
 * GetSafeCommand builds one command per calling member name, gated by a CanExecuteLoader, so
 * repeated property reads return the same instance.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using DordeVan.Mobile.Maui.Infrastructure;
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Presenter
{
    public class HunterPageViewModelBase : ViewModelBase, IQueryAttributable
    {
        private readonly Dictionary<string, IRelayCommand> commands = new();

        public virtual void ApplyQueryAttributes(
            IDictionary<string, object> query)
        {
        }

        public virtual void RegisterEvent()
        {
        }

        public virtual void UnRegisterEvent()
        {
        }

        public virtual Task InitAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task Resume()
        {
            return Task.CompletedTask;
        }

        public virtual void StartLoading()
        {
            IsLoading = true;
        }

        public virtual void StopLoading()
        {
            IsLoading = false;
        }

        protected IAsyncRelayCommand GetSafeCommand(Func<Task> method, ILoadingHandler loadingHandler = null, [CallerMemberName] string name = null)
        {
            var loader = new CanExecuteLoader(loadingHandler);

            // A cached command keeps the loading handler from its first call; handlers passed on
            // later calls are not used.
            if (commands.ContainsKey(name))
                return commands[name] as AsyncRelayCommand;

            var command = new AsyncRelayCommand(method, loader.CanExecute);

            commands.Add(name, command);

            // Set after construction because the command already needs loader.CanExecute, while
            // the loader needs the command to raise CanExecuteChanged.
            loader.Command = command;

            return command;
        }
    }
}
