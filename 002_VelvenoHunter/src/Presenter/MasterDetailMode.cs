/*
 * Lists master-detail modes: Unknown, New, Edit, Filter, Read and Simplified.
 */
namespace Velveno.Hunter.Presenter;

public enum MasterDetailMode
{
    Unknown,
    New,
    Edit,
    Filter,
    Read,
    Simplified
}
