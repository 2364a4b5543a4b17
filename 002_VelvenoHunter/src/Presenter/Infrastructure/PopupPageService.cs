using CommunityToolkit.Maui.Views;
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Presenter.Infrastructure;

/// <summary>
/// Opens a popup of the given type with its view model over the current page and keeps the
/// stack of the popups it opened.
/// </summary>
public class PopupPageService : IPopupPageService
{
    private readonly List<Popup> popupStack = new();

    public IReadOnlyList<Popup> PopupStack => popupStack;

    public Task OpenPopupPage(Type type, CustomPopupViewModel viewModel) => OpenAsync(type, viewModel);

    public Task OpenPopUpPage(Type type, HunterPageViewModelBase viewModel) => OpenAsync(type, viewModel);

    public Task ClosePopupPage()
    {
        if (popupStack.Count > 0)
            popupStack[^1].Close();
        return Task.CompletedTask;
    }

    private Task OpenAsync(Type type, object viewModel)
    {
        var popup = (Popup)Activator.CreateInstance(type, viewModel);
        popup.Closed += (sender, e) => popupStack.Remove(popup);
        popupStack.Add(popup);
        (Shell.Current ?? Application.Current.Windows[0].Page).ShowPopup(popup);
        return Task.CompletedTask;
    }
}
