/*
 * Message overlay that Show adds to the given parent grid at row 25, column 0, and that Dismiss
 * hides and removes from that grid.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.uiutils.toast;

namespace TalreLia.uiutils;

public partial class Toast : Grid, IToast
{
    private readonly Grid parentLayout;
    
    public Toast(Grid parentLayout, string message) {
        this.parentLayout = parentLayout;
        InitializeComponent();
        InitLayout();
        TextLabelVar.Text = message;
    }
    
    public void Show() {
        parentLayout.Add(this);
        SetRow(this, 25);
        SetColumn(this, 0);
    }

    public void Dismiss() {
        this.IsVisible = false;
        parentLayout.Remove(this);
    }
    
    private void InitLayout() {
    }
}
