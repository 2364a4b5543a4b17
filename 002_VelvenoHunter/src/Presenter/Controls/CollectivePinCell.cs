/*
 * Shows one of five visual states for a CollectivePin value. Assigning Pin, usually through a
 * binding, runs PinPropertyChanged, which sets exactly one of five boolean bindable properties to
 * true and the other four to false. Those flags are public bindable properties, so other bindings
 * can follow them. The view itself keeps no state beyond these bindable values.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Velveno.Hunter.Presenter.Controls;

public partial class CollectivePinCell : ContentView
{
	/// <summary>
	/// Defaults to None and binds one-way. MAUI runs PinPropertyChanged only when the new value
	/// differs from the stored one, so reassigning the same pin does nothing.
	/// </summary>
	public static readonly BindableProperty PinProperty = BindableProperty.Create(nameof(Pin), typeof(Velveno.Hunter.Api.Client.CollectivePin), typeof(CollectivePinCell), Velveno.Hunter.Api.Client.CollectivePin.None, BindingMode.OneWay, propertyChanged: PinPropertyChanged);

	public Velveno.Hunter.Api.Client.CollectivePin Pin
	{
		get => (Velveno.Hunter.Api.Client.CollectivePin)GetValue(PinProperty);
		set => SetValue(PinProperty, value);
	}

	/// <summary>
	/// Until Pin first changes away from its default None, this callback never runs, so all five
	/// flags keep their default false rather than showing the None case.
	/// </summary>
	static void PinPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (newValue != null)
		{
			var cell = (CollectivePinCell)bindable;
			if (cell != null)
			{
				switch ((Velveno.Hunter.Api.Client.CollectivePin)newValue)
				{
					// The default branch catches None and any value without its own case below,
					// such as an integer cast to CollectivePin, and shows the None state for it.
					default:
						cell.IsNoneCaseVisible = true;
						cell.IsBlockedCaseVisible = false;
						cell.IsWarnCaseVisible = false;
						cell.IsWarnCheckCaseVisible = false;
						cell.IsCheckCaseVisible = false;
						break;
					// Each case writes all five flags, so the previous state is always cleared.
					// For example, going from Warn to Blocked turns IsWarnCaseVisible off and
					// IsBlockedCaseVisible on.
					case Velveno.Hunter.Api.Client.CollectivePin.Blocked:
						cell.IsNoneCaseVisible = false;
						cell.IsBlockedCaseVisible = true;
						cell.IsWarnCaseVisible = false;
						cell.IsWarnCheckCaseVisible = false;
						cell.IsCheckCaseVisible = false;
						break;
					case Velveno.Hunter.Api.Client.CollectivePin.Warn:
						cell.IsNoneCaseVisible = false;
						cell.IsBlockedCaseVisible = false;
						cell.IsWarnCaseVisible = true;
						cell.IsWarnCheckCaseVisible = false;
						cell.IsCheckCaseVisible = false;
						break;
					case Velveno.Hunter.Api.Client.CollectivePin.WarnCheck:
						cell.IsNoneCaseVisible = false;
						cell.IsBlockedCaseVisible = false;
						cell.IsWarnCaseVisible = false;
						cell.IsWarnCheckCaseVisible = true;
						cell.IsCheckCaseVisible = false;
						break;
					case Velveno.Hunter.Api.Client.CollectivePin.Check:
						cell.IsNoneCaseVisible = false;
						cell.IsBlockedCaseVisible = false;
						cell.IsWarnCaseVisible = false;
						cell.IsWarnCheckCaseVisible = false;
						cell.IsCheckCaseVisible = true;
						break;
				}
			}
		}
	}

	/// <summary>
	/// All five visibility flags default to false and are written only by PinPropertyChanged in
	/// this code.
	/// </summary>
	public static readonly BindableProperty IsNoneCaseVisibleProperty = BindableProperty.Create(nameof(IsNoneCaseVisible), typeof(bool), typeof(CollectivePinCell), false, BindingMode.OneWay);

	public bool IsNoneCaseVisible
	{
		get => (bool)GetValue(IsNoneCaseVisibleProperty);
		set => SetValue(IsNoneCaseVisibleProperty, value);
	}

	public static readonly BindableProperty IsBlockedCaseVisibleProperty = BindableProperty.Create(nameof(IsBlockedCaseVisible), typeof(bool), typeof(CollectivePinCell), false, BindingMode.OneWay);

	public bool IsBlockedCaseVisible
	{
		get => (bool)GetValue(IsBlockedCaseVisibleProperty);
		set => SetValue(IsBlockedCaseVisibleProperty, value);
	}

	public static readonly BindableProperty IsWarnCaseVisibleProperty = BindableProperty.Create(nameof(IsWarnCaseVisible), typeof(bool), typeof(CollectivePinCell), false, BindingMode.OneWay);

	public bool IsWarnCaseVisible
	{
		get => (bool)GetValue(IsWarnCaseVisibleProperty);
		set => SetValue(IsWarnCaseVisibleProperty, value);
	}

	public static readonly BindableProperty IsWarnCheckCaseVisibleProperty = BindableProperty.Create(nameof(IsWarnCheckCaseVisible), typeof(bool), typeof(CollectivePinCell), false, BindingMode.OneWay);

	public bool IsWarnCheckCaseVisible
	{
		get => (bool)GetValue(IsWarnCheckCaseVisibleProperty);
		set => SetValue(IsWarnCheckCaseVisibleProperty, value);
	}

	public static readonly BindableProperty IsCheckCaseVisibleProperty = BindableProperty.Create(nameof(IsCheckCaseVisible), typeof(bool), typeof(CollectivePinCell), false, BindingMode.OneWay);

	public bool IsCheckCaseVisible
	{
		get => (bool)GetValue(IsCheckCaseVisibleProperty);
		set => SetValue(IsCheckCaseVisibleProperty, value);
	}

	/// <summary>
	/// InitializeComponent builds the XAML-declared content of this partial class.
	/// </summary>
	public CollectivePinCell()
	{
		InitializeComponent();
	}
}
