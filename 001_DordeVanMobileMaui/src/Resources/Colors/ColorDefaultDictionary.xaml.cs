using System.CodeDom.Compiler;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;

namespace DordeVan.Mobile.Maui.Resources.Colors
{
    [XamlFilePath("Resources/Colors/ColorDefaultDictionary.xaml")]
    public class ColorDefaultDictionary : ResourceDictionary
    {
        public ColorDefaultDictionary()
        {
            InitializeComponent();
        }

        [GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent()
        {
            this.Add("VelvenoLightColor", new Color(1f, 1f, 1f, 1f));
            this.Add("VelvenoDarkColor", new Color(0f, 0f, 0f, 1f));
            this.Add("VelvenoDarkRedColor", new Color(0.5882353f, 0f, 0.09411765f, 1f));
            this.Add("VelvenoOliveColor", new Color(0.49803922f, 0.41960785f, 0.23137255f, 1f));
            this.Add("VelvenoBrownColor", new Color(0.5254902f, 0.42745098f, 0.12156863f, 1f));
            this.Add("VelvenoRedColor", new Color(0.91764706f, 0.1882353f, 0.14117648f, 1f));
            this.Add("VelvenoOrangeColor", new Color(0.9411765f, 0.58431375f, 0.21568628f, 1f));
            this.Add("VelvenoGreenColor", new Color(0.34117648f, 0.7411765f, 0.30980393f, 1f));
            this.Add("VelvenoVeryLightGrayColor", new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f));
            this.Add("VelvenoLightGrayColor", new Color(0.73333335f, 0.73333335f, 0.73333335f, 1f));
            this.Add("VelvenoGrayColor", new Color(0.4745098f, 0.4745098f, 0.4745098f, 1f));
            this.Add("VelvenoDarkGrayColor", new Color(0.3254902f, 0.3254902f, 0.3254902f, 1f));
            this.Add("VelvenoDarkGrayColorAlpha75", new Color(0.3254902f, 0.3254902f, 0.3254902f, 0.7490196f));
            this.Add("VelvenoVeryDarkGrayColor", new Color(0.1764706f, 0.1764706f, 0.1764706f, 1f));
            this.Add("VelvenoSplashHunterColor", new Color(0.9411765f, 0.8352941f, 0.6509804f, 1f));
            this.Add("BlackAlpha50", new Color(0f, 0f, 0f, 0.5019608f));
            this.Add("VelvenoWhite", new Color(1f, 1f, 1f, 1f));
            this.Add("VelvenoTransparent", new Color(1f, 1f, 1f, 0f));
        }
    }
}
