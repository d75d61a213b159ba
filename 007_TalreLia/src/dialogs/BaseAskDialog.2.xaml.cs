/*
 * Base class for question dialogs with up to three buttons: positive, neutral and negative.
 * Subclasses register each button's text, action and click-again flag through SetButton into
 * _buttonsInfo. Show then reveals the registered buttons and builds the button grid once. A click
 * disables the button if asked, dismisses the dialog and runs the stored action. An explanation
 * dialog mirrors the same buttons, and when its fade-out ends it shows this dialog again.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using Microsoft.Maui;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public abstract partial class BaseAskDialog
{
    /// <summary>
    /// This property is write-only. Each assignment stores the value and then reruns
    /// InitExplanationDialogAskExplanationDismissAction.
    /// </summary>
    public Action? DismissAction
    {
        set
        {
            _dismissAction = value;
            InitExplanationDialogAskExplanationDismissAction();
        }
    }
	#region control methods

	protected override void Init(BasePage? basePage = null)
	{
		// Empties the button registry, so buttons set before this call are dropped. The
		// explanation dialog is then rebuilt from whatever the registry holds.
		_buttonsInfo.Clear();

        TryInitExplanationDialog();
    }

	public void UpdateTitleAndMessage(string newTitle, string newMessage)
	{
		UpdateTitle(newTitle);
        UpdateMessage(newMessage);
    }

	private FormattedString Message
	{
		set
		{
			// Both Text and FormattedText are set, then the label is measured so a long message
			// wraps across several rows.
			MessageLabel.Text = value.ToString();
            MessageLabel.FormattedText = value;
            Console.WriteLine($"{nameof(Message)} > before measure with message {value}");
			TextUtils.MeasuredLabelPropsInSeveralRows(MessageLabel);
			Console.WriteLine($"{nameof(Message)} > after measure");
        }
	}

	protected void UpdateMessage(string newMessage) => Message = new FormattedString
	{
		Spans = { new Span { Text = newMessage} }
	};

	protected void UpdateButtonText(ButtonType buttonType, string text)
	{
		// Each call builds a fresh button view and replaces the container's content. Any value
		// other than the three types changes nothing.
		switch (buttonType)
		{
			case ButtonType.Negative:
                NegativeButton = ButtonsUtils.CreateMediumSizeStandardButton(text);
                break;
			case ButtonType.Neutral:
                NeutralButton = ButtonsUtils.CreateMediumSizeStandardButton(text);
                break;
			case ButtonType.Positive:
                PositiveButton = ButtonsUtils.CreateMediumSizeStandardButton(text);
                break;
		}
	}
    private ISimpleLabelButton NegativeButton {set => Negative.Content = value.ToView(); }
    private ISimpleLabelButton NeutralButton {set => Neutral.Content = value.ToView(); }
    private ISimpleLabelButton PositiveButton {set => Positive.Content = value.ToView(); }

    public override void Show(Grid mainLayout)
	{
		// Visibility and grid layout are handled only on the first show, because the grid step
		// adds new rows and columns every time it runs.
		if(HasNotShow)
        {
            if (DoesButtonInfoContainOneButton(ButtonType.Positive))
				Positive.IsVisible = true;

			if(DoesButtonInfoContainOneButton(ButtonType.Neutral))
                Neutral.IsVisible = true;

			if(DoesButtonInfoContainOneButton(ButtonType.Negative))
                Negative.IsVisible = true;

			OrderButtons();
			InitButtonsGridRowsAndColumns(_buttonsInfo.Count);

            Console.WriteLine($"{nameof(BaseAskDialog)} > before measure");
            TextUtils.MeasuredLabelPropsInSeveralRows( MessageLabel);
            Console.WriteLine($"{nameof(BaseAskDialog)} > after measure");
        }
		base.Show(mainLayout);
    }

	private void InitButtonsGridRowsAndColumns(int buttonsNumber)
	{
		// There is one row per button, except that four buttons use two rows, and there is always
		// one column per button. For example, two buttons give two rows and two columns with each
		// button spanning both columns, and three buttons give three of each with a span of 1.
		int i = buttonsNumber;
		if(buttonsNumber == 4)
			i = 2;

		for(int x = 0; x < i; x++)
		{
			BaseAskDialogButtonsGrid.RowDefinitions.Add(new RowDefinition( GridLength.Auto));
		}

		for(int x = 0 ; x< buttonsNumber; x++)
			BaseAskDialogButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
		
		switch(buttonsNumber)
		{
			case 2:
				BaseAskDialogButtonsGrid.SetColumnSpan(Neutral, 2);
				BaseAskDialogButtonsGrid.SetColumnSpan(Negative, 2);
				BaseAskDialogButtonsGrid.SetColumnSpan(Positive, 2);
				break;
				
			case 3:
				BaseAskDialogButtonsGrid.SetColumnSpan(Positive, 1);
                BaseAskDialogButtonsGrid.SetColumnSpan(Neutral, 1);
                BaseAskDialogButtonsGrid.SetColumnSpan(Negative, 1);
				break;
			case 4:
                BaseAskDialogButtonsGrid.SetRowSpan(Positive, 1);
                BaseAskDialogButtonsGrid.SetRowSpan(Neutral, 1);
                BaseAskDialogButtonsGrid.SetRowSpan(Negative, 1);
                break;
		}
	}

    public override void Dismiss(BasePage? page = null)
	{
		Console.WriteLine($"{nameof(Dismiss)}");
		// All three buttons are disabled so no click lands while the dialog closes. The
		// explanation dialog is dismissed only if its layout was initialized.
		Negative.IsEnabled = Neutral.IsEnabled = Positive.IsEnabled = false;
		if (UiUtils.LayoutWasInit(ExplanationDialog))
			ExplanationDialog.Dismiss();
		base.Dismiss(page);
	}
    
    public override void EnterKeyPressed()
	{
		// Enter acts as the positive button only when one is registered. The handler ignores its
		// EventArgs, which is why null! is passed.
		if(DoesButtonInfoContainOneButton(ButtonType.Positive))
			PositiveButton_OnClicked(this, null!);
    }

	#endregion
	
	#region public methods
	public void SetButton(ButtonType buttonType, string text, Action action, bool preventClickAgain = false)
	{
		ButtonInfo buttonInfo = new (action, text, preventClickAgain);
		
		// Assigning through the indexer replaces any earlier entry for the same button type.
		_buttonsInfo[buttonType] = buttonInfo;
    }

	public void UpdatePreventButtonClickInfo(ButtonType buttonType, bool preventClickAgain)
	{
		// Does nothing when the type has no registered button.
		if(_buttonsInfo.ContainsKey(buttonType))
        {
            ButtonInfo buttonInfo = _buttonsInfo[buttonType];
            buttonInfo.PreventClickAgain = preventClickAgain;

            _buttonsInfo[buttonType] = buttonInfo;
        }
	}
	#endregion
	
	#region private methods to control actions on buttons and explanation dialog
	private void NegativeButton_OnClicked(object? sender, EventArgs e) => HandleButtonClick(ButtonType.Negative);

    private void NeutralButton_OnClicked(object? sender, EventArgs e) => HandleButtonClick(ButtonType.Neutral);

    private void PositiveButton_OnClicked(object? sender, EventArgs e) => HandleButtonClick(ButtonType.Positive);

    private async void HandleButtonClick(ButtonType buttonType)
    {
        // The stored action runs only after a 150 ms pause and Dismiss, which has already disabled
        // all three buttons. PreventClickAgain additionally disables the tapped button first.
        ButtonInfo buttonInfo = _buttonsInfo[buttonType];

        if (buttonInfo.PreventClickAgain)
            ButtonsUtils.TryToDisableButton(buttonType == ButtonType.Negative ? Negative :
                buttonType == ButtonType.Neutral ? Neutral : Positive, this);

        await Task.Delay(150);
        Dismiss();
        buttonInfo.Action.Invoke();
    }
	private void TryInitExplanationDialog()
	{
		AskExplanationDialog.ReInitContentWithFormatting(ExplainationText);
        // When the explanation dialog finishes fading out, this dialog is shown again.
        AskExplanationDialog.DismissActionEndFadeAnimation = _ => ShowConcernedDialog();
		// Cleared so each init mirrors the current buttons from scratch. Every registered button
		// gets the same click handler in the explanation dialog, and ExplanationLabel becomes
		// visible once any button is registered.
		buttonsInfoExplanation.Clear();

		if (DoesButtonInfoContainOneButton(ButtonType.Positive))
		{
			ButtonInfo buttonInfo = _buttonsInfo[ButtonType.Positive];
            UiUtils.CreateClickLabel(ExplanationDialog.Positive, PositiveButton_OnClicked);
			buttonsInfoExplanation.Add(ButtonType.Positive, buttonInfo);
			ExplanationDialog.UpdateButtonText(ButtonType.Positive);
            ExplanationLabel.IsVisible = true;
		}

        if (DoesButtonInfoContainOneButton(ButtonType.Neutral))
        {
            ButtonInfo buttonInfo = _buttonsInfo[ButtonType.Neutral];
            UiUtils.CreateClickLabel(ExplanationDialog.Neutral, NeutralButton_OnClicked);
            buttonsInfoExplanation.Add(ButtonType.Neutral, buttonInfo);
            ExplanationDialog.UpdateButtonText(ButtonType.Neutral);
            ExplanationLabel.IsVisible = true;
        }

        if (DoesButtonInfoContainOneButton(ButtonType.Negative))
        {
            ButtonInfo buttonInfo = _buttonsInfo[ButtonType.Negative];
            UiUtils.CreateClickLabel(ExplanationDialog.Negative, NegativeButton_OnClicked);
            buttonsInfoExplanation.Add(ButtonType.Negative, buttonInfo);
            ExplanationDialog.UpdateButtonText(ButtonType.Negative);
            ExplanationLabel.IsVisible = true;
        }
    }
    #endregion
    #region internal class
    /// <summary>
    /// Holds one button's action and text. Only PreventClickAgain can change after construction,
    /// and its getter is internal.
    /// </summary>
    protected class ButtonInfo
    {
        public readonly Action Action;
        public readonly string Text;

		public ButtonInfo(Action action, string text, bool preventClickAgain)
		{
			Action       = action;
			Text         = text;
			PreventClickAgain = preventClickAgain;
        }
        public bool  PreventClickAgain { set; internal get; }
    }
    #endregion
}
