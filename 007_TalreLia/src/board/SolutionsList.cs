/*
 * Ranks the candidate moves found for one turn: each candidate is a NewWord wrapped in a
 * WeightedSolution whose Weight sets its order, and the class also acts as an ICollection that
 * serializes only its Solutions list. SortSolutions finds the top score and then does one of two
 * things: it gives int.MaxValue to the move matching a driven word, or it weighs every move at the
 * top score and gives int.MinValue to the rest, and then sorts by weight. A move's heuristic
 * weight flows from ComputeIsoTopValue through placement weights for the first round or later
 * rounds, then weights for neighbouring letters and seven-free-square places, then a penalty for
 * letters left in hand. Many of these steps ask WordsList for the words that one to three added
 * letters would form. Three extension caches, created once per SortSolutions call, are shared by
 * every move analysed in that call, and problems come back as a SortSolutionsResult rather than as
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.dawg;
using TalreLia.drivengame;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.board;

/// <summary>
/// A WeightedSolution is a reference type here: weights are assigned through foreach variables and
/// null is returned for it, so every copy of the list shares the same solution objects.
/// </summary>
[Serializable]
public sealed class SolutionsList : ICollection<WeightedSolution>
{
	/// <summary>
	/// Passed to ComputeIsoTopValue: 1-letter extensions are gathered only when it is above 0,
	/// 2-letter ones above 1 and 3-letter ones above 2, and it bounds how many squares
	/// ComputeExtensionsWeight walks out from the word.
	/// </summary>
	private const int MAX_ANALYSED_EXTENSION_LETTERS_NUMBER = 3;
	/// <summary>
	/// Holds the same 13 letters that the string overload of GetExtensionWordLastLetterCoef maps to
	/// 0.25 or 0.4, so that method's default branch is never reached from the list check.
	/// </summary>
	private static readonly List<string> BadLettersToEndWord = new (13)
	                                                           {
		                                                           "B", "C", "D", "G", "H", "J", "M", "O", "P", "Q", "U", "V", "W"
	                                                           };

	/// <summary>
	/// Starts empty; Empty is then true and SortSolutions returns null without doing anything.
	/// </summary>
	public SolutionsList()
	{
		Solutions = [];
	}

	/// <summary>
	/// Copies the moves in the set's enumeration order, which is its comparer's order; later
	/// changes to the set do not affect this list.
	/// </summary>
	public SolutionsList(SortedSet<WeightedSolution> legalMoves)
	{
		Solutions = new List<WeightedSolution>(legalMoves);
	}

	/// <summary>
	/// Wraps the given list as is, with no copy, so callers pass a list they no longer use
	/// themselves.
	/// </summary>
	private SolutionsList(List<WeightedSolution> solutionsList)
	{
		Solutions = solutionsList;
	}

	/// <summary>
	/// The only serialized member; every other public property is JsonIgnore, so a round trip
	/// restores the moves and their weights and nothing else.
	/// </summary>
	[JsonProperty("solutions")]
	public List<WeightedSolution> Solutions { get; set; }

	[JsonIgnore]
	public bool Empty => Count == 0;

	/// <summary>
	/// Computed on every read, in one pass, as (top points, number of moves with those points); it
	/// is not cached.
	/// </summary>
	[JsonIgnore]
	public Pair<int, int> BestScore
	{
		get
		{
			// Starts at 0, so an empty list gives (0, 0), moves with negative points never become
			// the top, and moves scoring exactly 0 are counted as tops while nothing scores
			// higher.
			int topScore = 0;
			int isoTopsNumber = 0;
			foreach (WeightedSolution weightedSolution in this)
			{
				NewWord newWord = weightedSolution.NewWord;
				// Example: points 12, 20, 20, 8 give top 12 with count 1, then top 20 with count
				// 1, then count 2, and 8 is ignored, so the result is (20, 2).
				if (newWord.Points == topScore)
				{
					isoTopsNumber++;
				}
				else if (newWord.Points > topScore)
				{
					topScore = newWord.Points;
					isoTopsNumber = 1;
				}
			}

			return new Pair<int, int>(topScore, isoTopsNumber);
		}
	}

	/// <summary>
	/// Reruns the full BestScore scan on each read.
	/// </summary>
	[JsonIgnore]
	public bool HasIsoTops => IsoTopsNumber > 1;

	[JsonIgnore]
	public int IsoTopsNumber => BestScore.second;

	/// <summary>
	/// The moves scoring the top, in list order.
	/// </summary>
	public List<NewWord> GetIsoWords()
	{
		// Read once before the query so the filter compares against a fixed value instead of
		// rescanning the list for each element.
		int topScore = BestScore.first;
		return Solutions.Select(solution => solution.NewWord).Where(newWord => newWord.Points == topScore).ToList();
	}

	/// <summary>
	/// Uses strict NewWord equality, position and score included, because ignoreScoreAndPosition is
	/// false.
	/// </summary>
	public bool Contains(NewWord word)
	{
		return IndexOf(word, false) != -1;
	}

	/// <summary>
	/// Wraps the word with weight 0; CloneCroppedList relies on this, so cloned moves lose their
	/// weights.
	/// </summary>
	public void Add(NewWord newWord)
	{
		Add(new WeightedSolution(newWord, 0));
	}

	public IEnumerator<WeightedSolution> GetEnumerator()
	{
		return Solutions.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Appends at the end; the list is only ordered again when Sort or SortSolutions runs.
	/// </summary>
	public void Add(WeightedSolution weightedSolution)
	{
		Solutions.Add(weightedSolution);
	}

	public void Clear()
	{
		Solutions.Clear();
	}

	public bool Contains(WeightedSolution solution)
	{
		return Solutions.Contains(solution);
	}

	public void CopyTo(WeightedSolution[] array, int arrayIndex)
	{
		Solutions.CopyTo(array, arrayIndex);
	}

	[JsonIgnore]
	public int Count => Solutions.Count;

	[JsonIgnore]
	public bool IsReadOnly => false;

	public bool Remove(WeightedSolution solution)
	{
		return Solutions.Remove(solution);
	}

	/// <summary>
	/// Keeps the first 50 moves plus any later move whose points equal those of the move at index
	/// 0, copying each NewWord with weight 0. The top is taken from index 0 rather than from
	/// BestScore, so the list is expected to be sorted already. Example: 80 moves, the first
	/// scoring 30, with moves 60 and 70 also at 30, gives 52 copies. An empty source yields an
	/// empty list because Get(0) returns null.
	/// </summary>
	public static SolutionsList CloneCroppedList(SolutionsList solutionsList)
	{
		SolutionsList solutionsListCopy = new SolutionsList();
		NewWord topNewWord = solutionsList.Get(0);
		if (topNewWord != null)
		{
			int topScore = topNewWord.Points;
			for (int i = 0; i < solutionsList.Count; i++)
			{
				NewWord newWord = solutionsList.Get(i);
				AssertTool.AssertNotNull(newWord);
				// The i < 50 test makes the head of the list survive whatever its score, while the
				// points test keeps the whole top group even past index 50.
				if (i < 50 || newWord.Points == topScore)
				{
					solutionsListCopy.Add(new NewWord(newWord));
				}
			}
		}

		return solutionsListCopy;
	}

	public void Add(NewWord newWord, int weight)
	{
		Add(new WeightedSolution(newWord, weight));
	}

	public void Add(int index, NewWord newWord, int weight)
	{
		Solutions.Insert(index, new WeightedSolution(newWord, weight));
	}

	/// <summary>
	/// Returns null for an index at or past Count instead of throwing; a negative index still
	/// throws from the List indexer.
	/// </summary>
	public NewWord Get(int index)
	{
		if (index >= Count)
		{
			return null;
		}

		return Solutions[index].NewWord;
	}

	/// <summary>
	/// Same out-of-range rule as Get, but returns the wrapper so callers can read or set its
	/// Weight.
	/// </summary>
	public WeightedSolution GetWeightedSolution(int index)
	{
		if (index >= Count)
		{
			return null;
		}

		return Solutions[index];
	}

	/// <summary>
	/// When the list already fits, the same instance is returned, so changes made through the
	/// result also change this list. Otherwise the result is a new list holding the first
	/// maxStoredWordsNumber wrappers, which are shared with this list.
	/// </summary>
	public SolutionsList GetTruncatedList(int maxStoredWordsNumber)
	{
		if (Count > maxStoredWordsNumber)
		{
			return new SolutionsList(new List<WeightedSolution>(Solutions.GetRange(0, maxStoredWordsNumber)));
		}

		return this;
	}

	/// <summary>
	/// Linear scan that returns the first match or -1. It calls Equals on the given word, so word
	/// must not be null, and Get never returns null inside the range.
	/// </summary>
	public int IndexOf(NewWord word, bool ignoreScoreAndPosition = false)
	{
		for (int i = 0; i < Count; i++)
		{
			if (word.Equals(Get(i), ignoreScoreAndPosition))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// List.Sort is not stable, so moves with equal weights can change relative order between
	/// sorts.
	/// </summary>
	public void Sort(bool weightFirst = true)
	{
		Solutions.Sort(new WeightSolutionComparer(weightFirst));
	}

	/// <summary>
	/// Reads the word before removing it; an index at or past Count gives null from Get and then
	/// throws from RemoveAt.
	/// </summary>
	public NewWord RemoveAt(int index)
	{
		NewWord newWord = Get(index);
		Solutions.RemoveAt(index);
		return newWord;
	}

	/// <summary>
	/// Returns null when nothing went wrong and the list is empty or was ranked, and returns an
	/// error result otherwise. Weights are assigned in place and the list is sorted afterwards, so
	/// after a call the head of the list holds the chosen move. An empty list is left untouched.
	/// </summary>
	public SortSolutionsResult SortSolutions(bool canOptimizeFirstRoundPlaces, LettersPullMode lettersPullMode, bool isJokerGame, Board board, HandLetters baseHandLetters, List<char> lettersPull, DrivenGameWord drivenSelectedWord, int odsNum, VocLevel baseVocLevel, VocLevel roundVocLevel)
	{
		SortSolutionsResult sortSolutionsResult = null;
		if (!Empty)
		{
			// Computed once, before any weight changes, and reused both for the weighing loop and
			// for RemoveNonOptimizedPlaces after sorting.
			Pair<int, int> bestScore = BestScore;
			int topScore = bestScore.first;
			int isoTopsNumber = bestScore.second;
			// Driven mode: only the move matching the queried word is raised to int.MaxValue, and
			// all other moves keep whatever weights they already carry.
			if (drivenSelectedWord != null)
			{
				bool isQueriedInAdvancedMovesList = false;
				// Adds to the driven word the indices of board squares that already hold jokers
				// and sorts them, so the order-sensitive SequenceEqual below compares like with
				// like; this call mutates the caller's DrivenGameWord.
				HandleBoardJokers(board, drivenSelectedWord);
				foreach (WeightedSolution weightedSolution in Solutions)
				{
					AssertTool.AssertNotNull(weightedSolution);
					NewWord newWord = weightedSolution.NewWord;
					// A candidate must match both the word text and the starting square before its
					// jokers are compared.
					if (newWord.Word.Equals(drivenSelectedWord.GetWord()) && newWord.StartingSquare.Equals(drivenSelectedWord.StartingSquare))
					{
						bool jokerIndicesMatch = newWord.JokerIndices.SequenceEqual(drivenSelectedWord.JokerIndices);
						// In a joker game, differing joker lists can still match: shared indices
						// are removed from copies of both lists, walking backwards so RemoveAt
						// never shifts an element that has not been visited yet. Example:
						// candidate [1, 4] against queried [4] leaves candidate [1] and queried
						// [], and the match holds if Word[1] is in the letters pull.
						if (!jokerIndicesMatch && isJokerGame)
						{
							List<int> wordJokers = new List<int>(newWord.JokerIndices);
							List<int> queriedWordJokers = new List<int>(drivenSelectedWord.JokerIndices);
							for (int i = wordJokers.Count - 1; i >= 0; i--)
							{
								int wordJoker = wordJokers[i];
								int idx = queriedWordJokers.IndexOf(wordJoker);
								if (idx >= 0)
								{
									wordJokers.RemoveAt(i);
									queriedWordJokers.RemoveAt(idx);
								}
							}

							// An empty queried list means the candidate uses exactly one extra
							// joker, which is asserted, and that extra joker is accepted when a
							// real tile of the same letter is still in the pull.
							if (queriedWordJokers.Count == 0)
							{
								AssertTool.AssertIsTrue(wordJokers.Count == 1);
								char letter = newWord.Word[wordJokers[0]];
								if (lettersPull.Contains(letter))
								{
									jokerIndicesMatch = true;
								}
							}
						}

						if (jokerIndicesMatch)
						{
							isQueriedInAdvancedMovesList = true;
							// The first matching move wins: the loop breaks, so a later identical
							// candidate keeps its old weight.
							weightedSolution.Weight = int.MaxValue;
							break;
						}
					}
				}

				// The sort below still runs, so callers get a reordered list along with the error
				// result.
				if (!isQueriedInAdvancedMovesList)
				{
					sortSolutionsResult = new DrivenWordNotFoundError(drivenSelectedWord);
				}

			}
			else
			{
				// True only outside joker games, with several top moves, a joker in hand, and at
				// least one top move that puts no joker from the hand on the board; when true, the
				// end-of-game shortcut below is skipped for every move.
				bool trySeveralIsoTopsForJokers = !isJokerGame && isoTopsNumber > 1 && baseHandLetters.ContainsJoker() && DoesSomeIsoTopKeepsJoker(topScore, board);
				// Letters that some top move places as real tiles on free squares;
				// ComputeReliquateWeight penalizes keeping one of these, because another top move
				// could have played it.
				ISet<char> canBeUsedLetters = GetLettersWhichCanBeUsed(board, topScore);
				// Per-call caches of WordsList results keyed by word. The 1-letter map is filled
				// through Fill1LengthExtensions, and the 2-letter and 3-letter maps through
				// GetXLengthExtensions. The length is not part of the key, so each length needs
				// its own map.
				Dictionary<string, IEnumerable<string>> front1LengthLettersExtensionsMap = new Dictionary<string, IEnumerable<string>>();
				Dictionary<string, IEnumerable<string>> front2LengthLettersExtensionsMap = new Dictionary<string, IEnumerable<string>>();
				Dictionary<string, IEnumerable<string>> front3LengthLettersExtensionsMap = new Dictionary<string, IEnumerable<string>>();
				long beforeAnalysisTime = TimeUtils.CurrentTickTimeMillis();
				for (int i = 0; i < Count; i++)
				{
					WeightedSolution weightedSolution = GetWeightedSolution(i);
					AssertTool.AssertNotNull(weightedSolution);
					NewWord newWord = weightedSolution.NewWord;
					// Only moves at the top score are weighed; the else branch sinks every other
					// move with int.MinValue.
					if (newWord.Points == topScore)
					{
						// A single top move needs no tie-break, so it gets int.MaxValue and the
						// costly analysis is skipped.
						if (isoTopsNumber == 1)
						{
							weightedSolution.Weight = int.MaxValue;
							AssertTool.AssertNotNull(YoungVoc.IsIncludedInWordLevel(newWord.Word, roundVocLevel));
							continue;
						}

						// The hand left after the move; null means the hand cannot supply the
						// move's tiles. In that case the full hand is used instead and the error
						// is recorded, which also turns off the end-of-game check for every later
						// move in this call.
						HandLetters stillHandLetters = GetStillHandLetters(newWord, baseHandLetters, board);
						if (stillHandLetters == null)
						{
							stillHandLetters = new HandLetters(baseHandLetters);
							sortSolutionsResult = new HandLettersProblemError(board, baseHandLetters);
						}

						bool isWordWinning = false;
						int weight = 0;
						IEnumerable<string> orthogonalWords = PointTools.BuildOrthogWords(board, weightedSolution.NewWord);
						// The main word and each crossing word it forms must be in the round's
						// vocabulary level; otherwise the move loses 100000, which outweighs the
						// heuristic terms added below.
						if (!YoungVoc.IsIncludedInWordLevel(newWord.Word, roundVocLevel) || orthogonalWords.Any(orthogonalWord => !YoungVoc.IsIncludedInWordLevel(orthogonalWord, roundVocLevel)))
						{
							weight -= 100000;
						}
						else if (!isJokerGame || !baseHandLetters.ContainsJoker() || (newWord.JokerIndices.Count == baseHandLetters.JokersNumber && !CanSomeJokerBeReplaced(newWord, lettersPull)))
						{
							// A space stands for a joker in HandLetters, so this adds 100000 to a
							// move that keeps a joker in hand.
							if (stillHandLetters.GetNumberOf(' ') > 0)
							{
								weight += 100000;
							}
							else if (!trySeveralIsoTopsForJokers && sortSolutionsResult == null)
							{
								// A move that ends the game is given int.MaxValue and is not
								// analysed further, since nothing placed after it can matter.
								isWordWinning = LettersHelper.IsTheEndOfGame(lettersPullMode, lettersPull, stillHandLetters, weightedSolution.NewWord, isJokerGame);
								if (isWordWinning)
								{
									weight = int.MaxValue;
								}
							}
						}

						if (!isWordWinning)
						{
							long beforeIsoTopValueTime = TimeUtils.CurrentTickTimeMillis();
							// Added to any penalty or bonus already set above, so the 100000 terms
							// still dominate the heuristic sum.
							weight += ComputeIsoTopValue(BasePage.PlatformDependant, isoTopsNumber, isJokerGame, weightedSolution.NewWord, lettersPull, board, stillHandLetters, canBeUsedLetters, MAX_ANALYSED_EXTENSION_LETTERS_NUMBER, front1LengthLettersExtensionsMap, front2LengthLettersExtensionsMap, front3LengthLettersExtensionsMap, odsNum, baseVocLevel);
						}

						weightedSolution.Weight = weight;
					}
					else
					{
						weightedSolution.Weight = int.MinValue;
					}
				}
			}

			// Weight-first order, which puts the moves with int.MaxValue and the weighed top moves
			// ahead of the int.MinValue ones.
			Sort(true);
			// In the first round, duplicate placements of the same word with the same joker
			// indices are removed from the leading top group, leaving one per word.
			if (board.FirstRound && canOptimizeFirstRoundPlaces)
			{
				RemoveNonOptimizedPlaces(isoTopsNumber, topScore);
			}
		}

		return sortSolutionsResult;
	}

	/// <summary>
	/// The bots' form: first leaves aside the botWordLevel best scores (one more while the bot
	/// leads by far), always keeping the moves of the lowest score, so the bot plays below its
	/// best; then ranks what is left as above.
	/// </summary>
	public SortSolutionsResult SortSolutions(bool canOptimizeFirstRoundPlaces, LettersPullMode lettersPullMode, bool isJokerGame, Board board, HandLetters baseHandLetters, List<char> lettersPull, DrivenGameWord drivenSelectedWord, int odsNum, VocLevel baseVocLevel, VocLevel roundVocLevel, int botWordLevel, bool botIsLeadingByFar)
	{
		// Each pass removes every move at the current top score, but only while some move scores
		// lower, so the lowest-scoring group always survives. BestScore is rescanned inside the
		// lambda for each element. Example: scores 30, 30, 25, 20 with level 1 and leading by far
		// gives 2 passes that remove the 30s and then the 25, leaving 20.
		for (int i = botWordLevel + (botIsLeadingByFar ? 1 : 0); i > 0 && Solutions.Any(solution => solution.NewWord.Points < BestScore.first); i--)
		{
			int topScore = BestScore.first;
			Solutions.RemoveAll(solution => solution.NewWord.Points == topScore);
		}

		// The remaining moves go through the same ranking as the ordinary form, driven mode
		// included.
		return SortSolutions(canOptimizeFirstRoundPlaces, lettersPullMode, isJokerGame, board, baseHandLetters, lettersPull, drivenSelectedWord, odsNum, baseVocLevel, roundVocLevel);
	}

	/// <summary>
	/// True when any letter that the move's jokers stand for is available as a real tile in the
	/// letters pull.
	/// </summary>
	private bool CanSomeJokerBeReplaced(NewWord word, ICollection<char> lettersPull)
	{
		return word.JokerReplacementLetters.Any(lettersPull.Contains);
	}

	public override string ToString()
	{
		string result = "";
		foreach (WeightedSolution solution in this)
		{
			result += solution.NewWord.ToDebugString() + "\n";
		}

		return result;
	}

	/// <summary>
	/// Walks the driven word's squares from its starting square, one step per letter, and records
	/// each occupied square holding a joker that is not listed yet. It then sorts the indices so
	/// that SequenceEqual in SortSolutions compares them in order.
	/// </summary>
	private void HandleBoardJokers(Board board, DrivenGameWord drivenSelectedWord)
	{
		SquareMove boardSquare = new SquareMove(drivenSelectedWord.StartingSquare);
		string word = drivenSelectedWord.GetWord();
		for (int i = 0; i < word.Length; i++)
		{
			if (!board.IsFree(boardSquare) && board.IsJoker(boardSquare) && !drivenSelectedWord.JokerIndices.Contains(i))
			{
				drivenSelectedWord.JokerIndices.Add(i);
			}

			boardSquare.GoNext();
		}

		drivenSelectedWord.JokerIndices.Sort();
	}

	/// <summary>
	/// Relies on the sort having put the top-score moves at the head: the scan stops at the first
	/// move below bestScore. It is skipped once there are 50 or more tops. The first placement of
	/// each word and joker set is kept, and later ones are removed, with i stepped back so the
	/// element that shifts into the slot is still checked.
	/// </summary>
	private void RemoveNonOptimizedPlaces(int isoTopsNumber, int bestScore)
	{
		if (isoTopsNumber < 50)
		{
			List<WeightedSolution> weightedSolutions = new List<WeightedSolution>();
			for (int i = 0; i < Count; i++)
			{
				WeightedSolution weightedSolution = Solutions[i];
				if (weightedSolution.NewWord.Points != bestScore)
				{
					break;
				}

				if (ContainsWordAndJokers(weightedSolutions, weightedSolution))
				{
					Solutions.RemoveAt(i);
					i--;
				}
				else
				{
					weightedSolutions.Add(weightedSolution);
				}
			}
		}
	}

	/// <summary>
	/// Linear search comparing word text and joker indices only; squares and points are ignored,
	/// which is what lets RemoveNonOptimizedPlaces treat other placements of the same word as
	/// duplicates.
	/// </summary>
	private bool ContainsWordAndJokers(List<WeightedSolution> solutions, WeightedSolution solution)
	{
		foreach (WeightedSolution weightedSolution in solutions)
		{
			NewWord otherWord = weightedSolution.NewWord;
			NewWord newWord = solution.NewWord;
			if (otherWord.Word.Equals(newWord.Word) && otherWord.JokerIndices.SequenceEqual(newWord.JokerIndices))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// For each top move, walks its squares and adds the letter at each free square that is not a
	/// joker index, so only real tiles the move would take from the hand are collected.
	/// </summary>
	private ISet<char> GetLettersWhichCanBeUsed(Board board, int topScore)
	{
		ISet<char> canBeUsedLetters = new HashSet<char>();
		for (int i = 0; i < Count; i++)
		{
			WeightedSolution weightedSolution = GetWeightedSolution(i);
			AssertTool.AssertNotNull(weightedSolution);
			NewWord newWord = weightedSolution.NewWord;
			if (newWord.Points == topScore)
			{
				string word = newWord.Word;
				SquareMove boardSquare = new SquareMove(newWord.StartingSquare);
				for (int j = 0; j < word.Length; j++)
				{
					if (board.IsFree(boardSquare) && !newWord.JokerIndices.Contains(j))
					{
						canBeUsedLetters.Add(word[j]);
					}

					boardSquare.GoNext();
				}
			}
		}

		return canBeUsedLetters;
	}

	/// <summary>
	/// Returns true as soon as one top move needs no joker from the hand: either it has no joker
	/// indices, or each of its joker indices falls on an occupied square.
	/// </summary>
	private bool DoesSomeIsoTopKeepsJoker(int topScore, Board board)
	{
		for (int i = 0; i < Count; i++)
		{
			WeightedSolution weightedSolution = GetWeightedSolution(i);
			AssertTool.AssertNotNull(weightedSolution);
			NewWord newWord = weightedSolution.NewWord;
			if (newWord.Points == topScore)
			{
				if (newWord.JokerIndices.Count == 0)
				{
					return true;
				}
				
				bool oneNonJokerLetterCanBeUsed = false;
				foreach (int jokerIndex in newWord.JokerIndices)
				{
					// The square jokerIndex steps along the word from its start; a free square
					// there means the joker would come from the hand.
					SquareMove boardSquare = new SquareMove(newWord.StartingSquare, jokerIndex);
					if (board.IsFree(boardSquare))
					{
						oneNonJokerLetterCanBeUsed = true;
						break;
					}
				}

				if (!oneNonJokerLetterCanBeUsed)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Sums four parts: a placement weight for the first round or later rounds, a weight for
	/// letters around the word, a weight for seven-free-square places, and a penalty for letters
	/// left in hand. The 1-letter front and back extension maps are built once here and shared by
	/// the parts. Only the front lookup goes through the shared cache, and the back lookup queries
	/// WordsList each time.
	/// </summary>
	private static int ComputeIsoTopValue(PlatformDependant platformDependant, int isoTopsNumber, bool isJokerGame, NewWord newWord, List<char> lettersPull, Board board, HandLetters stillHandLetters, ISet<char> canBeUsedLetters, int maxAnalysedExtensionLettersNumber, IDictionary<string, IEnumerable<string>> frontExtensionsMap, Dictionary<string, IEnumerable<string>> front2LengthExtensionsMap, Dictionary<string, IEnumerable<string>> front3LengthExtensionsMap, int odsNum, VocLevel vocLevel)
	{
		Dictionary<string, int> front1LengthAllLettersExtensions = new Dictionary<string, int>();
		Dictionary<string, int> front1LengthStillLettersExtensions = new Dictionary<string, int>();
		Dictionary<string, int> back1LengthAllLettersExtensions = new Dictionary<string, int>();
		Dictionary<string, int> back1LengthStillLettersExtensions = new Dictionary<string, int>();
		if (maxAnalysedExtensionLettersNumber > 0)
		{
			Fill1LengthExtensions(true, newWord.Word, lettersPull, stillHandLetters, true, front1LengthAllLettersExtensions, front1LengthStillLettersExtensions, frontExtensionsMap, odsNum, vocLevel);
			Fill1LengthExtensions(false, newWord.Word, lettersPull, stillHandLetters, true, back1LengthAllLettersExtensions, back1LengthStillLettersExtensions, null, odsNum, vocLevel);
		}

		int wordWeight;
		if (board.FirstRound)
		{
			wordWeight = ComputeFirstRoundWeight(newWord, front1LengthAllLettersExtensions, front1LengthStillLettersExtensions, back1LengthAllLettersExtensions, back1LengthStillLettersExtensions, front2LengthExtensionsMap, front3LengthExtensionsMap, lettersPull, stillHandLetters, isJokerGame, maxAnalysedExtensionLettersNumber, odsNum, vocLevel);
		}
		else
		{
			wordWeight = ComputeNotFirstRoundWeight(platformDependant, board, newWord, front1LengthAllLettersExtensions, front1LengthStillLettersExtensions, back1LengthAllLettersExtensions, back1LengthStillLettersExtensions, front2LengthExtensionsMap, front3LengthExtensionsMap, lettersPull, stillHandLetters, isJokerGame, maxAnalysedExtensionLettersNumber, odsNum, vocLevel);
		}

		int newWordLettersAroundWeight = 0;
		int crossingWordEndWeight = 0;
		// In the first round with more than 200 tops these two costly parts are skipped and stay
		// 0.
		if (!board.FirstRound || isoTopsNumber <= 200)
		{
			newWordLettersAroundWeight = ComputeLettersAround(board, newWord, lettersPull, stillHandLetters, odsNum, vocLevel);
			// Only scored while at least seven letters remain between the pull and the hand,
			// enough for a play using all seven tiles.
			if (lettersPull.Count + stillHandLetters.LettersNumber >= 7)
			{
				// Any 1-letter front or back extension counts as a way to lengthen the word, and
				// that decides whether word-end places are looked for on that side.
				bool canScrabbleBefore = front1LengthAllLettersExtensions.Count > 0;
				bool canScrabbleAfter = back1LengthAllLettersExtensions.Count > 0;
				crossingWordEndWeight = ComputeNewPlacesForScrabbleWeight(board, newWord, canScrabbleBefore, canScrabbleAfter, lettersPull, stillHandLetters, odsNum, vocLevel);
			}
		}

		int reliquateWeight = ComputeReliquateWeight(board, newWord, stillHandLetters, canBeUsedLetters);

		return wordWeight + newWordLettersAroundWeight + crossingWordEndWeight + reliquateWeight;
	}

	/// <summary>
	/// Adds a penalty for each leftover tile that some top move could have placed, counting
	/// repeated tiles once each, then the penalty for doubled letters and the Q or W without U
	/// penalty.
	/// </summary>
	private static int ComputeReliquateWeight(Board board, NewWord newWord, HandLetters stillHandLetters, ISet<char> canBeUsedLetters)
	{
		int stillLettersCostWeight = 0;
		foreach (char? stillLetterObj in stillHandLetters.LettersTable)
		{
			if (stillLetterObj.HasValue)
			{
				char stillLetter = stillLetterObj.Value;
				stillLettersCostWeight += GetStillLetterWeCouldUseWeight(canBeUsedLetters, stillLetter);
			}
		}

		stillLettersCostWeight += GetStillDoubledLettersWeight(stillHandLetters);
		stillLettersCostWeight += GetULetterStuffWeight(board, newWord, stillHandLetters);

		return stillLettersCostWeight;
	}

	/// <summary>
	/// Returns -100 when the hand keeps a Q or a W, keeps no U, and this move places a real U from
	/// the hand. Only the first U of the word is checked.
	/// </summary>
	private static int GetULetterStuffWeight(Board board, NewWord newWord, HandLetters stillHandLetters)
	{
		if (stillHandLetters.Contains('Q') || stillHandLetters.Contains('W'))
		{
			if (!stillHandLetters.Contains('U'))
			{
				int uIndex = newWord.Word.IndexOf('U');
				if (uIndex > -1 && !newWord.JokerIndices.Contains(uIndex))
				{
					SquareMove boardUSquare = new SquareMove(newWord.StartingSquare, uIndex);
					if (board.IsFree(boardUSquare))
					{
						return -100;
					}
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Penalizes each distinct leftover letter once: three or more copies cost 80 and exactly two
	/// cost 40, except N, L, S and E, which may be held in pairs. Example: leftovers E, E, K, K, K
	/// give 0 for E and -80 for K.
	/// </summary>
	private static int GetStillDoubledLettersWeight(HandLetters stillHandLetters)
	{
		ISet<char> alreadyAnalysedLetters = new HashSet<char>();
		int weight = 0;
		foreach (char? stillLetterObj in stillHandLetters.LettersTable)
		{
			if (stillLetterObj.HasValue)
			{
				char letter = stillLetterObj.Value;
				if (!alreadyAnalysedLetters.Contains(letter))
				{
					int numberOf = stillHandLetters.GetNumberOf(letter);
					if (numberOf > 2)
					{
						weight += -80;
					}
					else if (numberOf > 1)
					{
						if
						(
							letter != 'N'
							&& letter != 'L'
							&& letter != 'S'
							&& letter != 'E'
						)
						{
							weight += -40;
						}
					}

					alreadyAnalysedLetters.Add(letter);
				}
			}
		}

		return weight;
	}

	/// <summary>
	/// Letters that no top move can place cost nothing. Otherwise the cost grows with how awkward
	/// the letter is to keep, from -600 for Q to 0 for common letters. All 26 letters A to Z are
	/// listed, so the default only catches other characters.
	/// </summary>
	private static int GetStillLetterWeCouldUseWeight(ISet<char> canBeUsedLetters, char letter)
	{
		if (canBeUsedLetters.Contains(letter))
		{
			switch (letter)
			{
				case 'Q':
					// QU
					return -600;
				case 'W':
					// W
					return -500;
				case 'J':
				case 'K':
					// J, K
					return -100;
				case 'X':
				case 'Y':
				case 'Z':
					// X, Z, Y
					return -50;
				case 'F':
				case 'H':
				case 'V':
					//F, H, V
					return -25;
				case 'B':
				case 'C':
				case 'D':
				case 'G':
				case 'M':
				case 'P':
					//B, G, D, M, C, P
					return -15;
				case 'A':
				case 'E':
				case 'I':
				case 'L':
				case 'N':
				case 'O':
				case 'R':
				case 'S':
				case 'T':
				case 'U':
					// O, A, E, I, R, S, T, N, L, U
					return 0;
				default:
					AssertTool.ShouldNotBeCalled();
					return 0;
			}
		}

		return 0;
	}

	/// <summary>
	/// Copies the hand, then walks the word's squares and removes one tile for each free square: a
	/// space for a joker index, otherwise the letter. It returns null as soon as the hand lacks a
	/// needed tile. Occupied squares cost nothing, and the loop stops at the board edge or at the
	/// end of the word, with an assertion that the whole word fits.
	/// </summary>
	private static HandLetters GetStillHandLetters(NewWord word, HandLetters baseHandLetters, Board board)
	{
		HandLetters stillHandLetters = new HandLetters(baseHandLetters);
		SquareMove boardSquare = new SquareMove(word.StartingSquare);
		int wordIndex = 0;
		do
		{
			if (board.IsFree(boardSquare))
			{
				char? letterToSearch = word.JokerIndices.Contains(wordIndex) ? ' ' : word.Word[wordIndex];

				if (stillHandLetters.Contains(letterToSearch))
				{
					stillHandLetters.Remove(letterToSearch);
				}
				else
				{
					return null;
				}
			}

			wordIndex++;
			boardSquare.GoNext();
		} while (boardSquare.IsValid && wordIndex < word.Word.Length);

		AssertTool.AssertIsTrue(wordIndex == word.Word.Length);
		return stillHandLetters;
	}

	/// <summary>
	/// First-round placement weight. It scores the start position (cases 0 to 7; starts past index
	/// 7 get no position term), the number and variety of 1-letter extensions, the chance of
	/// 2-letter and 3-letter front and back extensions, and chains where a short extension grows
	/// into a longer one.
	/// </summary>
	private static int ComputeFirstRoundWeight(NewWord newWord, Dictionary<string, int> front1LengthAllLettersExtensions, Dictionary<string, int> front1LengthStillLettersExtensions, Dictionary<string, int> back1LengthAllLettersExtensions, Dictionary<string, int> back1LengthStillLettersExtensions, IDictionary<string, IEnumerable<string>> front2LengthExtensionsMap, IDictionary<string, IEnumerable<string>> front3LengthExtensionsMap, List<char> lettersPull, HandLetters stillHandLetters, bool isJokerGame, int maxAnalysedExtensionLettersNumber, int odsNum, VocLevel vocLevel)
	{
		string word = newWord.Word;
		int startCoordInRowOrCol = newWord.StartIndexInRowOrCol;
		int endCoordInRowOrCol = newWord.LastIndexInRowOrCol;
		int weight = isJokerGame ? GetJokerWordWeight(newWord, lettersPull) : 0;

		// 2-letter and 3-letter extensions are only looked for when the row leaves room: a start
		// past index 1 or 2 in front, and an end before index 13 or 12 at the back on the
		// 15-square line.
		Dictionary<string, int> front2LengthLettersExtensions =
			startCoordInRowOrCol > 1 && maxAnalysedExtensionLettersNumber > 1
				? GetXLengthExtensions(word, 2, lettersPull, stillHandLetters, true, front2LengthExtensionsMap, odsNum, vocLevel)
				: new Dictionary<string, int>();
		Dictionary<string, int> front3LengthLettersExtensions =
			startCoordInRowOrCol > 2 && maxAnalysedExtensionLettersNumber > 2
				? GetXLengthExtensions(word, 3, lettersPull, stillHandLetters, true, front3LengthExtensionsMap, odsNum, vocLevel)
				: new Dictionary<string, int>();
		Dictionary<string, int> back2LengthLettersExtensions =
			endCoordInRowOrCol < 13
				? GetXLengthExtensions(word, 2, lettersPull, stillHandLetters, false, null, odsNum, vocLevel)
				: new Dictionary<string, int>();
		Dictionary<string, int> back3LengthLettersExtensions =
			endCoordInRowOrCol < 12
				? GetXLengthExtensions(word, 3, lettersPull, stillHandLetters, false, null, odsNum, vocLevel)
				: new Dictionary<string, int>();
		int front1LengthAllLettersExtensionsNumber = GetExtensionsNumber(front1LengthAllLettersExtensions);
		int front1LengthStillLettersExtensionsNumber = GetExtensionsNumber(front1LengthStillLettersExtensions);
		int front1LengthAllLettersExtensionsVariety = GetExtensionsVariety(front1LengthAllLettersExtensions);
		int front1LengthStillLettersExtensionsVariety = GetExtensionsVariety(front1LengthStillLettersExtensions);
		int back1LengthAllLettersExtensionsNumber = GetExtensionsNumber(back1LengthAllLettersExtensions);
		int back1LengthStillLettersExtensionsNumber = GetExtensionsNumber(back1LengthStillLettersExtensions);
		int back1LengthAllLettersExtensionsVariety = GetExtensionsVariety(back1LengthAllLettersExtensions);
		int back1LengthStillLettersExtensionsVariety = GetExtensionsVariety(back1LengthStillLettersExtensions);
		// GetXLengthExtensions stores 1 per distinct extension, so these counts are numbers of
		// distinct extensions, not tile counts.
		int front2LengthLettersExtensionsNumber = front2LengthLettersExtensions.Count;
		int front3LengthLettersExtensionsNumber = front3LengthLettersExtensions.Count;
		int back2LengthLettersExtensionsNumber = back2LengthLettersExtensions.Count;
		int back3LengthLettersExtensionsNumber = back3LengthLettersExtensions.Count;

		switch (startCoordInRowOrCol)
		{
			case 0:
			{
				// S[ABCDE]
				if (front1LengthAllLettersExtensionsNumber > 0)
				{
					weight -= 150;
				}

				break;
			}
			case 1:
			{
				// [ST]E
				if (front1LengthAllLettersExtensionsNumber > 0)
				{
					// Example: 3 tiles across 2 distinct front letters give (70 + 30 * 3 * 2) *
					// 0.5 = 125; with none, the start costs 150 instead.
					weight += (int)((70 + 30 * front1LengthAllLettersExtensionsNumber * front1LengthAllLettersExtensionsVariety) * 0.5);
				}
				else
				{
					weight -= 150;
				}

				break;
			}
			case 2:
			{
				// [CPHQX][BEL][AIOY]
				weight += 90;
				weight += 50 * front2LengthLettersExtensionsNumber;
				if (newWord.Word.Length == 7)
				{
					weight += 50;
				}

				break;
			}
			case 3:
			{
				// [ICVPK][LMRSC][AEOQJRS]
				weight += 90;
				weight += 60 * front3LengthLettersExtensionsNumber;
				if (newWord.Word.Length == 5)
				{
					weight += 50;
				}

				break;
			}
			case 4:
			{
				weight += 70;
				break;
			}
			case 5:
			{
				if (newWord.Word.Length != 3)
				{
					weight += 50;
				}

				switch (newWord.Word.Length)
				{
					case 3:
						if (newWord.Word[0] == 'Q' || newWord.Word[1] == 'W' || newWord.Word[1] == 'X' || newWord.Word[1] == 'Y')
						{
							weight += 100;
						}

						break;
					case 7:
						weight -= 50;
						break;
				}

				break;
			}
			case 6:
			{
				if (newWord.Word.Length != 2 && newWord.Word.Length != 3)
				{
					weight += 30;
				}

				switch (newWord.Word.Length)
				{
					case 2:
						if (Points.GetLetterPoints(newWord.Word[0]) > Points.GetLetterPoints(newWord.Word[1]))
						{
							weight += 50;
						}

						break;
					case 3:
						if (newWord.Word[0] != 'Q' && newWord.Word[1] != 'W' && newWord.Word[1] != 'X' && newWord.Word[1] != 'Y')
						{
							weight += 100;
						}

						break;
					case 7:
						weight -= 150;
						break;
				}

				break;
			}
			case 7:
			{
				// Any word other than a 2-letter one starting at index 7 loses 700.
				if (newWord.Word.Length != 2)
				{
					weight -= 700;
				}

				// TW
				switch (newWord.Word.Length)
				{
					case 2:
						if (Points.GetLetterPoints(newWord.Word[0]) < Points.GetLetterPoints(newWord.Word[1]))
						{
							weight += 50;
						}

						break;
					case 7:
						weight += 15 * back1LengthAllLettersExtensionsNumber;
						break;
				}

				break;
			}
		}

		// Tiles from the hand weigh double those counted from the whole pull, and the pull term is
		// capped at 4 tiles. Example: hand front number 2 with variety 2 gives 40 * 2 * 2 = 160,
		// and pull number 6 with variety 3 gives 20 * 4 * 3 = 240.
		weight += 40 * front1LengthStillLettersExtensionsNumber * front1LengthStillLettersExtensionsVariety + 20 * Math.Min(4, front1LengthAllLettersExtensionsNumber) * front1LengthAllLettersExtensionsVariety;
		weight += 50 * back1LengthStillLettersExtensionsNumber * back1LengthStillLettersExtensionsVariety + 25 * Math.Min(4, back1LengthAllLettersExtensionsNumber) * back1LengthAllLettersExtensionsVariety;
		// +40 when the word can be lengthened both in front and at the back, whatever the length
		// of each extension.
		if ((front1LengthAllLettersExtensionsNumber > 0 || front2LengthLettersExtensionsNumber > 0 || front3LengthLettersExtensionsNumber > 0) && (back1LengthAllLettersExtensionsNumber > 0 || back2LengthLettersExtensionsNumber > 0 || back3LengthLettersExtensionsNumber > 0))
		{
			weight += 40;
		}

		// Rewards extensions of one length that grow into longer ones on the same side: 1 to 2
		// letters and 2 to 3 letters, at the back and in front.
		weight += ComputeSuccessiveExtensionsWeight(false, 1, back1LengthAllLettersExtensions, back2LengthLettersExtensions);
		weight += ComputeSuccessiveExtensionsWeight(false, 2, back2LengthLettersExtensions, back3LengthLettersExtensions);
		weight += ComputeSuccessiveExtensionsWeight(true, 1, front1LengthAllLettersExtensions, front2LengthLettersExtensions);
		weight += ComputeSuccessiveExtensionsWeight(true, 2, front2LengthLettersExtensions, front3LengthLettersExtensions);

		return weight;
	}

	/// <summary>
	/// Sums the stored counts, which are tile counts for 1-letter maps. Example: {"S": 2, "E": 1}
	/// gives number 3, while GetExtensionsVariety gives 2 distinct keys.
	/// </summary>
	private static int GetExtensionsNumber(Dictionary<string, int> lettersExtensions)
	{
		int lettersExtensionsNumber = 0;
		foreach (int lettersExtensionNumber in lettersExtensions.Values)
		{
			lettersExtensionsNumber += lettersExtensionNumber;
		}

		return lettersExtensionsNumber;
	}

	private static int GetExtensionsVariety(Dictionary<string, int> lettersExtensions)
	{
		return lettersExtensions.Keys.Count;
	}

	/// <summary>
	/// Later-round placement weight: the joker cost, front and back extension weights (only the
	/// front one uses the 2-letter and 3-letter caches), and the board-opening weight built from
	/// 1-letter extension counts.
	/// </summary>
	private static int ComputeNotFirstRoundWeight(PlatformDependant platformDependant, Board board, NewWord newWord, Dictionary<string, int> front1LengthAllExtensions, Dictionary<string, int> front1LengthStillExtensions, Dictionary<string, int> back1LengthAllExtensions, Dictionary<string, int> back1LengthStillExtensions, Dictionary<string, IEnumerable<string>> front2LengthExtensions, Dictionary<string, IEnumerable<string>> front3LengthExtensions, List<char> lettersPull, HandLetters stillHandLetters, bool isJokerGame, int maxAnalysedExtensionLettersNumber, int odsNum, VocLevel vocLevel)
	{
		int jokersWeight = isJokerGame ? GetJokerWordWeight(newWord, lettersPull) : 0;
		int frontExtensionWeight = ComputeExtensionsWeight(board, true, front1LengthAllExtensions, front1LengthStillExtensions, front2LengthExtensions, front3LengthExtensions, newWord, lettersPull, stillHandLetters, maxAnalysedExtensionLettersNumber, odsNum, vocLevel);
		int backExtensionWeight = ComputeExtensionsWeight(board, false, back1LengthAllExtensions, back1LengthStillExtensions, null, null, newWord, lettersPull, stillHandLetters, maxAnalysedExtensionLettersNumber, odsNum, vocLevel);
		int boardOpeningPositionWeight = ComputeBoardOpeningPosition(board, lettersPull, stillHandLetters, newWord, GetExtensionsNumber(front1LengthAllExtensions), GetExtensionsVariety(front1LengthAllExtensions), GetExtensionsNumber(back1LengthAllExtensions), GetExtensionsVariety(back1LengthAllExtensions), odsNum);

		return jokersWeight + frontExtensionWeight + backExtensionWeight + boardOpeningPositionWeight;
	}

	/// <summary>
	/// Walks outward from the word one square at a time, up to maxAnalysedExtensionLettersNumber
	/// squares, and scores extensions of that many letters. It stops once the next square along the
	/// line is occupied, because the extension would run into another word, or once a neighbour
	/// across is occupied, because a crossing word would form. Bonus squares met on the way stay in
	/// the set, so a bonus passed at step 1 still counts at steps 2 and 3.
	/// </summary>
	private static int ComputeExtensionsWeight(Board board, bool isFrontExtension, Dictionary<string, int> _1LengthAllLettersExtensions, Dictionary<string, int> _1LengthStillLettersExtensions, Dictionary<string, IEnumerable<string>> _2LengthExtensions, Dictionary<string, IEnumerable<string>> _3LengthExtensions, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int maxAnalysedExtensionLettersNumber, int odsNum, VocLevel vocLevel)
	{
		int extensionsWeight = 0;
		SquareMove boardWordExtensionSquare = isFrontExtension ? newWord.StartingSquare.PreviousSquare : newWord.LastSquare.GoNext();
		ISet<Points.BoardCaseBonus> boardCaseBonuses = new HashSet<Points.BoardCaseBonus>();
		Dictionary<int, Dictionary<string, int>> analysedLetterExtensions = new Dictionary<int, Dictionary<string, int>>();
		for (int lettersNumber = 1; lettersNumber <= maxAnalysedExtensionLettersNumber && boardWordExtensionSquare.IsValid; lettersNumber++)
		{
			TimeUtils.CurrentTickTimeMillis();
			SquareMove boardVerifySquare = isFrontExtension ? boardWordExtensionSquare.PreviousSquare : boardWordExtensionSquare.NextSquare;
			if (boardVerifySquare.IsValid && !board.IsFree(boardVerifySquare))
			{
				break;
			}

			SquareMove boardWordExtensionSquareOrthogonal = boardWordExtensionSquare.OrthogonalSquare;
			SquareMove beforeBoardWordExtensionSquareOrthogonal = boardWordExtensionSquareOrthogonal.PreviousSquare;
			SquareMove afterBoardWordExtensionSquareOrthogonal = boardWordExtensionSquareOrthogonal.NextSquare;
			if ((beforeBoardWordExtensionSquareOrthogonal.IsValid && !board.IsFree(beforeBoardWordExtensionSquareOrthogonal)) || (afterBoardWordExtensionSquareOrthogonal.IsValid && !board.IsFree(afterBoardWordExtensionSquareOrthogonal)))
			{
				break;
			}

			Points.BoardCaseBonus boardCaseBonus = Points.GetBonusAt(boardWordExtensionSquare);
			if (boardCaseBonus != Points.BoardCaseBonus.NONE)
			{
				boardCaseBonuses.Add(boardCaseBonus);
			}

			// Length 1 reuses the precomputed map; longer lengths are looked up with the matching
			// cache, which is null on the back side, where GetXLengthExtensions does not use one.
			Dictionary<string, int> xLengthLettersExtensions = lettersNumber == 1 ? _1LengthAllLettersExtensions : GetXLengthExtensions(newWord.Word, lettersNumber, lettersPull, stillHandLetters, isFrontExtension, (lettersNumber == 2) ? _2LengthExtensions : _3LengthExtensions, odsNum, vocLevel);
			int xLengthWordWeight = GetXLengthWordWeight(isFrontExtension, lettersNumber, boardCaseBonuses, xLengthLettersExtensions);
			// The 1-letter score mixes flat count terms from Get1LengthExtensionsWeight with count
			// times variety times the square's bonus weight, with the pull worth half of the hand.
			if (lettersNumber == 1)
			{
				int _1LengthAllLettersExtensionsNumber = GetExtensionsNumber(_1LengthAllLettersExtensions);
				int _1LengthStillLettersExtensionsNumber = GetExtensionsNumber(_1LengthStillLettersExtensions);
				int _1LengthLettersExtensionsWeight = 0;
				_1LengthLettersExtensionsWeight += Get1LengthExtensionsWeight(_1LengthAllLettersExtensionsNumber, isFrontExtension, 0.5f);
				_1LengthLettersExtensionsWeight += Get1LengthExtensionsWeight(_1LengthStillLettersExtensionsNumber, isFrontExtension, 1f);
				_1LengthLettersExtensionsWeight += (int)(Math.Min(4, GetExtensionsNumber(_1LengthAllLettersExtensions)) * GetExtensionsVariety(_1LengthAllLettersExtensions) * xLengthWordWeight * 0.5f);
				_1LengthLettersExtensionsWeight += (int)(Math.Min(4, GetExtensionsNumber(_1LengthStillLettersExtensions)) * GetExtensionsVariety(_1LengthStillLettersExtensions) * xLengthWordWeight * 1f);
				// When the extension square has no next square across, any crossing word through
				// it must end on that letter, so letters that end words badly scale the weight
				// down.
				float wordLastLetterExtensionsCoef = !afterBoardWordExtensionSquareOrthogonal.IsValid ? GetExtensionWordLastLetterCoef(_1LengthAllLettersExtensions) : 1f;
				extensionsWeight += (int)Math.Round(_1LengthLettersExtensionsWeight * wordLastLetterExtensionsCoef);
			}
			else
			{
				// Only lengths 2 and 3 are stored here, so the chain bonus in this loop links
				// 2-letter to 3-letter extensions.
				analysedLetterExtensions.Add(lettersNumber, xLengthLettersExtensions);
				extensionsWeight += GetExtensionsNumber(xLengthLettersExtensions) * xLengthWordWeight;
				if (analysedLetterExtensions.ContainsKey(lettersNumber - 1))
				{
					extensionsWeight += ComputeSuccessiveExtensionsWeight(isFrontExtension, lettersNumber - 1, analysedLetterExtensions[lettersNumber - 1], xLengthLettersExtensions);
				}
			}

			if (isFrontExtension)
			{
				boardWordExtensionSquare.GoBack();
			}
			else
			{
				boardWordExtensionSquare.GoNext();
			}
		}

		return extensionsWeight;
	}

	/// <summary>
	/// Counts pairs where the longer extension contains the shorter one next to the word: in front,
	/// the longer extension minus its first letter; at the back, its first letters. Each pair adds
	/// the coefficient times both counts. Example, front: "S" with count 2 and "ES" with count 1
	/// match, giving 3 * 2 * 1 = 6.
	/// </summary>
	private static int ComputeSuccessiveExtensionsWeight(bool isFrontExtension, int lettersNumber, Dictionary<string, int> minusOneLettersExtensions, Dictionary<string, int> extensions)
	{
		int successiveExtensionsWeight = 0;
		int successiveExtensionCoef;
		// The coefficient depends on the shorter length: 3 for 1 to 2 letters, 15 for 2 to 3, 5
		// for 3 to 4, and 0 otherwise.
		switch (lettersNumber)
		{
			case 1:
				successiveExtensionCoef = 3;
				break;
			case 2:
				successiveExtensionCoef = 15;
				break;
			case 3:
				successiveExtensionCoef = 5;
				break;
			default:
				successiveExtensionCoef = 0;
				break;
		}

		foreach ((string currentLetters, int currentLettersCount) in minusOneLettersExtensions)
		{
			foreach ((string extensionLetters, int extensionLettersCount) in extensions)
			{
				if (extensionLetters.Substring(isFrontExtension ? 1 : 0, lettersNumber).Equals(currentLetters))
				{
					successiveExtensionsWeight += successiveExtensionCoef * currentLettersCount * extensionLettersCount;
				}
			}
		}

		return successiveExtensionsWeight;
	}

	/// <summary>
	/// Returns 1 unless every 1-letter extension is a bad word ending; then it returns the best of
	/// their coefficients. Example: keys B and C give max(0.25, 0.4) = 0.4, and an empty map gives
	/// 1.
	/// </summary>
	private static float GetExtensionWordLastLetterCoef(Dictionary<string, int> _1LengthLettersExtensions)
	{
		float coef = 1;
		if (_1LengthLettersExtensions.Any())
		{
			if (_1LengthLettersExtensions.Keys.All(letter => BadLettersToEndWord.Contains(letter)))
			{
				float wordEndCoef = 0;
				foreach ((string letter, int _) in _1LengthLettersExtensions)
				{
					wordEndCoef = Math.Max(wordEndCoef, GetExtensionWordLastLetterCoef(letter));
				}

				coef = wordEndCoef;
			}
		}

		return coef;
	}

	/// <summary>
	/// Letters outside the two groups keep coefficient 1.
	/// </summary>
	private static float GetExtensionWordLastLetterCoef(string letter)
	{
		float coef;
		switch (letter)
		{
			// [BGMOPV]
			case "B":
				coef = 0.25f;
				break;
			case "G":
				coef = 0.25f;
				break;
			case "M":
				coef = 0.25f;
				break;
			case "O":
				coef = 0.25f;
				break;
			case "P":
				coef = 0.25f;
				break;
			case "V":
				coef = 0.25f;
				break;

			// [CDHJQUW]
			case "C":
				coef = 0.4f;
				break;
			case "D":
				coef = 0.4f;
				break;
			case "H":
				coef = 0.4f;
				break;
			case "J":
				coef = 0.4f;
				break;
			case "Q":
				coef = 0.4f;
				break;
			case "U":
				coef = 0.4f;
				break;
			case "W":
				coef = 0.4f;
				break;

			default:
				coef = 1;
				break;
		}

		return coef;
	}

	/// <summary>
	/// Scores the number of extension tiles beyond the first, capped at 4, at 100 each, halved at
	/// the back, then scaled by coef. Example: 3 back tiles with coef 0.5 give min(2, 4) * 100 *
	/// 0.5 = 100, then 50; 0 or 1 tile gives 0.
	/// </summary>
	private static int Get1LengthExtensionsWeight(int _1LengthExtensionsNumber, bool isFrontExtension, float coef)
	{
		int _1LengthExtensionsWeight = 0;
		if (_1LengthExtensionsNumber > 0)
		{
			float extensionCoef = isFrontExtension ? 1 : 0.5f;
			_1LengthExtensionsWeight += (int)(Math.Min(_1LengthExtensionsNumber - 1, 4) * 100 * extensionCoef);
		}

		return (int)(_1LengthExtensionsWeight * coef);
	}

	/// <summary>
	/// Sum of five board-position terms; every part reads the board as it is, and several also
	/// place the move on a copy to test what it opens.
	/// </summary>
	private static int ComputeBoardOpeningPosition(Board board, List<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int front1LengthExtensionsNumber, int front1LengthExtensionsVariety, int back1LengthExtensionsNumber, int back1LengthExtensionsVariety, int odsNum)
	{
		int privilegeTopLeftBoardPartWeight = ComputePrivilegeTopLeftBoardPartWeight(newWord);
		int bigBonusOpeningWeight = ComputeBigBonusOpeningWeight(board, lettersPull, stillHandLetters, newWord, odsNum);
		int bonusExtensionOpeningWeight = ComputeBonusExtensionOpeningWeight(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, back1LengthExtensionsNumber, back1LengthExtensionsVariety, odsNum);
		int bonusExtensionClosingWeight = ComputeBonusExtensionClosingWeight(board, newWord, front1LengthExtensionsNumber, back1LengthExtensionsNumber);
		int legendreOpeningWeight = ComputeLegendreOpeningWeight(board, newWord);

		return privilegeTopLeftBoardPartWeight + bigBonusOpeningWeight + bonusExtensionOpeningWeight + bonusExtensionClosingWeight + legendreOpeningWeight;
	}

	/// <summary>
	/// Favours starts near the top-left corner: (0, 0) scores 3 * 28 = 84 and (14, 14) scores 0.
	/// </summary>
	private static int ComputePrivilegeTopLeftBoardPartWeight(NewWord newWord)
	{
		int coordsSum = 28 - (newWord.StartingSquare.LineIndex + newWord.StartingSquare.ColIndex);

		return 3 * coordsSum;
	}

	private static int ComputeBigBonusOpeningWeight(Board board, List<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int odsNum)
	{
		int bonusWeight = 0;
		bonusWeight += ComputeQuadrupleOpenedWeight(board, lettersPull, stillHandLetters, newWord, odsNum);
		bonusWeight += ComputeNonupleOpenedWeight(board, lettersPull, stillHandLetters, newWord, odsNum);

		return bonusWeight;
	}

	private static int ComputeBonusExtensionOpeningWeight(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int front1LengthExtensionsNumber, int front1LengthExtensionsVariety, int back1LengthExtensionsNumber, int back1LengthExtensionsVariety, int odsNum)
	{
		int openingWeight = 0;
		openingWeight += ComputeTripleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, back1LengthExtensionsNumber, back1LengthExtensionsVariety, odsNum);
		openingWeight += ComputeDoubleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, back1LengthExtensionsNumber, back1LengthExtensionsVariety, odsNum);
		openingWeight += ComputeQuadrupleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, back1LengthExtensionsNumber, back1LengthExtensionsVariety, odsNum);

		return openingWeight;
	}

	private static int ComputeBonusExtensionClosingWeight(Board board, NewWord newWord, int front1LengthExtensionsNumber, int back1LengthExtensionsNumber)
	{
		int closingWeight = 0;
		closingWeight += ComputeTripleBonusExtensionClosing(board, newWord, front1LengthExtensionsNumber, back1LengthExtensionsNumber);

		return closingWeight;
	}

	/// <summary>
	/// Scores the front and back sides separately and adds them.
	/// </summary>
	private static int ComputeQuadrupleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int front1LengthExtensionsNumber, int front1LengthExtensionsVariety, int back1LengthExtensionsNumber, int back1LengthExtensionsVariety, int odsNum)
	{
		int quadrupleBonusExtensionOpeningWeight = 0;
		quadrupleBonusExtensionOpeningWeight += ComputeQuadrupleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, true, odsNum);
		quadrupleBonusExtensionOpeningWeight += ComputeQuadrupleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, back1LengthExtensionsNumber, back1LengthExtensionsVariety, false, odsNum);

		return quadrupleBonusExtensionOpeningWeight;
	}

	/// <summary>
	/// Needs a free square just past the word, with a free or off-board square beyond it, at index
	/// 4 or 10 of the line, on a word line between 4 and 10. Each segment from (4,4) or (10,10)
	/// along the crossing direction that stays free after the move is placed on a copy earns 10 +
	/// 10 * min(4, count) * variety when a crossing word fits along it.
	/// </summary>
	private static int ComputeQuadrupleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int _1LengthExtensionsNumber, int _1LengthExtensionsVariety, bool isFrontExtension, int odsNum)
	{
		int quadrupleBonusExtensionOpeningWeight = 0;
		if (_1LengthExtensionsNumber > 0)
		{
			SquareMove boardWordExtensionSquare = isFrontExtension ? newWord.StartingSquare.PreviousSquare : newWord.LastSquare.NextSquare;
			if (boardWordExtensionSquare.IsValid && board.IsFree(boardWordExtensionSquare))
			{
				SquareMove boardVerifySquare = isFrontExtension ? boardWordExtensionSquare.PreviousSquare : boardWordExtensionSquare.NextSquare;
				if (!boardVerifySquare.IsValid || board.IsFree(boardVerifySquare))
				{
					DirectionHelper.Direction direction = newWord.Direction;
					int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
					int boardWordExtensionInRowColIndex = boardWordExtensionSquare.IndexInRowOrCol;
					if ((boardWordExtensionInRowColIndex == 4 || boardWordExtensionInRowColIndex == 10) && wordLineColIndex >= 4 && wordLineColIndex <= 10)
					{
						DirectionHelper.Direction orthogDirection = DirectionHelper.GetOrthogDirection(direction);
						SquareMove leftQuadrupleBonus = null;
						SquareMove leftQuadrupleBonusEnd = null;
						SquareMove rightQuadrupleBonus = null;
						SquareMove rightQuadrupleBonusEnd = null;
						// The left segment at index 4 applies when the extension square is at 4 or
						// the word covers index 4; the right segment uses index 10 the same way.
						if (boardWordExtensionSquare.IndexInRowOrCol == 4 || (newWord.StartIndexInRowOrCol <= 4 && newWord.LastIndexInRowOrCol >= 4))
						{
							leftQuadrupleBonus = new SquareMove(4, 4, orthogDirection);
							leftQuadrupleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, orthogDirection);
						}

						if (boardWordExtensionSquare.IndexInRowOrCol == 10 || (newWord.StartIndexInRowOrCol <= 10 && newWord.LastIndexInRowOrCol >= 10))
						{
							rightQuadrupleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, orthogDirection);
							rightQuadrupleBonusEnd = new SquareMove(10, 10, orthogDirection);
						}

						if (leftQuadrupleBonus != null || rightQuadrupleBonus != null)
						{
							(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);

							for (int i = 1; i <= 2; i++)
							{
								SquareMove quadrupleBonus = i == 1 ? leftQuadrupleBonus : rightQuadrupleBonus;
								SquareMove quadrupleBonusEnd = i == 1 ? leftQuadrupleBonusEnd : rightQuadrupleBonusEnd;
								if (quadrupleBonus != null && quadrupleBonusEnd != null && boardWithWord.IsFree(quadrupleBonus) && boardWithWord.IsFree(quadrupleBonusEnd))
								{
									int quadrupleBonusLineColIndex = orthogDirection == DirectionHelper.Direction.HORIZONTAL ? quadrupleBonus.LineIndex : quadrupleBonus.ColIndex;
									Square extensionSquare = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? wordLineColIndex : quadrupleBonusLineColIndex, direction == DirectionHelper.Direction.HORIZONTAL ? quadrupleBonusLineColIndex : wordLineColIndex);
									// The square where the word's line meets the segment must be
									// free on the original board, so only a square this move fills
									// or leaves open counts.
									if (board.IsFree(extensionSquare))
									{
										if (CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, quadrupleBonus, quadrupleBonusEnd, orthogDirection))
										{
											quadrupleBonusExtensionOpeningWeight += 10 + 10 * Math.Min(4, _1LengthExtensionsNumber) * _1LengthExtensionsVariety;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		return quadrupleBonusExtensionOpeningWeight;
	}

	/// <summary>
	/// Scores the front and back sides separately and adds them.
	/// </summary>
	private static int ComputeTripleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int front1LengthExtensionsNumber, int front1LengthExtensionsVariety, int back1LengthExtensionsNumber, int back1LengthExtensionsVariety, int odsNum)
	{
		int tripleBonusExtensionOpeningWeight = 0;
		tripleBonusExtensionOpeningWeight += ComputeTripleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, true, front1LengthExtensionsNumber, front1LengthExtensionsVariety, odsNum);
		tripleBonusExtensionOpeningWeight += ComputeTripleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, false, back1LengthExtensionsNumber, back1LengthExtensionsVariety, odsNum);

		return tripleBonusExtensionOpeningWeight;
	}

	private static int ComputeTripleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, bool isFrontExtension, int _1LengthExtensionsNumber, int _1LengthExtensionsVariety, int odsNum)
	{
		int tripleBonusExtensionOpeningWeight = 0;

		if ((isFrontExtension && newWord.StartIndexInRowOrCol == 1) || (!isFrontExtension && newWord.LastIndexInRowOrCol == 13))
		{
			if (_1LengthExtensionsNumber > 0)
			{
				SquareMove boardWordExtensionSquare = isFrontExtension ? newWord.StartingSquare.PreviousSquare : newWord.LastSquare.NextSquare;
				if (boardWordExtensionSquare.IsValid && board.IsFree(boardWordExtensionSquare))
				{
					SquareMove boardVerifySquare = isFrontExtension ? boardWordExtensionSquare.PreviousSquare : boardWordExtensionSquare.NextSquare;
					if (!boardVerifySquare.IsValid || board.IsFree(boardVerifySquare))
					{
						DirectionHelper.Direction direction = newWord.Direction;
						DirectionHelper.Direction orthogDirection = DirectionHelper.GetOrthogDirection(direction);
						int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
						SquareMove tripleBonus = null;
						SquareMove tripleBonusEnd = null;
						switch (boardWordExtensionSquare.IndexInRowOrCol)
						{
							case 0: // before first square
							{
								if (wordLineColIndex < 7)
								{
									tripleBonus = new SquareMove(0, 0, orthogDirection); // S[ABCDE]
									tripleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 7, orthogDirection);
								}
								else if (wordLineColIndex > 7)
								{
									tripleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 7, orthogDirection);
									tripleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14, orthogDirection);
								}

								break;
							}
							case 14: // after last square
							{
								if (wordLineColIndex < 7)
								{
									tripleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0, orthogDirection);
									tripleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 7, orthogDirection);
								}
								else if (wordLineColIndex > 7)
								{
									tripleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 7, orthogDirection);
									tripleBonusEnd = new SquareMove(14, 14, orthogDirection);
								}

								break;
							}
						}

						if (tripleBonus != null && tripleBonusEnd != null)
						{
							(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);

							for (int j = 0; j < 2; j++)
							{
								SquareMove squareToAnalyse = j == 0 ? tripleBonus : tripleBonusEnd;
								if (boardWithWord.IsFree(squareToAnalyse))
								{
									// Only segment ends within 6 lines of the word count; nearer
									// ends weigh more, with max(4, 25 - 4 * (distance - 1))
									// dropping to the floor of 4 from distance 7 on.
									int distance = Math.Abs(wordLineColIndex - squareToAnalyse.IndexInRowOrCol);
									if (distance < 7)
									{
										SquareMove oppositeExtensionSquare = new SquareMove(boardWordExtensionSquare, orthogDirection);
										Square extensionFirstSquare = j == 0 ? squareToAnalyse : oppositeExtensionSquare;
										Square extensionLastSquare = j == 0 ? oppositeExtensionSquare : squareToAnalyse;
										// The crossing word runs from the free segment end to the
										// extension square, ordered so the start comes first along
										// the crossing direction. Example: distance 3, with 2
										// tiles over 2 letters, adds 30 + 17 * 2 * 2 = 98.
										if (CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, extensionFirstSquare, extensionLastSquare, orthogDirection))
										{
											int lettersExtensionsCoef = Math.Max(4, 25 - 4 * (distance - 1));
											tripleBonusExtensionOpeningWeight += 30 + lettersExtensionsCoef * Math.Min(4, _1LengthExtensionsNumber) * _1LengthExtensionsVariety;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		return tripleBonusExtensionOpeningWeight;
	}

	/// <summary>
	/// Costs 150 for each side where the word stops one square short of the edge, the edge square
	/// is free, and no 1-letter extension can fill it.
	/// </summary>
	private static int ComputeTripleBonusExtensionClosing(Board board, NewWord newWord, int front1LengthExtensionsNumber, int back1LengthExtensionsNumber)
	{
		int tripleBonusExtensionClosingWeight = 0;

		if (front1LengthExtensionsNumber == 0 && newWord.StartIndexInRowOrCol == 1 && board.IsFree(newWord.StartingSquare.PreviousSquare))
		{
			tripleBonusExtensionClosingWeight += -150;
		}

		if (back1LengthExtensionsNumber == 0 && newWord.LastIndexInRowOrCol == 13 && board.IsFree(newWord.LastSquare.NextSquare))
		{
			tripleBonusExtensionClosingWeight += -150;
		}

		return tripleBonusExtensionClosingWeight;
	}

	/// <summary>
	/// Scores the front and back sides separately and adds them.
	/// </summary>
	private static int ComputeDoubleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int front1LengthExtensionsNumber, int front1LengthExtensionsVariety, int back1LengthExtensionsNumber, int back1LengthExtensionsVariety, int odsNum)
	{
		int doubleBonusExtensionOpeningWeight = 0;
		doubleBonusExtensionOpeningWeight += ComputeDoubleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, front1LengthExtensionsNumber, front1LengthExtensionsVariety, true, odsNum);
		doubleBonusExtensionOpeningWeight += ComputeDoubleBonusExtensionOpening(board, newWord, lettersPull, stillHandLetters, back1LengthExtensionsNumber, back1LengthExtensionsVariety, false, odsNum);

		return doubleBonusExtensionOpeningWeight;
	}

	/// <summary>
	/// The extension square's index 1 to 4 or 10 to 13 picks a segment running across the board
	/// between the symmetric squares k and 14 - k; other indices open nothing. Scoring follows the
	/// edge form with base 25 and coefficient max(4, 20 - 4 * (distance - 1)).
	/// </summary>
	private static int ComputeDoubleBonusExtensionOpening(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int _1LengthExtensionsNumber, int _1LengthExtensionsVariety, bool isFrontExtension, int odsNum)
	{
		int doubleBonusExtensionOpeningWeight = 0;

		if (_1LengthExtensionsNumber > 0)
		{
			SquareMove boardWordExtensionSquare = isFrontExtension ? newWord.StartingSquare.PreviousSquare : newWord.LastSquare.NextSquare;
			if (boardWordExtensionSquare.IsValid && board.IsFree(boardWordExtensionSquare))
			{
				SquareMove boardVerifySquare = isFrontExtension ? boardWordExtensionSquare.PreviousSquare : boardWordExtensionSquare.NextSquare;
				if (!boardVerifySquare.IsValid || board.IsFree(boardVerifySquare))
				{
					DirectionHelper.Direction direction = newWord.Direction;
					DirectionHelper.Direction orthogDirection = DirectionHelper.GetOrthogDirection(direction);
					int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
					SquareMove doubleBonus = null;
					SquareMove doubleBonusEnd = null;
					switch (boardWordExtensionSquare.IndexInRowOrCol)
					{
						case 1: // before first square
						{
							// C[ABCDEF] or S [ABCD] F
							doubleBonus = new SquareMove(1, 1, orthogDirection);
							doubleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 1, direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 13, orthogDirection);
							break;
						}
						case 2: // 2nd square
						{
							// CD[ABCFG] or BD[ABCFG] or S [ABCD] [EF] or E [ABCD] [FG]
							doubleBonus = new SquareMove(2, 2, orthogDirection);
							doubleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 12 : 2, direction == DirectionHelper.Direction.HORIZONTAL ? 2 : 12, orthogDirection);
							break;
						}
						case 3: // 3rd square
						{
							// CDC [ABCHI] or S[ABCD] [EFG] or EFG [ABCDH]
							doubleBonus = new SquareMove(3, 3, orthogDirection);
							doubleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 3, direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 11, orthogDirection);
							break;
						}
						case 4: // 4th square
						{
							// B[ACDGH][AE] or SC [ABEFG] or EFGB [ABCD] or S [ABCD] [EF] B or E [ABCD] [FG]
							doubleBonus = new SquareMove(4, 4, orthogDirection);
							doubleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, orthogDirection);
							break;
						}
						case 10: // 4 before last square
						{
							// B[ACDGH][LO] or EFGC [ABND] or CDNB [EFJK] or S[ABCENJKL] B or C [RJKLM] B
							doubleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, orthogDirection);
							doubleBonusEnd = new SquareMove(10, 10, orthogDirection);
							break;
						}
						case 11: // 3 before last square
						{
							// CDC [EFJKL] or S[ABCENJKL] or EFG [ABCHIJ]
							doubleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 11, direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 3, orthogDirection);
							doubleBonusEnd = new SquareMove(11, 11, orthogDirection);
							break;
						}
						case 12: // 2 before last square
						{
							// CD[IJKLM] or C [RJKLM]
							doubleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 2 : 12, direction == DirectionHelper.Direction.HORIZONTAL ? 12 : 2, orthogDirection);
							doubleBonusEnd = new SquareMove(12, 12, orthogDirection);
							break;
						}
						case 13: // last square
						{
							// [HIMNO]M or [JQRKLM]N or [KLMNOP]O
							doubleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 13, direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 1, orthogDirection);
							doubleBonusEnd = new SquareMove(13, 13, orthogDirection);
							break;
						}
					}

					if (doubleBonus != null && doubleBonusEnd != null)
					{
						(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);

						for (int j = 0; j < 2; j++)
						{
							SquareMove squareToAnalyse = j == 0 ? doubleBonus : doubleBonusEnd;
							if (boardWithWord.IsFree(squareToAnalyse))
							{
								int distance = Math.Abs(wordLineColIndex - squareToAnalyse.IndexInRowOrCol);
								if (distance < 7)
								{
									SquareMove oppositeExtensionSquare = new SquareMove(boardWordExtensionSquare, orthogDirection);
									Square extensionFirstSquare = j == 0 ? squareToAnalyse : oppositeExtensionSquare;
									Square extensionLastSquare = j == 0 ? oppositeExtensionSquare : squareToAnalyse;
									if (CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, extensionFirstSquare, extensionLastSquare, orthogDirection))
									{
										int lettersExtensionsCoef = Math.Max(4, 20 - 4 * (distance - 1));
										doubleBonusExtensionOpeningWeight += 25 + lettersExtensionsCoef * Math.Min(4, _1LengthExtensionsNumber) * _1LengthExtensionsVariety;
									}
								}
							}
						}
					}
				}
			}
		}

		return doubleBonusExtensionOpeningWeight;
	}

	/// <summary>
	/// Pays 70 for each segment that GetQuadrupleOpenedNumber finds opened, so 0, 70 or 140.
	/// </summary>
	private static int ComputeQuadrupleOpenedWeight(Board board, List<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int odsNum)
	{
		int lineColIndex = newWord.Direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
		int quadrupleOpenedNumber = GetQuadrupleOpenedNumber(board, lettersPull, stillHandLetters, newWord, lineColIndex, odsNum);

		return quadrupleOpenedNumber * 70;
	}

	/// <summary>
	/// For a word on a line strictly between 4 and 10 that covers index 4 or 10, counts the
	/// segments at index 4 and 10 across the board that a crossing word could use after the move.
	/// The move must itself place the tile where the segment meets its line, checked as a free
	/// square on the original board.
	/// </summary>
	private static int GetQuadrupleOpenedNumber(Board board, List<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int lineColIndex, int odsNum)
	{
		int count = 0;
		DirectionHelper.Direction direction = newWord.Direction;
		DirectionHelper.Direction orthogDirection = DirectionHelper.GetOrthogDirection(direction);

		// G[BCDFJ]X[FHLNR]
		if (lineColIndex > 4 && lineColIndex < 10)
		{
			SquareMove leftQuadrupleBonus = null;
			SquareMove leftQuadrupleBonusEnd = null;
			SquareMove rightQuadrupleBonus = null;
			SquareMove rightQuadrupleBonusEnd = null;
			if (newWord.StartIndexInRowOrCol <= 4 && newWord.LastIndexInRowOrCol >= 4)
			{
				leftQuadrupleBonus = new SquareMove(4, 4, orthogDirection);
				leftQuadrupleBonusEnd = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, orthogDirection);
			}

			if (newWord.StartIndexInRowOrCol <= 10 && newWord.LastIndexInRowOrCol >= 10)
			{
				rightQuadrupleBonus = new SquareMove(direction == DirectionHelper.Direction.HORIZONTAL ? 4 : 10, direction == DirectionHelper.Direction.HORIZONTAL ? 10 : 4, orthogDirection);
				rightQuadrupleBonusEnd = new SquareMove(10, 10, orthogDirection);
			}

			if (leftQuadrupleBonus != null || rightQuadrupleBonus != null)
			{
				(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);

				for (int i = 1; i <= 2; i++)
				{
					SquareMove quadrupleBonus = i == 1 ? leftQuadrupleBonus : rightQuadrupleBonus;
					SquareMove quadrupleBonusEnd = i == 1 ? leftQuadrupleBonusEnd : rightQuadrupleBonusEnd;
					if (quadrupleBonus != null && quadrupleBonusEnd != null && boardWithWord.IsFree(quadrupleBonus) && boardWithWord.IsFree(quadrupleBonusEnd))
					{
						int quadrupleBonusLineColIndex = orthogDirection == DirectionHelper.Direction.HORIZONTAL ? quadrupleBonus.LineIndex : quadrupleBonus.ColIndex;
						Square squareWithLetter = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? lineColIndex : quadrupleBonusLineColIndex, direction == DirectionHelper.Direction.HORIZONTAL ? quadrupleBonusLineColIndex : lineColIndex);
						if (board.IsFree(squareWithLetter))
						{
							if (CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, quadrupleBonus, quadrupleBonusEnd, orthogDirection))
							{
								count++;
							}
						}
					}
				}
			}
		}

		return count;
	}

	private static int ComputeNonupleOpenedWeight(Board board, List<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int odsNum)
	{
		bool hasNonupleOpened = false;
		DirectionHelper.Direction direction = newWord.Direction;
		int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
		DirectionHelper.Direction orthogDirection = DirectionHelper.GetOrthogDirection(direction);

		Square affectedCenter = null;
		Square nonupleCornerToAnalyse = null;
		// non S [ABCD] or last square [XYZW] O
		if (newWord.StartIndexInRowOrCol == 0 && board.IsFree(newWord.StartingSquare))
		{
			affectedCenter = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 7);
			if (wordLineColIndex is > 0 and < 7)
			{
				nonupleCornerToAnalyse = new Square(0, 0);
			}
			else if (wordLineColIndex is > 7 and < 14)
			{
				nonupleCornerToAnalyse = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14);
			}
		}
		// C [RJKLM] last square
		else if (newWord.LastIndexInRowOrCol == 14 && board.IsFree(newWord.LastSquare))
		{
			affectedCenter = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 7);
			if (wordLineColIndex is > 0 and < 7)
			{
				nonupleCornerToAnalyse = new Square(direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0);
			}
			else if (wordLineColIndex is > 7 and < 14)
			{
				nonupleCornerToAnalyse = new Square(14, 14);
			}
		}

		if (affectedCenter != null && nonupleCornerToAnalyse != null)
		{
			// Orders the two ends so that the word is tested from its first square along the
			// crossing direction.
			Square squareWithLetter = Square.GetWordStartSquare(affectedCenter, nonupleCornerToAnalyse);
			Square squareWithBonus = squareWithLetter.Equals(affectedCenter) ? nonupleCornerToAnalyse : affectedCenter;
			if (board.IsFree(squareWithLetter) && board.IsFree(squareWithBonus))
			{
				(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);
				hasNonupleOpened = CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, squareWithLetter, squareWithBonus, orthogDirection);
			}
		}

		return hasNonupleOpened ? 200 : 0;
	}

	/// <summary>
	/// Rejects the span when the square before its start or after its end is occupied, since the
	/// word would then be longer. For each free anchor square in the span with a non-null
	/// cross-check set, an empty set fails, and each letter of the set must be in the pull or the
	/// hand unless a joker is available in either. Squares passed in excludedSquares are skipped.
	/// </summary>
	private static bool CanWordBePut(Board board, ICollection<char> lettersPull, HandLetters stillHandLetters, Square startSquare, Square endSquare, DirectionHelper.Direction direction, params Square[] excludedSquares)
	{
		SquareMove analysedWordSquare = new SquareMove(startSquare, direction);
		SquareMove analysedWordBeforeSquare = new SquareMove(startSquare, direction).PreviousSquare;
		SquareMove analysedWordAfterSquare = new SquareMove(endSquare, direction).NextSquare;
		if ((analysedWordBeforeSquare.IsValid && !board.IsFree(analysedWordBeforeSquare)) || (analysedWordAfterSquare.IsValid && !board.IsFree(analysedWordAfterSquare)))
		{
			return false;
		}

		do
		{
			if (!excludedSquares.Contains(new Square(analysedWordSquare)) && board.IsFree(analysedWordSquare))
			{
				if (board.CrossChecks.IsAnchor(analysedWordSquare.LineIndex, analysedWordSquare.ColIndex, direction))
				{
					Dictionary<char, int> crossCheckLetters = board.CrossChecks.GetCrossCheckAt(analysedWordSquare.LineIndex, analysedWordSquare.ColIndex, direction);
					if (crossCheckLetters != null)
					{
						if (crossCheckLetters.Count == 0)
						{
							return false;
						}

						foreach ((char letter, _) in crossCheckLetters)
						{
							if (!lettersPull.Contains(letter) && !lettersPull.Contains(' ') && !stillHandLetters.Contains(letter) && !stillHandLetters.ContainsJoker())
							{
								return false;
							}
						}
					}
				}
			}

			analysedWordSquare.GoNext();
		} while (analysedWordSquare.IsValid && !analysedWordSquare.IsAfter(endSquare));

		return true;
	}

	/// <summary>
	/// Like ToString but limited to the first number moves.
	/// </summary>
	public string ToDebugStringUntil(int number)
	{
		string result = "";

		for (int i = 0; i < Count && i < number; i++)
		{
			NewWord newWord = Get(i);
			if (newWord != null)
			{
				result += newWord.ToDebugString() + "\n";
			}
		}

		return result;
	}

	/// <summary>
	/// Adds the two scores below; each depends only on the board and the move.
	/// </summary>
	private static int ComputeLegendreOpeningWeight(Board board, NewWord newWord)
	{
		int legendreOpeningWeight = 0;
		legendreOpeningWeight += ComputeTldwLegendreOpeningWeight(board, newWord);
		legendreOpeningWeight += ComputeDltwLegendreOpeningWeight(board, newWord);

		return legendreOpeningWeight;
	}

	private static int ComputeTldwLegendreOpeningWeight(Board board, NewWord newWord)
	{
		LegendreOpenedType closedAtoO = LegendreOpenedType.NONE;
		DirectionHelper.Direction direction = newWord.Direction;
		int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
		// [ABC] or [BCD] or [ZYX] or [YXW]
		switch (wordLineColIndex)
		{
			case 1:
			case 5:
			case 9:
			case 13:
			{
				// TLDW 2, 6, 10, 14 => not applicable
				break;
			}
			default:
			{
				// TLDW closed [AB] EF [AB] or MN [YZ] or [YZ] OP
				bool hasToTheHardLegendreOpened = false;
				bool hasToTheNonHardLegendreOpened = false;
				if (newWord.StartIndexInRowOrCol <= 1 && newWord.LastIndexInRowOrCol >= 1)
				{
					int firstBonusWordLineIndex = direction == DirectionHelper.Direction.HORIZONTAL ? wordLineColIndex : 1;
					int firstBonusWordColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? 1 : wordLineColIndex;
					if (board.IsFree(firstBonusWordLineIndex, firstBonusWordColIndex))
					{
						hasToTheHardLegendreOpened = board.IsFree(1, 1) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 5 : 1, direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 5);
						hasToTheNonHardLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 1, direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 13) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 9 : 1, direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 9);
					}
				}
				else if (newWord.StartIndexInRowOrCol <= 13 && newWord.LastIndexInRowOrCol >= 13)
				{
					int firstBonusWordLineIndex = direction == DirectionHelper.Direction.HORIZONTAL ? wordLineColIndex : 13;
					int firstBonusWordColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? 13 : wordLineColIndex;
					if (board.IsFree(firstBonusWordLineIndex, firstBonusWordColIndex))
					{
						hasToTheHardLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 1 : 13, direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 1) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 5 : 13, direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 5);
						hasToTheNonHardLegendreOpened = board.IsFree(13, 13) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 9 : 13, direction == DirectionHelper.Direction.HORIZONTAL ? 13 : 9);
					}
				}

				if (hasToTheHardLegendreOpened || hasToTheNonHardLegendreOpened)
				{
					if (wordLineColIndex < 7) // [ABC]
					{
						if (hasToTheHardLegendreOpened)
						{
							closedAtoO = wordLineColIndex == 0 || wordLineColIndex == 6 ? LegendreOpenedType.HARD : LegendreOpenedType.EASY;
						}
					}
					else if (wordLineColIndex > 7) // [ZYX]
					{
						if (hasToTheNonHardLegendreOpened)
						{
							closedAtoO = wordLineColIndex == 8 || wordLineColIndex == 14 ? LegendreOpenedType.HARD : LegendreOpenedType.EASY;
						}
					}
					else if (hasToTheHardLegendreOpened && hasToTheNonHardLegendreOpened) // [BCD]
					{
						closedAtoO = LegendreOpenedType.DOUBLE_VERY_HARD;
					}
				}

				break;
			}
		}

		int tldwLegendreOpeningWeight;
		switch (closedAtoO)
		{
			case LegendreOpenedType.NONE:
				tldwLegendreOpeningWeight = 0;
				break;
			case LegendreOpenedType.HARD:
				tldwLegendreOpeningWeight = 15;
				break;
			case LegendreOpenedType.DOUBLE_VERY_HARD:
				tldwLegendreOpeningWeight = 10;
				break;
			case LegendreOpenedType.EASY:
				tldwLegendreOpeningWeight = 30;
				break;
			default:
				AssertTool.ShouldNotBeCalled();
				tldwLegendreOpeningWeight = 0;
				break;
		}

		return tldwLegendreOpeningWeight;
	}

	/// <summary>
	/// Classifies what a move leaves open in ComputeTldwLegendreOpeningWeight and
	/// ComputeDltwLegendreOpeningWeight; each method maps the class to its own weight.
	/// </summary>
	private enum LegendreOpenedType
	{
		NONE,
		HARD,
		DOUBLE_VERY_HARD,
		EASY
	}

	private static int ComputeDltwLegendreOpeningWeight(Board board, NewWord newWord)
	{
		LegendreOpenedType closedEtoI = LegendreOpenedType.NONE;
		DirectionHelper.Direction direction = newWord.Direction;
		int wordLineColIndex = direction == DirectionHelper.Direction.HORIZONTAL ? newWord.StartingSquare.LineIndex : newWord.StartingSquare.ColIndex;
		if ((newWord.StartIndexInRowOrCol == 0 && board.IsFree(newWord.StartingSquare)) || (newWord.LastIndexInRowOrCol == 14 && board.IsFree(newWord.LastSquare)))
		{
			switch (wordLineColIndex)
			{
				case 3:
				case 11:
				{
					// DLTW 4, 12 => not applicable
					break;
				}
				default:
				{
					// DLTW closed [AB]CD or EF[GH] or [GH]IJ or KL[MN]
					bool hasToThe1StLegendreOpened = false;
					bool hasToThe2NdLegendreOpened = false;
					bool hasToThe3RdLegendreOpened = false;
					bool hasToThe4ThLegendreOpened = false;
					if (newWord.StartIndexInRowOrCol == 0)
					{
						hasToThe1StLegendreOpened = board.IsFree(0, 0) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 3);
						hasToThe2NdLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 3) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 7);
						hasToThe3RdLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 7) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 11);
						hasToThe4ThLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 11) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0, direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14);
					}
					else if (newWord.LastIndexInRowOrCol == 14)
					{
						hasToThe1StLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 0 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 0) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 3);
						hasToThe2NdLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 3 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 3) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 7);
						hasToThe3RdLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 7 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 7) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 11);
						// Both index expressions give 14, so the fourth pair on the far edge ends
						// at (14, 14).
						hasToThe4ThLegendreOpened = board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 11 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 11) && board.IsFree(direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 14, direction == DirectionHelper.Direction.HORIZONTAL ? 14 : 14);
					}

					if (hasToThe1StLegendreOpened || hasToThe2NdLegendreOpened || hasToThe3RdLegendreOpened || hasToThe4ThLegendreOpened)
					{
						if (wordLineColIndex < 7) // [ABC]
						{
							if (wordLineColIndex == 0)
							{
								if (hasToThe2NdLegendreOpened)
								{
									closedEtoI = LegendreOpenedType.HARD;
								}
							}
							else if (hasToThe1StLegendreOpened || hasToThe2NdLegendreOpened)
							{
								closedEtoI = LegendreOpenedType.EASY;
							}
						}
						else if (wordLineColIndex > 7) // [XYZ]
						{
							if (wordLineColIndex == 14)
							{
								if (hasToThe3RdLegendreOpened)
								{
									closedEtoI = LegendreOpenedType.HARD;
								}
							}
							else if (hasToThe3RdLegendreOpened || hasToThe4ThLegendreOpened)
							{
								closedEtoI = LegendreOpenedType.EASY;
							}
						}
						else if (hasToThe1StLegendreOpened && hasToThe4ThLegendreOpened) // [BCD]
						{
							closedEtoI = LegendreOpenedType.DOUBLE_VERY_HARD;
						}
					}

					break;
				}
			}
		}

		int dltwLegendreOpeningWeight;
		switch (closedEtoI)
		{
			case LegendreOpenedType.NONE:
				dltwLegendreOpeningWeight = 0;
				break;
			case LegendreOpenedType.HARD:
				dltwLegendreOpeningWeight = 10;
				break;
			case LegendreOpenedType.DOUBLE_VERY_HARD:
				dltwLegendreOpeningWeight = 10;
				break;
			case LegendreOpenedType.EASY:
				dltwLegendreOpeningWeight = 30;
				break;
			default:
				AssertTool.ShouldNotBeCalled();
				dltwLegendreOpeningWeight = 0;
				break;
		}

		return dltwLegendreOpeningWeight;
	}

	/// <summary>
	/// For each new tile, scores the 1-letter extensions available to the crossing line through it
	/// on both sides: per tile round(number * 0.5) + 2 * variety, then the total is multiplied by
	/// 0.8. Math.Round rounds halves to even, so number 5 with variety 3 gives 2 + 6 = 8.
	/// </summary>
	private static int ComputeLettersAround(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int computedLettersAroundWeight = 0;
		SquareMove newWordSquare = new SquareMove(newWord.StartingSquare);
		string newWordWord = newWord.Word;
		for (int i = 0; i < newWordWord.Length; i++)
		{
			char newWordLetter = newWordWord[i];
			SquareMove newWordSquareOrthogonal = newWordSquare.OrthogonalSquare;
			// Only squares the move fills count; squares already holding a tile add nothing.
			if (board.IsFree(newWordSquareOrthogonal))
			{
				Dictionary<string, int> frontLettersExtensionsAnalysis = AnalyseFrontOrthogonalWord(newWordLetter, newWordSquareOrthogonal, board, lettersPull, stillHandLetters, odsNum, vocLevel);
				Dictionary<string, int> backLettersExtensionsAnalysis = AnalyseBackOrthogonalWord(newWordLetter, newWordSquareOrthogonal, board, lettersPull, stillHandLetters, odsNum, vocLevel);
				int lettersExtensionsNumber = GetExtensionsNumber(frontLettersExtensionsAnalysis) + GetExtensionsNumber(backLettersExtensionsAnalysis);
				int lettersExtensionsVariety = GetExtensionsVariety(frontLettersExtensionsAnalysis) + GetExtensionsVariety(backLettersExtensionsAnalysis);
				computedLettersAroundWeight += (int)(Math.Round(lettersExtensionsNumber * 0.5) + lettersExtensionsVariety * 2);
			}

			newWordSquare.GoNext();
		}

		return (int)Math.Round(computedLettersAroundWeight * 0.8f);
	}

	/// <summary>
	/// Walks back from the new tile past the tiles before it. If that reaches the edge there is no
	/// room in front, so the result is empty. If one free square separates it from another word
	/// further back, that gap is marked and the walk continues to that word's start, so the letters
	/// found must join both words.
	/// </summary>
	private static Dictionary<string, int> AnalyseFrontOrthogonalWord(char newWordLetter, SquareMove wordSquare, Board board, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		SquareMove frontVerifySquare = new SquareMove(wordSquare);
		do
		{
			frontVerifySquare.GoBack();
		} while (frontVerifySquare.IsValid && !board.IsFree(frontVerifySquare));

		SquareMove secondFrontWordSquare = null;
		if (!frontVerifySquare.IsValid)
		{
			return new Dictionary<string, int>();
		}

		frontVerifySquare.GoBack();
		if (frontVerifySquare.IsValid && !board.IsFree(frontVerifySquare))
		{
			secondFrontWordSquare = frontVerifySquare.NextSquare;
			do
			{
				frontVerifySquare.GoBack();
				if (!frontVerifySquare.IsValid)
				{
					break;
				}
			} while (!board.IsFree(frontVerifySquare));
		}
		else
		{
			// No second word behind the gap, so the square is restored; the GoNext after it moves
			// to the crossing word's first square.
			frontVerifySquare.GoNext();
		}

		frontVerifySquare.GoNext();
		Dictionary<string, int> lettersExtensions = AnalyzePrefixSuffixOrthogonalWord(frontVerifySquare, wordSquare, secondFrontWordSquare, true, newWordLetter, board, lettersPull, stillHandLetters, odsNum, vocLevel);

		return lettersExtensions;
	}

	/// <summary>
	/// Finds the crossing word's first square, then moves on past the new tile and the tiles after
	/// it to the first free square. If the edge comes first there is no room at the back, so the
	/// result is empty. If another word starts one square beyond, that gap is passed on so the
	/// letters found must join both words.
	/// </summary>
	private static Dictionary<string, int> AnalyseBackOrthogonalWord(char newWordLetter, SquareMove wordSquare, Board board, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		SquareMove backVerifyStartSquare = new SquareMove(wordSquare); // before word
		do
		{
			backVerifyStartSquare.GoBack();
		} while (backVerifyStartSquare.IsValid && !board.IsFree(backVerifyStartSquare));

		SquareMove backWordStartSquare = backVerifyStartSquare.NextSquare; // first square after word

		SquareMove verifyBackWordEndSquare;

		SquareMove backWordEndSquare = null;
		do
		{
			backVerifyStartSquare.GoNext();
		} while (!board.IsFree(backVerifyStartSquare)); // first square of the word

		do
		{
			backVerifyStartSquare.GoNext(); // square after the word
		} while (backVerifyStartSquare.IsValid && !board.IsFree(backVerifyStartSquare));

		verifyBackWordEndSquare = backVerifyStartSquare;
		if (verifyBackWordEndSquare.IsValid)
		{
			verifyBackWordEndSquare.GoNext();
			if (verifyBackWordEndSquare.IsValid && !board.IsFree(verifyBackWordEndSquare))
			{
				backWordEndSquare = verifyBackWordEndSquare.PreviousSquare;
			}
		}
		else
		{
			return new Dictionary<string, int>();
		}

		return AnalyzePrefixSuffixOrthogonalWord(backWordStartSquare, wordSquare, backWordEndSquare, false, newWordLetter, board, lettersPull, stillHandLetters, odsNum, vocLevel);
	}

	/// <summary>
	/// Reads the crossing line from its start, substituting the new tile's letter at the
	/// intersection. Letters before the separation square go to the prefix and letters after it to
	/// the suffix, and the separation square itself adds nothing. With no separation square, a
	/// front word puts everything in the suffix and a back word puts everything in the prefix, so
	/// the gap lies before or after the word.
	/// </summary>
	private static Dictionary<string, int> AnalyzePrefixSuffixOrthogonalWord(SquareMove orthogonalWordStartSquare, SquareMove wordIntersectionSquare, SquareMove prefixSuffixSeparationSquare, bool isFrontWord, char newWordLetter, Board board, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		string prefix = "";
		string suffix = "";
		bool suffixPart = isFrontWord && prefixSuffixSeparationSquare == null;
		do
		{
			if (orthogonalWordStartSquare.Equals(prefixSuffixSeparationSquare))
			{
				suffixPart = true;
			}
			else if (orthogonalWordStartSquare.Equals(wordIntersectionSquare))
			{
				if (suffixPart)
				{
					suffix += newWordLetter;
				}
				else
				{
					prefix += newWordLetter;
				}
			}
			else
			{
				BoardLetter boardLetter = board.GetBoardLetter(orthogonalWordStartSquare);
				AssertTool.AssertIsTrue(!boardLetter.IsEmpty);
				if (suffixPart)
				{
					suffix += boardLetter.Letter;
				}
				else
				{
					prefix += boardLetter.Letter;
				}
			}

			orthogonalWordStartSquare.GoNext();
		} while (orthogonalWordStartSquare.IsValid && (orthogonalWordStartSquare.Equals(wordIntersectionSquare) || orthogonalWordStartSquare.Equals(prefixSuffixSeparationSquare) || !(board.GetBoardLetter(orthogonalWordStartSquare).IsEmpty)));

		// Uses the whole pull but no jokers.
		return Get1LengthExtensions(prefix, suffix, lettersPull, stillHandLetters, false, true, odsNum, vocLevel);
	}

	/// <summary>
	/// Weighs new seven-free-square places, with crossing ones 3 times, word-end ones 2 times and
	/// parallel ones once, minus the places the move removes, then scales the sum by a factor that
	/// grows with the number of moves played. Example: 7 moves played gives 7 / 14 * 2 + 1 = 2
	/// before MathTool.MinMax applies its bounds of 1 and 3.
	/// </summary>
	private static int ComputeNewPlacesForScrabbleWeight(Board board, NewWord newWord, bool canScrabbleBefore, bool canScrabbleAfter, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int orthogonalPlacesToScrabble = GetNewOrthogonalPlacesToScrabble(board, newWord, lettersPull, stillHandLetters, odsNum, vocLevel);
		int wordEndPlacesToScrabble = GetNewWordEndPlacesToScrabble(board, newWord, canScrabbleBefore, canScrabbleAfter, lettersPull, stillHandLetters, odsNum, vocLevel);
		int parallelPlacesToScrabble = GetNewParallelPlacesToScrabble(board, newWord, lettersPull, stillHandLetters, odsNum, vocLevel);
		Dictionary<char, int> removedPlacesLettersOnBoard = new Dictionary<char, int>();
		int overallRemovedPlacesToScrabble = GetRemovedOverallPlacesToScrabble(board, lettersPull, stillHandLetters, newWord, odsNum, removedPlacesLettersOnBoard);
		int removedPlacesLettersOnBoardCount = removedPlacesLettersOnBoard.Keys.Count;
		int removedPlacesLettersOnBoardWeight = removedPlacesLettersOnBoard.Sum(kvp => kvp.Value);
		// Removed places without a board letter count 1 each, and those with board letters count
		// their total times the number of distinct letters, halved. Example: 5 removed, 3 of them
		// on 2 distinct letters, gives (5 - 3) + 3 * 2 / 2 = 5.
		float reducedRemovedPlaceLetters = Math.Max(0, overallRemovedPlacesToScrabble - removedPlacesLettersOnBoardWeight) + removedPlacesLettersOnBoardWeight * removedPlacesLettersOnBoardCount /2f;
		int movesNumberCoef = board.MovesNumber + 1;
		return (int)Math.Round(MathTool.MinMax(1, (movesNumberCoef - 1) / 14d * 2 + 1, 3) * (orthogonalPlacesToScrabble * 3 + wordEndPlacesToScrabble * 2 + parallelPlacesToScrabble - reducedRemovedPlaceLetters));
	}

	/// <summary>
	/// Lists the places open before the move, places the move on a copy, and counts each place that
	/// no longer qualifies there or no longer fits a word. It tallies removed places that contain a
	/// board letter into removedPlacesLettersOnBoard by letter.
	/// </summary>
	private static int GetRemovedOverallPlacesToScrabble(Board board, ICollection<char> lettersPull, HandLetters stillHandLetters, NewWord newWord, int odsNum, Dictionary<char, int> removedPlacesLettersOnBoard)
	{
		Dictionary<SquareMove, char?> placesToScrabble = GetPlacesToScrabble(board, lettersPull, stillHandLetters, newWord);
		(Board boardWithWord, HandLetters remainingHandLetters) = AddWordOnBoard(board, stillHandLetters, newWord, odsNum);
		int removedPlacesToScrabble = 0;
		foreach ((SquareMove firstSquare, char? firstSquareLetter) in placesToScrabble)
		{
			bool isScrabbleSquareRemoved = false;
			Tuple<SquareMove, char?> validCanScrabble = CanScrabble(boardWithWord, firstSquare);
			if (validCanScrabble != null)
			{
				(SquareMove lastSquare, _) = validCanScrabble;

				if (!CanWordBePut(boardWithWord, lettersPull, remainingHandLetters, firstSquare, lastSquare, firstSquare.Direction))
				{
					isScrabbleSquareRemoved = true;
				}
			}
			else
			{
				isScrabbleSquareRemoved = true;
			}

			if (isScrabbleSquareRemoved)
			{
				removedPlacesToScrabble++;
				if (firstSquareLetter.HasValue)
				{
					if (removedPlacesLettersOnBoard.ContainsKey(firstSquareLetter.Value))
					{
						removedPlacesLettersOnBoard[firstSquareLetter.Value]++;
					}
					else
					{
						removedPlacesLettersOnBoard.Add(firstSquareLetter.Value, 1);
					}
				}
			}
		}

		return removedPlacesToScrabble;
	}

	/// <summary>
	/// Works on a copied board, so the caller's board is untouched. The hand is rebuilt from the
	/// sparse array that AddWord returns after taking the move's tiles.
	/// </summary>
	private static Tuple<Board, HandLetters> AddWordOnBoard(Board board, HandLetters handLetters, NewWord word, int odsNum)
	{
		Board boardWithWord = new Board(board);
		HandLetters handLettersAfterWord = HandLetters.HandSparseArrayToHandLetters(boardWithWord.AddWord(word, handLetters.NewHandTable, false, new HashSet<Square>(), true, odsNum), handLetters.MaxLettersNumber);
		return new Tuple<Board, HandLetters>(boardWithWord, handLettersAfterWord);
	}

	/// <summary>
	/// Finds start squares of seven-free-square places in a band around the move and maps each to
	/// the board letter inside or just after it, or null. Horizontal starts are limited to column 9
	/// and rows near the word, and vertical starts to lines below 9 and columns near the word. A
	/// place is only kept when CanWordBePut accepts its whole span.
	/// </summary>
	private static Dictionary<SquareMove, char?> GetPlacesToScrabble(Board board, ICollection<char> lettersPull, HandLetters stillHandLetters, NewWord borderingWord)
	{
		SquareMove borderingWordStartingSquare = new SquareMove(borderingWord.StartingSquare);
		SquareMove borderingWordEndingSquare = new SquareMove(borderingWord.LastSquare);
		int lineIndexMin = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? 0 : borderingWordStartingSquare.LineIndex - 1;
		int lineIndexMax = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? 14 : borderingWordEndingSquare.LineIndex + 1;
		int colIndexMin = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordStartingSquare.ColIndex - 7 : borderingWordStartingSquare.ColIndex - 7 - 1;
		int colIndexMax = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordEndingSquare.ColIndex : borderingWordEndingSquare.ColIndex;
		int lineIndexMinVertically = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordStartingSquare.LineIndex - 7 : borderingWordStartingSquare.LineIndex - 7 - 1;
		int lineIndexMaxVertically = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordEndingSquare.LineIndex : borderingWordEndingSquare.LineIndex;
		int colIndexMinVertically = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordStartingSquare.ColIndex - 1 : 0;
		int colIndexMaxVertically = borderingWord.Direction == DirectionHelper.Direction.HORIZONTAL ? borderingWordEndingSquare.ColIndex + 1 : 14;
		int maxPlacesToScrabbleNumber = 9;
		Dictionary<SquareMove, char?> placesToScrabble = new Dictionary<SquareMove, char?>();
		for (int lineIndex = 0; lineIndex < 15; lineIndex++)
		{
			if (lineIndexMin <= lineIndex && lineIndex <= lineIndexMax)
			{
				for (int colIndex = 0; colIndex <= maxPlacesToScrabbleNumber; colIndex++)
				{
					if (colIndexMin <= colIndex && colIndex <= colIndexMax)
					{
						SquareMove firstSquare = new SquareMove(lineIndex, colIndex, DirectionHelper.Direction.HORIZONTAL);
						Tuple<SquareMove, char?> validCanScrabble = CanScrabble(board, firstSquare);
						if (validCanScrabble != null)
						{
							(SquareMove lastSquare, char? lastSquareLetter) = validCanScrabble;
							if (lastSquare != null && CanWordBePut(board, lettersPull, stillHandLetters, firstSquare, lastSquare, DirectionHelper.Direction.HORIZONTAL))
							{
								placesToScrabble.Add(firstSquare, lastSquareLetter);
							}
						}
					}
				}
			}
		}

		for (int colIndex = 0; colIndex < 15; colIndex++)
		{
			if (colIndexMinVertically <= colIndex && colIndex <= colIndexMaxVertically)
			{
				for (int lineIndex = 0; lineIndex < maxPlacesToScrabbleNumber; lineIndex++)
				{
					if (lineIndexMinVertically <= lineIndex && lineIndex <= lineIndexMaxVertically)
					{
						SquareMove firstSquare = new SquareMove(lineIndex, colIndex, DirectionHelper.Direction.VERTICAL);
						Tuple<SquareMove, char?> validCanScrabble = CanScrabble(board, firstSquare);
						if (validCanScrabble != null)
						{
							(SquareMove lastSquare, char? lastSquareLetter) = validCanScrabble;
							if (lastSquare != null && CanWordBePut(board, lettersPull, stillHandLetters, firstSquare, lastSquare, DirectionHelper.Direction.VERTICAL))
							{
								placesToScrabble.Add(firstSquare, lastSquareLetter);
							}
						}
					}
				}
			}
		}

		return placesToScrabble;
	}

	/// <summary>
	/// Walks forward from startSquare. The square before it must be free or off the board, and it
	/// counts free squares until 7 are found or the edge is reached. At most one occupied square
	/// may fall inside or right after the run, and the square after that one must be free. At least
	/// one free square must touch a tile. It returns the last square of the span and the letter
	/// found. Example: seven free squares with one tile among them give an 8-square span.
	/// </summary>
	private static Tuple<SquareMove, char?> CanScrabble(Board board, SquareMove startSquare)
	{
		SquareMove toTheEnd = new SquareMove(startSquare);
		SquareMove beforeStart = toTheEnd.PreviousSquare;
		if (beforeStart.IsValid && !board.IsFree(beforeStart))
		{
			return null;
		}

		char? scrabbleLetter = null;
		int freeSquaresNumber = 0;
		bool squareSurrounded = false;
		do
		{
			if (!squareSurrounded && board.IsFree(toTheEnd) && IsSurrounded(board, toTheEnd))
			{
				squareSurrounded = true;
			}

			if (board.IsFree(toTheEnd))
			{
				freeSquaresNumber++;
			}
			else
			{
				// A second tile in the run would make a word with two board letters, so the place
				// is rejected.
				if (scrabbleLetter != null)
				{
					return null;
				}

				scrabbleLetter = board.GetBoardLetter(toTheEnd).Letter;
			}

			toTheEnd.GoNext();
		} while (toTheEnd.IsValid && freeSquaresNumber < 7);

		if (toTheEnd.IsValid && !board.IsFree(toTheEnd))
		{
			if (scrabbleLetter != null)
			{
				return null;
			}

			scrabbleLetter = board.GetBoardLetter(toTheEnd).Letter;
			toTheEnd.GoNext();
			if (toTheEnd.IsValid && !board.IsFree(toTheEnd))
			{
				return null;
			}
		}

		// The walk ends one square past the span, so this steps back to its last square.
		toTheEnd.GoBack();
		if (!squareSurrounded)
		{
			return null;
		}

		if (freeSquaresNumber < 7)
		{
			return null;
		}

		return new Tuple<SquareMove, char?>(toTheEnd, scrabbleLetter);
	}

	/// <summary>
	/// True when at least one of the four neighbours on the board holds a tile, which a new word
	/// needs in order to connect.
	/// </summary>
	private static bool IsSurrounded(Board board, Square square)
	{
		Square frontVerticalSquare = new SquareMove(square, DirectionHelper.Direction.VERTICAL).PreviousSquare;
		Square backVerticalSquare = new SquareMove(square, DirectionHelper.Direction.VERTICAL).NextSquare;
		Square frontHorizontalSquare = new SquareMove(square, DirectionHelper.Direction.HORIZONTAL).PreviousSquare;
		Square backHorizontalSquare = new SquareMove(square, DirectionHelper.Direction.HORIZONTAL).NextSquare;
		if ((!frontVerticalSquare.IsValid || board.IsFree(frontVerticalSquare)) && (!backVerticalSquare.IsValid || board.IsFree(backVerticalSquare)) && (!frontHorizontalSquare.IsValid || board.IsFree(frontHorizontalSquare)))
		{
			return backHorizontalSquare.IsValid && !board.IsFree(backHorizontalSquare);
		}

		return true;
	}

	/// <summary>
	/// For each new tile, scores places along the line crossing the word there, with the tile's
	/// square treated as holding a letter (a 7-square limit).
	/// </summary>
	private static int GetNewOrthogonalPlacesToScrabble(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		SquareMove newWordSquare = new SquareMove(newWord.StartingSquare);
		string newWordWord = newWord.Word;
		int placesToScrabbleWeight = 0;
		for (int i = 0; i < newWordWord.Length; i++)
		{
			SquareMove newWordSquareOrthogonal = newWordSquare.OrthogonalSquare;
			if (board.IsFree(newWordSquareOrthogonal))
			{
				placesToScrabbleWeight += GetPoundedPlacesToScrabble(board, newWordSquareOrthogonal, false, RetrieveMode.BOTH, lettersPull, stillHandLetters, odsNum, vocLevel);
			}

			newWordSquare.GoNext();
		}

		return placesToScrabbleWeight;
	}

	/// <summary>
	/// Looks only at the sides where a 1-letter extension exists, and scores places along the line
	/// crossing that end square.
	/// </summary>
	private static int GetNewWordEndPlacesToScrabble(Board board, NewWord newWord, bool canScrabbleBefore, bool canScrabbleAfter, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int wordEndPlacesToScrabbleWeight = 0;
		int wordEndPlacesToScrabbleBeforeWeight = 0;
		int wordEndPlacesToScrabbleAfterWeight = 0;
		if (canScrabbleBefore)
		{
			wordEndPlacesToScrabbleBeforeWeight += GetNewWordEndPlacesToScrabble(board, newWord.StartingSquare.PreviousSquare, lettersPull, stillHandLetters, odsNum, vocLevel);
		}

		if (canScrabbleAfter)
		{
			wordEndPlacesToScrabbleAfterWeight += GetNewWordEndPlacesToScrabble(board, newWord.LastSquare.NextSquare, lettersPull, stillHandLetters, odsNum, vocLevel);
		}

		wordEndPlacesToScrabbleWeight += wordEndPlacesToScrabbleBeforeWeight + wordEndPlacesToScrabbleAfterWeight;

		return wordEndPlacesToScrabbleWeight;
	}

	/// <summary>
	/// The square just past the word is asserted free, and it is scored as a free intersection with
	/// a 6-square limit.
	/// </summary>
	private static int GetNewWordEndPlacesToScrabble(Board board, SquareMove wordEndSquare, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int wordEndPlacesToScrabbleWeight = 0;
		if (wordEndSquare.IsValid)
		{
			SquareMove orthogonalWordEndSquare = wordEndSquare.OrthogonalSquare;
			AssertTool.AssertIsTrue(board.IsFree(orthogonalWordEndSquare));
			wordEndPlacesToScrabbleWeight += GetPoundedPlacesToScrabble(board, orthogonalWordEndSquare, true, RetrieveMode.BOTH, lettersPull, stillHandLetters, odsNum, vocLevel);
		}

		return wordEndPlacesToScrabbleWeight;
	}

	/// <summary>
	/// Checks both sides of the first and last squares across the word, but only when the move
	/// fills them on this turn.
	/// </summary>
	private static int GetNewParallelPlacesToScrabble(Board board, NewWord newWord, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int parallelPlacesToScrabbleWeight = 0;
		if (board.IsFree(newWord.StartingSquare))
		{
			parallelPlacesToScrabbleWeight += GetNewPoundedParallelPlacesToScrabble(board, newWord.StartingSquare.OrthogonalSquare, newWord.Word[0], true, true, lettersPull, stillHandLetters, odsNum, vocLevel);
			parallelPlacesToScrabbleWeight += GetNewPoundedParallelPlacesToScrabble(board, newWord.StartingSquare.OrthogonalSquare, newWord.Word[0], false, true, lettersPull, stillHandLetters, odsNum, vocLevel);
		}

		if (board.IsFree(newWord.LastSquare))
		{
			parallelPlacesToScrabbleWeight += GetNewPoundedParallelPlacesToScrabble(board, newWord.LastSquare.OrthogonalSquare, newWord.LastChar, true, false, lettersPull, stillHandLetters, odsNum, vocLevel);
			parallelPlacesToScrabbleWeight += GetNewPoundedParallelPlacesToScrabble(board, newWord.LastSquare.OrthogonalSquare, newWord.LastChar, false, false, lettersPull, stillHandLetters, odsNum, vocLevel);
		}

		return parallelPlacesToScrabbleWeight;
	}

	/// <summary>
	/// A tile beside the word end across its line would form a 2-part crossing word with the end
	/// letter. If some letter fits there, places running parallel to the word through that square
	/// are scored, looking only before the start or only after the end.
	/// </summary>
	private static int GetNewPoundedParallelPlacesToScrabble(Board board, SquareMove newWordSquare, char wordLetter, bool analyzingFront, bool analyzingWordStart, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int newPoundedParallelPlacesToScrabbleWeight = 0;
		SquareMove orthogonalSquare = analyzingFront ? newWordSquare.PreviousSquare : newWordSquare.NextSquare;
		if (orthogonalSquare.IsValid && board.IsFree(orthogonalSquare))
		{
			string orthogonalPrefix = GetPrefix(board, analyzingFront ? orthogonalSquare : newWordSquare) + (analyzingFront ? "" : wordLetter.ToString());
			string orthogonalSuffix = (analyzingFront ? wordLetter.ToString() : "") + GetSuffix(board, analyzingFront ? newWordSquare : orthogonalSquare);
			if (Get1LengthExtensions(orthogonalPrefix, orthogonalSuffix, lettersPull, stillHandLetters, true, true, odsNum, vocLevel).Count > 0)
			{
				SquareMove doubleOrthogonalsquare = orthogonalSquare.OrthogonalSquare;
				newPoundedParallelPlacesToScrabbleWeight += GetPoundedPlacesToScrabble(board, doubleOrthogonalsquare, true, analyzingWordStart ? RetrieveMode.BEFORE_ONLY : RetrieveMode.AFTER_ONLY, lettersPull, stillHandLetters, odsNum, vocLevel);
			}
		}

		return newPoundedParallelPlacesToScrabbleWeight;
	}

	/// <summary>
	/// Scores each window of squaresLimit + 1 consecutive squares in the list: 8 squares when the
	/// intersection holds a letter (7 tiles plus it), 7 when it is free. Each window is worth 0 to
	/// 2. Example: a list of 10 with limit 7 gives 3 windows.
	/// </summary>
	private static int GetPoundedPlacesToScrabble(Board board, SquareMove orthogonalSquare, bool isIntersectionSquareFree, RetrieveMode retrieveMode, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		int orthogonalWordPlacesToScrabbleWeight = 0;
		int squaresLimit = GetSquaresLimit(isIntersectionSquareFree);
		List<FreeSquareType> retrievedFreeSquares = GetFreeSquareTypesAround(board, orthogonalSquare, isIntersectionSquareFree, retrieveMode, squaresLimit, lettersPull, stillHandLetters, odsNum, vocLevel);
		if (retrievedFreeSquares.Count > squaresLimit)
		{
			for (int startSquareIndex = 0; startSquareIndex < retrievedFreeSquares.Count - squaresLimit; startSquareIndex++)
			{
				int poundedPlaceToScrabbleWeight = GetPoundedPlaceToScrabble(startSquareIndex, retrievedFreeSquares, squaresLimit);
				orthogonalWordPlacesToScrabbleWeight += poundedPlaceToScrabbleWeight;
			}
		}

		return orthogonalWordPlacesToScrabbleWeight;
	}

	private static int GetSquaresLimit(bool isIntersectionSquareFree)
	{
		return isIntersectionSquareFree ? 6 : 7;
	}

	/// <summary>
	/// Returns an empty list when either square next to the intersection along the line holds a
	/// tile. Otherwise the list holds the squares before it in board order, then INTERSECTION, then
	/// the squares after it, as retrieveMode allows.
	/// </summary>
	private static List<FreeSquareType> GetFreeSquareTypesAround(Board board, SquareMove orthogonalSquare, bool isIntersectionSquareFree, RetrieveMode retrieveMode, int squaresLimit, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		SquareMove frontSquare = orthogonalSquare.PreviousSquare;
		SquareMove backSquare = orthogonalSquare.NextSquare;
		List<FreeSquareType> retrievedFreeSquares = new List<FreeSquareType>();
		// no scrabble possible with S[ABC] or X[YZAB]
		if (!frontSquare.IsValid || board.IsFree(frontSquare))
		{
			// no scrabble possible with ABC[XYZA] or [ABCD]X or ABC[ABC]
			if (!backSquare.IsValid || board.IsFree(backSquare))
			{
				if (retrieveMode == RetrieveMode.BEFORE_ONLY || retrieveMode == RetrieveMode.BOTH)
				{
					retrievedFreeSquares.AddRange(GetFreeSquaresBeforeOrAfter(board, true, squaresLimit, orthogonalSquare, lettersPull, stillHandLetters, odsNum, vocLevel));
				}

				retrievedFreeSquares.Add(FreeSquareType.INTERSECTION);
				if (retrieveMode == RetrieveMode.AFTER_ONLY || retrieveMode == RetrieveMode.BOTH)
				{
					retrievedFreeSquares.AddRange(GetFreeSquaresBeforeOrAfter(board, false, squaresLimit, orthogonalSquare, lettersPull, stillHandLetters, odsNum, vocLevel));
				}
			}
		}

		return retrievedFreeSquares;
	}

	/// <summary>
	/// Counts CONSTRAINED squares in the window, stopping at 2, so a window with no constraint
	/// scores 2, one scores 1, and two or more score 0.
	/// </summary>
	private static int GetPoundedPlaceToScrabble(int startSquareIndex, IReadOnlyList<FreeSquareType> freeSquareTypes, int squaresLimit)
	{
		int constrainedSquare = 0;
		for (int squareIndex = startSquareIndex; squareIndex <= startSquareIndex + squaresLimit && constrainedSquare < 2; squareIndex++) // ANALYZED squares
		{
			if (freeSquareTypes[squareIndex] == FreeSquareType.CONSTRAINED)
			{
				constrainedSquare++;
			}
		}

		return 2 - constrainedSquare;
	}

	/// <summary>
	/// Walks away from the intersection up to squaresLimit squares. A square with crossing
	/// neighbours is CONSTRAINED if some letter fits it and ends the walk if none does; a square
	/// without neighbours is FREE. On reaching a tile, the last square added is dropped, since a
	/// tile placed there would join that word.
	/// </summary>
	private static IEnumerable<FreeSquareType> GetFreeSquaresBeforeOrAfter(Board board, bool retrieveBefore, int squaresLimit, SquareMove orthogonalSquare, List<char> lettersPull, HandLetters stillHandLetters, int odsNum, VocLevel vocLevel)
	{
		List<FreeSquareType> retrievedFreeSquares = new List<FreeSquareType>();
		SquareMove analysedOrthogonalSquare = retrieveBefore ? orthogonalSquare.PreviousSquare : orthogonalSquare.NextSquare;
		while (analysedOrthogonalSquare.IsValid)
		{
			if (!board.IsFree(analysedOrthogonalSquare))
			{
				if (retrievedFreeSquares.Count > 0)
				{
					retrievedFreeSquares.RemoveAt(retrieveBefore ? 0 : retrievedFreeSquares.Count - 1);
				}

				break;
			}

			if (retrievedFreeSquares.Count >= squaresLimit)
			{
				break;
			}

			SquareMove afterAnalysedOrthogonalSquare = analysedOrthogonalSquare.OrthogonalSquare;
			string prefix = GetPrefix(board, afterAnalysedOrthogonalSquare);
			string suffix = GetSuffix(board, afterAnalysedOrthogonalSquare);
			if (prefix.Length > 0 || suffix.Length > 0)
			{
				if (Get1LengthExtensions(prefix, suffix, lettersPull, stillHandLetters, true, true, odsNum, vocLevel).Count > 0)
				{
					if (retrieveBefore)
					{
						// Inserting at the front keeps the list in board order when walking
						// backwards.
						retrievedFreeSquares.Insert(0, FreeSquareType.CONSTRAINED);
					}
					else
					{
						retrievedFreeSquares.Add(FreeSquareType.CONSTRAINED);
					}
				}
				else
				{
					break;
				}
			}
			else if (retrieveBefore)
			{
				retrievedFreeSquares.Insert(0, FreeSquareType.FREE);
			}
			else
			{
				retrievedFreeSquares.Add(FreeSquareType.FREE);
			}

			if (retrieveBefore)
			{
				analysedOrthogonalSquare.GoBack();
			}
			else
			{
				analysedOrthogonalSquare.GoNext();
			}
		}

		return retrievedFreeSquares;
	}

	private enum FreeSquareType
	{
		CONSTRAINED,
		FREE,
		INTERSECTION
	}

	/// <summary>
	/// Letters on the occupied squares directly before baseSquare, read in board order; empty if
	/// the square before is free or off the board.
	/// </summary>
	private static string GetPrefix(Board board, SquareMove baseSquare)
	{
		SquareMove verifySquare = new SquareMove(baseSquare);
		string prefix = "";
		do
		{
			verifySquare.GoBack();
			if (verifySquare.IsValid && !board.IsFree(verifySquare))
			{
				prefix = board.GetBoardLetter(verifySquare) + prefix;
			}
		} while (verifySquare.IsValid && !board.IsFree(verifySquare));

		return prefix;
	}

	/// <summary>
	/// Letters on the occupied squares directly after baseSquare; empty if the next square is free
	/// or off the board.
	/// </summary>
	private static string GetSuffix(Board board, SquareMove baseSquare)
	{
		SquareMove verifySquare = new SquareMove(baseSquare);
		string suffix = "";
		do
		{
			verifySquare.GoNext();
			if (verifySquare.IsValid && !board.IsFree(verifySquare))
			{
				suffix += board.GetBoardLetter(verifySquare);
			}
		} while (verifySquare.IsValid && !board.IsFree(verifySquare));

		return suffix;
	}

	/// <summary>
	/// Base 50 in front and 25 at the back, plus a bonus for the first bonus type found, checked in
	/// the order DL, TL, DW, TW. Letter bonuses pay more when some 1-letter extension is worth more
	/// than 2 points.
	/// </summary>
	private static int Get1LengthWordWeight(bool isFrontExtension, ISet<Points.BoardCaseBonus> boardCaseBonuses, Dictionary<string, int> extensions)
	{
		int extensionsWeight = isFrontExtension ? 50 : 25;
		if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_LETTER))
		{
			extensionsWeight += DoExtensionsContainInterestingLetters(extensions) ? isFrontExtension ? 50 : 25 : isFrontExtension ? 2 : 1; // [BFHJQSVWXZ]
		}
		else if (boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_LETTER))
		{
			extensionsWeight += DoExtensionsContainInterestingLetters(extensions) ? isFrontExtension ? 100 : 50 : isFrontExtension ? 4 : 2; // [BFHJQSVWXZ]
		}
		else if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD))
		{
			extensionsWeight += isFrontExtension ? 150 : 150; // [BFHJQSVWXZABCDNOPRTU]
		}
		else if (boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
		{
			extensionsWeight += isFrontExtension ? 200 : 200; // [BFHJQSVWXZABCDNOPRTU]
		}

		return extensionsWeight;
	}

	private static bool DoExtensionsContainInterestingLetters(Dictionary<string, int> extensions)
	{
		foreach ((string letter, _) in extensions)
		{
			if (letter.Length == 1)
			{
				if (Points.GetLetterPoints(letter[0]) > 2)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The weight per extension length depends on direction and on whether a word bonus square has
	/// been passed; longer extensions weigh less.
	/// </summary>
	private static int GetXLengthWordWeight(bool isFrontExtension, int extensionLettersNumber, ISet<Points.BoardCaseBonus> boardCaseBonuses, Dictionary<string, int> extensions)
	{
		int extensionsWeight = 0;
		switch (extensionLettersNumber)
		{
			case 1:
				extensionsWeight += Get1LengthWordWeight(isFrontExtension, boardCaseBonuses, extensions); // [BFHJQSVWXZABCDNOPRTU]
				break;
			case 2:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 32 : 30; // [ABCDEGKLNP]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 10 : 8; // [ABCDEGKLNPFHJQSTUVXZ] and [ABCDEFGHIJKLNOQRSTUVWXYZ]
				}

				break;
			case 3:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 32 : 30; // [ABCDEFGHIJKLNOPQRSTUVWXYZ]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 10 : 8; // [ABCDEGKLNPFHJQSTUVXZ] and [ABCDEFGHIJKLNOQRSTUVWXYZ]
				}

				break;
			case 4:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 22 : 20; // [ABCDEIJNPFIJNOQRSTUVWXYZ]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 7 : 5; // [ABCEIJKLNOPQRSUVWXY]
				}

				break;
			case 5:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 12 : 10; // [AFIJOQRSTUVWXY]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 5 : 3; // [ACEIJKLNPOQRSUVWXY]
				}

				break;
			case 6:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 6 : 4; // [AFIJOQRSTUVWXY]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 4 : 2; // [ACEIJKLNPOQRSUVWXY]
				}

				break;
			case 7:
				if (boardCaseBonuses.Contains(Points.BoardCaseBonus.DOUBLE_WORD) || boardCaseBonuses.Contains(Points.BoardCaseBonus.TRIPLE_WORD))
				{
					extensionsWeight += isFrontExtension ? 4 : 2; // [AFIJOSU]
				}
				else
				{
					extensionsWeight += isFrontExtension ? 3 : 1; // [ACEIJKLNPOQRSW]
				}

				break;
			default:
				AssertTool.ShouldNotBeCalled();
				break;
		}

		return extensionsWeight;
	}

	/// <summary>
	/// Front lookups go through storedExtensionsMap, keyed by the word alone, so each map must
	/// serve one length only, and back lookups query WordsList each time. An extension is kept when
	/// each added letter can be taken from the pull plus the hand, with a joker as fallback. Every
	/// key is stored with 1.
	/// </summary>
	private static Dictionary<string, int> GetXLengthExtensions(string word, int extensionLettersNumber, IReadOnlyCollection<char> lettersPull, HandLetters stillHandLetters, bool isFrontExtension, IDictionary<string, IEnumerable<string>> storedExtensionsMap, int odsNum, VocLevel vocLevel)
	{
		Dictionary<string, int> xLettersExtensionsMap = new Dictionary<string, int>();
		IEnumerable<string> possibleWords;
		if (isFrontExtension)
		{
			AssertTool.AssertNotNull(storedExtensionsMap);
			if (storedExtensionsMap.TryGetValue(word, out IEnumerable<string> extensions))
			{
				possibleWords = extensions;
			}
			else
			{
				possibleWords = WordsList.GetPossibleWordsFrontExtended(word, extensionLettersNumber, odsNum, vocLevel);
				storedExtensionsMap[word] = possibleWords;
			}
		}
		else
		{
			possibleWords = WordsList.GetPossibleWordsBackExtended(word, extensionLettersNumber, odsNum, vocLevel);
		}

		foreach (string possibleWord in possibleWords)
		{
			// Rebuilt for each candidate because UpdateOverallLettersPull consumes letters as it
			// checks them.
			List<char> overallLettersPull = new List<char>(lettersPull);
			foreach (char? stillLetterObj in stillHandLetters.LettersTable)
			{
				if (stillLetterObj != null)
				{
					overallLettersPull.Add(stillLetterObj.Value);
				}
			}

			bool allLettersHasBeenFound = true;
			if (isFrontExtension)
			{
				for (int charIndex = 0; charIndex < extensionLettersNumber && allLettersHasBeenFound; charIndex++)
				{
					allLettersHasBeenFound = UpdateOverallLettersPull(possibleWord, charIndex, overallLettersPull);
				}
			}
			else
			{
				int possibleWordLastCharIndex = possibleWord.Length - 1;
				for (int charIndex = possibleWordLastCharIndex; charIndex > possibleWordLastCharIndex - extensionLettersNumber && allLettersHasBeenFound; charIndex--)
				{
					allLettersHasBeenFound = UpdateOverallLettersPull(possibleWord, charIndex, overallLettersPull);
				}
			}

			if (allLettersHasBeenFound)
			{
				string extension = TextTool.Substring(possibleWord, isFrontExtension ? 0 : possibleWord.Length - extensionLettersNumber, isFrontExtension ? extensionLettersNumber : possibleWord.Length);
				xLettersExtensionsMap[extension] = 1;
			}
		}

		return xLettersExtensionsMap;
	}

	/// <summary>
	/// Takes the exact letter if present, otherwise a joker space, and fails if neither is left.
	/// </summary>
	private static bool UpdateOverallLettersPull(string possibleWord, int charIndex, List<char> overallLettersPull)
	{
		char letter = possibleWord[charIndex];
		if (overallLettersPull.Contains(letter))
		{
			overallLettersPull.Remove(letter);
		}
		else if (overallLettersPull.Contains(' '))
		{
			overallLettersPull.Remove(' ');
		}
		else
		{
			return false;
		}

		return true;
	}

	private static Dictionary<string, int> Get1LengthExtensions(bool isFrontExtension, string word, List<char> lettersPull, HandLetters stillHandLetters, bool includingJokers, bool getAllLettersPullExtensions, int odsNum, VocLevel vocLevel)
	{
		return Get1LengthExtensions(isFrontExtension ? "" : word, isFrontExtension ? word : "", lettersPull, stillHandLetters, includingJokers, getAllLettersPullExtensions, odsNum, vocLevel);
	}

	/// <summary>
	/// Fills both maps and returns the pull-wide map or the hand-only map, as
	/// getAllLettersPullExtensions asks.
	/// </summary>
	private static Dictionary<string, int> Get1LengthExtensions(string prefix, string suffix, List<char> lettersPull, HandLetters stillHandLetters, bool includingJokers, bool getAllLettersPullExtensions, int odsNum, VocLevel vocLevel)
	{
		Dictionary<string, int> out1LengthAllLettersExtensions = new Dictionary<string, int>();
		Dictionary<string, int> out1LengthStillLettersExtensions = new Dictionary<string, int>();
		Fill1LengthExtensions(prefix, suffix, lettersPull, stillHandLetters, includingJokers, out1LengthAllLettersExtensions, out1LengthStillLettersExtensions, null, odsNum, vocLevel);

		return getAllLettersPullExtensions ? out1LengthAllLettersExtensions : out1LengthStillLettersExtensions;
	}

	private static void Fill1LengthExtensions(bool isFrontExtension, string word, List<char> lettersPull, HandLetters stillHandLetters, bool includingJokers, IDictionary<string, int> allLetters1LengthExtensions, IDictionary<string, int> stillLetters1LengthExtensions, IDictionary<string, IEnumerable<string>> frontExtensionsMap, int odsNum, VocLevel vocLevel)
	{
		Fill1LengthExtensions(isFrontExtension ? "" : word, isFrontExtension ? word : "", lettersPull, stillHandLetters, includingJokers, allLetters1LengthExtensions, stillLetters1LengthExtensions, frontExtensionsMap, odsNum, vocLevel);
	}

	/// <summary>
	/// Each possible word has its gap letter at index prefix.Length. For that letter it records the
	/// hand count (plus hand jokers when includingJokers is true) and that count plus the pull's
	/// copies (plus pull jokers). Example: hand S and a joker, pull S and S, with jokers counted,
	/// give hand 2 and pull-wide 4 plus any pull jokers.
	/// </summary>
	private static void Fill1LengthExtensions(string prefix, string suffix, IReadOnlyCollection<char> lettersPull, HandLetters stillHandLetters, bool includingJokers, IDictionary<string, int> out1LengthAllLettersExtensions, IDictionary<string, int> out1LengthStillLettersExtensions, IDictionary<string, IEnumerable<string>> frontExtensionsMap, int odsNum, VocLevel vocLevel)
	{
		IEnumerable<string> possibleWords;
		// The cache key is prefix plus suffix; the front form passes an empty prefix, so the key
		// is the word.
		if (frontExtensionsMap == null || !frontExtensionsMap.ContainsKey(prefix + suffix))
		{
			possibleWords = WordsList.GetPossibleWords(prefix, suffix, odsNum, vocLevel);
			frontExtensionsMap?.Add(prefix + suffix, possibleWords);
		}
		else
		{
			possibleWords = frontExtensionsMap[prefix + suffix];
		}

		int prefixLength = prefix.Length;
		foreach (string possibleWord in possibleWords)
		{
			char? letter = possibleWord[prefixLength];
			int letterNumber = stillHandLetters.GetNumberOf(letter) + (includingJokers ? stillHandLetters.GetNumberOf(' ') : 0);
			int letterNumberInOverallLettersPull = letterNumber + lettersPull.Count(c => c == letter) + (includingJokers ? lettersPull.Count(c => c == ' ') : 0);
			if (letterNumber > 0)
			{
				out1LengthStillLettersExtensions[letter.ToString()] = letterNumber;
			}

			if (letterNumberInOverallLettersPull > 0)
			{
				out1LengthAllLettersExtensions[letter.ToString()] = letterNumberInOverallLettersPull;
			}
		}
	}

	/// <summary>
	/// Returns -100000 as soon as one letter a joker stands for is missing from the pull. Otherwise
	/// each letter overwrites the weight with -10 times its points, so the result reflects the last
	/// joker letter. A move without jokers gives 0.
	/// </summary>
	private static int GetJokerWordWeight(NewWord newWord, List<char> lettersPull)
	{
		List<char> jokerLetters = newWord.JokerReplacementLetters;
		int weight = 0;
		foreach (char letter in jokerLetters)
		{
			if (!lettersPull.Contains(letter))
			{
				weight = -100000;
				break;
			}

			weight = -Points.GetLetterPoints(letter) * 10;
		}

		return weight;
	}

	/// <summary>
	/// What SortSolutions reports when a problem occurred: a tag, text for a toast, two log values
	/// and an action on the page.
	/// </summary>
	public abstract class SortSolutionsResult
	{
		internal SortSolutionsResult(string tag)
		{
			Tag = tag;
		}

		public abstract string Toast { get; }

		public abstract string FirstLogParam { get; }

		public abstract string SecondLogParam { get; }

		public virtual string Tag { get; }

		public abstract void DoAction(BoardPage boardPage);
	}

	private class DrivenWordNotFoundError : SortSolutionsResult
	{
		private readonly DrivenGameWord drivenGameWord;

		internal DrivenWordNotFoundError(DrivenGameWord drivenGameWord) : base("driven_word_not_found")
		{
			this.drivenGameWord = drivenGameWord;
		}

		public override string Toast => Tag + " " + drivenGameWord;

		public override string FirstLogParam => drivenGameWord.ToString();

		public override string SecondLogParam => "";

		/// <summary>
		/// The page must be a TrainingPage or the cast throws; the handler runs on the UI thread.
		/// </summary>
		public override void DoAction(BoardPage boardPage)
		{
			PlatformDependant.RunOnUiThread(((TrainingPage)(object)boardPage).ProblemWhileSearchingDrivenWord);
		}
	}

	/// <summary>
	/// Keeps the board and the original hand so they can be logged as debug strings; its action
	/// does nothing.
	/// </summary>
	private class HandLettersProblemError : SortSolutionsResult
	{
		private readonly HandLetters baseHandLetters;
		private readonly Board clonedBoard;

		internal HandLettersProblemError(Board clonedBoard, HandLetters baseHandLetters) : base("getStillHandLetters problem")
		{
			this.clonedBoard = clonedBoard;
			this.baseHandLetters = baseHandLetters;
		}

		public override string Toast => Tag;

		public override string FirstLogParam => clonedBoard.ToDebugString();

		public override string SecondLogParam => baseHandLetters.ToString();

		public override void DoAction(BoardPage ignored)
		{
		}
	}

	/// <summary>
	/// Tells GetFreeSquareTypesAround which sides of the intersection to collect: parallel checks
	/// use BEFORE_ONLY at the word start and AFTER_ONLY at its end, and the other callers use BOTH.
	/// </summary>
	private enum RetrieveMode
	{
		BEFORE_ONLY,
		AFTER_ONLY,
		BOTH
	}
}
