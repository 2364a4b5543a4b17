/*
 * Typed settings bound from the AppConfig configuration section.
 */
using DordeVan.Mobile.Maui.Models.Config;

namespace Velveno.Hunter
{
    public class AppConfig : DefaultAppConfig
    {
        public int MinutesToLogout { get; set; }

        public string HunterUrl { get; set; }
    }
}
