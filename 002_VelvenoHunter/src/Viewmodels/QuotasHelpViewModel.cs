/*
 * Adds no members or dependencies to HunterPageViewModelBase.
 */
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Viewmodels
{
    public class QuotasHelpViewModel : HunterPageViewModelBase
    {
        public QuotasHelpViewModel()
        {
        }
    }
}
