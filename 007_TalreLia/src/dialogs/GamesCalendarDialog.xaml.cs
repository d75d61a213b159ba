/*
 * A weekly calendar dialog that labels seven day buttons with the dates of the week starting at
 * DateUtils.GetStartDateOfWeek, and opens a games-of-day popup for the tapped day. The previous
 * and next buttons shift the shown week through DateUtils.AddWeeksToDisplayToLocalSave, then
 * relabel the buttons and decide again whether going back is allowed. The cross opens a help
 * dialog rather than running the base cross action.
 */
using System;
using TalreLia.language;
using TalreLia.local_save;
using TalreLia.main_carriers;
using TalreLia.pages;
using TalreLia.tools_for_game;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TalreLia.dialogs;

public partial class GamesCalendarDialog
{
    /// <summary>
    /// A write-only property: setting it relabels the seven buttons with day/month for value
    /// through value+6. The week label shows both ends, and only the end date carries the year, in
    /// the form dd/MM - dd/MM/yyyy.
    /// </summary>
    private DateTime StartWeekDay
    {
        set
        {
            MondayButtonLabelVar.Text = value.ToString("dd/MM");
            TuesdayButtonLabelVar.Text = value.AddDays(1).ToString("dd/MM");
            WednesdayButtonLabelVar.Text = value.AddDays(2).ToString("dd/MM");
            ThursdayButtonLabelVar.Text = value.AddDays(3).ToString("dd/MM");
            FridayButtonLabelVar.Text = value.AddDays(4).ToString("dd/MM");
            SaturdayButtonLabelVar.Text = value.AddDays(5).ToString("dd/MM");
            SundayButtonLabelVar.Text = value.AddDays(6).ToString("dd/MM");

            DateTime endDate = value.AddDays(6);
            WeekLabelVar.Text = value.ToString("dd/MM") + " - " + endDate.ToString("dd/MM/yyyy");
        }
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitializeComponent();
        InitLayout();
    }

    private void InitLayout()
    {
        PreviousWeekLabelVar.Text =
            LanguageUtils.GetString(AppStr.previous) + Environment.NewLine + LanguageUtils.GetString(AppStr.week);
        NextWeekLabelVar.Text =
            LanguageUtils.GetString(AppStr.next) + Environment.NewLine + LanguageUtils.GetString(AppStr.week);
        // The day buttons are wired and the labels filled before the back button's enabled state
        // is computed from the same week start.
        InitDayButtons();
        UpdateTextLabel();
        UpdatePreviousNextWeekButtons();

        PreviousWeekButtonVar.Clicked += PreviousWeekButton_OnClicked;
        NextWeekButtonVar.Clicked += NextWeekButton_OnClicked;
    }

    private void InitDayButtons()
    {
        MondayButtonVar.Clicked += MondayButton_OnClicked;
        TuesdayButtonVar.Clicked += TuesdayButton_OnClicked;
        WednesdayButtonVar.Clicked += WednesdayButton_OnClicked;
        ThursdayButtonVar.Clicked += ThursdayButton_OnClicked;
        FridayButtonVar.Clicked += FridayButton_OnClicked;
        SaturdayButtonVar.Clicked += SaturdayButton_OnClicked;
        SundayButtonVar.Clicked += SundayButton_OnClicked;
    }

    private void UpdatePreviousNextWeekButtons()
    {
        // Back is enabled only while the shown week starts after today's UTC date.
        PreviousWeekButtonVar.IsEnabled = !(DateUtils.GetStartDateOfWeek().Date <= DateTime.UtcNow.Date);
    }

    private void UpdateTextLabel()
    {
        // The start date is read again from DateUtils on each update, so the labels follow the
        // stored week offset.
        StartWeekDay = DateUtils.GetStartDateOfWeek();
    }

    private void MondayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(0);
    }

    private void TuesdayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(1);
    }

    private void WednesdayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(2);
    }

    private void ThursdayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(3);
    }

    private void FridayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(4);
    }

    private void SaturdayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(5);
    }

    private void SundayButton_OnClicked(object? sender, EventArgs eventArgs)
    {
        TryShowGamesOfDay(6);
    }

    private void TryShowGamesOfDay(int dayNum)
    {
        PageCarrier.CurrentPage.ShowFigmaLoadingDialog();
        // The date is recomputed at click time; dayNum 0 to 6 is added to the week start, so 0 is
        // the first day and 6 the seventh.
        DateTime date = DateUtils.GetStartDateOfWeek().AddDays(dayNum);
        // The loading dialog is shown before the popup opens, and the popup receives the computed
        // date through InitDate.
        PageCarrier.CurrentPage.Dialog.ShowPopUp<GamesOfDayDialog>(dialog => { dialog.InitDate(date); }, true);
    }

    private void PreviousWeekButton_OnClicked(object? sender, EventArgs e)
    {
        DateTime startDateOfWeek = DateUtils.GetStartDateOfWeek();
        // The check is repeated against the local date, and when the week starts on or before
        // today the click changes nothing.
        if (startDateOfWeek.Date <= DateTime.Now.Date)
        {
            return;
        }

        // The offset is stored first, and then the labels and buttons are refreshed from it.
        DateUtils.AddWeeksToDisplayToLocalSave(-1);
        UpdateTextLabel();
        UpdatePreviousNextWeekButtons();
    }

    private void NextWeekButton_OnClicked(object? sender, EventArgs e)
    {
        // There is no upper limit here; each click moves the shown week one further ahead.
        DateUtils.AddWeeksToDisplayToLocalSave(1);
        UpdateTextLabel();
        UpdatePreviousNextWeekButtons();
    }

    /// <summary>
    /// This override does not call the base action, so the cross opens the calendar help instead.
    /// </summary>
    protected override void ClickOnCross()
    {
        PageCarrier.CurrentPage.Dialog.ShowHelpDialogUponGamesCalendar();
    }
}
