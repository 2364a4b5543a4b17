/*
 * Page whose whole layout comes from its paired XAML markup.
 */
using Velveno.Hunter.Presenter.Infrastructure;

namespace Velveno.Hunter.Presenter;

public partial class MenuPage : ContentPage
{
    public MenuPage()
    {
        // Builds the controls declared in that markup.
        InitializeComponent();
    }
}
