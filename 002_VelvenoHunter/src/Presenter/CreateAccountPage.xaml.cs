/*
 * Builds the account-creation page, keeps one picker behavior so tapping the country area can open
 * the country picker, and slides the scroll container up while the password entry has focus.
 */
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Behaviors;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls;

namespace Velveno.Hunter.Presenter;

public partial class CreateAccountPage : HunterPageBase<CreateAccountViewModel>
{
    private CustomPickerBehavior pickerBehavior;

    public CreateAccountPage(CreateAccountViewModel viewmodel) : base(viewmodel)
    {
        this.InitializeComponent();
        this.HasTranslucentStatusBar = true;
        // Kept in a field so Country_Tapped calls RequestFocus on the same behavior attached to
        // the picker.
        this.pickerBehavior = new CustomPickerBehavior();
        this.countryPicker.Behaviors.Add(this.pickerBehavior);
    }

    private void Country_Tapped(object? sender, TappedEventArgs e)
    {
        this.pickerBehavior.RequestFocus();
    }

    private void PasswordEntry_Focused(object? sender, FocusEventArgs e)
    {
        // The shift applies only when the form is tall relative to the background, e.g. 400 / 800
        // = 0.5 > 0.4 moves the content 30 units up over 150 ms.
        if (this.FormContainer.Height / this.BackgroundImage.Height > 0.4)
        {
            this.ScrollContainer.TranslateTo(0, -30, 150);
        }
    }

    private void PasswordEntry_Unfocused(object? sender, FocusEventArgs e)
    {
        // Retour à la position initiale transtions
        this.ScrollContainer.TranslateTo(0, 0, 150);
    }

    private void CountryPicker_Unfocused(object sender, FocusEventArgs e)
    {
        this.countryPicker.IsEnabled = false;
    }
}
