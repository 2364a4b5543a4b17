/*
 * Declares a read-only popup stack, methods that open a popup of a given type with a view model,
 * and a method that closes a popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Presenter.Infrastructure;

public interface IPopupPageService
{
    public IReadOnlyList<Popup> PopupStack { get; }

    Task OpenPopupPage(Type type, CustomPopupViewModel viewModel);

    Task OpenPopUpPage(Type type, HunterPageViewModelBase viewModel);

    Task ClosePopupPage();
}
