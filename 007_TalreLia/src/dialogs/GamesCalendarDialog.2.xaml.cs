/*
 * Week calendar dialog for a GamesCalendarPage. It labels seven day buttons with dates from
 * GamesCalendarService, outlines today's weekday button, and shows the week's date range in the
 * header. Tapping a day asks the page to show that day's games and closes the dialog. The previous
 * and next buttons move the page's WeekNumberForCalendar down to 0 or up to at most 2, and then
 * rebuild everything through InitLayout.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class GamesCalendarDialog : BaseDialogWithTitle
{
    /// <summary>
    /// This property is write-only: the header shows the given start date and the date six days
    /// later, both in short date form.
    /// </summary>
    private DateTime StartWeekDay { set => WeekLabelVar.Text = $"{value.ToShortDateString()} - {value.AddDays(6).ToShortDateString()}"; }

    protected override void Init(BasePage basePage)
    {
        InitializeComponent();

        base.Init(basePage);

        MainLayout = GamesCalendarDialogMainLayoutVar;
        TitleLayout = GamesCalendarDialogTitleLayoutVar;
        TitleLabel = GamesCalendarDialogTitleLabelVar;
        MainScrollView = GamesCalendarDialogMainScrollViewVar;

        InitLayout();
    }

    private void InitLayout()
    {
        InitDayButtons();
        UpdatePreviousNextWeekButtons();
        UpdateTextLabel();
        // Each rebuild, including one after a week change, asks the page to show the games for day
        // index 0.
        if (BasePage is GamesCalendarPage page) page.ShowGamesOfDayChoosen(0);
    }

    private void InitDayButtons()
    {
        {
            // The service instance is read here; its CalendarDates must hold at least seven dates
            // for the loop below.
            var startWeekDay = GamesCalendarService.Instance;
            if (startWeekDay == null) return;
            for (var i = 0; i < 7; i++)
            {
                var day = startWeekDay.CalendarDates[i];
                // Dates are placed by weekday rather than by index, so each lands on its matching
                // button whichever weekday CalendarDates starts on.
                switch (day.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        MondayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Tuesday:
                        TuesdayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Wednesday:
                        WednesdayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Thursday:
                        ThursdayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Friday:
                        FridayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Saturday:
                        SaturdayButtonLabelVar.Text = day.ToString("d");
                        break;
                    case DayOfWeek.Sunday:
                        SundayButtonLabelVar.Text = day.ToString("d");
                        break;
                    default:
                        break;
                }
            }
        }

        // The outline follows today's weekday alone, whichever week is currently displayed.
        var currentDay = DateTime.Now;
        switch (currentDay.DayOfWeek)
        {
            case DayOfWeek.Monday:
                MondayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Tuesday:
                TuesdayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Wednesday:
                WednesdayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Thursday:
                ThursdayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Friday:
                FridayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Saturday:
                SaturdayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            case DayOfWeek.Sunday:
                SundayButtonVar.BorderColor = ApplicationStyles.BorderColorValid;
                break;
            default:
                break;
        }
    }

    private void UpdatePreviousNextWeekButtons()
    {
        var page = GameService.Instance.CurrentPage as GamesCalendarPage;
        if (page == null) return;
        var space = new string(' ', 2);
        // Week 0 blanks the next label; week 1 shows it with padding 0; any other week shows it
        // with padding 4.
        if (page.WeekNumberForCalendar == 0)
        {
            PreviousWeekLabelVar.Text = $"{UiC.PreviousWeekButtonText}{space}";
            NextWeekLabelVar.Text = string.Empty;
            NextWeekButtonVar.Padding = 0;
        }
        else if (page.WeekNumberForCalendar == 1)
        {
            PreviousWeekLabelVar.Text = $"{UiC.PreviousWeekButtonText}{space}";
            NextWeekLabelVar.Text = $"{space}{UiC.NextWeekButtonText}";
            NextWeekButtonVar.Padding = 0;
        }
        else
        {
            PreviousWeekLabelVar.Text = $"{UiC.PreviousWeekButtonText}{space}";
            NextWeekLabelVar.Text = $"{space}{UiC.NextWeekButtonText}";
            NextWeekButtonVar.Padding = 4;
        }
    }

    private void UpdateTextLabel()
    {
        var page = BasePage as GamesCalendarPage;
        if (page == null) return;

        var startWeekDay = GamesCalendarService.Instance;
        if (startWeekDay == null) return;
        // The header range starts from the first date in CalendarDates.
        StartWeekDay = startWeekDay.CalendarDates[0];
        page.ResetDayChanged();
    }

    /// <summary>
    /// The buttons pass fixed indexes from 0 for Monday through 6 for Sunday.
    /// </summary>
    private void MondayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(0);

    private void TuesdayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(1);

    private void WednesdayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(2);

    private void ThursdayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(3);

    private void FridayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(4);

    private void SaturdayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(5);

    private void SundayButton_OnClicked(object? sender, EventArgs eventArgs) => TryShowGamesOfDay(6);

    private void TryShowGamesOfDay(int dayNum)
    {
        if (BasePage is not GamesCalendarPage page) return;
        page.ShowGamesOfDayChoosen(dayNum);
        Dismiss();
    }

    private void PreviousWeekButton_OnClicked(object? sender, EventArgs e)
    {
        // It steps back only from above 0, so this button never makes the week number negative.
        if (BasePage is GamesCalendarPage { WeekNumberForCalendar: > 0 } page)
        {
            page.WeekNumberForCalendar--;
            InitLayout();
        }
    }

    private void NextWeekButton_OnClicked(object? sender, EventArgs e)
    {
        // It is allowed only at 0 or 1, so this button can raise the week number to at most 2.
        if (BasePage is GamesCalendarPage { WeekNumberForCalendar: <= 1 } page)
        {
            page.WeekNumberForCalendar++;
            InitLayout();
        }
    }

    protected override void ClickOnCross()
    {
        base.ClickOnCross();
    }
}
