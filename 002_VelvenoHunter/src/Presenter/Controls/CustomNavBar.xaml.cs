using System;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Velveno.Hunter.Presenter.Controls;

/// <summary>
/// Displays the NavBar on pages
/// </summary>
public partial class CustomNavBar
{
    /// <summary>
    /// TwoWay is the only two-way property here; an empty or null Title shows the logo image
    /// instead of the title label.
    /// </summary>
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomNavBar), null,
            BindingMode.TwoWay);

    /// <summary>
    /// Chooses between the hamburger and back button, which share column 0 and are never shown
    /// together; the default false shows the back button.
    /// </summary>
    public static readonly BindableProperty IsRootPageProperty =
        BindableProperty.Create(nameof(IsRootPage), typeof(bool), typeof(CustomNavBar), false,
            BindingMode.OneWay);

    /// <summary>
    /// One command serves both the hamburger and back buttons and is executed with a null
    /// parameter.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomNavBar), null,
            BindingMode.OneWay);

    public static readonly BindableProperty IsToolbarItemVisibleProperty =
        BindableProperty.Create(nameof(IsToolbarItemVisible), typeof(bool), typeof(CustomNavBar), false,
            BindingMode.OneWay);

    /// <summary>
    /// Bound straight to the right-hand tap recognizer, so its CanExecute and parameter handling
    /// come from the gesture, not from this class.
    /// </summary>
    public static readonly BindableProperty ToolbarItemCommandProperty =
        BindableProperty.Create(nameof(ToolbarItemCommand), typeof(ICommand), typeof(CustomNavBar), null,
            BindingMode.OneWay);

    public static readonly BindableProperty ToolbarItemTextProperty =
        BindableProperty.Create(nameof(ToolbarItemText), typeof(string), typeof(CustomNavBar), null,
            BindingMode.OneWay);

    /// <summary>
    /// Title displayed in the center of the nav bar
    /// </summary>
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Flags that indicates if its root page. If False, back button is visible to navigate back
    /// </summary>
    public bool IsRootPage
    {
        get => (bool)GetValue(IsRootPageProperty);
        set => SetValue(IsRootPageProperty, value);
    }

    /// <summary>
    /// Command to trigger when interacting with hamburger or back button
    /// </summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Flag to indicate that a ToolbarItem in the navbar is available
    /// </summary>
    public bool IsToolbarItemVisible
    {
        get => (bool)GetValue(IsToolbarItemVisibleProperty);
        set => SetValue(IsToolbarItemVisibleProperty, value);
    }

    /// <summary>
    /// Command to be bonded to an available ToolbarItem in the navbar
    /// </summary>
    public ICommand ToolbarItemCommand
    {
        get => (ICommand)GetValue(ToolbarItemCommandProperty);
        set => SetValue(ToolbarItemCommandProperty, value);
    }

    /// <summary>
    /// Text to display within an available ToolbarItem in the navbar
    /// </summary>
    public string ToolbarItemText
    {
        get => (string)GetValue(ToolbarItemTextProperty);
        set => SetValue(ToolbarItemTextProperty, value);
    }

    /// <summary>
    /// Initializes the NavBar
    /// </summary>
    public CustomNavBar()
    {
        InitializeComponent();
    }

    public void On_HamburgerIcon_Tapped(object sender, EventArgs e)
    {
        // A null Command makes the hamburger tap do nothing.
        Command?.Execute(null);
    }

    public void On_BackIcon_Tapped(object sender, EventArgs e)
    {
        // With no Command and a non-empty stack, the back button pops the app's MainPage
        // navigation, not this view's own Navigation; otherwise the Command runs, and nothing
        // happens when it is null.
        if (Command == null && Navigation.NavigationStack.Count > 0)
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }
        else
        {
            Command?.Execute(null);
        }
    }
}
