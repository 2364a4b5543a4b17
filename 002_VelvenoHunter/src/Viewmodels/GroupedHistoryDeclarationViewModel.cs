/*
 * Holds one group of history declarations in an observable list, labelled with a long and a short
 * name so a grouped list can show a header for each group.
 */
using System.Collections.ObjectModel;

namespace Velveno.Hunter.Viewmodels;

public class GroupedHistoryDeclarationViewModel : ObservableCollection<HistoryDeclarationViewModel>
{
    public string LongName { get; set; }

    public string ShortName { get; set; }

    /// <summary>
    /// Adds each item separately, so the collection raises one change notification per item.
    /// </summary>
    public void AddRange(IEnumerable<HistoryDeclarationViewModel> declarations)
    {
        foreach (HistoryDeclarationViewModel item in declarations)
        {
            Add(item);
        }
    }
}
