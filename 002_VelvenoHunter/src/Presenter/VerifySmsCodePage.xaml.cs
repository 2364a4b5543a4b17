namespace Velveno.Hunter.Presenter
{
	using Viewmodels;

	/// <summary>
	/// Modèle de page pour vérifier un nouveau code SMS.
	/// </summary>
	public partial class VerifySmsCodePage : DordeVan.Mobile.Maui.Presenter.HunterPageBase<VerifySmsCodeViewModel>
	{
		/// <summary>
		/// Constructeur.
		/// </summary>
		/// <param name="viewmodel">Viewmodel.</param>
		public VerifySmsCodePage(VerifySmsCodeViewModel viewmodel) : base(viewmodel)
		{
			// Builds the XAML tree first; the page ignores the safe area, so the background image
			// is meant to extend beneath the translucent status bar.
			InitializeComponent();

			// Très important d'avoir un statut bar translucide.
			HasTranslucentStatusBar = true;
		}
	}
}
