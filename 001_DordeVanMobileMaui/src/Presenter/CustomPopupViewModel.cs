using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DordeVan.Mobile.Maui.Presenter
{
	/// <summary>
	/// Displays a popup in the application
	/// </summary>
	public class CustomPopupViewModel : ViewModelBase
	{
		/// <summary>
		/// Logo displayed in the popup
		/// </summary>
		public string Logo { get; set; }

		/// <summary>
		/// Popup title
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Popup sub title
		/// </summary>
		public string SubTitle { get; set; }

		/// <summary>
		/// Popup message
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Left button text
		/// </summary>
		public string LeftyButtonText { get; set; }

		/// <summary>
		/// Left button command
		/// </summary>
		public IAsyncRelayCommand LeftyButtonCommand { get; set; }

		/// <summary>
		/// Right button text
		/// </summary>
		public string RightyButtonText { get; set; }

		/// <summary>
		/// Right button command
		/// </summary>
		public IAsyncRelayCommand RightyButtonCommand { get; set; }

		/// <summary>
		/// Dissmiss popup command
		/// </summary>
		public IAsyncRelayCommand DissmissCommand { get; set; }

		/// <summary>
		/// Popup can be dismisss
		/// </summary>
		public bool CanBeDismiss { get; set; } = true;

		/// <summary>
		/// popup will be dismiss after click
		/// </summary>
		public bool DismissAfterClick { get; set; } = true;

		/// <summary>
		/// formatted text to be displayed
		/// </summary>
		public FormattedString FormattedTextMessage { get; set; }
	}
}
