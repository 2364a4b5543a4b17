/*
 * Builds a fresh shell of the given type on each Create call.
 */
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Infrastructure
{
    internal class DefaultAppShellFactory<TShell> : IAppShellFactory where TShell : Shell, new()
    {
        public Shell Create() => new TShell();
    }
}
