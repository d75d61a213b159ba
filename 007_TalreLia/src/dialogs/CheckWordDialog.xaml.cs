    /*
     * Implements a dialog for checking one word: each edit of the entry is filtered, looked up in
     * the ODS 8 and ODS 9 word lists, and shown with a colour and a status icon. When the user may
     * see extra dictionary data, it also fetches a definition and a vocabulary level. For any
     * non-empty input it schedules background tasks for anagrams, +1 and -1 anagrams, and front
     * and back extensions. The schedule is delayed by TriggerTaskDelayTimeMs, and every newer edit
     * cancels the pending launch. The tasks report back through the public ...Started and
     * Update...Layout methods, which build rows of word buttons sized from the dialog width.
     * Clicking one of those buttons puts its word in the entry and starts the cycle again with no
     * delay.
     */
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Graphics;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using TalreLia.pages;
    using TalreLia.tools;
    using TalreLia.uiutils;
    using TalreLia.utils;
    using TalreLia.dawg;
using TalreLia.definitions;
using TalreLia.definitions.builder;
using System.Threading.Tasks;
using Colors = TalreLia.utils.Colors;
using IButton = TalreLia.uiutils.IButton;
using ILabel = TalreLia.uiutils.ILabel;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CheckWordDialog : EditTextDialog
{

    /// <summary>
    /// The entry accepts one character more than the longest word that gets looked up. A 16-letter
    /// entry is kept but coloured invalid without any dictionary query.
    /// </summary>
    private const int MAX_INPUT_WORD_LENGTH = 16;

    /// <summary>
    /// Words longer than this skip the ODS lookups in UpdateInfo and count as absent from both
    /// lists.
    /// </summary>
    private const int MAX_VALID_WORD_LENGTH = 15;
    /// <summary>
    /// Caps how many word buttons CreateLines builds in one section. The first word past the cap
    /// becomes a disabled "[...]" button, and any later words are dropped.
    /// </summary>
    private const int MAX_WORDS_NUMBER_IN_SECTION = 30;
    /// <summary>
    /// Horizontal margins of the lines layouts. GetAnagramsAvailableWidth subtracts 10 + 10 = 20 of
    /// them from the usable width.
    /// </summary>
    internal static readonly Thickness AnagramLinesLayoutMargin = new (10, 0, 10, 5);
    /// <summary>
    /// Gives each word button 2 on the left and 2 on the right, so 4 is added per column when
    /// columns are counted and removed when button widths are set.
    /// </summary>
    private static readonly Thickness AnagramButtonPadding = new(2, 0);

    public static double SearchLayoutHeightRequest
    {
        get => PlatformTool.IsMobile ? 45 : 45;
    }

    /// <summary>
    /// Initial entry text given at construction. It may be null, which Init treats as an empty
    /// dialog showing the insert-tirage button.
    /// </summary>
    private string Word { get; }
    /// <summary>
    /// Text put into the entry by the insert-tirage button. When null, that button is disabled and
    /// shows no image.
    /// </summary>
    private string BaseTirage { get; }

    /// <summary>
    /// Delay in milliseconds before background searches are launched. It is set to 0 for an initial
    /// word or a clicked result so the lookup starts at once, and reset to the debounce value after
    /// each schedule.
    /// </summary>
    private int TriggerTaskDelayTimeMs { get; set; }

    /// <summary>
    /// Handles to the running retrieval tasks. Each one is replaced on every new lookup, and the
    /// previous one is cancelled first by TryCancelAnagramTasks or UpdateDefinition.
    /// </summary>
    private RetrieveDefinitionTask RetrieveDefinitionTask { get; set; }
    private RetrieveAnagramsTask RetrieveAnagramsTask { get; set; }
    private RetrieveAnagramsPlusOneTask RetrieveAnagramsPlusOneTask { get; set; }
    private RetrieveAnagramsMinusOneTask RetrieveAnagramsMinusOneTask { get; set; }
    private RetrieveExtensionsTask RetrieveFrontExtensionsTask { get; set; }
    private RetrieveExtensionsTask RetrieveBackExtensionsTask { get; set; }
    /// <summary>
    /// Token for the delayed launch of the anagram and extension tasks. It is cancelled and
    /// replaced on every UpdateAnagramsInfo call, so only the latest edit's launch survives.
    /// </summary>
    private CancellationTokenSource RetrieveInfoSchedulingCancellationToken { get; set; } = new();

    /// <summary>
    /// Font size shared by word buttons and identifier labels. GetColumnsNumber measures text at
    /// this size, so a change here changes the column count.
    /// </summary>
    private static int AnagramButtonsFontSize => PlatformTool.IsPhone ? 17 : 19;

    /// <summary>
    /// Builds a ready dialog. The constructor loads the XAML controls, Init then wires them and
    /// runs the first lookup, and AdjustSize sizes the dialog from the sections that ended up
    /// visible. Init cannot run before construction because it uses those controls.
    /// </summary>
    public static CheckWordDialog NewInstance(BasePage basePage, string baseTirage, string word,
        BaseDialog.LeftOrRight displayToTheLeftOrRight = BaseDialog.LeftOrRight.DEFAULT)
    {
        CheckWordDialog ret = new CheckWordDialog(baseTirage, word, displayToTheLeftOrRight);
        ret.Init();
        ret.AdjustSize();
        return ret;
    }

    /// <summary>
    /// Only stores the data after the XAML is loaded. No lookups or event subscriptions happen
    /// here; those wait for Init.
    /// </summary>
    public CheckWordDialog(string baseTirage, string word,
        BaseDialog.LeftOrRight displayToTheLeftOrRight = BaseDialog.LeftOrRight.DEFAULT) : base("Vérifier un mot", word, "check_word_dialog",
        true, displayToTheLeftOrRight)
    {
        InitializeComponent();
        BaseTirage = baseTirage;
        Word = word;
    }

    /// <summary>
    /// Order matters here. The sections are prepared first, then the initial text is written, and
    /// only then is TextChanged subscribed, so setting Word does not go through the filter and is
    /// looked up once, directly.
    /// </summary>
    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        InitAnagramsLayout();

        if (PlatformTool.IsWindows)
        {
            DialogMainScrollView.Padding = new Thickness(0, 0, 0, 20); 
        }

        // With no initial word, nothing is looked up and the validity button becomes the
        // insert-tirage button, if a tirage exists.
        if (Word == null)
        {
            ResetTriggerTaskDelayTimeMs();
            UpdateValidityAndInsertTirageButton();
        }
        else
        {
            // A zero delay makes the first lookup for the initial word launch immediately.
            // UpdateAnagramsInfo restores the debounce delay afterwards, but only if the word is
            // non-empty; with an empty Word the delay stays 0 until the first non-empty lookup.
            TriggerTaskDelayTimeMs = 0;
            MainEditText.Text = Word;
            MainEditText.CursorPosition = Word.Length;
            // On mobile, a non-blank initial word leaves the entry disabled, so the keyboard does
            // not pop up over the results. An overlay button re-enables the entry when tapped.
            if (PlatformTool.IsMobile && !string.IsNullOrWhiteSpace(Word))
            {
                MainEditText.IsEnabled = false;
                AddEntryFocusButton();
            }

            UpdateInfo(Word);
        }

        // The keyboard capitalises characters, but MainEditTextOnTextChanged still upper-cases the
        // text, so pasted or lower-case input is normalised either way.
        MainEditText.TextChanged += MainEditTextOnTextChanged;
        MainEditText.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
    }

    /// <summary>
    /// Places a button in column 1, row 0 of the search grid. EntryFocusButton_OnClicked turns the
    /// entry back on and removes this button.
    /// </summary>
    private void AddEntryFocusButton()
    {
        GridButton entryFocusButton = new();
        entryFocusButton.Clicked += EntryFocusButton_OnClicked;
        SearchLayoutVar.Add(entryFocusButton, 1, 0);
    }

    /// <summary>
    /// On mobile, Done is the return key. On every platform except Windows, return also removes
    /// focus from the entry.
    /// </summary>
    protected override void InitEntry()
    {
        MainEditText.FontSize = GetEntryFontSize();
        if (PlatformTool.IsMobile)
        {
            MainEditText.Placeholder = "Chercher un mot";
            MainEditText.PlaceholderColor = Color.FromArgb("999999");
            MainEditText.ReturnType = ReturnType.Done;
        }

        if (!PlatformTool.IsWindows)
        {
            MainEditText.ReturnCommand = new Command(() => MainEditText.Unfocus());
        }
    }

    /// <summary>
    /// Entry text is 2 points larger than the dialog's message font.
    /// </summary>
    private static double GetEntryFontSize()
    {
        return GetMessageFontSize() + 2;
    }

    /// <summary>
    /// When false, the section headers are disabled at start, definitions are never fetched, and
    /// ResetAnagrams keeps every section disabled.
    /// </summary>
    private static bool CanConsultAdditionalInfo => BasePage.CanConsultAdditionalDictionaryInfo;

    protected override Grid MainDialogLayout => CheckWordDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => CheckWordDialogMainScrollViewVar;

    protected override CustomEntry MainEditText => CheckWordDialogMainEditTextVar;

    protected override Label DialogTitleLabel => CheckWordDialogTitleLabelVar;

    protected override Grid CrossToQuitLayout => CheckWordDialogTitleLayoutVar;

    /// <summary>
    /// Prepares the five result sections. Each one gets a background view, a toggle handler on its
    /// header button, a title font, a hidden lines layout and an idle progress icon. Definition and
    /// vocabulary labels start hidden.
    /// </summary>
    private void InitAnagramsLayout()
    {
        DefinitionLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        DefinitionLabelVar.IsVisible = false;
        VocLevelLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        VocLevelLabelVar.IsVisible = false;

        InitLayoutBackground(AnagramsLayoutVar);
        InitLayoutBackground(AnagramsPlusOneLayoutVar);
        InitLayoutBackground(AnagramsMinusOneLayoutVar);
        InitLayoutBackground(FrontExtensionsLayoutVar);
        InitLayoutBackground(BackExtensionsLayoutVar);

        AnagramsButtonVar.Clicked += AnagramsButton_OnClicked;
        AnagramsPlusOneButtonVar.Clicked += AnagramsPlusOneButton_OnClicked;
        AnagramsMinusOneButtonVar.Clicked += AnagramsMinusOneButton_OnClicked;
        FrontExtensionsButtonVar.Clicked += FrontExtensionsButton_OnClicked;
        BackExtensionsButtonVar.Clicked += BackExtensionsButton_OnClicked;

        AnagramsTitleLabelVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        AnagramsPlusOneTitleLabelVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        AnagramsMinusOneTitleLabelVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        FrontExtensionsTitleLabelVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        BackExtensionsTitleLabelVar.FontSize = PlatformTool.IsPhone ? 17 : 19;

        AnagramsLinesLayoutVar.IsVisible = false;
        AnagramsPlusOneLinesLayoutVar.IsVisible = false;
        AnagramsMinusOneLinesLayoutVar.IsVisible = false;
        FrontExtensionsLinesLayoutVar.IsVisible = false;
        BackExtensionsLinesLayoutVar.IsVisible = false;

        AnagramsProgressIconVar.Init();
        AnagramsPlusOneProgressIconVar.Init();
        AnagramsMinusOneProgressIconVar.Init();
        FrontExtensionsProgressIconVar.Init();
        BackExtensionsProgressIconVar.Init();

        // Called with no joker count, so each section shows its "Aucun..." placeholder (except on
        // Apple) and the enabled state is left untouched.
        ResetAnagrams();

        if (!CanConsultAdditionalInfo)
        {
            DisableAllLayouts();
        }
    }

    /// <summary>
    /// Inserts the background at child index 0, so it is drawn beneath the section's header and
    /// lines, which the XAML already placed in the grid.
    /// </summary>
    private static void InitLayoutBackground(Grid layout)
    {
        View background = new AnagramLayoutBackground
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        layout.Insert(0, background);
    }

    /// <summary>
    /// Example: typing "ab3c" gives "AB3C", then "ABC". That differs from the raw text, so the
    /// entry is rewritten, which raises TextChanged again with "ABC". The second pass matches and
    /// runs UpdateInfo. The lookup therefore runs once, on the cleaned text only.
    /// </summary>
    private void MainEditTextOnTextChanged(object sender, TextChangedEventArgs e)
    {
        string text = e.NewTextValue;
        string decoratedText = RemoveForbiddenChars(text.ToUpper());
        // Cuts the text to 16 characters. Pasting "ABCDEFGHIJKLMNOPQ" (17) keeps
        // "ABCDEFGHIJKLMNOP".
        if (decoratedText.Length > MAX_INPUT_WORD_LENGTH)
        {
            decoratedText = decoratedText.Substring(0, MAX_INPUT_WORD_LENGTH);
        }

        if (!decoratedText.Equals(text))
        {
            MainEditText.Text = decoratedText;
        }
        else
        {
            // Reached only when the text is already clean, which is either the second pass after a
            // rewrite or a keystroke that needed no change.
            UpdateInfo(decoratedText);
        }
    }

    /// <summary>
    /// Null flags mean the input is empty; the validity button then reverts to insert-tirage. For a
    /// non-empty word both flags are set: the lookups fill them, or they are forced to false when
    /// the word is too long.
    /// </summary>
    private void UpdateInfo(string word)
    {
        bool? existsInPreviousOds = null;
        bool? existsInLastOds = null;

        if (word.Any())
        {
            // Inputs of length 16 go no further: both flags are false and the text turns to the
            // invalid colour.
            if (word.Length > MAX_VALID_WORD_LENGTH)
            {
                existsInPreviousOds = false;
                existsInLastOds = false;
                MainEditText.TextColor = Colors.wordIsNotValidTextColor;
            }
            else
            {
                // The second argument picks the list edition: 8 is the previous ODS and 9 the
                // latest, matching the "supprimé dans l'ODS 9" message in UpdateDefinition.
                existsInPreviousOds = WordsList.DoesWordExist(word, 8);
                existsInLastOds = WordsList.DoesWordExist(word, 9);

                // Colour precedence: added in 9 beats suppressed in 9, and both beat the plain
                // valid or invalid colour. Example: absent in 8 but present in 9 gives
                // wordAddedInOdsTextColor even though the word is also valid.
                bool wordHasBeenAdded = existsInPreviousOds == false && existsInLastOds == true;
                bool wordHasBeenSuppressed = existsInPreviousOds == true && existsInLastOds == false;

                MainEditText.TextColor = wordHasBeenAdded ? Colors.wordAddedInOdsTextColor :
                    wordHasBeenSuppressed ? Colors.wordSuppressedFromOdsTextColor :
                    existsInLastOds == true ? Colors.wordIsValidTextColor : Colors.wordIsNotValidTextColor;
            }
        }
        UpdateValidityAndInsertTirageButton(existsInPreviousOds, existsInLastOds);

        // Word info
        if (CanConsultAdditionalInfo)
        {
            // Definitions are skipped entirely without access, which leaves the definition labels
            // as they were. The anagram step below always runs and disables its sections itself.
            UpdateDefinition(existsInPreviousOds, existsInLastOds, word);
        }

        UpdateAnagramsInfo(word);
    }

    /// <summary>
    /// Fetches the definition only for words in the latest ODS. A word only in ODS 8 gets a fixed
    /// removal notice, and any other case clears and hides both labels. The previous definition
    /// task is cancelled first, so a slow result for an old word is not started alongside the new
    /// one.
    /// </summary>
    private void UpdateDefinition(bool? existsInPreviousOds, bool? existsInLastOds, string baseWord)
    {
        RetrieveDefinitionTask?.Cancel();

        bool updateDefinitionOrDisplayNoneNeeded = false;
        if (WordsDefinitions.CanRetrieveAssetsDef())
        {
            if (existsInLastOds == true)
            {
                // Creating and starting the task is posted to the UI thread with no delay instead
                // of running inline. The vocabulary level label is filled in the same posted
                // action.
                DelayTool.DelayUiThreadAction(0, () =>
                {
                    RetrieveDefinitionTask = new RetrieveDefinitionTask(this);
                    RetrieveDefinitionTask.DoInBackgroundAsync(baseWord);
                    UpdateVocLevelLayout(baseWord);
                });
            }
            else if (existsInPreviousOds == true && existsInLastOds == false)
            {
                UpdateDefinitionLayout($"&&Le mot {baseWord} a été supprimé dans l'ODS 9.&&");
            }
            else
            {
                updateDefinitionOrDisplayNoneNeeded = true;
            }
        }
        else
        {
            updateDefinitionOrDisplayNoneNeeded = true;
        }

        if (updateDefinitionOrDisplayNoneNeeded)
        {
            DefinitionLabelVar.IsVisible = false;
            DefinitionLabelVar.Text = "";
            VocLevelLabelVar.IsVisible = false;
            VocLevelLabelVar.Text = "";
        }
    }

    /// <summary>
    /// Cancels any running searches and any pending launch, then resets the sections for the joker
    /// count. For non-empty input it schedules new tasks after TriggerTaskDelayTimeMs. The token
    /// passed to the delayed action is the one the next call cancels, so quick successive edits
    /// launch nothing but the last one.
    /// </summary>
    private void UpdateAnagramsInfo(string baseWord)
    {
        TryCancelAnagramTasks();
        RetrieveInfoSchedulingCancellationToken.Cancel();
        RetrieveInfoSchedulingCancellationToken = new CancellationTokenSource();

        // Null marks blank input. For example "A?B?" gives 2 jokers and "ABC" gives 0. A null
        // count makes every later comparison false, so no tasks start.
        int? jokersNumber = string.IsNullOrWhiteSpace(baseWord) ? null : baseWord.Count(c => c == '?');

        if (jokersNumber > 2)
        {
            ShowToast("Limitez le nombre de jokers à 2");
        }

        // Before any result arrives, this reset both clears old results and decides which sections
        // are enabled for this joker count.
        ResetAnagrams(jokersNumber);

        if (baseWord.Length > 0)
        {
            RetrieveInfoSchedulingCancellationToken = new CancellationTokenSource();
            // Which tasks start depends on length and jokers. A 1-letter word gets only +1 and the
            // two extension searches. At length 2, plain anagrams are added, and from length 3 on,
            // -1 is added too. With 1 or 2 jokers, only plain anagrams and +1 run. Three or more
            // jokers start nothing.
            DelayTool.DelayUiThreadAction(TriggerTaskDelayTimeMs, () =>
            {
                if (jokersNumber < 3)
                {
                    // Every task object needed below is created before any is started. The guards
                    // on length and joker count here match the guards on the start calls.
                    if (baseWord.Length > 1)
                    {
                        RetrieveAnagramsTask = new RetrieveAnagramsTask(this);
                    }
                    RetrieveAnagramsPlusOneTask = new RetrieveAnagramsPlusOneTask(this);
                    if (baseWord.Length > 2)
                    {
                        RetrieveAnagramsMinusOneTask = new RetrieveAnagramsMinusOneTask(this);
                    }
                    RetrieveFrontExtensionsTask = new RetrieveExtensionsTask(this, true);
                    RetrieveBackExtensionsTask = new RetrieveExtensionsTask(this, false);

                    // Plain and +1 searches get jokers as spaces, e.g. "A?B" becomes "A B". The -1
                    // and extension searches only ever run with zero jokers, so they get the raw
                    // word.
                    string cleanBaseWord = baseWord.Replace("?", " ");
                    if (baseWord.Length > 1)
                    {
                        RetrieveAnagramsTask.DoInBackgroundAsync(cleanBaseWord);
                    }
                    RetrieveAnagramsPlusOneTask.DoInBackgroundAsync(cleanBaseWord);
                    if (jokersNumber == 0)
                    {
                        RetrieveFrontExtensionsTask.DoInBackgroundAsync(baseWord);
                        RetrieveBackExtensionsTask.DoInBackgroundAsync(baseWord);
                        if (baseWord.Length > 2)
                        {
                            RetrieveAnagramsMinusOneTask.DoInBackgroundAsync(baseWord);
                        }
                    }
                }
            }, RetrieveInfoSchedulingCancellationToken);
            // Resetting here, after the delayed action has captured the current delay, means a
            // zero delay set by Init or a clicked result applies to exactly one launch.
            ResetTriggerTaskDelayTimeMs();
        }
    }

    /// <summary>
    /// Debounce delay of 1000 ms. Both branches currently give the same value.
    /// </summary>
    private void ResetTriggerTaskDelayTimeMs()
    {
        TriggerTaskDelayTimeMs = PlatformTool.IsDesktop ? 1000 : 1000;
    }

    /// <summary>
    /// Every handle may still be null before its first lookup, hence the null-conditional calls.
    /// </summary>
    private void TryCancelAnagramTasks()
    {
        RetrieveAnagramsTask?.Cancel();
        RetrieveAnagramsPlusOneTask?.Cancel();
        RetrieveAnagramsMinusOneTask?.Cancel();
        RetrieveFrontExtensionsTask?.Cancel();
        RetrieveBackExtensionsTask?.Cancel();
    }

    /// <summary>
    /// Clears all five sections and shows their idle icons. A null joker count (blank input) shows
    /// "Aucun..." texts and leaves the enabled state unchanged. A count shows "Recherche...",
    /// collapses the sections that cannot run, sets each header's enabled state, and resizes.
    /// </summary>
    private void ResetAnagrams(int? jokersNumber = null)
    {
        AnagramsLinesLayoutVar.Clear();
        AnagramsPlusOneLinesLayoutVar.Clear();
        AnagramsMinusOneLinesLayoutVar.Clear();
        FrontExtensionsLinesLayoutVar.Clear();
        BackExtensionsLinesLayoutVar.Clear();

        AnagramsIconVar.IsVisible = true;
        AnagramsPlusOneIconVar.IsVisible = true;
        AnagramsMinusOneIconVar.IsVisible = true;
        FrontExtensionsIconVar.IsVisible = true;
        BackExtensionsIconVar.IsVisible = true;
        AnagramsProgressIconVar.IsVisible = false;
        AnagramsPlusOneProgressIconVar.IsVisible = false;
        AnagramsMinusOneProgressIconVar.IsVisible = false;
        FrontExtensionsProgressIconVar.IsVisible = false;
        BackExtensionsProgressIconVar.IsVisible = false;

        // On Apple, no placeholder text is added here. Sections stay empty until a ...Started or
        // Update...Layout call fills them.
        if (!PlatformTool.IsApple)
        {
            AddSoloTextView(AnagramsLinesLayoutVar, jokersNumber == null ? "Aucune anagramme" : "Recherche...");
            AddSoloTextView(AnagramsPlusOneLinesLayoutVar, jokersNumber == null ? "Aucune anagramme +1" : "Recherche...");
            AddSoloTextView(AnagramsMinusOneLinesLayoutVar, jokersNumber == null ? "Aucune anagramme -1" : "Recherche...");
            AddSoloTextView(FrontExtensionsLinesLayoutVar, jokersNumber == null ? "Aucun préfixe" : "Recherche...");
            AddSoloTextView(BackExtensionsLinesLayoutVar, jokersNumber == null ? "Aucun suffixe" : "Recherche...");
        }

        TryForceUpdateLayout(AnagramsLayoutVar);
        TryForceUpdateLayout(AnagramsPlusOneLayoutVar);
        TryForceUpdateLayout(AnagramsMinusOneLayoutVar);
        TryForceUpdateLayout(FrontExtensionsLayoutVar);
        TryForceUpdateLayout(BackExtensionsLayoutVar);

        if (jokersNumber != null)
        {
            // Example: 1 joker collapses -1, prefixes and suffixes, which cannot run. 3 jokers
            // collapse all five sections, matching the tasks UpdateAnagramsInfo skips.
            if (jokersNumber > 0)
            {
                ShrinkLayout(FrontExtensionsLayoutVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar);
                ShrinkLayout(BackExtensionsLayoutVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar);
                ShrinkLayout(AnagramsMinusOneLayoutVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar);
                if (jokersNumber > 2)
                {
                    ShrinkLayout(AnagramsLayoutVar, AnagramsLinesLayoutVar, AnagramsIconVar);
                    ShrinkLayout(AnagramsPlusOneLayoutVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar);
                }
            }

            // Plain and +1 sections are enabled up to 2 jokers; -1 and extensions only with 0. All
            // of them are also gated on CanConsultAdditionalInfo.
            SetLayoutEnabled(AnagramsButtonVar, AnagramsLinesLayoutVar, AnagramsIconVar, AnagramsTitleLabelVar, jokersNumber <= 2 && CanConsultAdditionalInfo);
            SetLayoutEnabled(AnagramsPlusOneButtonVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar, AnagramsPlusOneTitleLabelVar, jokersNumber <= 2 && CanConsultAdditionalInfo);
            SetLayoutEnabled(AnagramsMinusOneButtonVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar, AnagramsMinusOneTitleLabelVar, jokersNumber == 0 && CanConsultAdditionalInfo);
            SetLayoutEnabled(FrontExtensionsButtonVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar, FrontExtensionsTitleLabelVar, jokersNumber == 0 && CanConsultAdditionalInfo);
            SetLayoutEnabled(BackExtensionsButtonVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar, BackExtensionsTitleLabelVar, jokersNumber == 0 && CanConsultAdditionalInfo);

            // Collapsing sections can change IsDisplayingSomeAnagrams, which sets the dialog
            // width.
            AdjustSize();
        }
    }

    /// <summary>
    /// Adds a single grey bold line. It serves the "Recherche..." and "Aucun..." placeholders of
    /// every section.
    /// </summary>
    private static void AddSoloTextView(StackLayout baseLayout, string text)
    {
        Label textView = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            FontSize = PlatformTool.IsPhone ? 17 : 19,
            TextColor = Colors.middleGrayColor,
            Text = text,
            Margin = new Thickness(0, 4, 0, 0)
        };
        baseLayout.Add(textView);
    }

    /// <summary>
    /// Hides a section's lines and restores its expand icon. It does not touch the button's enabled
    /// state.
    /// </summary>
    private static void ShrinkLayout(View overallLayout, VisualElement columnsLayout,
        CustomImage icon)
    {
        columnsLayout.IsVisible = false;
        icon.ImageSourceName = "expand_anagrams_button_background";
        TryForceUpdateLayout(overallLayout);
    }

    /// <summary>
    /// Pins the height to 40, then 100 ms later sets -1, which in MAUI returns the view to
    /// automatic height and forces a new measure. On non-Apple platforms it does nothing.
    /// </summary>
    private static void TryForceUpdateLayout(View overallLayout)
    {
        // To update a bug on iOS
        if (PlatformTool.IsApple)
        {
            overallLayout.HeightRequest = 40;
            DelayTool.DelayUiThreadAction(100, () => overallLayout.HeightRequest = -1);
        }
    }

    /// <summary>
    /// Used at start when extra info is not allowed. All five headers get the disabled icon and the
    /// disabled text colour.
    /// </summary>
    private void DisableAllLayouts()
    {
        SetLayoutEnabled(AnagramsButtonVar, AnagramsLinesLayoutVar, AnagramsIconVar, AnagramsTitleLabelVar, false);
        SetLayoutEnabled(AnagramsPlusOneButtonVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar, AnagramsPlusOneTitleLabelVar, false);
        SetLayoutEnabled(AnagramsMinusOneButtonVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar, AnagramsMinusOneTitleLabelVar, false);
        SetLayoutEnabled(FrontExtensionsButtonVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar, FrontExtensionsTitleLabelVar, false);
        SetLayoutEnabled(BackExtensionsButtonVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar, BackExtensionsTitleLabelVar, false);
    }

    /// <summary>
    /// The icon reflects the state: disabled icon when off, otherwise shrink or expand according to
    /// whether the lines are currently visible.
    /// </summary>
    private static void SetLayoutEnabled(IButton button, VisualElement linesLayout, CustomImage icon, Label textView, bool enabled)
    {
        button.IsButtonEnabled = enabled;
        if (enabled)
        {
            icon.ImageSourceName = linesLayout.IsVisible ? "shrink_icon" : "expand_anagrams_button_background";
        }
        else
        {
            icon.ImageSourceName = "expand_anagrams_button_disabled_background";
        }
        textView.TextColor = enabled ? Microsoft.Maui.Graphics.Colors.Black : Colors.disabledTextColor;
    }

    /// <summary>
    /// Walks from the end so removing character i never shifts the indices still to visit. Example:
    /// "A-B" removes index 1 and gives "AB".
    /// </summary>
    private static string RemoveForbiddenChars(string text)
    {
        for (int i = text.Length - 1; i >= 0; i--)
        {
            if (!IsCharAllowed(text[i]))
            {
                text = text.Remove(i, 1);
            }
        }
        return text;
    }

    /// <summary>
    /// Only unaccented A–Z and the joker '?' pass. Accented upper-case letters such as 'É' are
    /// removed.
    /// </summary>
    private static bool IsCharAllowed(char c)
    {
        return (c >= 'A' && c <= 'Z') || c == '?';
    }

    /// <summary>
    /// With known flags, this shows a disabled icon for added, suppressed, valid or invalid, using
    /// the same precedence as the text colour. With null flags (empty input), it becomes a
    /// clickable insert-tirage button, or an empty disabled one when there is no tirage.
    /// </summary>
    private void UpdateValidityAndInsertTirageButton(bool? existsInPreviousOds = null, bool? existsInLastOds = null)
    {
        if (existsInPreviousOds != null && existsInLastOds != null)
        {
            bool wordHasBeenAdded = existsInPreviousOds == false && existsInLastOds == true;
            bool wordHasBeenSuppressed = existsInPreviousOds == true && existsInLastOds == false;
            ValidityOrInsertTirageImageButtonVar.ImageSourceName = wordHasBeenAdded ? "valid_word_last_ods_icon"
                : wordHasBeenSuppressed ? "suppressed_from_ods_word_icon"
                : (existsInLastOds == true ? "valid_word_icon" : "invalid_word_icon");
            ValidityOrInsertTirageImageButtonVar.IsButtonEnabled = false;
        }
        else
        {
            ValidityOrInsertTirageImageButtonVar.IsButtonEnabled = BaseTirage != null;
            ValidityOrInsertTirageImageButtonVar.ImageSourceName = BaseTirage == null ? "" : "insert_tirage_button_background";
        }
    }

    /// <summary>
    /// Clears the entry, which goes through TextChanged and so resets the results. Focus is
    /// requested 100 ms later rather than at once.
    /// </summary>
    private void EraseWordButtonVar_OnClicked(object sender, EventArgs e)
    {
        if (MainEditText.Text?.Length > 0)
        {
            MainEditText.Text = "";
        }

        DelayTool.DelayUiThreadAction(100, () => MainEditText.Focus());
    }

    /// <summary>
    /// Writing the tirage into the entry triggers the normal filter-and-lookup path through
    /// TextChanged.
    /// </summary>
    private void ValidityOrInsertTirageImageButtonVar_OnClicked(object sender, EventArgs e)
    {
        MainEditText.Text = BaseTirage;
        TryShowLongClickToInsertTirageDialog();
    }

    /// <summary>
    /// Shows a one-time explanation when BasePage allows it. The wording names a long press on
    /// mobile and a right click elsewhere.
    /// </summary>
    private static void TryShowLongClickToInsertTirageDialog()
    {
        if (BasePage.CanExplanationDialogBeShowed(ExplanationDialogType.INSERT_TIRAGE_IN_CHECK_WORD_DIALOG))
        {
            string message = "Pour analyser directement le tirage, vous pouvez aussi //faire un " + (PlatformTool.IsMobile ? "appui long" : "clic droit") +
                " sur le bouton de vérification de mot// depuis l'écran de jeu.";
            BaseAskDialog askDialog = SimpleAskDialog.NewInstanceDontShowAgain(BasePage, message,
                    ExplanationDialogType.INSERT_TIRAGE_IN_CHECK_WORD_DIALOG,
                    "long_click_to_analyze_tirage_explanation_dialog", true);
            askDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK", null, false);
            BasePage.ShowDialog(askDialog);
        }
    }

    /// <summary>
    /// Height -1 leaves the height unconstrained; only the width is chosen here.
    /// </summary>
    protected override void AdjustSize()
    {
        OnSizeUpdated(GetDialogWidthDp(IsDisplayingSomeAnagrams()), -1);
    }

    /// <summary>
    /// Caps the theoretical width to the screen width in dp minus 20. Example: a 360 dp phone
    /// screen showing anagrams gives min(450, 340) = 340.
    /// </summary>
    private static int GetDialogWidthDp(bool isDisplayingAnagrams)
    {
        int maxAllowedWidth = (int) System.Math.Round(
            ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width) - 20);
        return System.Math.Min(GetTheoreticalWidth(isDisplayingAnagrams), maxAllowedWidth);
    }

    /// <summary>
    /// Desktop always gets 500. Other platforms get 350, widening to 450 when any section's lines
    /// are shown.
    /// </summary>
    private static int GetTheoreticalWidth(bool isDisplayingAnagrams)
    {
        if (PlatformTool.IsDesktop)
        {
            return 500;
        }
        if (!isDisplayingAnagrams)
        {
            return 350;
        }
        return 450;
    }

    /// <summary>
    /// True as soon as any one of the five lines layouts is expanded.
    /// </summary>
    private bool IsDisplayingSomeAnagrams()
    {
        return AnagramsLinesLayoutVar.IsVisible || AnagramsPlusOneLinesLayoutVar.IsVisible
            || AnagramsMinusOneLinesLayoutVar.IsVisible || FrontExtensionsLinesLayoutVar.IsVisible
            || BackExtensionsLinesLayoutVar.IsVisible;
    }

    /// <summary>
    /// Cancels searches so no task keeps filling a closed dialog, and stops the five progress
    /// animations.
    /// </summary>
    public override void Dismiss(BasePage page = null)
    {
        base.Dismiss(page);

        TryCancelAnagramTasks();

        AnagramsProgressIconVar.Stop();
        AnagramsPlusOneProgressIconVar.Stop();
        AnagramsMinusOneProgressIconVar.Stop();
        FrontExtensionsProgressIconVar.Stop();
        BackExtensionsProgressIconVar.Stop();
    }

    /// <summary>
    /// An empty string hides the label. The text may carry the markers produced by
    /// GetDecoratedDefinition, which TextTool turns into formatting.
    /// </summary>
    public void UpdateDefinitionLayout(string decoratedDefinition)
    {
        DefinitionLabelVar.IsVisible = decoratedDefinition.Length != 0;
        DefinitionLabelVar.FormattedText = TextTool.MakeBoldAndItalicAndRed(decoratedDefinition, DefinitionLabelVar.FontSize);
    }

    /// <summary>
    /// Adds the display name of the word's vocabulary level, wrapped in TextTool markers, after a
    /// fixed label.
    /// </summary>
    private void UpdateVocLevelLayout(string word)
    {
        VocLevel vocLevel = YoungVoc.GetWordLevel(word);
        VocLevelLabelVar.IsVisible = true;
        VocLevelLabelVar.FormattedText = TextTool.MakeBold("Niveau de vocabulaire : " +
            "//" + VocLevelHelper.GetDisplayName(vocLevel, false) + "//",
            VocLevelLabelVar.FontSize);
    }

    /// <summary>
    /// Puts the plain anagram section into its searching state: a "Recherche..." line, with the
    /// progress icon shown in place of the header icon.
    /// </summary>
    public void RetrieveAnagramsStarted()
    {
        AnagramsLinesLayoutVar.Clear();
        AddSoloTextView(AnagramsLinesLayoutVar, "Recherche...");

        AnagramsIconVar.IsVisible = false;
        AnagramsProgressIconVar.IsVisible = true;
    }

    public void RetrieveAnagramsPlusOneStarted()
    {
        AnagramsPlusOneLinesLayoutVar.Clear();
        AddSoloTextView(AnagramsPlusOneLinesLayoutVar, "Recherche...");

        AnagramsPlusOneIconVar.IsVisible = false;
        AnagramsPlusOneProgressIconVar.IsVisible = true;
    }

    public void RetrieveAnagramsMinusOneStarted()
    {
        AnagramsMinusOneLinesLayoutVar.Clear();
        AddSoloTextView(AnagramsMinusOneLinesLayoutVar, "Recherche...");

        AnagramsMinusOneIconVar.IsVisible = false;
        AnagramsMinusOneProgressIconVar.IsVisible = true;
    }

    public void RetrieveFrontExtensionsStarted()
    {
        FrontExtensionsLinesLayoutVar.Clear();
        AddSoloTextView(FrontExtensionsLinesLayoutVar, "Recherche...");

        FrontExtensionsIconVar.IsVisible = false;
        FrontExtensionsProgressIconVar.IsVisible = true;
    }

    public void RetrieveBackExtensionsStarted()
    {
        BackExtensionsLinesLayoutVar.Clear();
        AddSoloTextView(BackExtensionsLinesLayoutVar, "Recherche...");

        BackExtensionsIconVar.IsVisible = false;
        BackExtensionsProgressIconVar.IsVisible = true;
    }

    /// <summary>
    /// A null list is ignored and leaves the section in its current state. Otherwise the section's
    /// busy state is cleared and the words are laid out without identifiers. An empty list gives
    /// the "Aucune anagramme" line.
    /// </summary>
    public void UpdateAnagramsLayout(List<Pair<string, List<int>>> anagrams)
    {
        if (anagrams != null)
        {
            RetrieveAnagramsEnded();
            if (anagrams.Count > 0)
            {
                // The columns come from the widest word, so every row has the same button width.
                CreateLines(anagrams, new IdentifierContainer(), AnagramsLinesLayoutVar,
                    GetColumnsNumber(anagrams, false), false);
            }
            else
            {
                AddSoloTextView(AnagramsLinesLayoutVar, "Aucune anagramme");
            }
            TryForceUpdateLayout(AnagramsLayoutVar);
        }
    }

    /// <summary>
    /// Letters are visited in A–Z order whatever the dictionary's order, so groups appear
    /// alphabetically. One column count is computed across all groups, so their rows line up.
    /// </summary>
    public void UpdateAnagramsPlusOneLayout(Dictionary<char, List<Pair<string, List<int>>>> anagramsPlusOneMap)
    {
        if (anagramsPlusOneMap != null)
        {
            RetrieveAnagramsPlusOneEnded();
            int columnsNumber = GetColumnsNumber(GetWords(anagramsPlusOneMap), true);
            bool hasSomeAnagrams = false;
            // Each letter present starts its own group, with a "+X" label on its first row.
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                if (anagramsPlusOneMap.ContainsKey(letter))
                {
                    hasSomeAnagrams = true;
                    CreateLines(anagramsPlusOneMap[letter], new IdentifierContainer(letter, true),
                            AnagramsPlusOneLinesLayoutVar, columnsNumber, true);
                }
            }

            if (!hasSomeAnagrams)
            {
                AddSoloTextView(AnagramsPlusOneLinesLayoutVar, "Aucune anagramme +1");
            }
            TryForceUpdateLayout(AnagramsPlusOneLayoutVar);
        }
    }

    /// <summary>
    /// Same as the +1 layout, but the identifier is built with addedLetter false, so group labels
    /// read "-X".
    /// </summary>
    public void UpdateAnagramsMinusOneLayout(Dictionary<char, List<Pair<string, List<int>>>> anagramsMinusOneMap)
    {
        if (anagramsMinusOneMap != null)
        {
            RetrieveAnagramsMinusOneEnded();
            int columnsNumber = GetColumnsNumber(GetWords(anagramsMinusOneMap), true);
            bool hasSomeAnagrams = false;
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                if (anagramsMinusOneMap.ContainsKey(letter))
                {
                    hasSomeAnagrams = true;
                    CreateLines(anagramsMinusOneMap[letter], new IdentifierContainer(letter, false),
                            AnagramsMinusOneLinesLayoutVar, columnsNumber, true);
                }
            }

            if (!hasSomeAnagrams)
            {
                AddSoloTextView(AnagramsMinusOneLinesLayoutVar, "Aucune anagramme -1");
            }
            TryForceUpdateLayout(AnagramsMinusOneLayoutVar);
        }
    }

    /// <summary>
    /// Both extension sections use this method. Each key is a number of added letters, and the
    /// values are the extension words. Keys are visited in the dictionary's own order, not sorted.
    /// </summary>
    public void UpdateExtensionsLayout(bool isFrontExtensions, Dictionary<int, List<string>> extensionsArray)
    {
        if (extensionsArray != null)
        {
            if (isFrontExtensions)
            {
                RetrieveFrontExtensionsEnded();
            }
            else
            {
                RetrieveBackExtensionsEnded();
            }
            bool hasSomeExtensions = false;
            List<Pair<string, List<int>>> words = GetWords(extensionsArray);
            foreach (int letterNumber in extensionsArray.Keys)
            {
                List<Pair<string, List<int>>> extensionsList = new List<Pair<string, List<int>>>();
                foreach (string extension in extensionsArray[letterNumber])
                {
                    extensionsList.Add(new Pair<string, List<int>>(extension, new List<int>()));
                }
                hasSomeExtensions = true;
                StackLayout layout = isFrontExtensions ? FrontExtensionsLinesLayoutVar : BackExtensionsLinesLayoutVar;
                // Front extensions carry a negative count and back extensions a positive one. Both
                // show as "+N", since IdentifierContainer.Text takes the absolute value.
                CreateLines(extensionsList, new IdentifierContainer((isFrontExtensions ? -1 : 1) * letterNumber), layout,
                        GetColumnsNumber(words, true), true);
            }

            if (!hasSomeExtensions)
            {
                AddSoloTextView(isFrontExtensions ? FrontExtensionsLinesLayoutVar : BackExtensionsLinesLayoutVar,
                        "Aucun " + (isFrontExtensions ? "préfixe" : "suffixe"));
            }
            TryForceUpdateLayout(isFrontExtensions ? FrontExtensionsLayoutVar : BackExtensionsLayoutVar);
        }
    }

    /// <summary>
    /// Flattens the per-letter groups in A–Z order, so the column count can consider every word.
    /// </summary>
    private static List<Pair<string, List<int>>> GetWords(Dictionary<char, List<Pair<string, List<int>>>> anagramsWithLetterMap)
    {
        List<Pair<string, List<int>>> words = new List<Pair<string, List<int>>>();
        for (char letter = 'A'; letter <= 'Z'; letter++)
        {
            if (anagramsWithLetterMap.ContainsKey(letter))
            {
                words.AddRange(anagramsWithLetterMap[letter]);
            }
        }
        return words;
    }

    /// <summary>
    /// Flattens the extension groups and wraps each word with an empty index list, so it fits the
    /// same shape as anagram entries.
    /// </summary>
    private static List<Pair<string, List<int>>> GetWords(Dictionary<int, List<string>> extensionsArray)
    {
        List<Pair<string, List<int>>> words = new List<Pair<string, List<int>>>();
        foreach (int letterNumber in extensionsArray.Keys)
        {
            foreach (string extension in extensionsArray[letterNumber])
            {
                words.Add(new Pair<string, List<int>>(extension, new List<int>()));
            }
        }
        return words;
    }

    /// <summary>
    /// Uses the largest column count that fits the widest button. Example: 300 available, widest
    /// text 52, gives 52 + 8 + 4 = 64, and 300 / 64 = 4.68, so 4 columns. An empty list gives
    /// int.MaxValue.
    /// </summary>
    private static int GetColumnsNumber(IEnumerable<Pair<string, List<int>>> words, bool hasIdentifier)
    {
        double maxAllowedWidth = GetAnagramsAvailableWidth(hasIdentifier);
        double buttonsPadding = AnagramButtonPadding.HorizontalThickness;
        int columnsNumber = int.MaxValue;
        foreach (Pair<string, List<int>> word in words)
        {
            // 8 is added to the measured text width as the button's own space around the word.
            double buttonWidth = TextTool.GetTextExtent(word.first, AnagramButtonsFontSize, false) + 8;
            columnsNumber = System.Math.Min(columnsNumber,
                    (int) (maxAllowedWidth / (float) (buttonWidth + buttonsPadding)));
        }
        return columnsNumber;
    }

    /// <summary>
    /// Always assumes the expanded dialog width, then removes the content padding, the 20 of line
    /// margins, and the identifier column when rows have labels.
    /// </summary>
    private static double GetAnagramsAvailableWidth(bool hasIdentifier)
    {
        return GetDialogWidthDp(true) - LayoutTool.DialogContentPadding.HorizontalThickness
            - AnagramLinesLayoutMargin.HorizontalThickness - (hasIdentifier ? GetIdentifierColumnWidth() : 0);
    }

    /// <summary>
    /// Width of the label column showing "+E", "-E" or "+3", 30 on phones and 35 elsewhere.
    /// </summary>
    private static int GetIdentifierColumnWidth()
    {
        return PlatformTool.IsPhone ? 30 : 35;
    }

    /// <summary>
    /// Clears the "Recherche..." line and swaps the progress icon back for the header icon, before
    /// results or an empty notice are added.
    /// </summary>
    private void RetrieveAnagramsEnded()
    {
        AnagramsLinesLayoutVar.Clear();
        AnagramsIconVar.IsVisible = true;
        AnagramsProgressIconVar.IsVisible = false;
    }

    private void RetrieveAnagramsPlusOneEnded()
    {
        AnagramsPlusOneLinesLayoutVar.Clear();
        AnagramsPlusOneIconVar.IsVisible = true;
        AnagramsPlusOneProgressIconVar.IsVisible = false;
    }

    private void RetrieveAnagramsMinusOneEnded()
    {
        AnagramsMinusOneLinesLayoutVar.Clear();
        AnagramsMinusOneIconVar.IsVisible = true;
        AnagramsMinusOneProgressIconVar.IsVisible = false;
    }

    private void RetrieveFrontExtensionsEnded()
    {
        FrontExtensionsLinesLayoutVar.Clear();
        FrontExtensionsIconVar.IsVisible = true;
        FrontExtensionsProgressIconVar.IsVisible = false;
    }

    private void RetrieveBackExtensionsEnded()
    {
        BackExtensionsLinesLayoutVar.Clear();
        BackExtensionsIconVar.IsVisible = true;
        BackExtensionsProgressIconVar.IsVisible = false;
    }

    /// <summary>
    /// Fills rows of columnsNumber buttons. A new row starts at each index divisible by
    /// columnsNumber. With 4 columns and 10 words, the rows start at indices 0, 4 and 8 and hold 4,
    /// 4 and 2 buttons. The list must not be empty.
    /// </summary>
    private void CreateLines(
        List<Pair<string, List<int>>> anagrams, IdentifierContainer identifierContainer, StackLayout linesLayout, int columnsNumber, bool hasIdentifier)
    {
        AssertTool.AssertIsTrue(anagrams.Count > 0);
        StackLayout currentLineLayout = null;
        int currentWordsNumber = 0;
        for (int i = 0; i < anagrams.Count; i++)
        {
            currentWordsNumber++;
            // For grouped sections, the first row gets the group identifier and later rows get an
            // empty one, whose blank label keeps buttons aligned under the label column. Ungrouped
            // sections get no label.
            if (i % columnsNumber == 0)
            {
                IdentifierContainer currentIdentifier = identifierContainer.IsUndefined ? null :
                    i == 0 ? identifierContainer : new IdentifierContainer();
                // Only a labelled first row resets the count, after the increment. So counting
                // starts at 0 in grouped sections and at 1 in plain ones: a group shows words 0 to
                // 30 (31 buttons) before "[...]", and a plain list shows 30.
                if (currentIdentifier != null && !currentIdentifier.IsUndefined)
                {
                    currentWordsNumber = 0;
                }
                // Once past the cap, no new rows are created. The "[...]" button goes on the last
                // row built, even if that row is already full.
                if (currentWordsNumber <= MAX_WORDS_NUMBER_IN_SECTION)
                {
                    currentLineLayout = CreateAndAddLine(linesLayout);
                    ApplyIdentifier(currentLineLayout, currentIdentifier);
                }
            }

            // Every row splits the same available width evenly. Example: 300 / 4 - 4 = 71 per
            // button.
            int buttonWidth = (int)(GetAnagramsAvailableWidth(hasIdentifier) / columnsNumber - AnagramButtonPadding.HorizontalThickness);

            if (currentWordsNumber <= MAX_WORDS_NUMBER_IN_SECTION)
            {
                CreateAnagramButton(currentLineLayout, buttonWidth, identifierContainer, anagrams[i]);
            }
            else if (currentWordsNumber == MAX_WORDS_NUMBER_IN_SECTION + 1)
            {
                // The first word past the cap is replaced by a disabled "[...]" button. Later
                // words match neither branch and are skipped.
                Pair<string, List<int>> text = new Pair<string, List<int>>("[...]", new List<int>());
                CreateAnagramButton(currentLineLayout, buttonWidth, identifierContainer, text, true);
            }
        }
    }
    
    /// <summary>
    /// Colours the word according to the section: the added or joker letter for lettered groups,
    /// the extension part for extension groups, and joker letters only for plain anagrams. Clicking
    /// the button sends the word back to the entry.
    /// </summary>
    private void CreateAnagramButton(StackLayout lineLayout, int buttonWidth, IdentifierContainer identifierContainer,
        Pair<string, List<int>> text, bool isPlaceHolderButton = false)
    {
        FormattedString anagram;
        if (isPlaceHolderButton)
        {
            anagram = TextTool.MakeFormatted(text.first, AnagramButtonsFontSize, false, false);
        } else {
            anagram = identifierContainer.IsLetterDefined ? TextTool.GetAdditionalAndJokerLetterColored(text,
                identifierContainer.Letter, AnagramButtonsFontSize) : identifierContainer.IsExtensionDefined ? TextTool.GetExtensionColored(text,
                identifierContainer.ExtensionLettersNumber, AnagramButtonsFontSize) : TextTool.GetAdditionalAndJokerLetterColored(text,
                null, AnagramButtonsFontSize);
        }
        HorizontalStackLayout anagramLayout = new HorizontalStackLayout();
        CustomRegularLabel letter = null;
        // Merges runs of spans with the same colour into one label. Example: "MARE" with only E
        // coloured gives the labels "MAR" and "E".
        foreach (Span span in anagram.Spans)
        {
            if (letter == null || !letter.TextColor.Equals(span.TextColor))
            {
                letter = new CustomRegularLabel
                {
                    Text = span.Text,
                    TextColor = span.TextColor,
                    FontSize = span.FontSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1
                };
                anagramLayout.Add(letter);
            }
            else
            {
                letter.Text += span.Text;
            }
        }
        // A formatted word has at least one span, so the layout has a first and a last label. Both
        // get 2 of inner margin on their outer side.
        CustomRegularLabel firstLabel = (CustomRegularLabel) anagramLayout.First();
        CustomRegularLabel lastLabel = (CustomRegularLabel)anagramLayout.Last();
        firstLabel.Margin = new Thickness(2, 0, 0, 0);
        lastLabel.Margin = new Thickness(0, 0, 2, 0);
        SimpleGridButton anagramButton = new SimpleGridButton(true, false, null, true)
        {
            WidthRequest = buttonWidth, Children = { anagramLayout }
        };
        if (isPlaceHolderButton)
        {
            anagramButton.IsButtonEnabled = false;
        }
        else
        {
            // A zero delay makes the clicked word's searches start immediately. The entry text is
            // the formatted string's concatenated span text, which then goes through the normal
            // TextChanged filter.
            anagramButton.Clicked += (sender, args) =>
            {
                TriggerTaskDelayTimeMs = 0;
                MainEditText.Text = anagram.ToString();
            };
        }
        lineLayout.Add(anagramButton);
    }

    /// <summary>
    /// Each row is a horizontal stack 30 high, added to the section's lines layout.
    /// </summary>
    private static StackLayout CreateAndAddLine(StackLayout baseLayout)
    {
        StackLayout lineLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 30
        };
        baseLayout.Add(lineLayout);
        return lineLayout;
    }

    /// <summary>
    /// A null identifier adds nothing. An undefined one adds a label with empty text that still
    /// takes the column width.
    /// </summary>
    private static void ApplyIdentifier(Layout lineLayout, IdentifierContainer identifierContainer)
    {
        if (identifierContainer != null)
        {
            ILabel identifierLabel = new CustomBoldLabel
            {
                WidthRequest = GetIdentifierColumnWidth(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = AnagramButtonsFontSize,
                Text = identifierContainer.Text,
                TextColor = Colors.brownColor,
                VerticalTextAlignment = TextAlignment.Center
            };
            lineLayout.Add((View) identifierLabel);
        }
    }

    /// <summary>
    /// Holds the group label of a row set: a letter with its sign, a signed extension length, or
    /// nothing. The blank char ' ' and 0 mean unset.
    /// </summary>
    private class IdentifierContainer
    {
        /// <summary>
        /// Undefined identifier, used for plain anagrams and for rows after a group's first row.
        /// </summary>
        internal IdentifierContainer() : this(' ', 0)
        {
        }

        private IdentifierContainer(char letter, int extensionLettersNumber, bool? addedLetter = null)
        {
            Letter = letter;
            ExtensionLettersNumber = extensionLettersNumber;
            AddedLetter = addedLetter;
        }

        /// <summary>
        /// A letter group; addedLetter true displays "+X" and false displays "-X".
        /// </summary>
        internal IdentifierContainer(char letter, bool addedLetter) : this(letter, 0, addedLetter)
        {
        }

        /// <summary>
        /// An extension group. A negative value marks front extensions; only the absolute value is
        /// displayed.
        /// </summary>
        internal IdentifierContainer(int extensionLettersNumber) : this(' ', extensionLettersNumber)
        {
        }

        internal char Letter { get; }

        internal int ExtensionLettersNumber { get; }

        private bool? AddedLetter { get; }

        internal bool IsLetterDefined => Letter != ' ';

        internal bool IsExtensionDefined => ExtensionLettersNumber != 0;

        /// <summary>
        /// True for the parameterless form, which makes CreateLines omit identifier labels
        /// entirely.
        /// </summary>
        internal bool IsUndefined => !IsLetterDefined && !IsExtensionDefined;

        /// <summary>
        /// Extension groups take precedence over letters. An extension count of 3 or -3 shows "+3",
        /// and the letter 'E' shows "+E" or "-E".
        /// </summary>
        internal string Text
        {
            get
            {
                if (!IsExtensionDefined)
                {
                    if (!IsLetterDefined)
                    {
                        return "";
                    }
                    // Only an explicit false gives "-". A null AddedLetter shows "+".
                    return (AddedLetter == false ? "-" : "+") + Letter;
                }
                return "+" + System.Math.Abs(ExtensionLettersNumber);
            }
        }
    }

    /// <summary>
    /// Each header click toggles its own section through SwitchInfoButtonState.
    /// </summary>
    private void AnagramsButton_OnClicked(object sender, EventArgs e)
    {
        SwitchInfoButtonState(AnagramsLayoutVar, AnagramsLinesLayoutVar, AnagramsIconVar);
    }

    private void AnagramsPlusOneButton_OnClicked(object sender, EventArgs e)
    {
        SwitchInfoButtonState(AnagramsPlusOneLayoutVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar);
    }

    private void AnagramsMinusOneButton_OnClicked(object sender, EventArgs e)
    {
        SwitchInfoButtonState(AnagramsMinusOneLayoutVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar);
    }

    private void FrontExtensionsButton_OnClicked(object sender, EventArgs e)
    {
        SwitchInfoButtonState(FrontExtensionsLayoutVar, FrontExtensionsLinesLayoutVar,
            FrontExtensionsIconVar);
    }

    private void BackExtensionsButton_OnClicked(object sender, EventArgs e)
    {
        SwitchInfoButtonState(BackExtensionsLayoutVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar);
    }

    /// <summary>
    /// Toggles a section. Collapsing just hides it. Expanding on phones first collapses all five
    /// sections, so at most one stays open, then shows the lines with the shrink icon. Either way,
    /// the dialog is resized because the width depends on whether any section is expanded.
    /// </summary>
    private void SwitchInfoButtonState(View overallLayout, CustomStackLayout columnsLayout, CustomImage icon)
    {
        if (columnsLayout.IsVisible)
        {
            ShrinkLayout(overallLayout, columnsLayout, icon);
        }
        else
        {
            if (PlatformTool.IsPhone)
            {
                ShrinkLayout(AnagramsLayoutVar, AnagramsLinesLayoutVar, AnagramsIconVar);
                ShrinkLayout(AnagramsPlusOneLayoutVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar);
                ShrinkLayout(AnagramsMinusOneLayoutVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar);
                ShrinkLayout(FrontExtensionsLayoutVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar);
                ShrinkLayout(BackExtensionsLayoutVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar);
            }
            // We need to reset the layout to avoid a glitch
            if (PlatformTool.IsApple)
            {
                // Sets the section back to automatic height before it grows, in case
                // TryForceUpdateLayout left a pending value.
                overallLayout.HeightRequest = -1;
            }

            columnsLayout.IsVisible = true;
            icon.ImageSourceName = "shrink_icon";
            // Setting the first row's height to 0 and back makes the layout measure the newly
            // shown rows again.
            if (columnsLayout.Any())
            {
                View firstLineLayout = (View) columnsLayout[0];
                double height = firstLineLayout.HeightRequest;
                firstLineLayout.HeightRequest = 0;
                firstLineLayout.HeightRequest = height;
            }
        }
        AdjustSize();
    }

    /// <summary>
    /// Builds a definition string with TextTool markers, "//" around words and "&amp;&amp;" around
    /// word types, which UpdateDefinitionLayout renders. Definitions with index 0 or 1 open a "•"
    /// header line listing the base words, endings, prefixes and plural or feminine forms. Any
    /// definition with synonyms, word info, senses or its own type adds an indented line, numbered
    /// when its index is above 0. An empty string results when the word does not exist or no
    /// definitions come back.
    /// </summary>
    public static async Task<string> GetDecoratedDefinition(bool exists, string baseWord, bool logRetrieveTime)
    {
        string definitionStr = "";
        if (exists)
        {
            TimeUtils.CurrentTickTimeMillis();
            // The second argument is true unless the build type is _6_LOAD_FROM_EXTERNAL_FILES.
            List<SimplifiedWordDefinition>? definitions = await WordsDefinitions.GetSimplifiedDefinitions(baseWord, DefinitionsBuilder.BUILD_DEF_TYPE != DefinitionsBuilder.BuildDefType._6_LOAD_FROM_EXTERNAL_FILES, logRetrieveTime);
            if (definitions != null)
            {
                // Indices must be normalised before HasSameTypes, because a lone numbered
                // definition becomes index 0 and then no longer counts as typed.
                HandleIndices(definitions);
                // When all numbered senses share one set of types, the types are printed once on
                // the header line instead of on each numbered line. Two fixed words are forced
                // into that mode.
                bool haveSameTypes = HasSameTypes(definitions) || baseWord.Equals("BITTE") || baseWord.Equals("BITTES");

                for (int i = 0; i < definitions.Count; i++)
                {
                    SimplifiedWordDefinition definition = definitions[i];
                    int index = definition.getDefinitionIndex();
                    // Only index 0 or 1 opens a new "•" header. Senses 2, 3 and so on attach to
                    // the previous header as numbered lines.
                    if (index == 0 || index == 1)
                    {
                        definitionStr = definitionStr + (i > 0 ? "\n" : "") + "//•// ";
                        for (int j = 0; j < definition.GetBaseWords().Count; j++)
                        {
                            definitionStr = definitionStr + (j > 0 ? " ou " : "") + "//";
                            definitionStr += GetPrefixesStr(definition, j, true);
                            definitionStr += definition.GetBaseWords()[j];
                            string? invSendsTo = definition.GetInvButSendsTo();
                            // "|" is added after a base word marked invariable, unless an
                            // invariable redirect exists, which is shown later as "(inv. mais
                            // ...)".
                            if (invSendsTo == null && definition.GetInvariables()[j])
                            {
                                definitionStr += "|";
                            }
                            List<List<InvOrNotWord>> terminationsList = definition.GetTerminations();
                            // The terminations list may be shorter than the base words list, so a
                            // base word without an entry gets no endings.
                            if (j < terminationsList.Count)
                            {
                                List<InvOrNotWord> terminationsBlock = terminationsList[j];
                                if (terminationsBlock.Any())
                                {
                                    for (int k = 0; k < terminationsBlock.Count; k++)
                                    {
                                        InvOrNotWord terminationInvOrNot = terminationsBlock[k];
                                        definitionStr = definitionStr + ", " + terminationInvOrNot.getWord() +
                                            (terminationInvOrNot.IsInvariable() ? "|" : "");
                                    }
                                }
                            }
                            definitionStr += GetPrefixesStr(definition, j, false);
                            definitionStr += "//";
                            // Types go on the header when shared by all numbered senses, or when
                            // this is an unnumbered definition.
                            if (haveSameTypes || index == 0)
                            {
                                definitionStr = definitionStr + " " + GetWordTypeStr(definition.GetWordTypes());
                            }
                            if (invSendsTo != null)
                            {
                                definitionStr = definitionStr + " (inv. mais " + invSendsTo + ")";
                            }
                        }
                        PluralOrFeminineInfo pluralOrFeminines = definition.GetPluralsOrFeminines();
                        if (!pluralOrFeminines.isEmpty())
                        {
                            // Forms are joined with ", ", and " ou " before the last one. Example:
                            // A, B and C give "(pl. A, B ou C)".
                            definitionStr = definitionStr + " (" + (pluralOrFeminines.IsPlural() ? "pl. " : "f. ");
                            List<InvOrNotWord> pluralOrFeminineWords = pluralOrFeminines.getWords();
                            for (int j = 0; j < pluralOrFeminineWords.Count; j++)
                            {
                                if (j > 0)
                                {
                                    if (j != pluralOrFeminineWords.Count - 1)
                                    {
                                        definitionStr += ", ";
                                    }
                                    else
                                    {
                                        definitionStr += " ou ";
                                    }
                                }
                                InvOrNotWord pluralOrFeminineInvOrNot = pluralOrFeminineWords[j];
                                definitionStr = definitionStr + pluralOrFeminineInvOrNot.getWord() + (pluralOrFeminineInvOrNot.IsInvariable() ? "//|//" : "");
                            }
                            definitionStr += ")";
                        }
                    }
                    List<string> equalsToList = definition.GetEqualsToList();
                    List<WordInfo> wordInfoList = new List<WordInfo>(definition.GetWordInfo());
                    List<PureDefinition> pureDefinitions = definition.GetPureDefinitions();
                    // A sense shows its own types only when it is numbered and the types differ
                    // between senses, the opposite of the header case above.
                    bool haveAType = !haveSameTypes && index > 0;
                    if (equalsToList.Any() || wordInfoList.Any() || pureDefinitions.Any() || haveAType)
                    {
                        // Senses go on an indented line, prefixed with "N." for numbered
                        // definitions. An unnumbered one (index 0) gets just the indentation.
                        definitionStr = definitionStr + "\n        " + (index > 0 ? "//" + index + ".// " : "");
                        if (haveAType)
                        {
                            List<WordType> wordTypes = definition.GetWordTypes();
                            definitionStr += GetWordTypeStr(wordTypes);
                        }
                        if (equalsToList.Any())
                        {
                            definitionStr += " (= ";
                            for (int j = 0; j < equalsToList.Count; j++)
                            {
                                definitionStr = definitionStr + (j > 0 ? ", " : "") + equalsToList[j];
                            }
                            definitionStr += ")";
                        }
                        if (wordInfoList.Any() || pureDefinitions.Any())
                        {
                            definitionStr += " ";
                        }
                        for (int j = 0; j < wordInfoList.Count; j++)
                        {
                            definitionStr = definitionStr + (j > 0 ? ", " : "") + WordInfoHelper.getAbbrv(wordInfoList[j]);
                        }
                        if (pureDefinitions.Any())
                        {
                            if (wordInfoList.Any())
                            {
                                definitionStr += " ";
                            }
                            for (int j = 0; j < pureDefinitions.Count; j++)
                            {
                                PureDefinition pureDefinition = pureDefinitions[j];
                                definitionStr = definitionStr + (j > 0 ? " - " : "") + pureDefinition.getDefinition();
                            }
                        }
                    }
                }
            }
        }
        return definitionStr;
    }

    /// <summary>
    /// Normalises numbering in place. If exactly one definition has an index above 0, it becomes 0,
    /// so a single sense is not shown as "1.". With several, each run must count up by 1. A drop
    /// such as 1,2,1 ends the check, and a gap such as 1,3 triggers ShouldNotBeCalled.
    /// </summary>
    private static void HandleIndices(List<SimplifiedWordDefinition> definitions)
    {
        List<SimplifiedWordDefinition> definitionsWithSuperZeroIndex = new List<SimplifiedWordDefinition>();
        foreach (SimplifiedWordDefinition definition in definitions)
        {
            if (definition.getDefinitionIndex() > 0)
            {
                definitionsWithSuperZeroIndex.Add(definition);
            }
        }
        if (definitionsWithSuperZeroIndex.Count == 1)
        {
            definitionsWithSuperZeroIndex[0].setDefinitionIndex(0);
        }
        else if (definitionsWithSuperZeroIndex.Count > 1)
        {
            for (int i = 1; i < definitionsWithSuperZeroIndex.Count; i++)
            {
                // A non-increasing index ends the scan here without complaint, so later runs are
                // not checked.
                if (definitionsWithSuperZeroIndex[i].getDefinitionIndex() <= definitionsWithSuperZeroIndex[i - 1].getDefinitionIndex())
                {
                    break;
                }
                if (definitionsWithSuperZeroIndex[i].getDefinitionIndex() != definitionsWithSuperZeroIndex[i - 1].getDefinitionIndex() + 1)
                {
                    AssertTool.ShouldNotBeCalled();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True only if at least one definition has index 1 or above and every such definition has the
    /// same types, counted with repeats and in any order. With no numbered definitions it returns
    /// false.
    /// </summary>
    private static bool HasSameTypes(List<SimplifiedWordDefinition> definitions)
    {
        List<WordType> wordTypesList = new List<WordType>();
        bool hasTypedDefinitions = false;
        foreach (SimplifiedWordDefinition definition in definitions)
        {
            if (definition.getDefinitionIndex() >= 1)
            {
                hasTypedDefinitions = true;
                if (!wordTypesList.Any())
                {
                    wordTypesList.AddRange(definition.GetWordTypes());
                }
                else
                {
                    if (definition.GetWordTypes().Count != wordTypesList.Count)
                    {
                        return false;
                    }
                    if (!HasSameTypes(definition.GetWordTypes(), wordTypesList))
                    {
                        return false;
                    }
                }
            }
        }
        return hasTypedDefinitions;
    }

    /// <summary>
    /// Compares as multisets: each type of types2 must remove a matching entry from a copy of
    /// types1. Example: [n, adj] vs [adj, n] is true, [n, n] vs [n, adj] is false. The caller has
    /// already checked that the lengths are equal.
    /// </summary>
    private static bool HasSameTypes(List<WordType> types1, List<WordType> types2)
    {
        List<WordType> remainingWordTypes1 = new List<WordType>(types1);
        foreach (WordType wordType2 in types2)
        {
            // List.Remove deletes a single occurrence, so duplicated types must appear the same
            // number of times in both lists.
            if (!remainingWordTypes1.Remove(wordType2))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// If the definition has prefixes, there must be one entry per base word, with null meaning
    /// none. The first base word's prefix goes after it in parentheses. A later word's prefix goes
    /// before it as plain text when the first word has none, and after it in parentheses when the
    /// first word has one.
    /// </summary>
    private static string GetPrefixesStr(SimplifiedWordDefinition wordDefinition, int baseWordIndex, bool before)
    {
        string ret = "";
        List<string> prefixes = wordDefinition.GetPrefixes();
        if (prefixes.Any())
        {
            string prefix = prefixes[baseWordIndex];
            if (prefix != null)
            {
                bool? addBraces = null;
                // addBraces stays null when the prefix does not belong at this position, and then
                // nothing is added. Example: word 0 with before=true adds nothing, while
                // before=false adds " (prefix)".
                if (baseWordIndex == 0)
                {
                    if (!before)
                    {
                        addBraces = true;
                    }
                }
                else if (before)
                {
                    if (prefixes[0] == null)
                    {
                        addBraces = false;
                    }
                } else if (prefixes[0] != null)
                {
                    addBraces = true;
                }

                if (addBraces != null)
                {
                    // True gives " (prefix)"; false gives "prefix " followed by a space, because
                    // it is printed before the word.
                    ret += (addBraces == true ? " (" : "") + prefix + (addBraces == true ? ")" : " ");
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Joins types with ", " and " et " before the last one, all inside "&amp;&amp;" markers.
    /// Example: three types a, b, c give "&amp;&amp;a, b et c&amp;&amp;", and an empty list gives
    /// "&amp;&amp;&amp;&amp;".
    /// </summary>
    private static string GetWordTypeStr(List<WordType> wordTypes)
    {
        string definitionStr = "&&";
        for (int k = 0; k < wordTypes.Count; k++)
        {
            if (k > 0)
            {
                if (k == wordTypes.Count - 1)
                {
                    definitionStr += " et ";
                }
                else
                {
                    definitionStr += ", ";
                }
            }
            definitionStr += wordTypes[k].ToDefString();
        }
        definitionStr += "&&";
        return definitionStr;
    }

    /// <summary>
    /// The sender is the overlay from AddEntryFocusButton. It is hidden and disabled after one use,
    /// so the entry then stays enabled for the rest of the dialog's life.
    /// </summary>
    private void EntryFocusButton_OnClicked(object sender, EventArgs e)
    {
        MainEditText.IsEnabled = true;
        MainEditText.Focus();
        ((GridButton) sender).IsVisible = false;
        ((GridButton) sender).IsButtonEnabled = false;
    }
}
