/*
 * Focuses the department picker when the view model raises IsDepPickerFocus as true, listening
 * only while the page is shown.
 */
using System.ComponentModel;
using Velveno.Hunter.Presenter.Infrastructure;
using Velveno.Hunter.Viewmodels;
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Presenter;

public partial class QuotasPage : HunterPageBase<QuotasViewModel>
{
	public QuotasPage(QuotasViewModel viewmodel) : base(viewmodel)
	{
		InitializeComponent();
	}

	private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ViewModel.IsDepPickerFocus))
		{
			// A change to false leaves focus where it is.
			if (ViewModel.IsDepPickerFocus)
				DepartmentPicker.ForceFocus();
		}
	}

	protected override void OnAppearing()
	{
		// Removing first keeps a repeated appearance from attaching the handler twice, which would
		// run it twice per change.
		ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
		ViewModel.PropertyChanged += ViewModel_PropertyChanged;

		base.OnAppearing();
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

		ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
	}
}
