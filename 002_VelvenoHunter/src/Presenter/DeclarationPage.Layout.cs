/*
 * Builds the declaration form in code: a nav bar row above a scrolling form, with a Loading
 * overlay spanning both rows. Most controls bind by property name to the view model, and three are
 * kept in fields.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Converters;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Presenter.Infrastructure;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Velveno.Hunter.Presenter;

public partial class DeclarationPage : HunterPageBase<DeclarationViewModel>
{
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(layout))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(qtyEntry))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(territoryEntry))]
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "IntToVisibilityConverter", new IntToVisibilityConverter() },
            { "InverseBoolConverter", new InverseBoolConverter() }
        };

        Title = "Déclaration";
        Shell.SetNavBarIsVisible(this, false);
        HideSoftInputOnTapped = true;

        var rootGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        var navBar = new CustomNavBar
        {
            VerticalOptions = LayoutOptions.Start
        };
        navBar.SetBinding(CustomNavBar.CommandProperty, "BackCommand");
        navBar.SetValue(CustomNavBar.IsRootPageProperty, false);
        navBar.SetValue(CustomNavBar.TitleProperty, Localize("declaration.title"));
        rootGrid.Add(navBar);

        var scrollView = new ScrollView();
        Grid.SetRow(scrollView, 1);

        var mainLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };

        var formLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.StartAndExpand,
            Spacing = 16,
            Margin = new Thickness(20, 20)
        };

        // Declaration date
        var dateLabel = new Label
        {
            Style = (Style)FindResource("VelvenoDateInfoLabel"),
            HorizontalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        dateLabel.SetBinding(Label.TextProperty, new Binding("DeclarationDate") { StringFormat = "Le {0:dd/MM/yyyy} à {0:HH:mm}" });
        formLayout.Add(dateLabel);

        // Species selector
        var speciesBorder = new Border
        {
            Style = (Style)FindResource("ShadowBorder"),
            HeightRequest = 54,
            Padding = new Thickness(16, 8)
        };
        var speciesTap = new TapGestureRecognizer();
        speciesTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectSpeciesCommand");
        speciesBorder.GestureRecognizers.Add(speciesTap);

        var speciesGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        var speciesLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("VelvenoGrayCardInfoHeader")
        };
        Grid.SetColumn(speciesLabel, 0);
        speciesLabel.SetBinding(Label.TextProperty, new Binding("SelectedSpecies.Name")
        {
            Converter = (IValueConverter)FindResource("StringCaseConverter"),
            ConverterParameter = "u",
            FallbackValue = Localize("declaration.label.species")
        });
        speciesGrid.Add(speciesLabel);

        var speciesIcon = new Label
        {
            Style = (Style)FindResource("VelvenoRedCardInfoIcon"),
            VerticalTextAlignment = TextAlignment.Center,
            Text = "d"
        };
        Grid.SetColumn(speciesIcon, 1);
        speciesGrid.Add(speciesIcon);

        speciesBorder.Content = speciesGrid;
        formLayout.Add(speciesBorder);

        // Hunting mode selector
        var huntingModeBorder = new Border
        {
            Style = (Style)FindResource("ShadowBorder"),
            HeightRequest = 54,
            Padding = new Thickness(16, 8),
            BackgroundColor = Colors.White
        };
        huntingModeBorder.SetBinding(VisualElement.IsEnabledProperty, "IsHuntingModesPickerEnable");
        huntingModeBorder.SetBinding(VisualElement.IsVisibleProperty, "IsHuntingModesPickerVisible");
        VisualStateManager.SetVisualStateGroups(huntingModeBorder, new VisualStateGroupList
        {
            new VisualStateGroup
            {
                Name = "CommonStates",
                States =
                {
                    new VisualState { Name = "Normal" },
                    new VisualState
                    {
                        Name = "Disabled",
                        Setters =
                        {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Silver },
                            new Setter { Property = VisualElement.OpacityProperty, Value = 0.85 }
                        }
                    }
                }
            }
        });
        var huntingModeTap = new TapGestureRecognizer();
        huntingModeTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectHuntingModeCommand");
        huntingModeBorder.GestureRecognizers.Add(huntingModeTap);

        var huntingModeGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        var huntingModeLabel = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("VelvenoGrayCardInfoHeader")
        };
        Grid.SetColumn(huntingModeLabel, 0);
        huntingModeLabel.SetBinding(Label.TextProperty, new Binding("SelectedHuntingMode.Name")
        {
            Converter = (IValueConverter)FindResource("StringCaseConverter"),
            ConverterParameter = "u",
            FallbackValue = Localize("declaration.label.hunting_mode")
        });
        huntingModeGrid.Add(huntingModeLabel);

        var huntingModeIcon = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("VelvenoRedCardInfoIcon"),
            Text = "d"
        };
        Grid.SetColumn(huntingModeIcon, 1);
        huntingModeGrid.Add(huntingModeIcon);

        huntingModeBorder.Content = huntingModeGrid;
        formLayout.Add(huntingModeBorder);

        // Quantity
        var quantityBorder = new Border
        {
            Style = (Style)FindResource("ShadowBorder"),
            HeightRequest = 54,
            Padding = new Thickness(20, 0)
        };
        var quantityLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal
        };
        var quantityTap = new TapGestureRecognizer();
        quantityTap.Tapped += Quantity_Tapped;
        quantityLayout.GestureRecognizers.Add(quantityTap);

        var quantityLabel = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("VelvenoGrayCardInfoHeader")
        };
        quantityLabel.SetValue(Label.TextProperty, Localize("declaration.label.quantity"));
        quantityLayout.Add(quantityLabel);

        var quantityEntry = new Entry
        {
            Style = (Style)FindResource("VelvenoRedCardInfoEntry"),
            HorizontalOptions = LayoutOptions.EndAndExpand,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            MinimumWidthRequest = 30,
            Keyboard = Keyboard.Numeric,
            MaxLength = 2,
            ReturnType = ReturnType.Done,
            Margin = new Thickness(0)
        };
        quantityEntry.SetBinding(Entry.TextProperty, "QuantityDisplayed");
        quantityEntry.Focused += QtyEntry_Focused;
        quantityEntry.SetBinding(Entry.ReturnCommandProperty, "ValidateQtyCommand");
        quantityLayout.Add(quantityEntry);

        quantityBorder.Content = quantityLayout;
        formLayout.Add(quantityBorder);

        // Maximum per declaration
        var maxPerDeclarationLabel = new Label
        {
            Style = (Style)FindResource("CustomNavBarTitle"),
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center,
            TranslationY = 0
        };
        maxPerDeclarationLabel.SetBinding(Label.TextProperty, new Binding("SelectedSpecies.MaxPerDeclaration")
        {
            StringFormat = (string)Localize("declaration.label.max_per_declaration")
        });
        maxPerDeclarationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedSpecies.MaxPerDeclaration")
        {
            Converter = (IValueConverter)FindResource("IntToVisibilityConverter"),
            FallbackValue = "false"
        });
        formLayout.Add(maxPerDeclarationLabel);

        // Department
        var departmentPicker = new DepartmentPickerControl();
        departmentPicker.SetValue(DepartmentPickerControl.MainLabelTextProperty, Localize("common.label.department"));
        formLayout.Add(departmentPicker);

        // Geolocation
        var geolocationLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 10,
            Margin = new Thickness(0, 8, 0, 0)
        };
        var geolocationLabel = new Label
        {
            Style = (Style)FindResource("VelvenoGrayInfoLabel"),
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            LineBreakMode = LineBreakMode.WordWrap
        };
        geolocationLabel.SetValue(Label.TextProperty, Localize("declaration.label.geolocation"));
        geolocationLayout.Add(geolocationLabel);

        var geolocationSwitch = new Switch
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            OnColor = (Color)FindResource("VelvenoDarkRedColor")
        };
        geolocationSwitch.SetBinding(Switch.IsToggledProperty, "IsDeclarationGeolocalized");
        geolocationSwitch.SetBinding(VisualElement.IsEnabledProperty, "IsGeolocationAuthorized");
        geolocationLayout.Add(geolocationSwitch);

        formLayout.Add(geolocationLayout);

        // DPM
        var dpmLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 10,
            Padding = new Thickness(0),
            Margin = new Thickness(0, -8, 0, 0)
        };
        var dpmLabel = new Label
        {
            Style = (Style)FindResource("VelvenoGrayInfoLabel"),
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            LineBreakMode = LineBreakMode.WordWrap
        };
        dpmLabel.SetValue(Label.TextProperty, Localize("declaration.label.dpm"));
        dpmLayout.Add(dpmLabel);

        var dpmSwitch = new Switch
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            OnColor = (Color)FindResource("VelvenoDarkRedColor")
        };
        Grid.SetColumn(dpmSwitch, 1);
        dpmSwitch.SetBinding(Switch.IsToggledProperty, "IsDPM");
        dpmLayout.Add(dpmSwitch);

        formLayout.Add(dpmLayout);

        // Territory
        var territoryBorder = new Border
        {
            Style = (Style)FindResource("ShadowBorder"),
            HeightRequest = 80,
            Padding = new Thickness(20, 0)
        };
        territoryBorder.SetBinding(VisualElement.IsVisibleProperty, "IsTerritoryAvailable");

        var territoryLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical
        };
        var territoryLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(5),
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("VelvenoGrayCardInfoHeader")
        };
        territoryLabel.SetValue(Label.TextProperty, Localize("declaration.label.territory"));
        territoryLayout.Add(territoryLabel);

        var territoryTextEntry = new Entry
        {
            Style = (Style)FindResource("VelvenoRedCardInfoEntry"),
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            MinimumWidthRequest = 30,
            Keyboard = Keyboard.Text,
            MaxLength = 200,
            ReturnType = ReturnType.Done,
            Placeholder = "Entrez le territoire",
            Margin = new Thickness(0)
        };
        territoryTextEntry.SetBinding(Entry.TextProperty, "Territory");
        territoryTextEntry.Focused += Entry_Focused;
        territoryTextEntry.Unfocused += Entry_Unfocused;
        territoryLayout.Add(territoryTextEntry);

        territoryBorder.Content = territoryLayout;
        formLayout.Add(territoryBorder);

        mainLayout.Add(formLayout);

        // Buttons
        var buttonsLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(20)
        };
        var buttonsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var cancelButton = new Button
        {
            Style = (Style)FindResource("VelvenoLightButton"),
            Margin = new Thickness(0, 0, 10, 0)
        };
        cancelButton.SetValue(Button.TextProperty, Localize("declaration.button.cancel"));
        cancelButton.SetBinding(Button.CommandProperty, "CancelCommand");
        buttonsGrid.Add(cancelButton);

        var validateButton = new Button
        {
            Style = (Style)FindResource("VelvenoRedButton"),
            Margin = new Thickness(10, 0, 0, 0)
        };
        Grid.SetColumn(validateButton, 1);
        validateButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDeclarationCreationInProces")
        {
            Converter = (IValueConverter)FindResource("InverseBoolConverter")
        });
        validateButton.SetValue(Button.TextProperty, Localize("declaration.button.validate"));
        validateButton.SetBinding(Button.CommandProperty, "SubmitCommand");
        buttonsGrid.Add(validateButton);

        buttonsLayout.Add(buttonsGrid);
        mainLayout.Add(buttonsLayout);

        scrollView.Content = mainLayout;
        rootGrid.Add(scrollView);

        var loading = new Loading
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRowSpan(loading, 2);
        loading.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
        rootGrid.Add(loading);

        layout = mainLayout;
        qtyEntry = quantityEntry;
        territoryEntry = territoryTextEntry;

        Content = rootGrid;
    }

    /// <summary>
    /// Page resources hold only the two converters, so other keys come from the application
    /// dictionary, whose indexer throws on unknown keys.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return Application.Current.Resources[key];
    }

    private static object Localize(string key)
    {
        return new StringsExtension { Text = key }.ProvideValue(null);
    }
}
