/*
 * Sends page navigation, back navigation and popups either through Shell or through a
 * NavigationPage wrapped around a page resolved from the service provider. Start chooses Shell
 * when the page type implements IHunterShellContent, and otherwise replaces the main page with a
 * new NavigationPage. The isShell flag records that choice, and most public methods branch on it,
 * so the Shell paths apply only after a Shell start. Parameters travel as a one-entry dictionary
 * keyed by the parameter type's simple name. Shell popups are tracked by a flag that the popup's
 * Closed handler clears.
 */
using CommunityToolkit.Maui.Views;
using DordeVan.Mobile.Maui.Infrastructure;
using DordeVan.Mobile.Maui.Presenter;
using Microsoft.Extensions.DependencyInjection;

namespace DordeVan.Mobile.Maui.Services;

public class NavigationService : INavigationService
{
	private readonly IServiceProvider serviceProvider;
	private readonly IAppShellFactory appShellFactory;

	/// <summary>
	/// Set to true only by InternalShellStart and to false by InternalNavigationPageStart. Until a
	/// Shell start happens, every branch takes the NavigationPage path.
	/// </summary>
	private bool isShell = false;
	private bool shellIsDisplayingPopup = false;
	private string rootRoute;

	public bool IsShell => isShell;

	public NavigationService(IServiceProvider serviceProvider, IAppShellFactory appShellFactory)
	{
		this.serviceProvider = serviceProvider;
		this.appShellFactory = appShellFactory;
	}

	public async Task Start<TPage>() 
		where TPage : Page
	{
		if (typeof(TPage).IsAssignableTo(typeof(IHunterShellContent)))
			await InternalShellStart<TPage>();
		else
			InternalNavigationPageStart<TPage>();
	}

	/// <summary>
	/// Passes Object as the parameter type with a null value, so the Shell path calls GoToAsync
	/// without query parameters.
	/// </summary>
	public Task NavigateToAsync<TPage>(bool useShell = true)
		where TPage : Page => NavigateToAsync<TPage, Object>(null, useShell);

	public Task NavigateToAsync<TPage, TParameter>(TParameter parameter = null, bool useShell = true)
		where TPage : Page
		where TParameter : class
	{
		// Before Shell mode is active, this call becomes Start<TPage>, and Start receives no
		// parameter.
		if (useShell && isShell == false)
			return Start<TPage>();

		if (isShell)
			return InternalShellNavigateToAsync<TPage, TParameter>(parameter);

		return InternalNavigationPageNavigateToAsync<TPage, TParameter>(parameter);
	}

	public Task NavigateBack()
	{
		if (isShell)
			return Shell.Current.GoToAsync("..");

		return Application.Current.MainPage.Navigation.PopAsync();
	}

	public Task NavigateBack<TParameter>(TParameter parameter)
	{
		// In NavigationPage mode the page is popped and the parameter is not delivered.
		if (isShell == false)
			return Application.Current.MainPage.Navigation.PopAsync();

		if (parameter == null)
			return NavigateBack();

		// The key is the parameter type's name, so a value of type Order arrives under the key
		// "Order". The receiving page must read that same key.
		var parameters = new Dictionary<string, object>
		{
			{ typeof(TParameter).Name, parameter }
		};

		return Shell.Current.GoToAsync("..", parameters);
	}

	public Task NavigateRoot()
	{
		if (isShell)
			return Shell.Current.Navigation.PopToRootAsync();

		return Application.Current.MainPage.Navigation.PopToRootAsync();
	}

	public TPopup ShowPopup<TPopup>(TPopup view = null) where TPopup : Popup
	{
		if (IsPopupDisplayed())
			return null;

		if (isShell)
			return InternalShellShowPopup<TPopup>(view);

		return InternalNavigationPageShowPopup(view);
	}

