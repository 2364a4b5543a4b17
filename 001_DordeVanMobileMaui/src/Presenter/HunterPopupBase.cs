/*
 * Popup base that keeps the given view model and makes it the binding context, so XAML bindings
 * resolve against it.
 */
using CommunityToolkit.Maui.Views;

namespace DordeVan.Mobile.Maui.Presenter
{
    public abstract class HunterPopupBase<TViewModel> : Popup where TViewModel : ViewModelBase
    {
        private readonly TViewModel viewModel;
        public TViewModel ViewModel => viewModel;

        public HunterPopupBase(TViewModel viewModel)
        {
            this.viewModel = viewModel;
            BindingContext = viewModel;
        }
    }
}
