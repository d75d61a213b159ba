/*
 * List view type for divisions that adds nothing to the inherited list view.
 */
namespace TalreLia.uiutils;

public class DivisionsListView : CustomListView
{
    public DivisionsListView()
    {
    }
}
