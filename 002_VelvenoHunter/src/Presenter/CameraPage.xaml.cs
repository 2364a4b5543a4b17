/*
 * Runs a camera page whose view model drives the camera through PlatformActionRequested. A capture
 * raises MediaCaptured, and the handler copies the image, shows it in the preview in place of the
 * live camera, then passes the media to the view model. Selection changes recolor the two wing
 * buttons and mirror the wing overlay. The view-model event is attached in RegisterEvents and
 * detached in UnRegisterEvents, so those calls must pair.
 */
using CommunityToolkit.Maui.Views;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Presenter.Controls;
using Velveno.Hunter.Viewmodels.Pages;

namespace Velveno.Hunter.Presenter;

public partial class CameraPage : HunterPageBase<CameraViewModel>
{

    public CameraPage(CameraViewModel viewmodel) : base(viewmodel)
    {
        InitializeComponent();
        // The media is copied into a memory stream before dispatching, and all control changes
        // then run through the Dispatcher.
        SamplingCamera.MediaCaptured += (sender, e) =>
        {
            MemoryStream stream = new MemoryStream();
            e.Media.CopyTo(stream);
            Dispatcher.Dispatch(() =>
            {
                SamplingPreview.Source = ImageSource.FromStream(() =>
                {
                    // Rewinding on every factory call means each read of the image starts at the
                    // first byte.
                    stream.Position = 0;
                    return stream;
                });
                SamplingCamera.IsVisible = false;
                SamplingPreview.IsVisible = true;
                ViewModel.ProcessCapturedMedia(e.Media);
            });
        };
    }

    protected override void RegisterEvents()
    {
        base.RegisterEvents();
        ViewModel.PlatformActionRequested += Viewmodel_PlatformActionRequested;
    }

    protected override void UnRegisterEvents()
    {
        base.UnRegisterEvents();
        // Detaching the same handler keeps repeated register/unregister cycles from stacking
        // handlers.
        ViewModel.PlatformActionRequested -= Viewmodel_PlatformActionRequested;
    }

    protected override void OnViewModelPropertyChanged(string propertyName)
    {
        if (propertyName == nameof(ViewModel.Selection))
        {
            // Any value other than LEFT highlights the right button.
            if (ViewModel.Selection == TwoChoicesSelection.LEFT)
            {
                LeftWingButton.TextColor = Colors.White;
                RightWingButton.TextColor = Colors.Grey;
            }
            else
            {
                LeftWingButton.TextColor = Colors.Grey;
                RightWingButton.TextColor = Colors.White;
            }
            // A ScaleX of -1 mirrors the overlay horizontally for the left side. This runs only
            // when Selection changes, not when CurrentSide changes alone.
            if (ViewModel.CurrentSide == SampleSide.LEFT)
                WingsImageOverlay.ScaleX = -1;
            else
                WingsImageOverlay.ScaleX = 1;
        }
    }

    private void Viewmodel_PlatformActionRequested(object? sender, SamplingCameraActionEventArgs e)
    {
        switch (e.CameraAction)
        {
            // Both capture actions take the same path, and nothing here tells the two cameras
            // apart.
            case SamplingCameraAction.CaptureCamera1:
            case SamplingCameraAction.CaptureCamera2:
                SamplingCamera.CaptureImage(CancellationToken.None);
                break;
            case SamplingCameraAction.OpenCamera:
                // This reverses the capture handler's visibility switch and returns to the live
                // view.
                SamplingCamera.IsVisible = true;
                SamplingPreview.IsVisible = false;
                break;
        }
    }
}
