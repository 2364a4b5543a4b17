using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace DordeVan.Mobile.Maui.Services;

/// <summary>
/// Contract for moving between pages, showing popups and toggling the menu.
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Indicate if shell is anabled
    /// </summary>
    bool IsShell { get; }

    /// <summary>
    /// Start the app - should be only called once by the app to specify entry page
    /// </summary>
    Task Start<TPage>() where TPage : Page;
    /// <summary>
    /// Navigate to a page
    /// </summary>
    Task NavigateToAsync<TPage>(bool useShell = true)  where TPage : Page;
    /// <summary>
    /// Navigate to a page and pass parameter
    /// </summary>
    Task NavigateToAsync<TPage, TParameter>(TParameter parameter = default, bool useShell = true) where TPage : Page where TParameter : class;

    /// <summary>
    /// Show a popup
    /// </summary>
    TPopup ShowPopup<TPopup>(TPopup view = default)
            where TPopup : CommunityToolkit.Maui.Views.Popup;
    /// <summary>
    /// Go back to the previous page
    /// </summary>
    Task NavigateBack();

    /// <summary>
    /// Go back to the previous page
    /// </summary>
    /// <param name="parameter">A paramtere to pass to the previous page</param>
    Task NavigateBack<TParameter>(TParameter? parameter);

    /// <summary>
    /// Go back to the root of the navigation stack
    /// </summary>
    Task NavigateRoot();
    /// <summary>
    /// Go to a specific page in the app base on a path
    /// </summary>
    /// <param name="path">The path of the page</param>
    /// <param name="parameter">A parameter that you want to give to the page</param>
    /// <param name="cleanHistory">Precise if you want to clean the navigation stack or not</param>
    Task NavigateToSpecificPath<TPage,TParameter>(string path, TParameter parameter = default, bool cleanHistory = true) where TParameter : class;

    /// <summary>
    /// Display the menu of the app.
    /// </summary>
    void ShowMenu(bool show = true);

    /// <summary>
    /// Indicate if a popup is already displayed
    /// </summary>
    bool IsPopupDisplayed();

    /// <summary>
    /// Goes back to the page of type TPage, handing it the parameter; parameter may be null.
    /// </summary>
    Task NavigateBackTo<TPage, TParameter>(TParameter? parameter) where TPage : Page where TParameter : class;
}
