/*
 * Looks up information on the word typed in the dialog's entry: its validity and definition, its
 * anagrams, its anagrams with one letter added or removed, and its front and back extensions. Each
 * text change cancels the previous schedule and starts a delayed UpdateInfo on the thread pool.
 * UpdateInfo starts six retrieval tasks, and each receives this dialog. Every task property's
 * setter cancels the task it replaces, so only the newest lookup of each kind runs. The public
 * Started and Update methods fill five collapsible result sections. Each section's header button
 * opens or closes it through SwitchInfoButtonState, which either expands the section's height or
 * calls ShrinkLayout.
 */
using System.Runtime.CompilerServices;
using System.Text;
using TalreLia.definitions;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CheckWordDialog : EditTextDialog
{
	/// <summary>
	/// Milliseconds that MainEditTextOnTextChanged waits, plus 50, before it runs UpdateInfo. It is
	/// written only through the TriggerTaskDelayTimeMs setter, so it can grow but never shrink.
	/// </summary>
	private int _triggerTaskDelayTimeMs;

	/// <summary>
	/// Write-only. Each text change assigns a fresh source here, and the helper receives the
	/// backing field by reference along with the new source.
	/// </summary>
	private CancellationTokenSource? RetrieveInfoSchedulingCancellationToken
	{
		set => DeviceUtils.HandlePreviousCancellationToken(ref field, value);
	}

	/// <summary>
	/// Write-only maximum: a value is kept only if it exceeds the current delay. For example, with
	/// 300 stored, setting 250 leaves 300 and setting 400 stores 400.
	/// </summary>
	private int TriggerTaskDelayTimeMs
	{
		set
		{
			if (_triggerTaskDelayTimeMs < value)
			{
				_triggerTaskDelayTimeMs = value;
			}
		}
	}

	/// <summary>
	/// The previous task is cancelled unless its Status is RanToCompletion or Faulted; any other
	/// status, Canceled included, gets Cancel. Then the new task is stored. Assigning null
	/// therefore only cancels the old task, and TryCancelAnagramTasks relies on that. The next five
	/// properties follow the same pattern.
	/// </summary>
	private RetrieveDefinitionTask? RetrieveDefinitionTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	private RetrieveAnagramsTask? RetrieveAnagramsTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	private RetrieveAnagramsPlusOneTask? RetrieveAnagramsPlusOneTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	private RetrieveAnagramsMinusOneTask? RetrieveAnagramsMinusOneTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	/// <summary>
	/// The front and back extension lookups share the RetrieveExtensionsTask type but use separate
	/// properties, so starting one side does not cancel the other.
	/// </summary>
	private RetrieveExtensionsTask? RetrieveFrontExtensionsTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	private RetrieveExtensionsTask? RetrieveBackExtensionsTask
	{
		set
		{
			if (field != null && field.Status is not (TaskStatus.RanToCompletion or TaskStatus.Faulted))
			{
				field.Cancel();
			}

			field = value;
		}
	}

	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		
		// Set before base.Init runs, together with the XAML-bound members assigned just after it.
		FocusEditTextOnPreviousOpening = false;

		base.Init(basePage);
		
		MainEditText = CheckWordDialogMainEditTextVar;
		Title = CheckWordDialogMainLayoutVar;
		TitleLabel = CheckWordDialogTitleLabelVar;
		TitleLayout = CheckWordDialogTitleLayoutVar;
		
		// The keyboard-focus button is added only on Android, WinUI and MacCatalyst.
		if (DeviceUtils.CurrentDevice == DevicePlatform.Android
		    || DeviceUtils.CurrentDevice == DevicePlatform.WinUI
		    || DeviceUtils.CurrentDevice == DevicePlatform.MacCatalyst)
		{
			AddEntryFocusButton();
		}
		
		MainEditText.TextChanged += MainEditTextOnTextChanged;

		// Calls the base InitEntry directly, skipping this class's override, which only refreshes
		// the validity button.
		base.InitEntry();
		
		DefinitionLabelVar.SetTranslatedText("definition");
		
		InitAnagramsLayout();

		SearchLayout = DefinitionLabelVar;
	}

	/// <summary>
	/// Appends a square button with the keyboard icon to the main layout; clicking it opens the
	/// KeyboardDialog through EntryFocusButton_OnClicked.
	/// </summary>
	private void AddEntryFocusButton()
	{
		CheckWordDialogMainLayoutVar.Children.Add(
			ImageUtils.CreateSquareButton(
				AppData.CacheKeyboardIcon, EntryFocusButtonCornerRadius, 0, 0, 10, 0, EntryFocusButton_OnClicked));
	}

	/// <summary>
	/// Calls UpdateValidityAndInsertTirageButton with no arguments, so both existence flags are
	/// null and the insert icon cannot be chosen.
	/// </summary>
	protected override void InitEntry()
	{
		UpdateValidityAndInsertTirageButton();
	}

	/// <summary>
	/// The five section header buttons are set up one after another. Each continuation hides its
	/// section's progress icon, dims it and sets its progress image, sets its top margin, and then
	/// creates the next button. The order is anagrams, +1, −1, front extensions, back extensions.
	/// GetResult is called in each continuation so that a failure from CreateSelectableButton is
	/// rethrown there.
	/// </summary>
	private void InitAnagramsLayout()
	{
		AnagramsTitleLabelVar.SetTranslatedText("anagrams");

		ValueTaskAwaiter awaiter = UiUtils.CreateSelectableButton(
			this, AnagramsButtonVar, AnagramsButton_OnClicked).GetAwaiter();

		void OnCompleted()
		{
			awaiter.GetResult();
			
			AnagramsProgressIconVar.IsVisible = false;
			AnagramsProgressIconVar.Opacity = AppData.LowElementVisibility;
		
			AnagramsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		}

		awaiter.OnCompleted(OnCompleted);
		
		// for the shrink
		AnagramsLayoutVar.Margin = new Thickness(0, ResultsTopBottomMargin, 0, 0);
		
		ValueTaskAwaiter awaiter2 = UiUtils.CreateSelectableButton(
			this, AnagramsPlusOneButtonVar, AnagramsPlusOneButton_OnClicked).GetAwaiter();

		void OnCompleted2()
		{
			awaiter2.GetResult();

			AnagramsPlusOneProgressIconVar.IsVisible = false;
			AnagramsPlusOneProgressIconVar.Opacity = AppData.LowElementVisibility;
		
			AnagramsPlusOneProgressIconVar.ColoredSvg = AppData.ProgressIcon;

			// for the shrink
			AnagramsPlusOneLayoutVar.Margin = new Thickness(0, ResultsTopBottomMargin, 0, 0);
			
			ValueTaskAwaiter awaiter3 = UiUtils.CreateSelectableButton(
				this, AnagramsMinusOneButtonVar, AnagramsMinusOneButton_OnClicked).GetAwaiter();

			void OnCompleted3()
			{
				awaiter3.GetResult();

				AnagramsMinusOneProgressIconVar.IsVisible = false;
				AnagramsMinusOneProgressIconVar.Opacity = AppData.LowElementVisibility;
			
				AnagramsMinusOneProgressIconVar.ColoredSvg = AppData.ProgressIcon;

				// for the shrink
				AnagramsMinusOneLayoutVar.Margin = new Thickness(0, ResultsTopBottomMargin, 0, 0);
				
				ValueTaskAwaiter awaiter4 = UiUtils.CreateSelectableButton(
					this, FrontExtensionsButtonVar, FrontExtensionsButton_OnClicked).GetAwaiter();

				void OnCompleted4()
				{
					awaiter4.GetResult();
					
					FrontExtensionsProgressIconVar.IsVisible = false;
					FrontExtensionsProgressIconVar.Opacity = AppData.LowElementVisibility;
				
					FrontExtensionsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
					
					// for the shrink
					FrontExtensionsLayoutVar.Margin = new Thickness(0, ResultsTopBottomMargin, 0, 0);
				
					ValueTaskAwaiter awaiter5 = UiUtils.CreateSelectableButton(
						this, BackExtensionsButtonVar, BackExtensionsButton_OnClicked).GetAwaiter();

					awaiter5.OnCompleted(() =>
					{
						awaiter5.GetResult();
						
						BackExtensionsProgressIconVar.IsVisible = false;
						BackExtensionsProgressIconVar.Opacity = AppData.LowElementVisibility;
				
						BackExtensionsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
						
						// for the shrink
						BackExtensionsLayoutVar.Margin = new Thickness(0, ResultsTopBottomMargin, 0, 0);
					});
				}

				awaiter4.OnCompleted(OnCompleted4);
			}

			awaiter3.OnCompleted(OnCompleted3);
		}

		awaiter2.OnCompleted(OnCompleted2);
	}
	
	/// <summary>
	/// Gives the grid the app background colour through DeviceUtils.PerformIosAction.
	/// </summary>
	private static void InitLayoutBackground(Grid layout)
	{
		DeviceUtils.PerformIosAction(_ =>
		{
			layout.BackgroundColor = AppData.BackgroundColor;
		});
	}

	/// <summary>
	/// Called on every edit of the main entry. An empty entry refreshes the validity button at
	/// once, because UpdateInfo returns early on empty words and no lookup would refresh it.
	/// </summary>
	private void MainEditTextOnTextChanged(object? sender, TextChangedEventArgs e)
	{
		InternalKeyPressed(e.OldTextValue, e.NewTextValue);

		if (string.IsNullOrEmpty(e.NewTextValue))
		{
			UpdateValidityAndInsertTirageButton();
		}
		
		// The setter only raises the delay, so after this the wait is at least CheckWordInfosDelay
		// − 50 + 50 = CheckWordInfosDelay ms, assuming that difference is not negative. A larger
		// earlier value, such as MinDelayLongTask, is kept.
		ResetTriggerTaskDelayTimeMs();
		
		var cancellationTokenSource = new CancellationTokenSource();
		
		RetrieveInfoSchedulingCancellationToken = cancellationTokenSource;
		
		// The text is captured now, so the delayed lookup uses the word as it was at this edit.
		string word = MainEditText.Text;
		
		Task.Run(async () =>
		{
			// If this token's source is cancelled during the wait, Task.Delay throws
			// OperationCanceledException and UpdateInfo is skipped for this edit.
			await Task.Delay(_triggerTaskDelayTimeMs + 50, cancellationTokenSource.Token);
			
			UpdateInfo(word);
		}, cancellationTokenSource.Token);
	}
	
	/// <summary>
	/// Runs on the thread pool from the delayed task. Each assignment replaces one of the six
	/// lookups, and the setters cancel any older lookup still running.
	/// </summary>
	private void UpdateInfo(string word)
	{
		if (string.IsNullOrEmpty(word))
		{
			return;
		}

		RetrieveDefinitionTask = RetrieveDefinitionTask.Run(this, word);
		RetrieveAnagramsTask = RetrieveAnagramsTask.Run(this, word);
		RetrieveAnagramsPlusOneTask = RetrieveAnagramsPlusOneTask.Run(this, word);
		RetrieveAnagramsMinusOneTask = RetrieveAnagramsMinusOneTask.Run(this, word);
		RetrieveFrontExtensionsTask = RetrieveExtensionsTask.Run(false, this, word);
		RetrieveBackExtensionsTask = RetrieveExtensionsTask.Run(true, this, word);
	}

	/// <summary>
	/// Applies the existence result for the typed word. A null flag means undetermined: all section
	/// lookups are cancelled and cleared, and the definition lookup is left alone. If either flag
	/// is false, the lookups are also cancelled and the delay is raised to MinDelayLongTask. If
	/// both flags are true, the delay is raised to CheckWordInfosDelay − 20 and the definition is
	/// displayed. Because the delay setter only raises, these values persist until a higher one
	/// replaces them.
	/// </summary>
	private void UpdateDefinition(bool? existsInPreviousOds, bool? existsInLastOds, string baseWord)
	{
		DefinitionLabelVar.IsVisible = false;
		
		if (existsInPreviousOds == null || existsInLastOds == null)
		{
			ResetTriggerTaskDelayTimeMs();
			
			TryCancelAnagramTasks();
			ResetAnagrams(null);
			return;
		}

		CurrentWord = MainEditText.Text;

		// Runs before UpdateDefinitionLayout, so UpdateVocLevelLayout sees the definition label's
		// previous spans.
		UpdateVocLevelLayout(baseWord);
		
		UpdateValidityAndInsertTirageButton(existsInPreviousOds, existsInLastOds);

		if (existsInPreviousOds is false || existsInLastOds is false)
		{
			TriggerTaskDelayTimeMs = AppData.MinDelayLongTask;
			TryCancelAnagramTasks();
			ResetAnagrams(null);
			return;
		}
		
		TriggerTaskDelayTimeMs = AppData.CheckWordInfosDelay - 20;

		if (CurrentDefinition == null)
		{
			return;
		}
		
		List<SimplifiedWordDefinition> definitions;
		
		// The list is copied under a lock on CurrentDefinition, so HandleIndices iterates a
		// snapshot rather than the shared list.
		lock (CurrentDefinition)
		{
			definitions = CurrentDefinition.SimplifiedWordDefinitionList.ToList();
		}
		
		HandleIndices(definitions);
			
		UpdateDefinitionLayout(CurrentDefinition.DecoratedDefinition);
	}
	
	/// <summary>
	/// Same as UpdateInfo without the definition lookup and without the empty-word check.
	/// </summary>
	private void UpdateAnagramsInfo(string baseWord)
	{
		RetrieveAnagramsTask = RetrieveAnagramsTask.Run(this, baseWord);
		RetrieveAnagramsPlusOneTask = RetrieveAnagramsPlusOneTask.Run(this, baseWord);
		RetrieveAnagramsMinusOneTask = RetrieveAnagramsMinusOneTask.Run(this, baseWord);
		RetrieveFrontExtensionsTask = RetrieveExtensionsTask.Run(false, this, baseWord);
		RetrieveBackExtensionsTask = RetrieveExtensionsTask.Run(true, this, baseWord);
	}
	
	/// <summary>
	/// This has an effect only when the stored delay is below CheckWordInfosDelay − 50, because the
	/// setter ignores smaller values.
	/// </summary>
	private void ResetTriggerTaskDelayTimeMs() => TriggerTaskDelayTimeMs = AppData.CheckWordInfosDelay - 50;

	/// <summary>
	/// Assigning null goes through each setter, which cancels the running lookup and drops the
	/// reference. The definition lookup is not touched.
	/// </summary>
	private void TryCancelAnagramTasks()
	{
		RetrieveAnagramsTask = null;
		RetrieveAnagramsPlusOneTask = null;
		RetrieveAnagramsMinusOneTask = null;
		RetrieveFrontExtensionsTask = null;
		RetrieveBackExtensionsTask = null;
	}
	
	/// <summary>
	/// Returns all five result sections to their empty, disabled state. jokersNumber is only tested
	/// for null. Null also clears the extension sections' icons, buttons and lines. A non-null
	/// value keeps their lines and only fades them to 0.01 opacity.
	/// </summary>
	private void ResetAnagrams(int? jokersNumber)
	{
		AnagramsTitleLabelVar.SetTranslatedText("anagrams");

		AnagramsProgressIconVar.IsVisible = false;
		AnagramsProgressIconVar.Opacity = AppData.LowElementVisibility;
		
		AnagramsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		
		AnagramsPlusOneProgressIconVar.IsVisible = false;
		AnagramsPlusOneProgressIconVar.Opacity = AppData.LowElementVisibility;
		
		AnagramsPlusOneProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		
		AnagramsMinusOneProgressIconVar.IsVisible = false;
		AnagramsMinusOneProgressIconVar.Opacity = AppData.LowElementVisibility;
		
		AnagramsMinusOneProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		
		FrontExtensionsProgressIconVar.IsVisible = false;
		FrontExtensionsProgressIconVar.Opacity = AppData.LowElementVisibility;
		
		FrontExtensionsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		
		BackExtensionsProgressIconVar.IsVisible = false;
		BackExtensionsProgressIconVar.Opacity = AppData.LowElementVisibility;
		
		BackExtensionsProgressIconVar.ColoredSvg = AppData.ProgressIcon;
		
		AnagramsIconVar.ColoredSvg = AppData.AnagramsIcon;

		AnagramsButtonVar.IsEnabled = false;
		AnagramsLinesLayoutVar.Children.Clear();

		AnagramsPlusOneIconVar.ColoredSvg = AppData.AnagramsPlusOneIcon;

		AnagramsPlusOneButtonVar.IsEnabled = false;
		AnagramsPlusOneLinesLayoutVar.Children.Clear();
		
		AnagramsMinusOneIconVar.ColoredSvg = AppData.AnagramsMinusOneIcon;
		
		AnagramsMinusOneButtonVar.IsEnabled = false;
		AnagramsMinusOneLinesLayoutVar.Children.Clear();

		if (jokersNumber == null)
		{
			FrontExtensionsIconVar.ColoredSvg = AppData.FrontExtensionsIcon;

			FrontExtensionsButtonVar.IsEnabled = false;
			FrontExtensionsLinesLayoutVar.Children.Clear();
			
			BackExtensionsIconVar.ColoredSvg = AppData.BackExtensionsIcon;

			BackExtensionsButtonVar.IsEnabled = false;
			BackExtensionsLinesLayoutVar.Children.Clear();
		}
		else
		{
			FrontExtensionsLinesLayoutVar.Opacity = 0.01;
			BackExtensionsLinesLayoutVar.Opacity = 0.01;
		}
		
		AnagramsLayoutVar.Opacity = 0.01;
		AnagramsPlusOneLayoutVar.Opacity = 0.01;
		AnagramsMinusOneLayoutVar.Opacity = 0.01;
		FrontExtensionsLayoutVar.Opacity = 0.01;
		BackExtensionsLayoutVar.Opacity = 0.01;
	}

	/// <summary>
	/// Adds one bold label in the low-element text colour; used for the "no anagram" message.
	/// </summary>
	private static void AddSoloTextView(StackLayout baseLayout, string text)
	{
		var textView = new Label
		{
			Margin = new Thickness(DefaultMargin, ResultsTopBottomMargin),
			FontAttributes = FontAttributes.Bold,
			FormattedText = new FormattedString
			{
				Spans =
				{
					new Span
					{
						Text = text,
						TextColor = AppData.LowElementTextColor.ToColor()
					}
				}
			}
		};
			
		baseLayout.Children.Add(textView);
	}
	
	/// <summary>
	/// Collapses a result section by reducing the outer layout's HeightRequest by the columns'
	/// height plus twice ResultsTopBottomMargin, never below 1. For example, with outer 300,
	/// columns 200 and margin 8, the target is 84. With columns 400 the target is max(−116, 1) = 1,
	/// and the finishing step then restores −1.
	/// </summary>
	private static void ShrinkLayout(View overallLayout, VisualElement columnsLayout, CustomImage icon)
	{
		var height = columnsLayout.HeightRequest;

		// With no explicit column height, the measured Height is used instead. In this branch the
		// columns are not animated to 0.
		if (DoubleUtils.IsNormalZero(height) && overallLayout.HeightRequest > 0)
		{
			TryForceUpdateLayout(columnsLayout);
			height = columnsLayout.Height;
		}
		else if (AppData.AnimationsEnabled)
		{
			columnsLayout.Animate(
				"ShrinkColumns",
				new Animation(
					f => columnsLayout.HeightRequest = f,
					columnsLayout.HeightRequest,
					0,
					Easing.SinInOut), length: AppData.AnimationsTimeSpan);
		}
		else
		{
			columnsLayout.HeightRequest = 0;
		}

		// An auto-sized outer layout (−1) is clamped to 0. The target then computes to 1, and the
		// finish step sets it back to −1.
		if (overallLayout.HeightRequest < 0)
		{
			overallLayout.HeightRequest = Math.Max(overallLayout.HeightRequest, 0);
		}
		
		if (AppData.AnimationsEnabled)
		{
			overallLayout.Animate(
				"ShrinkLayout",
				new Animation(
					f => overallLayout.HeightRequest = f,
					overallLayout.HeightRequest,
					Math.Max(overallLayout.HeightRequest - height - ResultsTopBottomMargin * 2, 1),
					Easing.SinInOut), length: AppData.AnimationsTimeSpan,
				finished: (_, _) =>
				{
					// −1 returns the columns to automatic sizing once the outer layout has shrunk.
					columnsLayout.HeightRequest = -1;

					if (overallLayout.HeightRequest <= 1)
					{
						overallLayout.HeightRequest = -1;
						TryForceUpdateLayout(overallLayout);
					}
				});
		}
		else
		{
			columnsLayout.HeightRequest = -1;
			
			overallLayout.HeightRequest = Math.Max(
				overallLayout.HeightRequest - height - ResultsTopBottomMargin * 2, 1);
			
			if (overallLayout.HeightRequest <= 1)
			{
				overallLayout.HeightRequest = -1;
				TryForceUpdateLayout(overallLayout);
			}
		}

		icon.ColoredSvg = AppData.ClosedIcon;
	}

	/// <summary>
	/// Sets Opacity to 0.99 and back to 1: two property changes that leave the view fully opaque.
	/// Callers use it after changing HeightRequest.
	/// </summary>
	private static void TryForceUpdateLayout(View overallLayout)
	{
		overallLayout.Opacity = 0.99;
		overallLayout.Opacity = 1;
	}
	
	/// <summary>
	/// Passes false for every section, so each button's IsEnabled becomes true, the lines fade to
	/// 0.01 and the icons show ClosedIcon.
	/// </summary>
	private void DisableAllLayouts()
	{
		SetLayoutEnabled(AnagramsButtonVar, AnagramsLinesLayoutVar, AnagramsIconVar, AnagramsTitleLabelVar, false);
		SetLayoutEnabled(
			AnagramsPlusOneButtonVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar, AnagramsPlusOneTitleLabelVar, false);
		SetLayoutEnabled(
			AnagramsMinusOneButtonVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar, AnagramsMinusOneTitleLabelVar, false);
		SetLayoutEnabled(FrontExtensionsButtonVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar, FrontExtensionsTitleLabelVar, false);
		SetLayoutEnabled(BackExtensionsButtonVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar, BackExtensionsTitleLabelVar, false);
	}

	/// <summary>
	/// The button's IsEnabled is set to the opposite of enabled. The expansion work below runs only
	/// when enabled is true and the lines have no positive height request.
	/// </summary>
	private static void SetLayoutEnabled(IButton button, VisualElement linesLayout, CustomImage icon, Label textView, bool enabled)
	{
		button.IsEnabled = !enabled;
		
		linesLayout.Opacity = 0.01;
		
		if (linesLayout.HeightRequest > 0 || !enabled)
		{
			icon.ColoredSvg = enabled ? AppData.OpenedIcon : AppData.ClosedIcon;
		}

		if (enabled && linesLayout.HeightRequest <= 0)
		{
			textView.Text = DescriptionPage.GetTranslatedText("loading");

			// Width 50 gives 200. A width of exactly 0 gives 220. A negative width, such as −1
			// before measuring, or NaN matches neither case and leaves WidthRequest unchanged.
			switch (textView.Width)
			{
				case > 0:
					linesLayout.WidthRequest = textView.Width * 4;
					break;
				case >= 0:
					linesLayout.WidthRequest = 220;
					break;
			}

			TryForceUpdateLayout(linesLayout);
			
			icon.ColoredSvg = AppData.OpenedIcon;
			
			// Clearing the request, copying the measured Height and clearing it again leaves
			// HeightRequest at −1 when the container is grown below.
			linesLayout.HeightRequest = -1;

			linesLayout.HeightRequest = linesLayout.Height;

			linesLayout.HeightRequest = -1;

			var container = textView.FindParentOrSelfByType<View>();
			
			if (container is not null)
			{
				// With limit 1 the post-decrement lets the loop climb at most one Grid. It climbs
				// only when the Grid's BackgroundColor is the same object instance as the
				// container's.
				sbyte limit = 1;

				while (container.FindParentOrSelfByType<Grid>() is { } grid && ReferenceEquals(
					       container.BackgroundColor, grid.BackgroundColor) && limit-- > 0)
				{
					container = grid;
				}
				
				var height = container.HeightRequest;

				// Only a container with an explicit height is grown. The added amount uses the
				// lines' HeightRequest, which is −1 at this point, so a height of 100 with
				// DefaultMargin 10 becomes 100 − 1 + 20 = 119.
				if (height > 0)
				{
					if (AppData.AnimationsEnabled)
					{
						container.Animate(
							"ExpandContainer",
							new Animation(
								f => container.HeightRequest = f,
								height,
								height + linesLayout.HeightRequest + DefaultMargin * 2,
								Easing.SinInOut), length: AppData.AnimationsTimeSpan, finished: (_, _) =>
							{
								container.HeightRequest = -1;
								
								if (linesLayout.HeightRequest <= 0)
								{
									linesLayout.HeightRequest = 1;
								}
								
								TryForceUpdateLayout(container);
								TryForceUpdateLayout(linesLayout);
							});
					}
					else
					{
						container.HeightRequest = height + linesLayout.HeightRequest + DefaultMargin * 2;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Picks what the title row shows. The insert icon appears only when both flags are false, the
	/// game's tirage contains the text, and the text is not already a tirage word. A tirage word
	/// gets its own icon. Otherwise the validity button is hidden and the definition label is
	/// shown, and the erase button is shown only on the correct-language branch. The title widens
	/// by EraseWordButtonSize whenever the validity button is hidden.
	/// </summary>
	private void UpdateValidityAndInsertTirageButton(bool? existsInPreviousOds = null, bool? existsInLastOds = null)
	{
		var mainEditTextText = MainEditText.Text;
		var isTirageWord = CurrentGame.IsTirageWord(mainEditTextText);
		var tirageContains = CurrentGame.TirageContains(mainEditTextText);
		// True for any language preference other than the French ISO id; in French it also
		// requires the text to contain only letters.
		var correctLanguage = Preferences.Get(AppData.LanguageKey, ParametersPage.FrenchIsoId) != ParametersPage.FrenchIsoId
		                      || mainEditTextText.ContainsOnlyLetters();

		var newLayoutIsVisible = true;
		
		if (existsInPreviousOds is false && existsInLastOds is false && tirageContains && !isTirageWord)
		{
			ValidityOrInsertTirageImageButtonVar.ColoredSvg = AppData.InsertTirageWordIcon;
		}
		else if (isTirageWord)
		{
			ValidityOrInsertTirageImageButtonVar.ColoredSvg = AppData.TirageWordIcon;
		}
		else if (correctLanguage)
		{
			newLayoutIsVisible = false;
			
			DefinitionLabelVar.IsVisible = true;
			
			EraseWordButtonVar.IsVisible = true;
			ValidityOrInsertTirageImageButtonVar.ColoredSvg = AppData.UnknownWordIcon;
		}
		else
		{
			newLayoutIsVisible = false;
			
			DefinitionLabelVar.IsVisible = true;
			
			ValidityOrInsertTirageImageButtonVar.ColoredSvg = AppData.UnknownWordIcon;
		}
		
		if (newLayoutIsVisible)
		{
			EraseWordButtonVar.IsVisible = false;
			ValidityOrInsertTirageImageButtonVar.IsEnabled = true;
			ValidityOrInsertTirageImageButtonVar.IsVisible = true;
			CheckWordDialogTitleLayoutVar.WidthRequest = 330;
		}
		else
		{
			ValidityOrInsertTirageImageButtonVar.IsEnabled = false;
			ValidityOrInsertTirageImageButtonVar.IsVisible = false;
			CheckWordDialogTitleLayoutVar.WidthRequest = 330 + EraseWordButtonSize;
		}
	}
	
	private void EraseWordButtonVar_OnClicked(object? sender, EventArgs e) => ResetMainEditText();

	/// <summary>
	/// Does nothing for a word that is already a tirage word or one the tirage cannot contain.
	/// Otherwise the word becomes CurrentWord before the entry is cleared, the hint dialog may be
	/// shown, and CheckWordResults is reset to null.
	/// </summary>
	private void ValidityOrInsertTirageImageButtonVar_OnClicked(object? sender, EventArgs e)
	{
		UiUtils.AnimateButtonClick(ValidityOrInsertTirageImageButtonVar);
		
		var mainEditTextText = MainEditText.Text;
		
		if (CurrentGame.IsTirageWord(mainEditTextText))
		{
			return;
		}

		var tirageContains = CurrentGame.TirageContains(mainEditTextText);
		
		if (!tirageContains)
		{
			return;
		}

		CurrentWord = mainEditTextText;

		UpdateValidityAndInsertTirageButton();
		
		StaticResetMainEditText();

		if (Preferences.Get(AppData.ShowLongClickHintKey, true))
		{
			TryShowLongClickToInsertTirageDialog();
		}
		
		CurrentGame.CheckWordResults = null;
	}
	
	private static void TryShowLongClickToInsertTirageDialog() => CurrentPage.ShowLongClickToInsertTirageDialog();

	/// <summary>
	/// In portrait, height is ResultsWidthRequest × PortraitInfoHeightMultiplier plus 16 for each
	/// piece of the split translation; a translation containing the marker once splits into 2
	/// pieces and adds 32. In landscape, each of the five section width multipliers, times
	/// ResultsWidthRequest, that stays within MaxDialogMarginRatio adds one ResultsWidthRequest of
	/// height, with a minimum of one. For example, 3 passing sections give 3 × ResultsWidthRequest.
	/// </summary>
	protected override void AdjustSize()
	{
		var idiomComponents = DescriptionPage.GetTranslatedText("nonStandardIdiomVar").Split("nonStandardIdiomVar");
		
		var width = ResultsWidthRequest + 2 * DefaultMargin;

		double height;

		if (UiUtils.CurrentOrientationIsPortrait)
		{
			height = ResultsWidthRequest * PortraitInfoHeightMultiplier + idiomComponents.Length * 16;
		}
		else
		{
			var newWidth = ResultsWidthRequest;

			var divideNumber = 0;

			if (newWidth * AnagramsLayoutWidthMultipliers.Item1 <= UiUtils.MaxDialogMarginRatio)
			{
				divideNumber++;
			}
			if (newWidth * AnagramsLayoutWidthMultipliers.Item2 <= UiUtils.MaxDialogMarginRatio)
			{
				divideNumber++;
			}
			if (newWidth * AnagramsLayoutWidthMultipliers.Item3 <= UiUtils.MaxDialogMarginRatio)
			{
				divideNumber++;
			}
			if (newWidth * ExtensionsLayoutWidthMultipliers.Item1 <= UiUtils.MaxDialogMarginRatio)
			{
				divideNumber++;
			}
			if (newWidth * ExtensionsLayoutWidthMultipliers.Item2 <= UiUtils.MaxDialogMarginRatio)
			{
				divideNumber++;
			}
			
			height = newWidth * NumberUtils.Max(1, divideNumber);
		}
		
		High = height;
		
		CheckWordDialogMainScrollViewVar.HeightRequest = height;
		
		Width = width;
	}
	
	/// <summary>
	/// PopulateMap(true) runs before the base dismissal.
	/// </summary>
	public override void Dismiss(BasePage? page = null)
	{
		PopulateMap(true);
		
		base.Dismiss(page);
	}
	
	/// <summary>
	/// The translated text is split on its own key, and the definition span is placed where that
	/// key sat. An empty first piece puts the definition first, followed by LiteEmptySpan.
	/// Otherwise the first piece comes first, followed by the definition. A second piece, if
	/// present, becomes the suffix span, and further pieces are ignored. Each ternary evaluates
	/// only one branch, so ConfigureDecoratedDefinitionAsSpan runs once.
	/// </summary>
	public void UpdateDefinitionLayout(string decoratedDefinition)
	{
		var fragments = DescriptionPage.GetTranslatedText("nonStandardIdiomVar").Split("nonStandardIdiomVar");

		var firstFragment = fragments[0];
		var configuredDecoratedDefinition = TextUtils.ConfigureDecoratedDefinition(decoratedDefinition, DynamicPage.ApplyIndex);
		
		DefinitionLabelVar.FormattedText = new FormattedString
			{
				Spans = 
				{
					firstFragment == string.Empty ? 
						TextUtils.ConfigureDecoratedDefinitionAsSpan(
							configuredDecoratedDefinition, DynamicPage.ApplyIndex) 
						: 
						new Span
						{
							Text = firstFragment,
							ClassId = nameof(DefinitionLabelVar)
						},
					firstFragment == string.Empty ?
						LiteEmptySpan
						
						:
						TextUtils.ConfigureDecoratedDefinitionAsSpan(
							configuredDecoratedDefinition, DynamicPage.ApplyIndex),

					fragments.Length == 1 ? LiteEmptySpan
						: new Span
						{
							Text = fragments[1],
							ClassId = nameof(DefinitionLabelVar)
						}
				}
			};

		CheckWordDialogMainScrollViewVar.IsVisible = true;
		DefinitionLabelVar.IsVisible = true;
		
		// Refreshes the title row with null flags after the definition is shown.
		UpdateValidityAndInsertTirageButton();
	}
	
	/// <summary>
	/// Shows the vocabulary-level label only when GetVocLevel returns a positive level. The spacing
	/// depends on the definition label's current span count: 0 uses the ready-made formatted text,
	/// 1 wraps the level span in spaces on both sides, and more puts a space only before it.
	/// </summary>
	private void UpdateVocLevelLayout(string word)
	{
		VocLevelLabelVar.IsVisible = false;
		
		var vocLevel = GeneratedTable.GetVocLevel(word);

		if (vocLevel > 0)
		{
			VocLevelLabelVar.IsVisible = true;
			
			VocLevelLabelVar.FormattedText = DefinitionLabelVar.FormattedText.Spans.Count switch
			{
				0 => TextUtils.GetVocLevelFormattedText(vocLevel),
				1 => new FormattedString
				{
					Spans =
					{
						new Span
						{
							Text = AppData.SpaceString
						},
						TextUtils.GetVocLevelSpan(vocLevel),
						new Span
						{
							Text = AppData.SpaceString
						}
					}
				},
				_ => new FormattedString
				{
					Spans =
					{
						new Span
						{
							Text = AppData.SpaceString
						},
						TextUtils.GetVocLevelSpan(vocLevel)
					}
				}
			};
		}
	}
	
	/// <summary>
	/// Each Started method shows its section's progress icon and sets the section's HeightRequest
	/// to −1 so it sizes to its content while results arrive.
	/// </summary>
	public void RetrieveAnagramsStarted()
	{
		AnagramsProgressIconVar.IsVisible = true;

		DispatcherSafeShow(AnagramsProgressIconVar);
		
		AnagramsLayoutVar.HeightRequest = -1;
	}
	
	public void RetrieveAnagramsPlusOneStarted()
	{
		AnagramsPlusOneProgressIconVar.IsVisible = true;

		DispatcherSafeShow(AnagramsPlusOneProgressIconVar);
		
		AnagramsPlusOneLayoutVar.HeightRequest = -1;
	}
	
	public void RetrieveAnagramsMinusOneStarted()
	{
		AnagramsMinusOneProgressIconVar.IsVisible = true;

		DispatcherSafeShow(AnagramsMinusOneProgressIconVar);
		
		AnagramsMinusOneLayoutVar.HeightRequest = -1;
	}
	
	public void RetrieveFrontExtensionsStarted()
	{
		FrontExtensionsProgressIconVar.IsVisible = true;

		DispatcherSafeShow(FrontExtensionsProgressIconVar);
		
		FrontExtensionsLayoutVar.HeightRequest = -1;
	}
	
	public void RetrieveBackExtensionsStarted()
	{
		BackExtensionsProgressIconVar.IsVisible = true;

		DispatcherSafeShow(BackExtensionsProgressIconVar);
		
		BackExtensionsLayoutVar.HeightRequest = -1;
	}
	
	/// <summary>
	/// An empty list disables the button and adds the "no anagram" label. Otherwise the buttons are
	/// laid out in the user's saved column count, with no identifier prefix.
	/// </summary>
	public void UpdateAnagramsLayout(List<Pair<string, List<int>>> anagrams)
	{
		AnagramsButtonVar.IsEnabled = anagrams.Any();

		AnagramsProgressIconVar.IsVisible = false;
		
		DispatcherSafeShow(AnagramsButtonVar);
		
		AnagramsIconVar.ColoredSvg = AppData.AnagramsIcon;
		AnagramsLinesLayoutVar.Opacity = 0.01;

		if (anagrams.Count == 0)
		{
			AddSoloTextView(AnagramsLinesLayoutVar, DescriptionPage.GetTranslatedText("noAnagram"));
		}
		else
		{
			CreateLines(anagrams, new IdentifierContainer(), AnagramsLinesLayoutVar, 
				Preferences.Get(RecentHelper.AnagramsColumnsNumberKey, RecentHelper.DefaultAnagramsColumnsNumber), false);
		}
		
		AnagramsLayoutVar.Opacity = 1;
	}
	
	/// <summary>
	/// A null map shows the "no anagram" label. An empty map adds nothing and leaves the button
	/// disabled. Each letter's entries are kept only if their bracketed part contains that letter,
	/// and the brackets are then removed. For example, "ch(a)t" under 'a' becomes "chat". Each
	/// group is laid out in one column with a "+letter" prefix.
	/// </summary>
	public void UpdateAnagramsPlusOneLayout(Dictionary<char, List<Pair<string, List<int>>>>? anagramsPlusOneMap)
	{
		AnagramsPlusOneButtonVar.IsEnabled = anagramsPlusOneMap is { Count: > 0 };
		
		AnagramsPlusOneProgressIconVar.IsVisible = false;

		DispatcherSafeShow(AnagramsPlusOneButtonVar);
		
		AnagramsPlusOneIconVar.ColoredSvg = AppData.AnagramsPlusOneIcon;
		AnagramsPlusOneLinesLayoutVar.Opacity = 0.01;

		if (anagramsPlusOneMap == null)
		{
			AddSoloTextView(AnagramsPlusOneLinesLayoutVar, DescriptionPage.GetTranslatedText("noAnagram"));
		}
		else
		{
			foreach (var letter in anagramsPlusOneMap.Keys)
			{
				var anagrams = anagramsPlusOneMap[letter];

				if (anagrams.Count == 0)
				{
					continue;
				}

				var filteredAnagrams = new List<Pair<string, List<int>>>(anagrams.Count);

				var letterString = letter.ToString();
				
				filteredAnagrams.AddRange(from stringPair in anagrams let str = stringPair.First let indexOf = str.IndexOf('(') let indexOf2 = 
					str.IndexOf(')') where indexOf >= 0 && indexOf2 >= 0 let substring = str[(indexOf + 1)..indexOf2] where substring.Contains(letterString)
					let anagram = str.Replace(")", string.Empty).Replace("(", string.Empty) select new Pair<string, List<int>>(anagram, stringPair.Second));

				var identifierContainer = new IdentifierContainer(letter, true);
			
				CreateLines(filteredAnagrams, identifierContainer, AnagramsPlusOneLinesLayoutVar, 1, true);
			}
		}
		
		AnagramsPlusOneLayoutVar.Opacity = 1;
	}
	
	/// <summary>
	/// Mirrors UpdateAnagramsPlusOneLayout. The identifier is built with addedLetter false, so each
	/// group is prefixed "−letter".
	/// </summary>
	public void UpdateAnagramsMinusOneLayout(Dictionary<char, List<Pair<string, List<int>>>>? anagramsMinusOneMap)
	{
		AnagramsMinusOneButtonVar.IsEnabled = anagramsMinusOneMap is { Count: > 0 };
		
		AnagramsMinusOneProgressIconVar.IsVisible = false;

		DispatcherSafeShow(AnagramsMinusOneButtonVar);
		
		AnagramsMinusOneIconVar.ColoredSvg = AppData.AnagramsMinusOneIcon;
		AnagramsMinusOneLinesLayoutVar.Opacity = 0.01;
		
		if (anagramsMinusOneMap == null)
		{
			AddSoloTextView(AnagramsMinusOneLinesLayoutVar, DescriptionPage.GetTranslatedText("noAnagram"));
		}
		else
		{
			foreach (var letter in anagramsMinusOneMap.Keys)
			{
				var anagrams = anagramsMinusOneMap[letter];

				if (anagrams.Count == 0)
				{
					continue;
				}

				var filteredAnagrams = new List<Pair<string, List<int>>>(anagrams.Count);

				var letterString = letter.ToString();
				
				filteredAnagrams.AddRange(from stringPair in anagrams let str = stringPair.First let indexOf = str.IndexOf( 
					'(') let indexOf2 = str.IndexOf(')') where indexOf >= 0 && indexOf2 >= 0 let substring = str[(indexOf + 1)..indexOf2] 
					where substring.Contains(letterString) let anagram = str.Replace(")", string.Empty).Replace("(", string.Empty) select
					new Pair<string, List<int>>(anagram, stringPair.Second));

				var identifierContainer = new IdentifierContainer(letter, false);
			
				CreateLines(filteredAnagrams, identifierContainer, AnagramsMinusOneLinesLayoutVar, 1, true);
			}
		}
		
		AnagramsMinusOneLayoutVar.Opacity = 1;
	}
	
	/// <summary>
	/// Fills the front or back extension section from a map of levels to words. With no keys it
	/// shows the "no extension" text. With one key it builds a condensed or "+level" listing from
	/// the sanitized words. With several keys it builds one listing per level, each within a
	/// character budget.
	/// </summary>
	public void UpdateExtensionsLayout(bool isFrontExtensions, Dictionary<int, List<string>> extensionsArray)
	{
		var button = isFrontExtensions ? FrontExtensionsButtonVar : BackExtensionsButtonVar;
		var linesLayout = isFrontExtensions ? FrontExtensionsLinesLayoutVar : BackExtensionsLinesLayoutVar;
		var progressIcon = isFrontExtensions ? FrontExtensionsProgressIconVar : BackExtensionsProgressIconVar;
		var icon = isFrontExtensions ? FrontExtensionsIconVar : BackExtensionsIconVar;
		var stackLayout = isFrontExtensions ? FrontExtensionsLayoutVar : BackExtensionsLayoutVar;
		
		// Sizes the section to the longest displayed line × OneCharWidth + 4 × DefaultMargin, then
		// adds the label on the dispatcher.
		void AddSoloTextViewForPlainText(string text)
		{
			var linesCount = DisplayedLinesCount(text);

			linesCount.Perform(out var maxLength, out _);

			DispatcherSafeUpdate(
				stackLayout, _ => stackLayout.WidthRequest = maxLength * OneCharWidth + DefaultMargin * 4);

			var textView = new Label { Margin = new Thickness(0, DefaultMargin), FormattedText = text };
			
			DispatcherSafeUpdate(
				linesLayout,
				self =>
				{
					self.Children.Add(textView);
					self.WidthRequest = DefaultWithInformationWidthRequests.Item3.Item2;
				});
		}

		// Enabled only when at least one level has a word.
		button.IsEnabled = extensionsArray.Keys.Count > 0 && extensionsArray.Values.Any(list => list.Count > 0);
		
		progressIcon.IsVisible = false;

		DispatcherSafeShow(button);
		
		icon.ColoredSvg = isFrontExtensions ? AppData.FrontExtensionsIcon : AppData.BackExtensionsIcon;
		linesLayout.Opacity = 0.01;

		if (extensionsArray.Keys.Count == 0)
		{
			AddSoloTextViewForPlainText(DescriptionPage.GetTranslatedText("noExtension"));
		}
		else
		{
			switch (extensionsArray.Count)
			{
				case 1:
				{
					var firstLevelExtensions = extensionsArray[extensionsArray.Keys.First()];

					if (firstLevelExtensions.Count == 0)
					{
						AddSoloTextViewForPlainText(DescriptionPage.GetTranslatedText("noExtension"));
						break;
					}
					
					var acceptableExtensions = firstLevelExtensions.Sanitize(out var sbyteArray);
					
					// maxSize is 0 only when the first count from Sanitize is −1.
					var maxSize = 1 + sbyteArray[0];
					
					if (maxSize == 0)
					{
						AddSoloTextViewForPlainText(DescriptionPage.GetTranslatedText("noExtension"));
						break;
					}
					
					// The first count plus maxSize × each later count, with each product cast to
					// sbyte. For example, counts [2, 1, 3] give maxSize 3 and sum 2 + 3 + 9 = 14.
					var sum = sbyteArray[0];
					
					for (var index = 1; index < sbyteArray.Length; index++)
					{
						var i = sbyteArray[index];
						sum += (sbyte)(maxSize * i);
					}

					var shouldNotTrip = sum >= CurrentDevice.CorrectMaxLengthTextsRules()[3].Item1;

					StringBuilder stringBuilder;

					// maxSize 3 with exactly three acceptable words uses a budget of 7 characters.
					var maxChars = maxSize switch
					{
						1 => DefaultWithInformationWidthRequests.Item1.Item1,
						2 => DefaultWithInformationWidthRequests.Item2.Item1,
						3 => acceptableExtensions.Count == 3 ? 7 : DefaultWithInformationWidthRequests.Item3.Item1,
						_ => shouldNotTrip
							? DefaultWithInformationWidthRequests.Item3.Item1
							: CurrentDevice.CorrectMaxLengthTextsRules()[3].Item1
					};

					if (acceptableExtensions.Count > maxChars)
					{
						// The word at the position counted back from the end by the last count. If
						// it is too long for the budget minus 5, the final word is dropped before
						// the listing is built.
						var lastButMaxSizeExtension = acceptableExtensions[^sbyteArray[^1]];
						
						if (lastButMaxSizeExtension.Length > maxChars - 5)
						{
							acceptableExtensions = acceptableExtensions[..^1];
						}

						var showMoreString = (lastButMaxSizeExtension.Length <= maxChars - 5).Perform(
							_ => DescriptionPage.GetTranslatedText("showMore"), 
							_ => DescriptionPage.GetTranslatedText("showMoreWithoutBreakline"));
						
						// Each word before the last count's tail starts a line, followed by the
						// tail words of every non-zero count. When shouldNotTrip is false, only
						// the first line is built, as a "show more" label, and the loop breaks.
						foreach (var acceptableExtension in acceptableExtensions[..^sbyteArray[^1]])
						{
							stringBuilder = new StringBuilder($"{acceptableExtension}, ");
							
							for (var index = 0; index < sbyteArray.Length; index++)
							{
								if (index == 0 && sbyteArray[index] == 0)
								{
									continue;
								}
								
								var i = sbyteArray[index];

								if (i == 0)
								{
									continue;
								}

								foreach (var pair in acceptableExtensions[^i..])
								{
									stringBuilder.Append($"{pair},");
								}

								if (index < sbyteArray.Length - 1)
								{
									stringBuilder.Append(shouldNotTrip 
										? LineBreak
										: showMoreString);
								}
							}

							if (shouldNotTrip)
							{
								CreateLabelForExtension(
									linesLayout, stringBuilder.ToString().TrimEnd(','), sbyteArray[0], maxChars);
								continue;
							}
							
							CreateLabelForMoreExtension(
								linesLayout,
								button,
								linesLayout,
								stringBuilder.ToString().TrimEnd(','),
								maxChars);

							break;
						}
					}
					else
					{
						// Words that fit are listed one per line with every level marker. For
						// example, "ab" and "cd" with maxSize 2 give "ab +1 +2", a line break,
						// then "cd +1 +2".
						stringBuilder = new StringBuilder();

						for (var index = 0; index < acceptableExtensions.Count; index++)
						{
							var firstLevelExtension = acceptableExtensions[index];
							
							stringBuilder.Append($"{firstLevelExtension}");
							
							for (var level = 1; level <= maxSize; level++)
							{
								stringBuilder.Append($" +{level}");
							}

							if (index < acceptableExtensions.Count - 1)
							{
								stringBuilder.Append(LineBreak);
							}
						}
						
						CreateLabelForExtension(
							linesLayout, stringBuilder.ToString().TrimEnd(','), maxSize, maxChars);
					}

					break;
				}
				
				case > 1:
				{
					// Rows are kept untruncated when the first key's list has 2 or 3 words.
					var shouldNotTrip =
						extensionsArray[extensionsArray.Keys.First()].Count is >= 2 and <= 3;

					var maxLevel =
						extensionsArray.Keys.Max();
					
					// For example, maxLevel 4 with shouldNotTrip gives 14 + 3 × 5 = 29 characters.
					var maxChars =
						maxLevel switch
						{
							1 => DefaultWithInformationWidthRequests.Item1.Item1 + 4,
							2 => DefaultWithInformationWidthRequests.Item2.Item1 + 8,
							3 =>
								(shouldNotTrip ? 14 : CurrentDevice.CorrectMaxLengthTextsRules()[2].Item2) +
								2 * 3,
							_ => (shouldNotTrip ? 14 : CurrentDevice.CorrectMaxLengthTextsRules()[2].Item2) +
								(maxLevel - 1) * 5
						};

					var showMoreString = shouldNotTrip
						? LineBreak
						: DescriptionPage.GetTranslatedText("showMore");
					
					var fullStringBuilder = new StringBuilder();
					
					// Keys are visited in the dictionary's enumeration order.
					for (var index = 0; index < extensionsArray.Count; index++)
					{
						var key = extensionsArray.Keys.ToArray()[index];
						var secondLevelExtensions = extensionsArray[key];

						switch (secondLevelExtensions.Count)
						{
							case 0:
								continue;
							// A single word gets its own label, created before the combined one.
							// For example, key 2 with maxLevel 3 gives "x +2 +1 +2".
							case 1:
							{
								var acceptableExtensions = secondLevelExtensions.Sanitize(out _);

								var stringBuilder = new StringBuilder();

								var secondLevelExtension = acceptableExtensions[0];
								
								stringBuilder.Append($"{secondLevelExtension} +{key}");

								for (var level = 1; level < maxLevel; level++)
								{
									stringBuilder.Append($" +{level}");
								}

								if (index < extensionsArray.Count - 1)
								{
									stringBuilder.Append(LineBreak);
								}

								CreateLabelForExtension(linesLayout, stringBuilder.ToString(), maxLevel, maxChars);
								
								continue;
							}
						}

						// Starts at 1 + key and adds 1 or 2 by comparing the word count with the
						// digit count of the device rule. For example, with a two-digit rule, 4 or
						// more words add 2 and 2 or 3 words add 1.
						var sum = 1 + key;

						var indicesString = CurrentDevice.CorrectMaxLengthTextsRules()[2].Item2.ToString();

						if (secondLevelExtensions.Count >= indicesString.Length * indicesString.Length)
						{
							sum += 2;
						}
						else if (secondLevelExtensions.Count >= indicesString.Length)
						{
							sum++;
						}
						
						if (shouldNotTrip || sum <= CurrentDevice.CorrectMaxLengthTextsRules()[3].Item1)
						{
							var acceptableExtensions = secondLevelExtensions.Sanitize(out _);

							var maxSize = key;
							
							BuildUncondensedExtensions(index, maxChars, acceptableExtensions, maxSize, fullStringBuilder, showMoreString);
						}
						else if (secondLevelExtensions.Count > maxChars)
						{
							var acceptableExtensions = secondLevelExtensions.Sanitize(out _);

							var maxSize = key;
							
							BuildUncondensedExtensions(index, maxChars, acceptableExtensions, maxSize, fullStringBuilder, showMoreString);
						}
						else
						{
							// The condensed form puts "+key" first, followed by the words
							// separated by spaces.
							fullStringBuilder.Append($"+{key} {string.Join(" ", secondLevelExtensions)}");
							
							if (index < extensionsArray.Count - 1)
							{
								fullStringBuilder.Append(LineBreak);
							}
						}
					}
					
					// One label carries all the levels that did not get their own single-word
					// label.
					CreateLabelForExtension(linesLayout, fullStringBuilder.ToString(), maxLevel, maxChars);
					
					break;
				}
			}
		}
		
		stackLayout.Opacity = 1;
	}

	/// <summary>
	/// Each Ended method hides its progress icon on the dispatcher; "&amp;= false" always yields
	/// false.
	/// </summary>
	private void RetrieveAnagramsEnded() => 
		DispatcherSafeUpdate(AnagramsProgressIconVar, _ => AnagramsProgressIconVar.IsVisible &= false);

	private void RetrieveAnagramsPlusOneEnded() =>
		DispatcherSafeUpdate(AnagramsPlusOneProgressIconVar, _ => AnagramsPlusOneProgressIconVar.IsVisible &= false);

	private void RetrieveAnagramsMinusOneEnded() =>
		DispatcherSafeUpdate(AnagramsMinusOneProgressIconVar, _ => AnagramsMinusOneProgressIconVar.IsVisible &= false);

	private void RetrieveFrontExtensionsEnded() => 
		DispatcherSafeUpdate(FrontExtensionsProgressIconVar, _ => FrontExtensionsProgressIconVar.IsVisible &= false);

	private void RetrieveBackExtensionsEnded() => 
		DispatcherSafeUpdate(BackExtensionsProgressIconVar, _ => BackExtensionsProgressIconVar.IsVisible &= false);

	/// <summary>
	/// Places one button per anagram into vertical columns. A new column starts whenever the
	/// previous one holds DefaultWithInformationColumnsDropdownMaxLinesLimit buttons. With an
	/// identifier, the loop runs a fixed 100 times and indices past the list add nothing. Without
	/// one, it runs once per anagram, so callers must pass a non-empty list, because uniqueLayout
	/// is dereferenced after the loop.
	/// </summary>
	private void CreateLines(IReadOnlyList<Pair<string, List<int>>> anagrams, IdentifierContainer identifierContainer,
		StackLayout linesLayout, int columnsNumber, bool hasIdentifier)
	{
		StackLayout? uniqueLayout = null;

		var size = hasIdentifier ? 100 : anagrams.Count;

		var letterIndex = 0;

		for (var index = 0; index < size; index++)
		{
			var isEmpty = linesLayout.Children.Count == 0;
			var isNotEmptyButNoLayout = linesLayout.Children.LastOrDefault() is not StackLayout { IsVisible: true };

			var baseLayout = new StackLayout 
			{ 
				Orientation = StackOrientation.Horizontal,
			};
			
			ApplyIdentifier(baseLayout, identifierContainer);

			if (hasIdentifier && letterIndex >= 100)
			{
				letterIndex = 0;
				identifierContainer.CurrentCharIndex++;
			}
			
			for (var j = 0; j < columnsNumber; j++)
			{
				if (!hasIdentifier)
				{
					if (isEmpty || isNotEmptyButNoLayout || uniqueLayout!.Children.Count >= DefaultWithInformationColumnsDropdownMaxLinesLimit)
					{
						uniqueLayout = new StackLayout { Orientation = StackOrientation.Vertical };
						
						DispatcherSafeUpdate(
							linesLayout, 
							layout => layout.Children.Add(uniqueLayout));

						// Computed when the column has no children yet, so the result is the base
						// height − 1.
						var height = DefaultWithInformationHeightRequests.Item3.Item2 +
						                   2 * uniqueLayout.Children.Count - 1;
						
						DispatcherSafeUpdate(
							uniqueLayout, 
							layout => layout.HeightRequest = height);

						isEmpty = false;
						isNotEmptyButNoLayout = false;
					}
					
					if (index >= anagrams.Count)
					{
						break;
					}
				}
				else if (uniqueLayout == null || uniqueLayout.Children.Count >= DefaultWithInformationColumnsDropdownMaxLinesLimit)
				{
					uniqueLayout = new StackLayout { Orientation = StackOrientation.Vertical };

					DispatcherSafeUpdate(
						linesLayout, 
						layout => layout.Children.Add(uniqueLayout));

					var height = DefaultWithInformationHeightRequests.Item3.Item2 + 
								 2 * uniqueLayout.Children.Count - 1;

					DispatcherSafeUpdate(
						uniqueLayout, 
						layout =>
						{
							layout.Children.Add(baseLayout);

							layout.HeightRequest = height;
						});
				}

				if (index < anagrams.Count)
				{
					// Button width is the results width divided by the column count, truncated;
					// for example, 300 with 3 columns gives 100.
					CreateAnagramButton(uniqueLayout!, (int)(ResultsWidthRequest / columnsNumber), identifierContainer, anagrams[index]);
				}

				letterIndex++;
			}
		}

		// A short final column is resized to the base height plus 2 per child − 1; for example, 3
		// children give base + 5.
		if (!hasIdentifier && uniqueLayout!.Children.Count < DefaultWithInformationMaxLinesLimit)
		{
			uniqueLayout.HeightRequest = DefaultWithInformationHeightRequests.Item3.Item2 + 2 * uniqueLayout.Children.Count - 1;
		}

		linesLayout.Opacity = 1;
	}

	/// <summary>
	/// ClassId keeps the raw anagram. It is used to skip a duplicate button within the same column
	/// and as the word inserted by AnagramsButton_OnClicked. When the configured display text
	/// differs from the raw text, it is redrawn in the low-element colour.
	/// </summary>
	private void CreateAnagramButton(StackLayout linesLayout, int buttonWidth,
		IdentifierContainer identifierContainer, Pair<string, List<int>> text)
	{
		var (mainString, configuration) = TextUtils.GetAnagramConfiguration(
			identifierContainer.AddedLetter, identifierContainer.Letter, identifierContainer.ExtensionLettersNumber, text);
		
		var button = new RedAndYellowNormalButton((int)UiUtils.ButtonHeight - 6) { Text = mainString };
		
		DynamicPage.ApplyIndex(button, configuration, true);

		button.ClassId = text.First;
		
		button.Padding = new Thickness(0, 0);
		button.FontSize = DefaultFontSize;
		button.MinimumHeightRequest = UiUtils.ButtonHeight - 6;
		button.MaximumHeightRequest = UiUtils.ButtonHeight - 6;
		button.MinimumWidthRequest = buttonWidth;
		button.WidthRequest = buttonWidth;
		button.MaximumWidthRequest = buttonWidth;
		
		DispatcherSafeUpdate(linesLayout, layout =>
		{
			if (layout.Children.Count == 0)
			{
				layout.Children.Add(button);
				return;
			}
			
			foreach (var view in layout.Children)
			{
				if (view is Button btn && btn.ClassId.Equals(text.First))
				{
					return;
				}
			}
			
			layout.Children.Add(button);
		});

		// Every generated button, including those in the +1 and −1 sections, uses this handler, so
		// a click also toggles the anagrams section.
		button.Clicked += AnagramsButton_OnClicked;

		if (!button.Text.Equals(text.First))
		{
			DeviceUtils.InvokeOnMainThread(() =>
			{
				button.FormattedText = new FormattedString
				{
					Spans =
					{
						new Span { Text = mainString, TextColor = AppData.LowElementTextColor.ToColor() }
					}
				};
			});
		}
	}
	
	/// <summary>
	/// Adds a prefix label on the main thread: "+e" for an added letter e, "−e" for a removed one,
	/// or "+n" for n extension letters. When none of these applies, no label is added.
	/// </summary>
	private static void ApplyIdentifier(StackLayout lineLayout, IdentifierContainer identifierContainer)
	{
		var identifierString = identifierContainer.AddedLetter switch
		{
			true => $"+{identifierContainer.Letter}",
			false => $"-{identifierContainer.Letter}",
			null => identifierContainer.ExtensionLettersNumber > 0
				? $"+{identifierContainer.ExtensionLettersNumber}"
				: null
		};
		
		if (string.IsNullOrEmpty(identifierString))
		{
			return;
		}
		
		DeviceUtils.InvokeOnMainThread(() =>
		{
			var identifier = new Label { FormattedText = new FormattedString
			{
				Spans =
				{
					new Span
					{
						Text = identifierString,
						TextColor = AppData.LowElementTextColor.ToColor()
					}
				}
			} };

			lineLayout.Children.Add(identifier);
		});
	}

	/// <summary>
	/// The anagrams section is toggled first for any sender. The insertion steps run only for a
	/// generated Button whose word does not already exist in the game and is not a tirage word.
	/// </summary>
	private void AnagramsButton_OnClicked(object? sender, EventArgs e)
	{
		SwitchInfoButtonState(AnagramsLayoutVar, AnagramsLinesLayoutVar, AnagramsIconVar);

		if (sender is not Button concernedButton || CurrentGame.WordExists(concernedButton.ClassId))
		{
			return;
		}

		if (CurrentGame.IsTirageWord(concernedButton.ClassId))
		{
			return;
		}

		CurrentWord = concernedButton.ClassId;
		
		UpdateValidityAndInsertTirageButton();
		
		StaticResetMainEditText();

		if (Preferences.Get(AppData.ShowLongClickHintKey, true))
		{
			TryShowLongClickToInsertTirageDialog();
		}
		
		CurrentGame.CheckWordResults = null;
	}

	private void AnagramsPlusOneButton_OnClicked(object? sender, EventArgs e) =>
		SwitchInfoButtonState(AnagramsPlusOneLayoutVar, AnagramsPlusOneLinesLayoutVar, AnagramsPlusOneIconVar);

	private void AnagramsMinusOneButton_OnClicked(object? sender, EventArgs e) =>
		SwitchInfoButtonState(AnagramsMinusOneLayoutVar, AnagramsMinusOneLinesLayoutVar, AnagramsMinusOneIconVar);

	private void FrontExtensionsButton_OnClicked(object? sender, EventArgs e) =>
		SwitchInfoButtonState(FrontExtensionsLayoutVar, FrontExtensionsLinesLayoutVar, FrontExtensionsIconVar);

	private void BackExtensionsButton_OnClicked(object? sender, EventArgs e) =>
		SwitchInfoButtonState(BackExtensionsLayoutVar, BackExtensionsLinesLayoutVar, BackExtensionsIconVar);

	/// <summary>
	/// Opens or closes one result section. After normalising the heights, a zero or negative
	/// request on the outer layout means the section is auto-sized or collapsed, so it expands. Its
	/// natural height is measured with a −1 request and animated up from 0.01. A positive request,
	/// such as an earlier expansion's final height, leads to ShrinkLayout.
	/// </summary>
	private void SwitchInfoButtonState(View overallLayout, CustomStackLayout columnsLayout, CustomImage icon)
	{
		AnimateButtonClick(icon);
		
		// Resets any horizontal offset on the column views before the heights are changed.
		foreach (var child in columnsLayout.Children)
		{
			if (child is View view)
			{
				view.TranslationX = 0;
			}
		}

		if (Math.Abs(overallLayout.HeightRequest - 1) < 0.01 || columnsLayout.HeightRequest < 0)
		{
			overallLayout.HeightRequest = 1;
		}

		columnsLayout.HeightRequest = -0.01;
		
		TryForceUpdateLayout(overallLayout);

		if (overallLayout.Height == 1)
		{
			overallLayout.HeightRequest = -1;
			TryForceUpdateLayout(overallLayout);
		}
		
		columnsLayout.HeightRequest = -1;

		if (DoubleUtils.IsNormalZero(overallLayout.HeightRequest) || overallLayout.HeightRequest < 0)
		{
			TryForceUpdateLayout(overallLayout);
			
			if (overallLayout.HeightRequest < 0)
			{
				overallLayout.HeightRequest = 0;
			}
			
			icon.ColoredSvg = AppData.OpenedIcon;
			
			overallLayout.HeightRequest = -1;

			var height = overallLayout.Height;
			
			overallLayout.HeightRequest = 0.01;

			if (AppData.AnimationsEnabled)
			{
				overallLayout.Animate(
					"ExpandLayout",
					new Animation(
						f => overallLayout.HeightRequest = f,
						overallLayout.HeightRequest,
						height,
						Easing.SinInOut), length: AppData.AnimationsTimeSpan,
					finished: (_, _) =>
					{
						if (overallLayout.HeightRequest <= 1)
						{
							overallLayout.HeightRequest = -1;
							TryForceUpdateLayout(overallLayout);
						}
					});
			}
			else
			{
				overallLayout.HeightRequest = height;
				
				if (overallLayout.HeightRequest <= 1)
				{
					overallLayout.HeightRequest = -1;
					TryForceUpdateLayout(overallLayout);
				}
			}

			return;
		}

		ShrinkLayout(overallLayout, columnsLayout, icon);
	}
	
	/// <summary>
	/// DynamicPage.AcceptedIndices is static, so clearing and refilling it with each definition's
	/// ExtensionIndex affects every user of DynamicPage.
	/// </summary>
	private static void HandleIndices(List<SimplifiedWordDefinition> definitions)
	{
		DynamicPage.AcceptedIndices.Clear();
		
		foreach (var simplifiedWordDefinition in definitions)
		{
			DynamicPage.AcceptedIndices.Add(simplifiedWordDefinition.ExtensionIndex);
		}
	}

	private void EntryFocusButton_OnClicked(object? sender, EventArgs e)
	{
		UiUtils.AnimateButtonClick(EntryFocusButtonVar); 
		
		// The static KeyboardDialog flags are set before Show.
		KeyboardDialog.OnlyForWordExistence = true; 
		KeyboardDialog.FocusOnPreviousOpening = true; 
		KeyboardDialog.TypingBackspace = false; 
		KeyboardDialog.Show(this);
	}

	/// <summary>
	/// Describes the prefix label that ApplyIdentifier adds to a row. AddedLetter true or false
	/// means a letter was added or removed, and null means an extension count is used. Letter stays
	/// at its default when no letter applies, and CurrentCharIndex is the one mutable counter,
	/// advanced by CreateLines.
	/// </summary>
	private class IdentifierContainer
	{
		internal readonly char Letter;
		internal readonly int ExtensionLettersNumber;
		internal readonly bool? AddedLetter;
		internal int CurrentCharIndex;

		private IdentifierContainer(char letter, int extensionLettersNumber, bool? addedLetter = null)
		{
			Letter = letter;
			ExtensionLettersNumber = extensionLettersNumber;
			AddedLetter = addedLetter;
		}

		internal IdentifierContainer() : this(default, 0)
		{
		}

		internal IdentifierContainer(char letter, bool addedLetter) : this(letter, 0, addedLetter)
		{
		}

		internal IdentifierContainer(int extensionLettersNumber) : this(default, extensionLettersNumber)
		{
		}
	}
}
