/*
 * Adds an optional one-line title to a dialog. The constructor stores the title and the cancelable
 * flag. Init runs the base setup, then styles the label the subclass supplies (one line, tail
 * truncation, font size, default color) and syncs it with Title. UpdateTitle changes the title
 * later and syncs it again.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using View = Microsoft.Maui.Controls.View;

using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public abstract partial class BaseDialogWithTitle : BaseDialog
{
    /// <summary>
    /// Each subclass supplies this label. Init and UpdateTitleUi write to it, so it must exist by
    /// the time Init runs.
    /// </summary>
    protected abstract Label DialogTitleLabel { get;  }

    protected BaseDialogWithTitle(string? title = null, string? dialogId = null, bool addCrossToQuit = false, LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT, bool cancelable = true)
            : base(dialogId, addCrossToQuit, displayToTheLeftOrRight)
    {
        InitializeComponent();
        Title = title;
        SetCancelable(cancelable);
    }

    protected string? Title{ get; set; }

    protected override string DebugTitle => Title ?? "";

    /// <summary>
    /// Returns 17 on phones and 19 elsewhere, so GetTinyMessageFontSize gives 15 or 17.
    /// </summary>
    public static int GetMessageFontSize()
    {
        return PlatformTool.IsPhone ? 17 : 19;
    }

    /// <summary>
    /// For the longer explanations under a title (Classic's lists): two points below the message.
    /// </summary>
    public static int GetTinyMessageFontSize() => GetMessageFontSize() - 2;

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        DialogTitleLabel.MaxLines = 1;
        DialogTitleLabel.LineBreakMode = LineBreakMode.TailTruncation;
        DialogTitleLabel.FontSize = TitleFontSize;
        DialogTitleLabel.TextColor = TalreLia.utils.Colors.defaultTextColor;
        UpdateTitleUi();
    }

    /// <summary>
    /// Virtual, so a subclass can override it. The base value is 20 on mobile and 22 otherwise.
    /// </summary>
    protected virtual double TitleFontSize => PlatformTool.IsMobile ? 20 : 22;

    protected void UpdateTitle(string? newTitle)
    {
        Title = newTitle;
        UpdateTitleUi();
    }

    private void UpdateTitleUi()
    {
        // A null title hides the label. Text is set only for a non-null title, so the old text
        // stays on the hidden label.
        DialogTitleLabel.IsVisible = Title is not null;
        if (Title != null)
        {
            DialogTitleLabel.Text = Title;
        }
    }
}
