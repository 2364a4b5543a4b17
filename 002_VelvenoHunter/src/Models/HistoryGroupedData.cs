/*
 * Bundles a result count with two grouped history view models, SampleRequired and Declarations.
 * The constructor creates both as new instances, so neither starts out null.
 */
using Velveno.Hunter.Viewmodels;

namespace Velveno.Hunter.Models;
public class HistoryGroupedData
{
    public int FilterResultsCount { get; set; }

    public GroupedHistoryDeclarationViewModel SampleRequired { get; set; }

    public GroupedHistoryDeclarationViewModel Declarations { get; set; }

    public HistoryGroupedData()
    {
        this.SampleRequired = new GroupedHistoryDeclarationViewModel();
        this.Declarations = new GroupedHistoryDeclarationViewModel();
    }
}
