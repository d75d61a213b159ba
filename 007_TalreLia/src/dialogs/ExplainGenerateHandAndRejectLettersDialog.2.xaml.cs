/*
 * Builds the explanation dialog from its XAML and attaches a single-tap gesture recognizer to the
 * reject-hand label.
 */
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class ExplainGenerateHandAndRejectLettersDialog : BaseAskDialog
{
    protected override void Init(BasePage basePage = null)
	{
        InitializeComponent();
        var mainTapGesture = new TapGestureRecognizer()
        {
            NumberOfTapsRequired = 1
        };
        RejectHandLabelVar.GestureRecognizers.Add(mainTapGesture);
	}
}
