/*
 * Keeps a dialog title in _title and pushes it to the top label on the main thread. It also
 * resizes the title layout, passing 800 to the layout helper.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using Microsoft.Maui.Layouts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public abstract partial class BaseDialogWithTitle
{
    #region control methods
	
    protected override void Init(BasePage? basePage = null) => UiUtils.CreateClickText(BaseDialogTopTitle);
	#endregion
	
    #region protected methods

    protected string Title {set => UpdateTitle(value); }
	protected void UpdateTitle(string newTitle)
	{
		_title = newTitle;
        UiUtils.PutInEventMainThread(UpdateTitleUi);
    }
	#endregion 
	
	#region private methods

    private void UpdateTitleUi()
    {
        // A null or empty title leaves the previous label text in place.
        if(string.IsNullOrEmpty(_title))
            return;
        
        BaseDialogTopTitle.Text = _title;
        UiUtils.SetHierarchyWidthAndHeightIfVisible(BaseDialogTopLayout, 800);
    }
    #endregion
}
