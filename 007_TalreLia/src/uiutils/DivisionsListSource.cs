using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalreLia.uiutils;

/// <summary>
/// How are divisions listed
/// </summary>
public class DivisionsListSource : ObservableCollection<DivisionsListViewItemViewModel>
{
    /// <summary>
    /// Protected so that instances are created only through NewInstance, which fills in the items.
    /// </summary>
    protected DivisionsListSource(List<int> divisions, int advisedDivision)
    {
        Divisions = divisions;
        AdvisedDivision = advisedDivision;
    }
    /// <summary>
    /// List of distinct division numbers available 
    /// </summary>
    public List<int> Divisions { get; }
    /// <summary>
    /// Division number that is advised for beginners
    /// </summary>
    public int AdvisedDivision { get; }

    /// <summary>
    /// Every division in the list gets one item, in list order. Duplicates in the list produce
    /// duplicate rows. If the advised division is not in the list, no row is marked as advised.
    /// </summary>
    public static DivisionsListSource NewInstance(List<int> divisions, int advisedDivision)
    {
        var source = new DivisionsListSource(divisions, advisedDivision);
        source.Init();
        return source;
    }

    /// <summary>
    /// Creates the list of DivisionsListViewItemViewModel from Divisions and AdvisedDivision
    /// </summary>
    private void Init()
    {
        foreach (var d in Divisions)
        {
            // Only the entry equal to the advised division is flagged. Every matching entry is
            // flagged if the list has duplicates.
            Add(new DivisionsListViewItemViewModel { DivisionNumber = d, IsAdvisedDivision = d == AdvisedDivision });
        }
    }
}
