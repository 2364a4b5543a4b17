/*
 * Builds the login page in code from styled controls bound to view model properties and commands,
 * with page resources and localized text looked up by key.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Presenter.Infrastructure;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using CustomEntry = DordeVan.Mobile.Maui.Controls.CustomEntry;
using IsReadOnlyToOpacityConverter = DordeVan.Mobile.Maui.Converters.IsReadOnlyToOpacityConverter;
using Loading = Velveno.Hunter.Presenter.Controls.Loading;

namespace Velveno.Hunter.Presenter;

public partial class LoginPage : HunterPageBase<LoginViewModel>
{
    /// <summary>
    /// The loading overlay is added last with proportional bounds 0,0,1,1, so it covers the whole
    /// page above the scroll.
    /// </summary>
    private void InitializeComponent()
    {
        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
        SetValue(NavigationPage.HasNavigationBarProperty, false);
        SetValue(Shell.NavBarIsVisibleProperty, false);
        SetValue(ContentPage.HideSoftInputOnTappedProperty, true);

        var root = new AbsoluteLayout { IgnoreSafeArea = true };

        var backgroundImage = new Image();
        backgroundImage.SetValue(VisualElement.StyleProperty, FindResource("VelvenoBackgroundImage"));
        root.Children.Add(backgroundImage);
        BackgroundImage = backgroundImage;

        var scroll = new ScrollView();
        scroll.SetValue(VisualElement.StyleProperty, FindResource("VelvenoScroll"));

        var scrollContent = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
        scrollContent.SetValue(VisualElement.StyleProperty, FindResource("VelvenoScrollContent"));

        var headerImage = new Image();
        headerImage.SetValue(VisualElement.StyleProperty, FindResource("VelvenoHeaderImage"));
        scrollContent.Children.Add(headerImage);

        var form = new StackLayout { Spacing = 6d, Margin = new Thickness(20d) };

        // Member number
        var loginEntry = new CustomEntry();
        loginEntry.SetValue(VisualElement.StyleProperty, FindResource("VelvenoCustomEntry"));
        loginEntry.SetValue(CustomEntry.FontIconProperty, "U");
        loginEntry.SetBinding(CustomEntry.TextProperty, "Login");
        loginEntry.SetValue(CustomEntry.PlaceholderProperty, Localized("login.entry.login"));
        loginEntry.SetValue(CustomEntry.MaxLengthProperty, 14);
        loginEntry.SetValue(CustomEntry.KeyboardProperty, Keyboard.Numeric);
        loginEntry.SetBinding(CustomEntry.IsValidProperty, "IsLoginValid");
        loginEntry.SetBinding(CustomEntry.IsReadOnlyProperty, "IsDisconnectButton");
        loginEntry.SetValue(CustomEntry.ReturnTypeProperty, ReturnType.Next);
        form.Children.Add(loginEntry);

        // Birth date
        var birthdayLabel = new Label { Padding = new Thickness(0d, 10d) };
        birthdayLabel.SetValue(VisualElement.StyleProperty, FindResource("VelvenoSmallTransparentLabelButton"));
        birthdayLabel.FontSize = Device.GetNamedSize(NamedSize.Default, birthdayLabel.GetType());
        birthdayLabel.SetValue(Label.TextProperty, Localized("login.entry.birthdaylabel"));
        birthdayLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        form.Children.Add(birthdayLabel);

        var opacityConverter = new IsReadOnlyToOpacityConverter();
        var birthdayFrame = new Frame
        {
            Padding = new Thickness(1d),
            HasShadow = false,
            CornerRadius = 0f,
            BackgroundColor = Colors.Transparent
        };
        birthdayFrame.Resources = new ResourceDictionary();
        birthdayFrame.Resources.Add("IsReadOnlyToOpacityConverter", opacityConverter);

        var birthdayRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = Colors.White
        };
        birthdayRow.SetBinding(VisualElement.OpacityProperty, new Binding("IsDisconnectButton", converter: opacityConverter));

        var birthdayIcon = new Label();
        birthdayIcon.SetValue(VisualElement.StyleProperty, FindResource("FontIconLabel"));
        birthdayIcon.Padding = new Thickness(13d, 13d, 10d, 13d);
        birthdayIcon.Text = "A";
        birthdayIcon.FontSize = 16d;
        birthdayIcon.VerticalOptions = LayoutOptions.Center;
        birthdayIcon.HorizontalOptions = LayoutOptions.Center;
        birthdayRow.Children.Add(birthdayIcon);

        var birthdayPicker = new DatePicker
        {
            BackgroundColor = Colors.White,
            Margin = new Thickness(2d),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        birthdayPicker.SetBinding(DatePicker.DateProperty, "BirthDayDate");
        birthdayPicker.SetBinding(VisualElement.InputTransparentProperty, "IsDisconnectButton");
        birthdayRow.Children.Add(birthdayPicker);

        birthdayFrame.Content = birthdayRow;
        form.Children.Add(birthdayFrame);

        // Password
        var passwordEntry = new CustomEntry();
        passwordEntry.SetValue(VisualElement.StyleProperty, FindResource("VelvenoCustomEntry"));
        passwordEntry.SetValue(CustomEntry.FontIconProperty, "M");
        passwordEntry.SetBinding(CustomEntry.TextProperty, "Password");
        passwordEntry.SetValue(CustomEntry.PlaceholderProperty, Localized("login.entry.password"));
        passwordEntry.SetValue(CustomEntry.MaxLengthProperty, 6);
        passwordEntry.SetValue(CustomEntry.KeyboardProperty, Keyboard.Numeric);
        passwordEntry.SetValue(CustomEntry.IsPasswordProperty, true);
        passwordEntry.SetBinding(CustomEntry.IsValidProperty, "IsPasswordValid");
        passwordEntry.SetValue(CustomEntry.ReturnTypeProperty, ReturnType.Done);
        form.Children.Add(passwordEntry);

        var forgetPasswordLabel = new Label { Padding = new Thickness(0d, 10d) };
        forgetPasswordLabel.SetValue(VisualElement.StyleProperty, FindResource("VelvenoSmallTransparentLabelButton"));
        forgetPasswordLabel.SetValue(Label.TextProperty, Localized("login.button.forget_password"));
        forgetPasswordLabel.HorizontalOptions = LayoutOptions.End;
        var forgetPasswordTap = new TapGestureRecognizer();
        forgetPasswordTap.SetBinding(TapGestureRecognizer.CommandProperty, "LostPasswordCommand");
        forgetPasswordLabel.GestureRecognizers.Add(forgetPasswordTap);
        form.Children.Add(forgetPasswordLabel);

        // Terms of use
        var cguLabel = new Label();
        cguLabel.SetValue(VisualElement.StyleProperty, FindResource("VelvenoLightInfoLabel"));
        cguLabel.Margin = new Thickness(20d, 0d, 20d, 10d);
        cguLabel.SetBinding(VisualElement.IsVisibleProperty, "IsCreateAccountVisible");
        cguLabel.HorizontalTextAlignment = TextAlignment.Center;
        cguLabel.HorizontalOptions = LayoutOptions.Center;
        cguLabel.SetValue(Label.TextProperty, Localized("login.label.cgu_text"));

        var cguFormatted = new FormattedString();
        var cguTextSpan = new Span();
        cguTextSpan.SetValue(Span.TextProperty, Localized("login.label.cgu_text"));
        cguFormatted.Spans.Add(cguTextSpan);
        var cguLinkSpan = new Span();
        cguLinkSpan.SetValue(Span.TextProperty, Localized("login.label.cgu"));
        cguLinkSpan.SetValue(Span.StyleProperty, FindResource("VelvenoLightInfoLabelBold"));
        cguFormatted.Spans.Add(cguLinkSpan);
        cguLabel.FormattedText = cguFormatted;

        var cguTap = new TapGestureRecognizer();
        cguTap.SetBinding(TapGestureRecognizer.CommandProperty, "CguCommand");
        cguLabel.GestureRecognizers.Add(cguTap);
        form.Children.Add(cguLabel);
        CguLabel = cguLabel;

        var connectButton = new Button();
        connectButton.SetValue(VisualElement.StyleProperty, FindResource("VelvenoRedButton"));
        connectButton.SetValue(Button.TextProperty, Localized("login.button.connect"));
        connectButton.SetBinding(Button.CommandProperty, "ConnectCommand");
        form.Children.Add(connectButton);

        // FAQ
        var faqFrame = new Frame();
        faqFrame.SetValue(VisualElement.StyleProperty, FindResource("VelvenoFaqFrame"));
        var faqTap = new TapGestureRecognizer();
        faqTap.SetBinding(TapGestureRecognizer.CommandProperty, "FaqCommand");
        faqFrame.GestureRecognizers.Add(faqTap);

        var faqRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.CenterAndExpand
        };

        var faqIcon = new Label();
        faqIcon.SetValue(VisualElement.StyleProperty, FindResource("FontIconLabel"));
        faqIcon.Padding = new Thickness(13d, 0d, 13d, 0d);
        faqIcon.Text = "O";
        faqIcon.TextColor = Colors.White;
        faqIcon.FontSize = 22d;
        faqIcon.HorizontalOptions = LayoutOptions.Center;
        faqRow.Children.Add(faqIcon);

        var faqLabel = new Label();
        faqLabel.SetValue(Label.TextProperty, Localized("common.label.faq"));
        faqLabel.TextColor = Colors.White;
        faqLabel.HorizontalTextAlignment = TextAlignment.Center;
        faqLabel.VerticalTextAlignment = TextAlignment.Center;
        faqLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        faqLabel.SetValue(VisualElement.StyleProperty, FindResource("VelvenoHelpInfoLabel"));
        faqRow.Children.Add(faqLabel);

        faqFrame.Content = faqRow;
        form.Children.Add(faqFrame);

        scrollContent.Children.Add(form);

        // Account creation
        var createAccountPanel = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            Spacing = 6d,
            Margin = new Thickness(20d)
        };
        createAccountPanel.SetBinding(VisualElement.IsVisibleProperty, "IsCreateAccountVisible");

        var noAccountLabel = new Label();
        noAccountLabel.SetValue(VisualElement.StyleProperty, FindResource("VelvenoLightInfoLabel"));
        noAccountLabel.SetValue(Label.TextProperty, Localized("login.label.no_account"));
        noAccountLabel.HorizontalOptions = LayoutOptions.Center;
        noAccountLabel.Margin = new Thickness(0d, 0d, 0d, 4d);
        createAccountPanel.Children.Add(noAccountLabel);

        var createAccountButton = new Button();
        createAccountButton.SetValue(VisualElement.StyleProperty, FindResource("VelvenoLightButton"));
        createAccountButton.BorderWidth = 0d;
        createAccountButton.SetValue(Button.TextProperty, Localized("login.button.create_account"));
        createAccountButton.SetBinding(Button.CommandProperty, "CreateAccountCommand");
        createAccountPanel.Children.Add(createAccountButton);

        scrollContent.Children.Add(createAccountPanel);

        // Sign out
        var disconnectPanel = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            Spacing = 6d,
            Margin = new Thickness(20d)
        };
        disconnectPanel.SetBinding(VisualElement.IsVisibleProperty, "IsDisconnectButton");

        var disconnectButton = new Button();
        disconnectButton.SetValue(VisualElement.StyleProperty, FindResource("VelvenoLightButton"));
        disconnectButton.BorderWidth = 0d;
        disconnectButton.SetValue(Button.TextProperty, Localized("login.button.disconnect"));
        disconnectButton.SetBinding(Button.CommandProperty, "DisconnectCommand");
        disconnectPanel.Children.Add(disconnectButton);

        scrollContent.Children.Add(disconnectPanel);

        scroll.Content = scrollContent;
        root.Children.Add(scroll);

        var loading = new Loading();
        AbsoluteLayout.SetLayoutFlags(loading, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(loading, new Rect(0d, 0d, 1d, 1d));
        loading.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        loading.VerticalOptions = LayoutOptions.FillAndExpand;
        loading.HorizontalOptions = LayoutOptions.FillAndExpand;
        root.Children.Add(loading);

        SetValue(ContentPage.ContentProperty, root);
    }

    private object FindResource(string key)
    {
        // Page resources are checked before application resources, so a page key overrides an
        // application key; a missing key gives null.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private static object Localized(string key)
    {
        // Localized text is resolved without a service provider.
        return new StringsExtension { Text = key }.ProvideValue(null);
    }
}
