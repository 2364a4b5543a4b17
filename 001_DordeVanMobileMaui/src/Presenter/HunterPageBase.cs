using System.ComponentModel;
#if ANDROID
using Android.Graphics;
using Android.Views;
#endif
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace DordeVan.Mobile.Maui.Presenter
{
    /// <summary>
    /// Page base that binds the page to its view model and wires the view model's events and
    /// property changes while the page is shown.
    /// </summary>
    public abstract class HunterPageBase<TViewModel> : ContentPage where TViewModel : HunterPageViewModelBase
    {
        public TViewModel ViewModel { get; }
        public bool HasTranslucentStatusBar = false;

        public HunterPageBase(TViewModel viewmodel)
        {
            ViewModel = viewmodel;
            BindingContext = viewmodel;
        }

        /// <summary>
        /// Unsubscribe-then-subscribe keeps a single handler even when the page appears several
        /// times, since OnDisappearing may not run between appearances.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Change status bar
#if ANDROID
            if (HasTranslucentStatusBar)
            {
                Platform.CurrentActivity.Window.AddFlags(WindowManagerFlags.TranslucentStatus);
                Platform.CurrentActivity.Window.SetStatusBarColor(Android.Graphics.Color.Transparent);
                // SetDecorFitsSystemWindows exists only from Android API 30, so older versions
                // rely on the translucent flag alone.
                if (OperatingSystem.IsAndroidVersionAtLeast(30))
                    Platform.CurrentActivity.Window.SetDecorFitsSystemWindows(!HasTranslucentStatusBar);
            }
            else
#endif
                Behaviors.Add(new StatusBarBehavior
                {
                    StatusBarColor = Colors.Transparent, StatusBarStyle = StatusBarStyle.DarkContent
                });

            base.OnAppearing();

            ViewModel.PropertyChanged -= ViewModelPropertyChanged;
            ViewModel.PropertyChanged += ViewModelPropertyChanged;

            ViewModel.UnRegisterEvent();
            ViewModel.RegisterEvent();

            // The page's own event registration below runs back on the UI thread.
            await ViewModel.InitAsync();

            // Page events are registered only after InitAsync completes, so overrides can rely on
            // initialised view model state.
            UnRegisterEvents();
            RegisterEvents();
        }

        /// <summary>
        /// Mirrors OnAppearing so no handler keeps the page alive or fires while it is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.PropertyChanged -= ViewModelPropertyChanged;
            ViewModel.UnRegisterEvent();
            UnRegisterEvents();
        }

        protected virtual void OnViewModelPropertyChanged(string propertyName)
        {
        }

        protected virtual void RegisterEvents()
        {
        }

        protected virtual void UnRegisterEvents()
        {
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnViewModelPropertyChanged(e.PropertyName);
        }
    }
}
