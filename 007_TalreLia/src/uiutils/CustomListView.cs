using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

/// <summary>
/// Shared base for list controls, built on CollectionView.
/// </summary>
public abstract class CustomListView : CollectionView
{
    protected CustomListView()
    {
    }

    /// <summary>
    /// Colour painted behind the rows, re-applied on every property change (as the Mac list
    /// renderer did); a subclass reading page state that is not there yet is ignored.
    /// </summary>
    public virtual Color ForcedBackgroundColor => BackgroundColor;

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        try
        {
            BackgroundColor = ForcedBackgroundColor;
        }
        catch (Exception)
        {
            //ignore: the colour is applied again on the next change
        }
    }
}
