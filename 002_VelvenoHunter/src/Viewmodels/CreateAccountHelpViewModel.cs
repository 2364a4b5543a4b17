/*
 * Empty page view model; everything comes from HunterPageViewModelBase.
 */
using DordeVan.Mobile.Maui.Presenter;

namespace Velveno.Hunter.Viewmodels;

public class CreateAccountHelpViewModel : HunterPageViewModelBase
{

}
