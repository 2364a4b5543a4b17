/*
 * A camera view that draws nothing itself. It exposes Sample and SamplingCameraState as bindable
 * properties that bind one way by default, and it relays action requests to both code and
 * platform. RequestPlatformAction wraps the action in event args and raises TakePictureRequest for
 * managed subscribers. It then passes the same args to the platform handler.
 */
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Viewmodels.Pages;

namespace Velveno.Hunter.Presenter.Controls;

public class SamplingCamera : View
{
  public static BindableProperty SamplingCameraStateProperty =
      BindableProperty.Create(nameof(SamplingCameraState),
                               typeof(SamplingCameraState),
                                typeof(SamplingCamera),
                                defaultBindingMode: BindingMode.OneWay);

  public static BindableProperty SampleProperty =
      BindableProperty.Create(nameof(Sample),
          typeof(Sample),
          typeof(SamplingCamera),
          defaultBindingMode: BindingMode.OneWay);

  public Sample Sample
  {
    get => (Sample)GetValue(SampleProperty);
    set => SetValue(SampleProperty, value);
  }
  public SamplingCameraState SamplingCameraState
  {
    get => (SamplingCameraState)GetValue(SamplingCameraStateProperty);
    set => SetValue(SamplingCameraStateProperty, value);
  }

  public event EventHandler<SamplingCameraActionEventArgs> TakePictureRequest;

  public void RequestPlatformAction(SamplingCameraAction action)
  {
    var args = new SamplingCameraActionEventArgs(action);
    TakePictureRequest?.Invoke(this, args);
    // The handler command key is the event's name, "TakePictureRequest", so a platform mapping
    // must use that exact string; with no handler attached this step does nothing.
    Handler?.Invoke(nameof(TakePictureRequest), args);
  }

  public SamplingCamera()
  {
  }
}
public class SamplingCameraActionEventArgs : EventArgs
{
  public SamplingCameraActionEventArgs(SamplingCameraAction cameraAction)
  {
    this.CameraAction = cameraAction;
  }
  public SamplingCameraAction CameraAction { get; set; }

}
