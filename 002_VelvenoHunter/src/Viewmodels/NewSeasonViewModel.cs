/*
 * Holds the fixed content of the new-season popup: a French title and a list of NewSeasonItem
 * entries, each a description paired with a Logo string. Both are set once in the constructor, and
 * nothing here changes them afterward.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DordeVan.Mobile.Maui.Presenter;
using Velveno.Hunter.Presenter;
using System.Collections.Generic;

namespace Velveno.Hunter.Viewmodels
{
    public partial class NewSeasonViewModel : HunterPageViewModelBase
    {
        [ObservableProperty]
        string title;
        [ObservableProperty]
        List<NewSeasonItem> newSeasonData;

        public NewSeasonViewModel()
        {
            Title = "Une nouvelle saison débute...";
            // The two items are shown in this order.
            NewSeasonData = new List<NewSeasonItem>
            {
                new NewSeasonItem
                {
                    Description = "Attention la déclaration d'un prélèvement n'est pas disponible pour toutes les espèces.",
                    Logo = "becasse_icone"
                },
                new NewSeasonItem
                {
                    Description = "L'utilisation de chassadapt nécessite une validation du permis de chasser pour la nouvelle saison.",
                    Logo = "chasseur_new_season"
                },

            };
        } 
    }
}
