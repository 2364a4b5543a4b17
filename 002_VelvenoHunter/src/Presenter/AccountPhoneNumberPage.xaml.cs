/*
 * Sets up the phone number page with its viewmodel, hides the navigation bar and attaches a picker
 * behavior to the country picker, so that a tap on the country area opens the picker by asking
 * that behavior to focus it.
 */
using System;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui.Controls;
using Velveno.Hunter.Behaviors;
using Velveno.Hunter.Presenter.Infrastructure;



namespace Velveno.Hunter.Presenter;

public partial class AccountPhoneNumberPage : HunterPageBase<AccountPhoneNumberViewModel>
{
    /// <summary>
    /// Kept so that Country_Tapped reaches the same behavior instance the constructor attached.
    /// </summary>
    private CustomPickerBehavior pickerBehavior;

    public AccountPhoneNumberPage(AccountPhoneNumberViewModel viewmodel) : base(viewmodel)
    {
        // Must run before countryPicker is used, because it creates the elements named in the
        // XAML.
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);
        this.pickerBehavior = new CustomPickerBehavior();
        this.countryPicker.Behaviors.Add(this.pickerBehavior);
        
    }

    private void Country_Tapped(object? sender, EventArgs e)
    {
        // Déclencher le picker en lui demandant la focus
        this.pickerBehavior!.RequestFocus();
    }
}
