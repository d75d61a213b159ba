using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Extensions.DependencyInjection;

namespace TalreLia.dialogs;

public partial class ProgressDialog : BaseAskDialog
{
    protected override void Init(BasePage basePage)
    {
        SpinIconVar.StartRotation();
        ButtonsGridVar.Add(ButtonTools.CreateSimpleDialogButton(Strings.DialogButton_Cancel, async () =>
        {
            try
            {
                SpinIconVar.StopRotation();

                // When a page is known, the close runs only if the progress dialog is still the current
                // modal dialog, so another dialog shown meanwhile is left open.
                if (basePage == null || basePage.CurrentModalDialog is ProgressDialog)
                {
                    Close();
                }
            }
            catch (Exception e)
            {
                basePage?.App.HandleException(e);
            }
        }));
    }

    /// <summary>
    /// The rotation is stopped on every dismiss, not only on cancel.
    /// </summary>
    public override void Dismiss(BasePage? page = null)
    {
        SpinIconVar.StopRotation();
        
        base.Dismiss(page);
    }
}
