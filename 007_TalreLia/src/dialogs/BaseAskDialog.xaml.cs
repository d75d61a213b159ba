/*
 * Base for titled dialogs with an optional bold message and up to three buttons: negative, neutral
 * and positive. Subclasses register buttons with SetButton before Show. Show then counts the
 * entries, sizes the subclass's ButtonsGrid and creates one button per entry, in a row or a
 * column. It then copies the stored message into the subclass's label. Button clicks and the Enter
 * key both go through HandleButtonClick. It blocks repeat clicks, may dismiss the dialog, and then
 * runs the button's action.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs
{
    public abstract partial class BaseAskDialog : BaseDialogWithTitle
    {
        private const int CORNER_RADIUS = 4;

        /// <summary>
        /// An entry's presence alone decides whether Show creates that button, even when its action
        /// is null. SetButton replaces any earlier entry for the same type.
        /// </summary>
        protected readonly Dictionary<ButtonType, ButtonInfo> buttonInfo = new Dictionary<ButtonType, ButtonInfo>();

        protected BaseAskDialog(
            string title,
            string? message = null,
            string? dialogId = null,
            bool cancelable = true,
            bool dismissOnButtonClick = true,
            bool addCrossToQuit = false,
            ExplanationDialogType? explanationDialogType = null,
            LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT
        ) : base(title: title, dialogId: dialogId, addCrossToQuit: addCrossToQuit, displayToTheLeftOrRight: displayToTheLeftOrRight, cancelable: cancelable)
        {
            InitializeComponent();
            // With a null message, Message stays null, so Show leaves the label untouched and
            // DebugText is empty.
            if (message != null)
            {
                Message = message.MakeBold(GetMessageFontSize());
            }
            DismissOnButtonClick = dismissOnButtonClick;
            ExplanationDialogType = explanationDialogType;
        }

        private ExplanationDialogType? ExplanationDialogType { get; }
        private bool DismissOnButtonClick { get; }
        /// <summary>
        /// Runs after the base dismissal on every Dismiss call, including the one a button click
        /// triggers, and before that button's own action.
        /// </summary>
        public Action DismissAction { get; set; }
        private FormattedString Message { get; set; }
        protected abstract Grid ButtonsGrid { get; }
        protected virtual Thickness MessageLabelMargin { get; } = 0;
        /// <summary>
        /// Null by default, for subclasses with no message label; Message is still stored and used
        /// as debug text.
        /// </summary>
        protected virtual CustomSpannableLabel MessageLabel => null;
        private static double ButtonFontSize => PlatformTool.IsPhone ? 18 : 20;
        /// <summary>
        /// Message holds the bold version the label shows; its plain text is the debug text.
        /// </summary>
        protected override string DebugText => Message?.ToString() ?? "";
        
        public void UpdateTitleAndMessage(string newTitle, string newMessage)
        {
            UpdateTitle(newTitle);
            UpdateMessage(newMessage);
        }
        
        /// <summary>
        /// Stores the text as well as showing it, so a later Show, which copies Message into the
        /// label, keeps the new text.
        /// </summary>
        protected void UpdateMessage(string newMessage)
        {
            Message = newMessage.MakeBold(GetMessageFontSize());
            if (MessageLabel != null)
            {
                MessageLabel.FormattedText = newMessage.MakeBold(GetMessageFontSize());
            }
        }

        /// <summary>
        /// Works only after Show, because CreateAndAddButtons fills these properties. A type with
        /// no entry in buttonInfo leaves its property null.
        /// </summary>
        protected void UpdateButtonText(ButtonType buttonType, string text)
        {
            switch (buttonType)
            {
                case ButtonType.NEGATIVE:
                    NegativeButton.Text = text;
                    break;
                case ButtonType.NEUTRAL:
                    NeutralButton.Text = text;
                    break;
                case ButtonType.POSITIVE:
                    PositiveButton.Text = text;
                    break;
                default:
                    AssertTool.ShouldNotBeCalled();
                    break;
            }
        }

        private ISimpleLabelButton NegativeButton { get; set; }
        private ISimpleLabelButton NeutralButton { get; set; }
        private ISimpleLabelButton PositiveButton { get; set; }
        
        /// <summary>
        /// The count from the registered entries sizes the grid first, so that each button added
        /// next finds its own row or column.
        /// </summary>
        public override void Show(Grid mainLayout)
        {
            var buttonsNumber = GetButtonsNumber();
            InitButtonsGridRowsAndColumns(buttonsNumber);
            CreateAndAddButtons();
            // The subclass's label exists only once its own InitializeComponent has run.
            if (MessageLabel != null && Message != null)
                MessageLabel.FormattedText = Message;
            base.Show(mainLayout);
        }

        private int GetButtonsNumber()
        {
            var result = 0;
            if (DoesButtonExist(ButtonType.POSITIVE))
            {
                result++;
            }
            if (DoesButtonExist(ButtonType.NEUTRAL))
            {
                result++;
            }
            if (DoesButtonExist(ButtonType.NEGATIVE))
            {
                result++;
            }
            return result;
        }

        /// <summary>
        /// Only buttons actually added move the counter, so grid indices have no gaps. Across, the
        /// order from left to right is negative, neutral, positive. Vertically, from top to bottom,
        /// it is positive, neutral, negative. Example: with only negative and positive registered
        /// across, negative goes to column 0 and positive to column 1.
        /// </summary>
        private int CreateAndAddButtons()
        {
            var buttonsNumber = 0;
            if (AreButtonsVertical)
            {
                PositiveButton = TryAddButton(ButtonType.POSITIVE, PositiveButton_OnClicked, ref buttonsNumber);
            }
            else
            {
                NegativeButton = TryAddButton(ButtonType.NEGATIVE, NegativeButton_OnClicked, ref buttonsNumber);
            }
            NeutralButton = TryAddButton(ButtonType.NEUTRAL, NeutralButton_OnClicked, ref buttonsNumber);
            if (AreButtonsVertical)
            {
                NegativeButton = TryAddButton(ButtonType.NEGATIVE, NegativeButton_OnClicked, ref buttonsNumber);
            }
            else
            {
                PositiveButton = TryAddButton(ButtonType.POSITIVE, PositiveButton_OnClicked, ref buttonsNumber);
            }
            return buttonsNumber;
        }

        private bool DoesButtonExist(ButtonType buttonType)
        {
            return buttonInfo.TryGetValue(buttonType, out _);
        }

        /// <summary>
        /// With no entry for the type, this returns null and leaves the counter unchanged.
        /// Otherwise the button goes to column buttonsNumber of row 0 when across, or to row
        /// buttonsNumber of column 0 when vertical.
        /// </summary>
        private ISimpleLabelButton TryAddButton(ButtonType buttonType, EventHandler action, ref int buttonsNumber)
        {
            if (buttonInfo.TryGetValue(buttonType, out var info))
            {
                var button = CreateButton(action, info.Text);
                ButtonsGrid.Add((View)button, AreButtonsVertical ? 0 : buttonsNumber, AreButtonsVertical ? buttonsNumber : 0);
                buttonsNumber++;
                return button;
            }
            return null;
        }

        protected virtual bool AreButtonsVertical => false;

        /// <summary>
        /// Earlier definitions are cleared first, so only the ones built here remain.
        /// </summary>
        private void InitButtonsGridRowsAndColumns(int buttonsNumber)
        {
            ButtonsGrid.ColumnDefinitions.Clear();
            ButtonsGrid.RowDefinitions.Clear();
            if (AreButtonsVertical)
            {
                ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (var i = 0; i < buttonsNumber; i++)
                {
                    ButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = ButtonsGridHeight });
                }
            }
            else
            {
                ButtonsGrid.RowDefinitions.Add(new RowDefinition { Height = ButtonsGridHeight });
                for (var i = 0; i < buttonsNumber; i++)
                {
                    // Equal shares: three buttons get 1/3* each. With zero buttons, the grid has
                    // one row and no columns. The positive button, last across, is scaled.
                    var scale = i == buttonsNumber - 1 && DoesButtonExist(ButtonType.POSITIVE) ? PositiveButtonWidthScale : 1d;
                    ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(scale / buttonsNumber, GridUnitType.Star) });
                }
            }
        }

        /// <summary>
        /// Height of the single row when across, or of each row when vertical.
        /// </summary>
        protected virtual double ButtonsGridHeight { get; } = 40;

        /// <summary>
        /// Width of the positive button against the others across (1.5: half as wide again).
        /// </summary>
        public virtual double PositiveButtonWidthScale => 1d;

        public override void Dismiss(BasePage? page = null)
        {
            base.Dismiss(page);
            DismissAction?.Invoke();
        }

        /// <summary>
        /// Enter acts as the positive button, under the same repeat-click guard. With no positive
        /// entry, HandleButtonClick does nothing.
        /// </summary>
        public override void EnterKeyPressed()
        {
            HandleButtonClick(ButtonType.POSITIVE);
        }

        /// <summary>
        /// Public and static, so it needs no dialog instance. It gives square corners (radius 0),
        /// fills both directions, centers the text and uses 18 on phones, 20 otherwise.
        /// </summary>
        public static ISimpleLabelButton CreateButton(EventHandler action, string text)
        {
            var color = TalreLia.utils.Colors.defaultTextColor;
            var button = new SimpleWhiteBoldLabelButton(
                cornerRadius: 0,
                defaultTextColor: color
            );
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            button.VerticalOptions = LayoutOptions.FillAndExpand;
            button.Text = text;
            button.TextColor = color;
            button.FontSize = ButtonFontSize;
            button.HorizontalTextAlignment = TextAlignment.Center;
            button.Clicked += action;
            return button;
        }
        
        /// <summary>
        /// Must be called before Show for the button to be created. A later call cannot change a
        /// shown button's text, but the click then uses the new action.
        /// </summary>
        public void SetButton(ButtonType buttonType, string text, Action action = null, bool preventClickAgain = false)
        {
            buttonInfo[buttonType] = new ButtonInfo(action: action, text: text, preventClickAgain: preventClickAgain);
        }

        /// <summary>
        /// The type must already have an entry from SetButton, because the dictionary indexer
        /// throws otherwise. The new value takes effect on the next click.
        /// </summary>
        public void UpdatePreventButtonClickInfo(ButtonType buttonType, bool preventClickAgain)
        {
            buttonInfo[buttonType].PreventClickAgain = preventClickAgain;
        }

        private void NegativeButton_OnClicked(object sender, EventArgs e)
        {
            HandleButtonClick(ButtonType.NEGATIVE);
        }

        private void NeutralButton_OnClicked(object sender, EventArgs e)
        {
            HandleButtonClick(ButtonType.NEUTRAL);
        }

        private void PositiveButton_OnClicked(object sender, EventArgs e)
        {
            HandleButtonClick(ButtonType.POSITIVE);
        }

        /// <summary>
        /// While IsClicking is set, every button and Enter are ignored. Without PreventClickAgain,
        /// DelayTool clears it 800 ms later and the catch discards any exception from that reset.
        /// With PreventClickAgain, nothing here clears it.
        /// </summary>
        private void HandleButtonClick(ButtonType buttonType)
        {
            if (buttonInfo.ContainsKey(buttonType) && !IsClicking)
            {
                IsClicking = true;
                var info = buttonInfo[buttonType];
                if (!info.PreventClickAgain)
                {
                    DelayTool.DelayUiThreadAction(800, () =>
                    {
                        try
                        {
                            IsClicking = false;
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
                // The dialog is dismissed, running DismissAction, only when it is cancelable and
                // was built with dismissOnButtonClick, and always before the button's action.
                // Otherwise it stays open and the action still runs.
                if (IsCancelable && DismissOnButtonClick)
                {
                    Dismiss();
                }
                info.Action?.Invoke();
            }
        }

        private void TryInitExplanationDialog()
        {
            if (ExplanationDialogType.HasValue)
            {
                SetButton(
                    buttonType: ButtonType.NEGATIVE,
                    text: ExplanationDialogHelper.Message,
                    action: () => { 
                        PreferencesHelper.StoreBooleanInPrefs(ExplanationDialogHelper.GetKey(ExplanationDialogType.Value), true);
                    }
                );
            }
        }

        public enum ButtonType { NEGATIVE, NEUTRAL, POSITIVE }

        /// <summary>
        /// Action and Text are fixed once set. PreventClickAgain stays writable so
        /// UpdatePreventButtonClickInfo can change it after registration.
        /// </summary>
        protected class ButtonInfo
        {
            public ButtonInfo(Action? action, string text, bool preventClickAgain)
            {
                Action = action;
                Text = text;
                PreventClickAgain = preventClickAgain;
            }
            
            public Action? Action { get; }
            public string Text { get; }
            public bool PreventClickAgain { get; set; }
        }
    }
}