	/// <summary>
	/// Works only in Shell mode. With cleanHistory set, the path "Home/List" becomes
	/// "///Home/List", an absolute route that replaces the stack; without it, the route is
	/// "/Home/List".
	/// </summary>
	public async Task NavigateToSpecificPath<TPage, TParameter>(string path, TParameter parameter = null, bool cleanHistory = true) where TParameter : class
	{
		if (isShell == false)
			throw new NotImplementedException();

		// A null parameter first pops to the root, but the dictionary is still built with a null
		// value.
		if (parameter == null)
			await NavigateRoot();

		var parameters = new Dictionary<string, object>
		{
			{ typeof(TParameter).Name, parameter }
		};

		string prefix = "/";
		if (cleanHistory)
			prefix = "///";

		var route = prefix + path;

		// If the main page is itself a TPage rather than a Shell, a new Shell is installed so that
		// Shell.Current exists for the GoToAsync call.
		if (Application.Current?.MainPage?.GetType() == typeof(TPage))
			Application.Current.MainPage = appShellFactory.Create();

		await Shell.Current.GoToAsync(route, parameters);
	}

	static Task InternalShellNavigateToAsync<TPage, TParameter>(TParameter parameter = null)
		where TPage : Page
		where TParameter : class
	{
		var route = BuildPageRoute<TPage>();

		if (parameter == null)
			return Shell.Current.GoToAsync(route);

		var parameters = new Dictionary<string, object>
		{
			{ typeof(TParameter).Name, parameter }
		};

		return Shell.Current.GoToAsync(route, parameters);
	}

	/// <summary>
	/// Resolves the page from the container and hands the parameters straight to a binding context
	/// that implements IQueryAttributable, the same interface Shell uses for query data. Only then
	/// does it push the page.
	/// </summary>
	Task InternalNavigationPageNavigateToAsync<TPage, TParameter>(TParameter parameter = null) 
		where TPage : Page
		where TParameter : class
	{
		var page = serviceProvider.GetService<TPage>();

		if (parameter == null)
			return Application.Current.MainPage.Navigation.PushAsync(page);

		var parameters = new Dictionary<string, object>
		{
			{ typeof(TParameter).Name, parameter }
		};

		if (page.BindingContext is IQueryAttributable attributable)
			attributable.ApplyQueryAttributes(parameters);

		return Application.Current.MainPage.Navigation.PushAsync(page);
	}

	static string BuildPageRoute<TPage>()
	{
		// Shell content pages get an absolute "//" route, such as "//HomePage". Other pages get a
		// relative route that is pushed onto the current stack.
		string prefix = typeof(TPage).IsAssignableTo(typeof(IHunterShellContent)) ? "//" : "";
		return $"{prefix}{typeof(TPage).Name}";
	}

	Task InternalShellStart<TPage>() where TPage : Page
	{
		// Installs a Shell first if none is current.
		if (Shell.Current == null)
			Application.Current.MainPage = appShellFactory.Create();

		isShell = true;
		rootRoute = typeof(TPage).Name;

		var shell = Shell.Current;
		// Strips the slashes from the location, so "//HomePage" becomes "HomePage" and can be
		// compared with the type name.
		var curLocation = shell?.CurrentState?.Location?.OriginalString.Replace("/","");
		var nextLocation = typeof(TPage).Name;

		// Skips navigation when the current item or location already matches the target, or when
		// the navigation stack count is zero.
		if (shell?.CurrentItem?.Route != nextLocation && shell.Navigation?.NavigationStack?.Count != 0 && curLocation != nextLocation)
			return Shell.Current.GoToAsync($"{typeof(TPage).Name}");

		return Task.CompletedTask;
	}

	void InternalNavigationPageStart<TPage>()
		where TPage : Page
	{
		var page = serviceProvider.GetService<TPage>();

		// Detaches the page from any earlier parent before wrapping it in the new NavigationPage.
		if (page.Parent != null)
		{
			page.Parent = null;
		}

		Application.Current.MainPage = new NavigationPage(page);

		isShell = false;
		rootRoute = typeof(TPage).Name;
	}

