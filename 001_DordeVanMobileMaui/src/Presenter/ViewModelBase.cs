using CommunityToolkit.Mvvm.ComponentModel;

namespace DordeVan.Mobile.Maui.Presenter
{
    /// <summary>
    /// Base class for each ViewModel
    /// </summary>
    public abstract partial class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// The generated IsLoading property raises PropertyChanged, which HunterPageBase forwards
        /// to OnViewModelPropertyChanged.
        /// </summary>
        [ObservableProperty] private bool isLoading;
    }
}
