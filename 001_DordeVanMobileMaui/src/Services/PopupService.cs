/*
 * Shows alert dialogs on the application's current main page through DisplayAlert. Error and info
 * alerts use localized titles and an OK label. QuestionPopup returns true when the first proposal
 * is chosen.
 */
using DordeVan.Mobile.Maui;

namespace DordeVan.Mobile.Maui.Services;

public class PopupService : IPopupService
{
	/// <summary>
	/// These strings are read once, when the service is constructed, so an instance keeps the
	/// culture that was current at that moment.
	/// </summary>
	private string commonOk = Strings.common_ok;
	private string errorTitle = Strings.popup_error_title;
	private string infoTitle = Strings.popup_info_title;

	public async Task ErrorPopup(string message) => await Application.Current.MainPage.DisplayAlert(errorTitle, message, commonOk);

	public async Task InfoPopup(string message) => await Application.Current.MainPage.DisplayAlert(infoTitle, message, commonOk);

	public async Task Popup(string subject, string message, string button) => await Application.Current.MainPage.DisplayAlert(subject, message, button);

	public async Task<bool> QuestionPopup(string subject, string question, string firstProposal, string secondProposal) => await Application.Current.MainPage.DisplayAlert(subject, question, firstProposal, secondProposal);
}
