using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace Velveno.Hunter.Handlers;
/// <summary>
/// Android entry handler that drives focus and the soft keyboard by hand instead of relying on the
/// default focus behaviour.
/// </summary>
public class CustomEntryHandler : EntryHandler
{
	protected override void ConnectHandler(AppCompatEditText platformView)
	{
		base.ConnectHandler(platformView);

		//Patch for weird focus issue on entry:
		//because the entry don't want to accept a change in the focused state
		// i have to do this patch for entry, bizzare but that's the way without use the "Focus()" method
		platformView.FocusChange += PlatformView_FocusChange;
	}

	protected override void DisconnectHandler(AppCompatEditText platformView)
	{
		base.DisconnectHandler(platformView);
		platformView.FocusChange -= PlatformView_FocusChange;
	}

	/// <summary>
	/// Gaining focus shows the keyboard; losing it makes the parent focusable in touch mode so
	/// focus has somewhere to go, then hides the keyboard.
	/// </summary>
	private void PlatformView_FocusChange(object? sender, Android.Views.View.FocusChangeEventArgs args)
	{
		if (args.HasFocus)
		{
			ShowKeyboard();
			return;
        }

		var entry = (AppCompatEditText)sender!;
		if (entry.Parent is Android.Views.View parent)
		{
			// Without a focusable parent, a cleared focus can land straight back on this entry.
			parent.FocusableInTouchMode = true;
		}

		HideKeyboard(entry);
    }

	/// <summary>
	/// The entry is not focusable by key navigation but stays focusable in touch mode, so only a
	/// tap gives it focus.
	/// </summary>
	protected override AppCompatEditText CreatePlatformView()
	{
		var platformView = base.CreatePlatformView();

		//Patch for weird focus issue on entry:
		platformView.Focusable = false;
		platformView.FocusableInTouchMode = true;
		platformView.ImeOptions = ImeAction.Previous;
		// Done and Next both clear focus, which goes through the focus handler above and hides the
		// keyboard.
		platformView.EditorAction += PlatformView_EditorAction;

		return platformView;
	}

	private void PlatformView_EditorAction(object? sender, TextView.EditorActionEventArgs e)
	{
		if (e.ActionId == Android.Views.InputMethods.ImeAction.Done || e.ActionId == Android.Views.InputMethods.ImeAction.Next)
		{
			((AppCompatEditText)sender!).ClearFocus();
			// Marking the action handled keeps Android from also moving focus to the next field.
			e.Handled = true;
		}
	}

	private void ShowKeyboard()
	{
		var imm = (InputMethodManager)global::Android.App.Application.Context.GetSystemService(Context.InputMethodService)!;
		// Forced keeps the keyboard up even when the system would not show it for a programmatic
		// focus.
		imm.ShowSoftInput(PlatformView, ShowFlags.Forced);
	}

	private void HideKeyboard(Android.Views.View view)
	{
		var imm = (InputMethodManager)global::Android.App.Application.Context.GetSystemService(Context.InputMethodService)!;
		imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
    }
}
