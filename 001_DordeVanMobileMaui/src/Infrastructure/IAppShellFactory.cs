/*
 * Contract for producing a Shell instance; implementations decide how it is built.
 */
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Infrastructure;

public interface IAppShellFactory
{
    Shell Create();
}
