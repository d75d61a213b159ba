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
}
