using System.CodeDom.Compiler;
using DordeVan.Mobile.Maui.Resources.Colors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DordeVan.Mobile.Maui.Resources.Styles
{
    [XamlFilePath("Resources/Styles/LayoutDefaultStyle.xaml")]
    public class LayoutDefaultStyle : ResourceDictionary
    {
        public LayoutDefaultStyle()
        {
            InitializeComponent();
        }

        [GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent()
        {
            MergedDictionaries.Add(new ColorDefaultDictionary());

            this.Add("VelvenoScroll", new Style(typeof(ScrollView))
            {
                Setters =
                {
                    new Setter {Property = Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Value = AbsoluteLayoutFlags.All},
                    new Setter {Property = Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, Value = new Rect(0.0, 0.0, 1.0, 1.0)}
                }
            });

            this.Add("VelvenoScrollContent", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Microsoft.Maui.Controls.View.MarginProperty,
                        Value = new OnPlatform<Thickness>
                        {
                            Platforms =
                            {
                                new On {Platform = new List<string> {"iOS"}, Value = "0, 20, 0, 0"},
                                new On {Platform = new List<string> {"Android"}, Value = "0, 50, 0, 0"}
                            }
                        }
                    }
                }
            });

            this.Add("VelvenoFaqFrame", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter {Property = Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Value = this["BlackAlpha50"]},
                    new Setter {Property = Microsoft.Maui.Controls.Frame.BorderColorProperty, Value = Microsoft.Maui.Graphics.Colors.Transparent},
                    new Setter {Property = Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, Value = new Thickness(0.0, 8.0)},
                    new Setter {Property = Microsoft.Maui.Controls.Frame.HasShadowProperty, Value = false},
                    new Setter {Property = Microsoft.Maui.Controls.Frame.CornerRadiusProperty, Value = 6f},
                    new Setter {Property = Microsoft.Maui.Controls.View.MarginProperty, Value = new Thickness(0.0, 0.0, 0.0, 6.0)}
                }
            });
        }
    }
}
