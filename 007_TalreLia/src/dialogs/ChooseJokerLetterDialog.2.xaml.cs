/*
 * Keeps the word being typed for a joker and offers letters that would extend it into an existing
 * game word. Assigning WordBeingInserted always refreshes the word label. UpdateLayout builds the
 * letter grid, and each tile click or key press appends a letter through ClickOnTile. Dismiss
 * clears the word.
 */
using System.Collections.Concurrent;
using System.Text;
using TalreLia.pages;
using TalreLia.uiutils;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChooseJokerLetterDialog : KeyboardDialog
{
	private string? _wordBeingInserted;
	
	private string? WordBeingInserted
	{
		set
		{
			_wordBeingInserted = value;
			
			UpdateJokerWordLayout();
		}
	}

	public void Update(string wordBeingInserted)
	{
		WordBeingInserted = wordBeingInserted;
		DispatcherSafeUpdate(JokerWordLabelVar, _ => JokerWordLabelVar.WidthRequest = -1);
	}

	private void UpdateJokerWordLayout()
	{
		var mainText = _wordBeingInserted?.Capsify();

		// A null or empty word shows "∗" alone; otherwise the spaced capitalised word is followed
		// by " ∗".
		var finalText = string.IsNullOrEmpty(mainText) ? "∗" : TextUtils.SpacifySelf(mainText) + " ∗";
		
		DispatcherSafeUpdate(
			JokerWordLabelVar, _ =>
			{
				JokerWordLabelVar.Text = finalText;
				JokerWordLabelVar.WidthRequest = UiUtils.MaxDialogMarginRatio * DeviceScreenMetrics.Width;
			});
	}

	/// <summary>
	/// Candidates are alphabet letters absent from the Tileset whose addition forms an existing
	/// word. Each candidate is scored by summing, over the alphabet indexes of the new word's
	/// letters, 2 where that Tileset entry is the joker and 1 otherwise.
	/// </summary>
	protected override void UpdateLayout(bool isFirstTime)
	{
		if (isFirstTime)
		{
			HandleDismissButtonRedFirstColorTransform();
		}
		
		var alphabet = CurrentGame.Alphabet;

		var fakeTiles = CurrentGame.Tileset;
		
		var joker = CurrentGame.Joker;
		var dictionary = new ConcurrentDictionary<char, sbyte>(Math.Max(Environment.ProcessorCount - 2, 1), 
			ApproximateAlphabetSize);
		var dictionaryWriteInterface = (IDictionary<char, sbyte>)dictionary;
		
		var stringBuilder = new StringBuilder();

		var jokersCount = fakeTiles.Count(part => part == joker);
		
		foreach (var letter in alphabet.OrderByDescending(c => alphabet.IndexOf(c)))
		{
			if (fakeTiles.Contains(letter))
			{
				continue;
			}

			if (!CurrentGame.WordExists(_wordBeingInserted + letter))
			{
				continue;
			}

			dictionaryWriteInterface.TryAdd(letter, (sbyte)stringBuilder.Clear().Append(_wordBeingInserted).Append(letter)
				.ToString().GetIndexes(alphabet, stringBuilder).Sum(index => fakeTiles[index] == joker ? 2 : 1));
		}

		var orderedAcceptableLetters = dictionary
			.OrderByDescending(pair => pair.Value)
			.Select(pair => pair.Key.ToString())
			.Select(TextUtils.Capsify)
			.Order()
			.ToList();
		
		// The jokers count divided by the candidate count selects the per-line limit. For example,
		// 3 jokers and 1 candidate select index 3, which is 4. No jokers, or a selected 0, gives
		// 6.
		var maxLetterPerLine = jokersCount == 0 ? 6 :
			new[] { 0, 2, 3, 4, 5, 1, 6 }[jokersCount / Math.Max(orderedAcceptableLetters.Count, 1)];

		var maxLettersPerLine = maxLetterPerLine == 0 ? 6 : maxLetterPerLine;

		var listLettersPerLine = dictionary
			.OrderByDescending(pair => pair.Value)
			.ToList();

		List<char> firstLinesLetters;
		
		if (listLettersPerLine.Count > maxLettersPerLine)
		{
			// Ties are kept. With a limit of 4 and scores 3, 3, 3, 3, 3, the minimum is 3 and all
			// five letters stay.
			var minimumValue = listLettersPerLine[maxLettersPerLine - 1].Value;
			
			firstLinesLetters = listLettersPerLine
				.Where(pair => pair.Value >= minimumValue)
				.Select(pair => pair.Key)
				.Order()
				.ToList();
		}
		else
		{
			firstLinesLetters = listLettersPerLine
				.Select(pair => pair.Key)
				.Order()
				.ToList();
		}
		
		// An empty grid is first filled with the whole alphabet; later calls use the filtered
		// letters.
		var letters = ChooseJokerLetterDialogLettersKeyboardGridVar.Children.Count > 0
			? firstLinesLetters
			: alphabet.ToList();
		
		ChooseJokerLetterDialogLettersKeyboardGridVar.UpdateLettersTable(letters: letters);
		
		KeyboardGrid = ChooseJokerLetterDialogLettersKeyboardGridVar;

		var columnOrRowNumber = NumberUtils.Min(ColumnCount, RowCount);

		var layoutHeight = HeightRequest - 24;

		// For example, HeightRequest 424 with 5 rows gives 400 / 5 − 10 = 70.
		var buttonHeight = layoutHeight / columnOrRowNumber - 2 * columnOrRowNumber;
		
		// A null word yields 0; a 3-letter word yields 6 × DefaultFontSize.
		JokerWordLabelVar.WidthRequest = 2 * DefaultFontSize * _wordBeingInserted?.Length ?? 0;
		JokerWordLabelVar.UpdateTextFormat();
		DynamicPage.ChooseJokerLetterDialogVar = this;
		DynamicPage.ModifyDynamicButtons();
		
		ChooseJokerLetterDialogLettersKeyboardGridVar.ModifyGridButtons((button, _, _) =>
		{
			button.WidthRequest = buttonHeight;
			button.MaximumWidthRequest = buttonHeight;
			button.MinimumWidthRequest = buttonHeight;

			button.Reset(RedAndYellowNormalButton.ClassIdKey);
			button.Clicked += (_, _) => ClickOnTile(button.Text[0]);
		});
	}
	
	private void ClickOnTile(char tileLetter)
	{
		// The setter already refreshes the label, and UpdateJokerWordLayout then runs a second
		// time.
		WordBeingInserted = _wordBeingInserted + tileLetter.Uncapsify();
		UpdateJokerWordLayout();
	}

	public override void Dismiss(BasePage? page = null)
	{
		WordBeingInserted = null;
		
		base.Dismiss(page);
	}

	/// <summary>
	/// Typed letters take the same path as tile clicks.
	/// </summary>
	public override void KeyPressed(char letter) => ClickOnTile(letter);
}
