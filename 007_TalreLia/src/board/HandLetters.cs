/*
 * Holds a fixed-size rack of letter tiles in a nullable char array, where null is an empty slot
 * and a space is a joker. It offers slot edits, multiset comparisons and hand drawing. Drawing
 * starts in the static GenerateNewHand, which calls GenerateRandomHand. GenerateRandomHand reads
 * the letters pull, puts a joker first when allowed, fills empty slots at random, and redraws up
 * to 100 times until IsHandValid accepts the rule chosen by HowManyLetterTypeNeeded.
 * GenerateNewHand works on a copy and writes it back through Apply only at the end, after retrying
 * or raising the vocabulary level according to BoardPage's check.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.board;

[Serializable]
public sealed class HandLetters
{
    /// <summary>
    /// Orders letters by character code but maps the joker space to 1000, so jokers sort after
    /// ordinary letters such as A to Z; SortAlphabetically relies on this to put jokers at the
    /// right end.
    /// </summary>
    private class HandLettersSortComparer : IComparer<char>
    {
        public int Compare(char x, char y)
        {
            int charAccept1;
            if (x != ' ')
            {
                charAccept1 = x;
            }
            else
            {
                charAccept1 = 1000;
            }
            int xInt = charAccept1;
            int charAccept2;
            if (y != ' ')
            {
                charAccept2 = y;
            }
            else
            {
                charAccept2 = 1000;
            }
            int yInt = charAccept2;
            return xInt.CompareTo(yInt);
        }
    }

    /// <summary>
    /// Strength of the check IsHandValid applies: CANT_REJECT_HAND accepts any hand,
    /// CANT_REJECT_UGLY_HAND passes strictly as true to the consonant and vowel counters, and
    /// CAN_REJECT_UGLY_HAND passes false.
    /// </summary>
    private enum RejectPossibility
    {
        CAN_REJECT_UGLY_HAND,
        CANT_REJECT_UGLY_HAND,
        CANT_REJECT_HAND
    }

    /// <summary>
    /// Leaves LettersTable null until it is set, as Json.NET does through the letters property;
    /// members that read the table fail before that.
    /// </summary>
    public HandLetters()
    {
    }

    public HandLetters(int size)
    {
        LettersTable = new char?[size];
    }

    /// <summary>
    /// Copy constructor: Apply gives this instance its own array, so edits to the copy do not touch
    /// handLetters.
    /// </summary>
    public HandLetters(HandLetters handLetters)
    {
        Apply(handLetters);
    }

    /// <summary>
    /// Fills slots from index 0 in the order of handStr; handStr must not be longer than
    /// overallSize or the array write throws.
    /// </summary>
    public HandLetters(string handStr, int overallSize) : this(overallSize)
    {
        for (var i = 0; i < handStr.Length; i++)
        {
            ReplaceLetterAt(i, handStr[i]);
        }
    }
    
    /// <summary>
    /// Slot count including empty slots, fixed by the constructor or by the last Apply.
    /// </summary>
    [JsonIgnore]
    public int MaxLettersNumber => LettersTable.Length;
    
    [JsonProperty("letters")]
    public char?[] LettersTable { get; set; }
    
    /// <summary>
    /// Counts each present letter, with jokers counted under ' '; a rack A, null, A, B gives {A: 2,
    /// B: 1}. The dictionary is built fresh on each read, so changing it does not change the hand.
    /// </summary>
    [JsonIgnore]
    public Dictionary<char, int> NewHandTable
    {
        get
        {
            var handLettersTable = new Dictionary<char, int>();
            foreach (var character in LettersTable)
            {
                if (character.HasValue)
                {
                    char letter = (char)character;
                    if (!handLettersTable.TryAdd(letter, 1))
                    {
                        handLettersTable[letter] += 1;
                    }
                }
            }
            return handLettersTable;
        }
    }

    [JsonIgnore]
    public int LettersNumber => LettersTable.Count(character => character.HasValue);

    [JsonIgnore]
    public bool IsEmpty => LettersNumber == 0;

    [JsonIgnore]
    public bool IsFull => LettersNumber == MaxLettersNumber;

    [JsonIgnore]
    public IEnumerable<char> GetEnumerableLetters => LettersTable.Where(character => character.HasValue).Select(character => character.Value);

    [JsonIgnore]
    public int JokersNumber => GetNumberOf(' ');

    /// <summary>
    /// Jokers shown as '?', slot order kept, empty slots skipped.
    /// </summary>
    [JsonIgnore]
    public string HandLettersStringQuestionMark => ToString().Replace(' ', '?');
    
    /// <summary>
    /// Default char ordering puts the space (code 32) before letters, so jokers lead here: B, ' ',
    /// A gives "?AB". SortAlphabetically instead puts jokers last.
    /// </summary>
    [JsonIgnore]
    public string AlphaSortedHandLettersStringQuestionMark => 
        String.Concat(ToString().OrderBy(c => c)).Replace(' ', '?');
    
    /// <summary>
    /// Index of the rightmost occupied slot, or -1 when the hand is empty; empty slots before it
    /// are allowed.
    /// </summary>
    [JsonIgnore]
    public int LastLetterIndex
    {
        get
        {
            for (int i = MaxLettersNumber - 1; i >= 0; i--)
            {
                if (GetLetterAt(i).HasValue)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Sum of Points.GetLetterPoints over present letters, jokers passed as ' '; 0 for an empty
    /// hand.
    /// </summary>
    [JsonIgnore]
    public int HandPoints
    {
        get
        {
            int result = 0;
            foreach (char? character in LettersTable)
            {
                if (character.HasValue)
                {
                    result += Points.GetLetterPoints(character.Value);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Shifts the run of letters starting at letterIndex one slot to the right, until the slot just
    /// read was empty or the last slot is reached, then writes letter at letterIndex. Inserting a
    /// joker at 0 into A, B, null, C moves A to 1 and B to 2, giving ' ', A, B, C.
    /// </summary>
    private void InsertLetterAt(int letterIndex, char letter)
    {
        var targetedIndice = letterIndex;
        var lettertoRelocate = GetLetterAt(targetedIndice);
        while (lettertoRelocate.HasValue && targetedIndice < MaxLettersNumber - 1)
        {
            var letterAccept = lettertoRelocate.Value;
            targetedIndice++;
            lettertoRelocate = GetLetterAt(targetedIndice);
            ReplaceLetterAt(targetedIndice, letterAccept);
        }
        ReplaceLetterAt(letterIndex, letter);
    }
    
    /// <summary>
    /// Puts letter in the leftmost empty slot other than excludedIndex; when there is no such slot
    /// the hand is left unchanged.
    /// </summary>
    public void AddLetter(char letter, int excludedIndex = -1)
    {
        for (int i = 0; i < MaxLettersNumber; i++)
        {
            if (excludedIndex == i) continue;
            if (!GetLetterAt(i).HasValue)
            {
                ReplaceLetterAt(i, letter);
                return;
            }
        }
    }

    public void AddLetters(IEnumerable<char> stillLetters)
    {
        foreach (char letter in stillLetters)
        {
            AddLetter(letter);
        }
    }

    /// <summary>
    /// MakeRoomAround with the hole index at the far right pushes slot 0 and its neighbours
    /// rightward into the first empty slot, so the following AddLetter lands at index 0. An already
    /// empty slot 0 is used directly; with no empty slot nothing is added.
    /// </summary>
    public void AddLetterToLeft(char letter)
    {
        MakeRoomAround(0, MaxLettersNumber - 1);
        AddLetter(letter);
    }

    public void ReplaceLetterAt(int index, char letter)
    {
        LettersTable[index] = letter;
    }

    /// <summary>
    /// Concatenates present letters in slot order, skipping empty slots and keeping jokers as
    /// spaces: A, null, ' ', B gives "A B".
    /// </summary>
    public override string ToString() => LettersTable.Where(character => character.HasValue).Aggregate("", (current, character) => current + character);

    public void Clear()
    {
        for (int i = 0; i < MaxLettersNumber; i++)
        {
            LettersTable[i] = null;
        }
    }

    public void RemoveAt(int index)
    {
        LettersTable[index] = null;
    }

    /// <summary>
    /// Clears only the leftmost slot equal to letter; a null argument matches nothing because empty
    /// slots are skipped.
    /// </summary>
    public void Remove(char? letter)
    {
        for (var i = 0; i < MaxLettersNumber; i++)
        {
            if (GetLetterAt(i) == null)
            {
                continue;
            }
            if (GetLetterAt(i)!.Equals(letter))
            {
                LettersTable[i] = null;
                break;
            }
        }
    }

    /// <summary>
    /// Slot-by-slot comparison: the same letters in other positions, or with empty slots elsewhere,
    /// are not equal; ContainsSameLetters ignores positions.
    /// </summary>
    public override bool Equals(object? o)
    {
        if (this == o) return true;
        if (o == null || GetType() != o.GetType()) return false;
        HandLetters that = (HandLetters) o;
        return LettersTable.SequenceEqual(that.LettersTable);
    }

    public override int GetHashCode()
    {
        return LettersTable.GetHashCode();
    }
        
    /// <summary>
    /// Counts slots holding letter; GetNumberOf(' ') is the joker count.
    /// </summary>
    public int GetNumberOf(char? letter) => LettersTable.Count(character => character.HasValue && character.Equals(letter));

    /// <summary>
    /// Applies the requirement from HowManyLetterTypeNeeded. CANT_REJECT_HAND passes at once. In
    /// DUPLICATE mode a needed count of 0 can only come from the Y fallback, so the hand must
    /// contain Y. Otherwise the hand needs at least neededOverallLetterTypeNumber consonants and as
    /// many vowels, counted strictly when rejectPossibility is CANT_REJECT_UGLY_HAND.
    /// </summary>
    private bool IsHandValid(LettersPullMode lettersPullMode, int neededOverallLetterTypeNumber, RejectPossibility rejectPossibility)
    {
        if (rejectPossibility == RejectPossibility.CANT_REJECT_HAND)
        {
            return true;
        }
        if (lettersPullMode == LettersPullMode.DUPLICATE && neededOverallLetterTypeNumber == 0)
        {
            return Contains('Y');
        }
        bool strictly = rejectPossibility == RejectPossibility.CANT_REJECT_UGLY_HAND;
        var consonantsNumber =  LettersHelper.GetConsonantsNumber(LettersTable, strictly);
        var vowelsNumber = LettersHelper.GetVowelsNumber(LettersTable, strictly, strictly);
        return consonantsNumber >= neededOverallLetterTypeNumber && vowelsNumber >= neededOverallLetterTypeNumber;
    }

    public void Shuffle()
    {
        ListTool.Shuffle(LettersTable);
    }

    /// <summary>
    /// LETTERS_REJECTED when a draw that was not a first generation was thrown back, BAG_EMPTY when
    /// the pull ran out while drawing, DEFAULT otherwise.
    /// </summary>
    public enum GenerateHandResult
    {
        LETTERS_REJECTED,
        BAG_EMPTY,
        DEFAULT
    }
    
    /// <summary>
    /// Fills this hand from the board's letters pull and returns the outcome together with whether
    /// any letter was added. An empty pull at the start counts as game over: nothing is drawn and
    /// the result stays DEFAULT.
    /// </summary>
    private Pair<GenerateHandResult, bool> GenerateRandomHand(LettersPullMode lettersPullMode, Board board, bool isJokerGame)
    {
        var lettersPull = BaseLettersPull.GetLettersPull(board, this);
        var gameOver = lettersPull.Count == 0;
        bool atLeastOneLetterHasBeenAdded = false;
        bool hasLettersBeenRejected = false;
        
        // debug hand
        if (TrySetDebugHand(board.MovesNumber))
        {
            atLeastOneLetterHasBeenAdded = true;
        }
        // classical hand
        else if (!gameOver)
        {
            // Rejections on a first generation are not reported as LETTERS_REJECTED. That covers
            // the first round, an empty hand, or a joker game whose only letter is the joker.
            var isFirstHandGeneration = board.FirstRound || IsEmpty || (isJokerGame && LettersNumber == 1 && ContainsJoker());
            var (neededOverallLetterTypeNumber, rejectPossibility, usingOverallNeeded) = HowManyLetterTypeNeeded(board, lettersPullMode, isJokerGame);
            var iterationNumber = 0;
            bool handIsValid;
            do
            {
                // re-reading letters pull in case last generation was rejected
                lettersPull = BaseLettersPull.GetLettersPull(board, this);        
                // Computed inside the loop because a rejected attempt clears the whole hand, so
                // the next attempt refills every slot.
                var lettersNumberToComplete = MaxLettersNumber - LettersNumber;
                // In joker games a joker from the pull goes to slot 0 before the random tiles,
                // shifting existing letters right, and uses up one of the slots to complete.
                if (isJokerGame && !ContainsJoker() && lettersPull.Contains(' '))
                {
                    atLeastOneLetterHasBeenAdded = true;
                    // try to put the Joker at first position
                    InsertLetterAt(0, ' ');
                    lettersPull.Remove(' ');
                    lettersNumberToComplete--;
                }
                // Stops early once the pull list is empty, leaving the remaining slots unfilled.
                for (int i = 0; i < lettersNumberToComplete; i++)
                {
                    if (lettersPull.Count == 0)
                    {
                        break;
                    }
                    var tile = LettersHelper.GetRandomTile(lettersPull, usingOverallNeeded);
                    AddLetter(tile);
                    atLeastOneLetterHasBeenAdded = true;
                }
                handIsValid = IsHandValid(lettersPullMode, neededOverallLetterTypeNumber, rejectPossibility);
                iterationNumber++;
                // An invalid hand is cleared and redrawn; the loop ends after 100 attempts
                // whatever the result.
                if (!handIsValid)
                {
                    Clear();
                    if (!isFirstHandGeneration)
                    {
                        hasLettersBeenRejected = true;
                    }
                }
            } while (!handIsValid && iterationNumber < 100);
        }
        
        var handGenerateResult = GenerateHandResult.DEFAULT;        
        // Rejection takes precedence over BAG_EMPTY; BAG_EMPTY needs a non-empty pull at the start
        // and an empty pull list at the end.
        if (hasLettersBeenRejected)
        {
            handGenerateResult = GenerateHandResult.LETTERS_REJECTED;
        }
        else if (!gameOver && lettersPull.Count == 0)
        {
            handGenerateResult = GenerateHandResult.BAG_EMPTY;
        }
        return new Pair<GenerateHandResult, bool>(handGenerateResult, atLeastOneLetterHasBeenAdded);
    }
    
    /// <summary>
    /// Fills empty slots from the caller's lettersPull with no validity check. In joker games an
    /// available joker goes to slot 0 first. Letters in excludedLetters are skipped unless every
    /// remaining tile is excluded.
    /// </summary>
    public void GenerateRandomClassicHand(List<char> lettersPull, bool isJokerGame, IEnumerable<char> excludedLetters = null)
    {
        if (TrySetDebugHand())
        {
            return;
        }
        bool usingOverall = !isJokerGame;
        var lettersNumberToComplete = MaxLettersNumber - LettersNumber;
        if (isJokerGame && !ContainsJoker() && lettersPull.Contains(' '))
        {
            // try to put the Joker at first position
            InsertLetterAt(0, ' ');
            lettersPull.Remove(' ');
            lettersNumberToComplete--;
        }
        for (int i = 0; i < lettersNumberToComplete; i++)
        {
            if (lettersPull.Count == 0)
            {
                break;
            }
            // Letters just switched back in are drawn only when nothing else is left.
            var drawable = excludedLetters == null ? lettersPull : lettersPull.Where(letter => !excludedLetters.Contains(letter)).ToList();
            if (drawable.Count == 0)
                drawable = lettersPull;
            var tile = LettersHelper.GetRandomTile(drawable, usingOverall);
            // When a filtered copy was drawn from, the tile is taken out of lettersPull here so
            // that the caller's pull matches what went into the hand.
            if (drawable != lettersPull)
                lettersPull.Remove(tile);
            AddLetter(tile);
        }
    }

    /// <summary>
    /// Returns true only when debugHand has letters; the hand is then cleared first so those
    /// letters fill the slots from index 0. movesNumber is not read.
    /// </summary>
    private bool TrySetDebugHand(int movesNumber = -1)
    {
        var debugHand = "";
        if (debugHand.Length > 0)
        {
            Clear();
        }
        foreach (char letter in debugHand)
        {
            AddLetter(letter);            
        }
        return debugHand.Length > 0;
    }

    /// <summary>
    /// Chooses from the board's letters pull how many consonants and vowels a drawn hand must each
    /// hold, and how strictly IsHandValid counts them. In DUPLICATE mode before 15 moves it asks
    /// for 2 of each, first with non-strict pull counts (CAN_REJECT_UGLY_HAND) and then strict ones
    /// (CANT_REJECT_UGLY_HAND). Otherwise it tries 1 of each in the same way, then a Y with 0
    /// needed. If the pull allows none of these, CANT_REJECT_HAND accepts any hand.
    /// </summary>
    private static Tuple<int, RejectPossibility, bool> HowManyLetterTypeNeeded(Board board, LettersPullMode lettersPullMode, bool isJokerGame)
    {
        var lettersPull = BaseLettersPull.GetLettersPull(board);
        var neededOverallLetterTypeNumber = 0;
        var rejectPossibility = RejectPossibility.CANT_REJECT_HAND;
        var usingOverallNeeded = !isJokerGame;
        switch (lettersPullMode)
        {
            case LettersPullMode.DUPLICATE:
                bool applyOldMethod = false;
                if (board.MovesNumber < 15)
                {
                    if (LettersHelper.GetConsonantsNumber(lettersPull, false) >= 2 && LettersHelper.GetVowelsNumber(lettersPull, false) >= 2)
                    {
                        neededOverallLetterTypeNumber = 2;
                        rejectPossibility = RejectPossibility.CAN_REJECT_UGLY_HAND;
                    }
                    else if (LettersHelper.GetConsonantsNumber(lettersPull, true) >= 2 && LettersHelper.GetVowelsNumber(lettersPull, true, true) >= 2)
                    {
                        if (isJokerGame)
                        {
                            // With exactly two jokers in the pull and no consonant or no vowel by
                            // the non-strict count, usingOverallNeeded is switched on for
                            // GetRandomTile.
                            var jokerNumber = lettersPull.Count(x => x == ' ');
                            if (jokerNumber == 2)
                            {
                                if (LettersHelper.GetConsonantsNumber(lettersPull, false) == 0 || LettersHelper.GetVowelsNumber(lettersPull, false, true) == 0)
                                {
                                    usingOverallNeeded = true;
                                }
                            }
                        }
                        neededOverallLetterTypeNumber = 2;
                        rejectPossibility = RejectPossibility.CANT_REJECT_UGLY_HAND;
                    }
                    else
                    {
                        applyOldMethod = true;
                    }
                }
                else
                {
                    applyOldMethod = true;
                }

                if (applyOldMethod)
                {
                    if (LettersHelper.GetConsonantsNumber(lettersPull, false) >= 1 && LettersHelper.GetVowelsNumber(lettersPull, false) >= 1)
                    {
                        neededOverallLetterTypeNumber = 1;
                        rejectPossibility = RejectPossibility.CAN_REJECT_UGLY_HAND;
                    }
                    else if (LettersHelper.GetConsonantsNumber(lettersPull, true) >= 1 && LettersHelper.GetVowelsNumber(lettersPull, true, true) >= 1)
                    {
                        neededOverallLetterTypeNumber = 1;
                        rejectPossibility = RejectPossibility.CANT_REJECT_UGLY_HAND;
                    }
                    else if (lettersPull.Contains('Y'))
                    {
                        neededOverallLetterTypeNumber = 0;
                        rejectPossibility = RejectPossibility.CANT_REJECT_UGLY_HAND;
                    }
                }

                break;
            // No requirement: every drawn hand is accepted.
            case LettersPullMode.NO_RULE:
            default:
                neededOverallLetterTypeNumber = 0;
                rejectPossibility = RejectPossibility.CANT_REJECT_HAND;
                usingOverallNeeded = !isJokerGame;
                break;
        }

        return new Tuple<int, RejectPossibility, bool>(neededOverallLetterTypeNumber, rejectPossibility, usingOverallNeeded);
    }

    /// <summary>
    /// In DUPLICATE mode, with fewer than two jokers and either no joker or fewer than 15 moves
    /// played, the hand is checked against a limit. The limit is maxHandLettersNumber plus jokers
    /// minus one before move 15, and maxHandLettersNumber after. With 7 and no joker at move 3 the
    /// limit is 6: a hand of 5 letters passes, while 6 or 7 letters depend on both ContainsLessThan
    /// checks (&amp;&amp; binds before ||). Every other case returns true.
    /// </summary>
    public bool CanHandBeValid(int playedMovesNumber, LettersPullMode lettersPullMode, int maxHandLettersNumber)
    {
        switch (lettersPullMode)
        {
            case LettersPullMode.DUPLICATE:
                if (JokersNumber < 2 && (JokersNumber == 0 || playedMovesNumber < 15))
                {
                    var limit = maxHandLettersNumber + (playedMovesNumber < 15 ? JokersNumber - 1 : 0);
                    return LettersNumber < limit || LettersHelper.ContainsLessThanXVowels(LettersTable, limit, false, true) && LettersHelper.ContainsLessThanXConsonants(LettersTable, limit, false);
                }
                return true;
            case LettersPullMode.NO_RULE:
            default:
                return true;
        }
    }
    
    /// <summary>
    /// Each entry clears one slot, the leftmost still holding that letter, so repeated entries
    /// remove that many copies; letters not in the hand are ignored.
    /// </summary>
    public void RemoveLetters(IEnumerable<char> letters)
    {
        foreach (char letter in letters)
        {
            for (int j = 0; j < MaxLettersNumber; j++)
            {
                if (!GetLetterAt(j).HasValue)
                {
                    continue;
                }
                if (GetLetterAt(j)!.Value == letter)
                {
                    LettersTable[j] = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// All slot indices holding letter, in ascending order; an empty list when the letter is
    /// absent.
    /// </summary>
    public List<int> IndicesOf(char letter)
    {
        List<int> indexes = [];
        for (int i = 0; i < MaxLettersNumber; i++)
        {
            if (GetLetterAt(i).HasValue)
            {
                if (GetLetterAt(i)!.Value == letter)
                {
                    indexes.Add(i);
                }
            }
        }
        return indexes;
    }
    
    public char? GetLetterAt(int index) => LettersTable[index];

    /// <summary>
    /// Fills the first empty slot in the caller's order of indices; returns false and leaves the
    /// hand unchanged when every listed slot is taken.
    /// </summary>
    internal bool AddLetterAtFirstPossiblePlace(IEnumerable<int> indices, char letter)
    {
        foreach (int index in indices)
        {
            if (GetLetterAt(index) == null)
            {
                ReplaceLetterAt(index, letter);
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Empties slot index by pushing letters toward the nearest empty slot on the side of
    /// currentHoleIndex, and returns every index it wrote or cleared. Nothing changes, and the set
    /// is empty, when slot index is already empty, when currentHoleIndex equals index, or when that
    /// side has no empty slot. Example: A, B, null, C with index 0 and currentHoleIndex 2 finds the
    /// hole at 2 and moves B to 2 and A to 1, giving null, A, B, C and changes {0, 1, 2}.
    /// </summary>
    public ISet<int> MakeRoomAround(int index, int currentHoleIndex)
    {
        ISet<int> changes = new HashSet<int>();
        if (GetLetterAt(index) != null)
        {
            var foundHole = -1;
            if (currentHoleIndex < index)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (GetLetterAt(i) == null)
                    {
                        foundHole = i;
                        break;
                    }
                }    
            }
            else if (currentHoleIndex > index)
            {
                for (int i = index + 1; i < MaxLettersNumber; i++)
                {
                    if (GetLetterAt(i) == null)
                    {
                        foundHole = i;
                        break;
                    }
                }    
            }
            if (foundHole != -1)
            {
                if (foundHole < index)
                {
                    changes.Add(foundHole);
                    // Walks from the hole up to index, pulling each next letter down one slot, so
                    // slot index ends empty.
                    for (int i = foundHole; i < index; i++)
                    {
                        if (GetLetterAt(i + 1) != null)
                        {
                            ReplaceLetterAt(i, GetLetterAt(i + 1)!.Value);
                            RemoveAt(i + 1);
                            changes.Add(i + 1);
                        }
                    }
                }
                else if (foundHole > index)
                {
                    changes.Add(foundHole);
                    // Mirror of the loop above, walking down from the hole and pulling each
                    // previous letter up one slot.
                    for (int i = foundHole; i > index; i--)
                    {
                        if (GetLetterAt(i - 1) != null)
                        {
                            ReplaceLetterAt(i, GetLetterAt(i - 1)!.Value);
                            RemoveAt(i - 1);
                            changes.Add(i - 1);
                        }
                    }
                }
            }
        }
        return changes;
    }

    /// <summary>
    /// Multiset difference: each letter of newHandLetters cancels one matching letter in a copy of
    /// this hand, and unmatched letters go into the result, packed to the left. With this hand A, B
    /// and the new hand A, B, B the result holds one B. This hand is not modified.
    /// </summary>
    public HandLetters GetNewlyAddedLetters(HandLetters newHandLetters)
    {
        HandLetters originalHandLetters = new HandLetters(this);
        HandLetters result = new HandLetters(MaxLettersNumber);
        foreach (char? character in newHandLetters.LettersTable)
        {
            if (!character.HasValue)
            {
                continue;
            }
            if (originalHandLetters.Contains(character))
            {
                originalHandLetters.Remove(new char?(character.Value));
            }
            else
            {
                result.AddLetter(character.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// Multiset intersection in this hand's slot order: a letter is kept only while an unused copy
    /// remains in handLetters, so A, A, B against A, B gives A, B.
    /// </summary>
    public HandLetters GetCommonLetters(HandLetters handLetters)
    {
        HandLetters originalHandLetters = new HandLetters(handLetters);
        HandLetters result = new HandLetters(MaxLettersNumber);
        foreach (char? character in LettersTable)
        {
            if (character.HasValue &&  originalHandLetters.Contains(character))
            {
                originalHandLetters.Remove(new char?(character.Value));
                result.AddLetter(character.Value);
            }
        }
        return result;
    }

    public bool Contains(char? letter) => LettersTable.Any(handLetter => handLetter.HasValue && handLetter.Equals(letter));

    public bool ContainsJoker() => Contains(' ');

    /// <summary>
    /// Replaces LettersTable with a new array of the other hand's size and copies its slots, so
    /// this hand may change size and never shares the array with handLetters.
    /// </summary>
    public void Apply(HandLetters handLetters)
    {
        LettersTable = new char?[handLetters.MaxLettersNumber];
        Array.Copy(handLetters.LettersTable, 0, LettersTable, 0, MaxLettersNumber);
    }

    /// <summary>
    /// Moves letters into the leading slots in their current order, leaving the empty slots at the
    /// end.
    /// </summary>
    public void CompactToLeft()
    {
        var newHandLetters = new HandLetters(MaxLettersNumber);
        foreach (char? letter in LettersTable)
        {
            if (letter.HasValue)
            {
                newHandLetters.AddLetter(letter.Value);
            }
        }
        Apply(newHandLetters);
    }

    /// <summary>
    /// Sorts the present letters with HandLettersSortComparer, so jokers come last, and lays them
    /// out from slot 0 with no empty slots between them.
    /// </summary>
    public void SortAlphabetically()
    {
        char[] charList = ToString().ToCharArray();
        Array.Sort(charList, new HandLettersSortComparer());
        var newHandLetters = new HandLetters(new string(charList), MaxLettersNumber);
        Apply(newHandLetters);
    }

    /// <summary>
    /// Draws into a copy of handLetters, copies the result back at the end, and returns the last
    /// draw result and the possibly raised vocabulary level. giveUp is true when the pull holds
    /// more letters than PulledLettersNumber minus the letters already in hand. In that case a
    /// drawn hand is kept only if BoardPage's check returns true; otherwise the copy is reset to
    /// the original and another attempt is made. Without giveUp the level is raised until the check
    /// passes, with ADULT always passing, and the loop ends after that attempt.
    /// </summary>
    public static Tuple<GenerateHandResult, VocLevel> GenerateNewHand(HandLetters handLetters, LettersPullMode lettersPullMode, Board board, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
    {
        GenerateHandResult generateHandResult;
        var oldHandLetters = new HandLetters(handLetters);
        var giveUp = BaseLettersPull.GetLettersPull(board, oldHandLetters).Count > gameSettings.PulledLettersNumber - oldHandLetters.LettersNumber;
        bool validHand = true;
        var positivePotentialWordsNeeded = ComputeNeededHandGenerationNumber(board.MovesNumber, vocLevel);
        bool atLeastOneLetterHasBeenAddedOrHasLettersBeenRejected;
        do
        {
            // On the last allowed attempt below ADULT, the level goes up one step and the attempt
            // budget is recomputed. A CHILD search before move 12 has 100 attempts; when the
            // counter reaches 1 the level becomes TEENAGER, and the counter resets to 100 if fewer
            // than 15 moves were played.
            if (positivePotentialWordsNeeded == 1 && vocLevel < VocLevel.ADULT)
            {
                vocLevel += 1;
                positivePotentialWordsNeeded = ComputeNeededHandGenerationNumber(board.MovesNumber, vocLevel);
            }
            var generateRandomHandResult = oldHandLetters.GenerateRandomHand(lettersPullMode, board, isJokerGame);
            generateHandResult = generateRandomHandResult.first;
            atLeastOneLetterHasBeenAddedOrHasLettersBeenRejected = generateRandomHandResult.second;
            // If no letter was added, the vocabulary check is skipped and the loop stops.
            if (atLeastOneLetterHasBeenAddedOrHasLettersBeenRejected)
            {
                bool? topCorrespondsToVocLevel = BoardPage.DoesTopCorrespondsToVocLevel(oldHandLetters, board, gameSettings, odsNum, vocLevel);
                if (giveUp)
                {
                    // A null result counts as a failure here.
                    validHand = topCorrespondsToVocLevel.HasValue && topCorrespondsToVocLevel.GetValueOrDefault();
                    if (!validHand)
                    {
                        oldHandLetters = new HandLetters(handLetters);
                    }
                }
                else
                {
                    // Only an explicit false raises the level; null ends the loop.
                    while (topCorrespondsToVocLevel == false)
                    {
                        vocLevel += 1;
                        // adult level has no need to check potential words corresponds to voc level because there is no longuest word, longuest word is no need to be checked first
                        topCorrespondsToVocLevel = vocLevel == VocLevel.ADULT
                            ? true
                            : BoardPage.DoesTopCorrespondsToVocLevel(oldHandLetters, board, gameSettings, odsNum, vocLevel);
                    }
                }
            }
            positivePotentialWordsNeeded--;
        } while (atLeastOneLetterHasBeenAddedOrHasLettersBeenRejected && (!validHand && positivePotentialWordsNeeded > 0));
        // Reached only once the budget runs out with giveUp set; the copy was then reset, so
        // handLetters ends unchanged.
        if (!validHand)
        {
            Logger.Log("HAND IS NOT VALID");
        }
        handLetters.Apply(oldHandLetters);
        return new Tuple<GenerateHandResult, VocLevel>(generateHandResult, vocLevel);
    }

    /// <summary>
    /// Attempt budget for GenerateNewHand: CHILD gets 100 before move 12 and TEENAGER 100 before
    /// move 15, 50 afterwards, ADULT 10. Other levels hit the assertion and get 0.
    /// </summary>
    private static int ComputeNeededHandGenerationNumber(int movesNumber, VocLevel vocLevel)
    {
        switch (vocLevel)
        {
            case VocLevel.CHILD:
                if (movesNumber < 12)
                {
                    return 100;
                }
                return 50;
            case VocLevel.TEENAGER:
                if (movesNumber < 15)
                {
                    return 100;
                }
                return 50;
            case VocLevel.ADULT:
                return 10;
            default:
                AssertTool.ShouldNotBeCalled();
                return 0;
        }
    }
    
    /// <summary>
    /// Inverse of NewHandTable: expands each letter count into that many slots, packed to the left
    /// in the dictionary's key order; letters beyond overallSize find no empty slot and are not
    /// added.
    /// </summary>
    public static HandLetters HandSparseArrayToHandLetters(Dictionary<char, int> handLettersTable, int overallSize)
    {
        var handLetters = new HandLetters(overallSize);
        foreach (char letter in handLettersTable.Keys)
        {
            for (int i = 0; i < handLettersTable[letter]; i++)
            {
                handLetters.AddLetter(letter);
            }
        }
        return handLetters;
    }
    
    /// <summary>
    /// Comparison that ignores positions and empty slots: the letter counts must be equal, then the
    /// sorted letter strings must match.
    /// </summary>
    public bool ContainsSameLetters(HandLetters handLetters)
    {
        if (LettersNumber == handLetters.LettersNumber)
        {
            var oldHandLetters = new HandLetters(this);
            var newHandLetters = new HandLetters(handLetters);
            var oldHandLettersList = oldHandLetters.LettersTable.Where(letter => letter != null).Select(letter => (char)letter!).ToList();
            var newHandLettersList = newHandLetters.LettersTable.Where(letter => letter != null).Select(letter => (char)letter!).ToList();
            
            oldHandLettersList.Sort();
            newHandLettersList.Sort();
            string oldHandLettersStr = string.Join("", oldHandLettersList);
            string newHandLettersStr = string.Join("", newHandLettersList);
            
            return oldHandLettersStr.Equals(newHandLettersStr);
        }
        return false;
    }
}
