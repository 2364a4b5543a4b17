/*
 * Code-behind for a header view that only loads its XAML-defined content.
 */
using System;
using Microsoft.Maui.Controls;

namespace Velveno.Hunter.Controls;

[Obsolete]
public partial class HunterHeader : ContentView
{
    /// <inheritdoc />
    public HunterHeader()
    {
        InitializeComponent();
    }
}
