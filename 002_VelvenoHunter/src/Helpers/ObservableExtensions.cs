/*
 * Copies any sequence into a new ObservableCollection, so bound views see later edits.
 */
using System.Collections.ObjectModel;

namespace Velveno.Hunter.Helpers;

public static class ObservableExtensions
{
    public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> collection) => new ObservableCollection<T>(collection);
}