	TPopup InternalShellShowPopup<TPopup>(TPopup view = null) where TPopup : Popup
	{
		if (view == null)
			view = serviceProvider.GetService<TPopup>();

		view.Closed -= OnShellPopupClosed; // Even if we don't add the event multiple time, to make sure that the PopupIsDisplayed will always be consistent, we unsubscribe the handler if we already subscribed once..
		view.Closed += OnShellPopupClosed;

		// Set before showing the popup. OnShellPopupClosed clears it again.
		this.shellIsDisplayingPopup = true;

		Shell.Current.ShowPopup(view);

		return view;
	}

	/// <summary>
	/// Resets the flag and unsubscribes itself, so the handler lasts for a single showing of the
	/// popup.
	/// </summary>
	void OnShellPopupClosed(object sender, CommunityToolkit.Maui.Core.PopupClosedEventArgs e)
	{
		shellIsDisplayingPopup = false;
		(sender as Popup).Closed -= OnShellPopupClosed;
	}

	/// <summary>
	/// Does not touch the Shell flag. In this mode IsPopupDisplayed depends on the modal stack
	/// count.
	/// </summary>
	TPopup InternalNavigationPageShowPopup<TPopup>(TPopup view = null) where TPopup : Popup
	{
		if (view == null)
			view = serviceProvider.GetService<TPopup>();

		var page = Application.Current.MainPage;
		page.ShowPopup(view);

		return view;
	}

	public bool IsPopupDisplayed()
	{
		// True when the main page has any modal page or a Shell popup is open. In that case
		// ShowPopup returns null and shows nothing.
		if (Application.Current.MainPage != null && Application.Current.MainPage.Navigation.ModalStack.Count > 0 ||
			shellIsDisplayingPopup)
			return true;

		return false;
	}

	public void ShowMenu(bool show = true)
	{
		// Does nothing when no Shell is current.
		if (Shell.Current == null)
			return;

		if (Shell.Current.FlyoutIsPresented == false)
		{
			Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
			Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
		}

		Shell.Current.FlyoutIsPresented = show;
	}

	public Task NavigateBackTo<TPage, TParameter>(TParameter parameter)
		where TPage : Page
		where TParameter : class
	{
		// The NavigationPage path ignores the parameter.
		if (isShell == false)
			return InternalNavigationPageBackTo<TPage>();

		return InternalShellBackTo<TPage, TParameter>(parameter);
	}

	private async Task InternalNavigationPageBackTo<TPage>()
	{
		var pageType = typeof(TPage);

		var navigation = Application.Current.MainPage.Navigation;

		if (navigation != null)
		{
			// Pops until the top page's exact type equals TPage. A derived page type does not
			// count as a match.
			while (navigation.NavigationStack.LastOrDefault()?.GetType() != pageType)
			{
				await navigation.PopAsync();
			}
		}
	}

	private Task InternalShellBackTo<TPage, TParameter>(TParameter parameter)
	{
		var parameters = new Dictionary<string, object>
		{
			{ typeof(TParameter).Name, parameter }
		};

		var pageName = typeof(TPage).Name;
		var stackNavigation = Shell.Current.CurrentState.Location.ToString();

		// For location "//Home/List/Detail" and page "List", the index is 7 + 4 = 11, giving
		// "//Home/List"; a page that is not in the location gives an empty route.
		int pageIndex = stackNavigation.IndexOf(pageName);
		int pageToNavigateToIndex = pageIndex < 0 ? 0 : pageIndex + pageName.Length;

		var backTo = stackNavigation.Substring(0, pageToNavigateToIndex);

		if (!string.IsNullOrEmpty(backTo))
		{
			return Shell.Current.GoToAsync(backTo, parameters);
		}
		return Task.CompletedTask;
	}
}
