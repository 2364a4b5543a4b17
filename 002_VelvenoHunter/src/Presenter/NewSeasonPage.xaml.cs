/*
 * Shows a popup whose root view is capped at 80% of the screen width, plus two plain data holders.
 */
using CommunityToolkit.Maui.Views;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Viewmodels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices;
namespace Velveno.Hunter.Presenter;

public class NewSeasonItem
{
    public string Description { get; set; }
    public string Logo { get; set; }
}

public partial class NewSeasonPage : HunterPopupBase<NewSeasonViewModel>
{
    public NewSeasonPage(NewSeasonViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        // Pixel width over density gives device-independent units: 1080 px at density 2.75 is
        // about 393, capped to about 314. Root is set by InitializeComponent, so this must come
        // after it.
        Root.MaximumWidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * .8;
    }
}
public class HistoryParameter
{
    public bool ShouldDisplayBar { get; set; }
}
