/*
 * Item model for one entry of the divisions list: it stores a division number and whether it is
 * the advised one, and builds the display text from both, so number 3 with the advised flag reads
 * Division 3 (division conseillée).
 */
namespace TalreLia.uiutils;

public class DivisionsListViewItemViewModel : ObservableProperty
{
    #region members

    private int division;
    private bool isAdvisedDivision;

    #endregion    

    public int DivisionNumber
    {
        get => division;
        set
        {
            // Assigning the current value returns early and raises no change notification.
            if (value.Equals(division))
            {
                return;
            }

            division = value;
            DivisionUpdated();
        }
    }
   
    /// <summary>
    /// Is this division is the one advised for beginners? 
    /// </summary>
    public bool IsAdvisedDivision
    {
        get => isAdvisedDivision;
        set
        {
            if (value.Equals(isAdvisedDivision))
            {
                return;
            }

            isAdvisedDivision = value;
            DivisionUpdated();
        }
    }
    
    /// <summary>
    /// Text for the view
    /// </summary>
    public string Division => "Division " + DivisionNumber.ToString() + (IsAdvisedDivision?  " (division conseillée)" : "");
    
    /// <summary>
    /// Both setters call this, so a change to either announces both properties.
    /// </summary>
    public void DivisionUpdated()
    {
        OnPropertyChanged(nameof(DivisionNumber));
        OnPropertyChanged(nameof(IsAdvisedDivision));
    }
}
