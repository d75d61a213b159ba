/*
 * Searches a word graph stored as a flat array of packed ints. In each int the low 8 bits hold a
 * character, bit 8 is a terminal flag, bit 9 is a last-child flag and bits 10 and up hold the
 * array index of the node's first child; children sit next to each other and the root's int is at
 * index 0. Subwords runs a depth-first search with an explicit stack of StackEntry records, each
 * holding a packed node, the rack letters still unused, the text built so far and a position in
 * the token list made by processPattern. AddCandidates and AddCandidatesFromLetters decide which
 * children to push, and each popped entry is checked against the current token. Contains,
 * GetChildrenNumber and GetChildAt walk the same layout one child at a time, and Store writes the
 * array out as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using TalreLia.tools;

namespace TalreLia.dawg
{
    public sealed class Dawg
    {
        /// <summary>
        /// Matches reports a hit as soon as any run of letters or '?' appears anywhere in the
        /// input; the whole string does not have to consist of such characters.
        /// </summary>
        private static readonly Regex LettersRegex = new Regex("[A-Za-z?]+", RegexOptions.Compiled);
        private static readonly Regex PatternRegex = new Regex("\\$?[A-Z?]*\\$?", RegexOptions.Compiled);
        /// <summary>
        /// The array is cloned, so later writes by the caller do not change this graph.
        /// </summary>
        public Dawg(int[] ints)
        {
            Nodes = (int[])ints.Clone();
        }

        /// <summary>
        /// Every node value passed between the methods of this class is one of these packed ints,
        /// not a position in the array; only the first-child field inside a value is a position.
        /// </summary>
        private int[] Nodes { get; }

        /// <summary>
        /// This is the packed value of the root, not its index; Subwords recognises the root by
        /// comparing popped node values with Nodes[0].
        /// </summary>
        public int Root => Nodes[0];

        public IEnumerable<string> Subwords(string letters, string pattern)
        {
            // Invalid input gives null rather than an empty set. Otherwise results go into a set,
            // so a word reached along several paths is returned once.
            if (!LettersValid(letters)) return null;
            if (!PatternValid(pattern)) return null;

            IList<PatternToken> patternTokens = processPattern(pattern); // transforme le pattern en liste
            int patternTokensSize = patternTokens.Count;

            ISet<string> words = new HashSet<string>();
            Stack<StackEntry> stack = new Stack<StackEntry>();
            // The search starts at the root with the rack upper-cased to match the stored
            // characters and an empty subword. Outside required pattern tokens, each step spends
            // one rack letter equal to the node's character or, failing that, one blank '?'.
            stack.Push(new StackEntry(Nodes[0], letters.ToUpper().ToCharArray(), "", 0));
            while (stack.Count > 0)
            {
                StackEntry entry = stack.Pop();
                int patternIndex = entry.patternIndex;
                char[] entryLetters = entry.chars;
                int node = entry.node;
                char nodeValue = GetChar(node);

                // While tokens remain, the popped node must fit patternTokens[patternIndex]. Once
                // all tokens are used, the else branch extends the word freely with rack letters.
                if (patternIndex < patternTokensSize)
                {
                    var patternToken = patternTokens[patternIndex];
                    if (patternToken.required)
                    {
                        var subword = new StringBuilder(entry.subword.Length + 1).Append(entry.subword);
                        IList<int> wildcardPositions = entry.wildcardPositions;
                        switch (patternToken.letter)
                        {
                            // Closing '$' token (-1). AddCandidates pushed the same node again, so
                            // the word built so far is kept only if this node ends a word, and
                            // nothing is extended past it.
                            case -1:
                                if (CanTerminate(node)) words.Add(entry.subword);
                                continue;
                            // Required '?' (63 is '?'). Any node character fits if it is in the
                            // rack, otherwise a blank must be held. The rack is not reduced here,
                            // and the position is recorded only when a blank is needed.
                            case 63:
                                if (!Array.Exists(entryLetters, element => element == nodeValue))
                                {
                                    if (!Array.Exists(entryLetters, element => element == '?')) continue;
                                        // The list is copied before adding, so entries already on
                                        // the stack that share the old list stay unchanged.
                                        wildcardPositions = wildcardPositions == null ? new List<int>() : new List<int>(entry.wildcardPositions);
                                        wildcardPositions.Add(entry.subword.Length);
                                }
                                subword.Append(nodeValue);
                                break;
                            // A fixed letter, or the leading '$' token (0), which fits a node
                            // whose character is 0 (the root at the start). A character of 0 is
                            // never appended.
                            default:
                                if (nodeValue != patternToken.letter) continue;
                                if (nodeValue != 0)
                                {
                                    subword.Append(nodeValue);
                                }
                                break;
                        }

                        // Matching a required token advances the pattern. A word is recorded here
                        // when that was the last token and the node ends a word, e.g. the node for
                        // the final 'B' of "$AB", which has no closing '$'.
                        patternIndex++;
                        if (patternIndex == patternTokensSize && CanTerminate(node)) words.Add(subword.ToString());
                        AddCandidates(stack, patternTokens, patternIndex, node, entryLetters, subword.ToString(), wildcardPositions);
                        continue;
                    }
                    // Optional leading letter while at the root. Nothing is spent yet, so children
                    // are pushed both for the anchor letter itself and for every rack letter.
                    if (node == Nodes[0])
                    {
                        AddCandidates(stack, patternTokens, patternIndex, node, entryLetters, entry.subword, entry.wildcardPositions);
                        continue;
                    }
                    // Optional leading '?'. The node's character is spent from the rack (or as a
                    // blank), and the search continues both past the token and still before it, so
                    // further rack letters may come first.
                    if (63 == patternToken.letter)
                    {
                        IList<int> wildcardPositions = entry.wildcardPositions;
                        var subword = new StringBuilder(entry.subword.Length + 1).Append(entry.subword).Append(nodeValue);
                        char[] remainingLetters;
                        int index = Array.FindIndex(entryLetters, element => element == nodeValue);
                        if (index > -1) remainingLetters = RemoveIndex(entryLetters, index);
                        else
                        {
                            index = Array.FindIndex(entryLetters, element => element == '?');
                            if (index <= -1) continue;
                            remainingLetters = RemoveIndex(entryLetters, index);
                            // Copied before adding, for the same reason as the copy in the
                            // required '?' case.
                            wildcardPositions = wildcardPositions == null ? new List<int>() : new List<int>(entry.wildcardPositions);
                            wildcardPositions.Add(entry.subword.Length);
                        }
                        patternIndex += 1;
                        if (patternIndex == patternTokensSize && CanTerminate(node)) words.Add(subword.ToString());
                        AddCandidates(stack, patternTokens, patternIndex, node, remainingLetters, subword.ToString(), wildcardPositions);
                        AddCandidates(stack, patternTokens, patternIndex - 1, node, remainingLetters, subword.ToString(), wildcardPositions);
                    }
                    else
                    {
                        // Optional leading letter. The node may be a free rack letter placed
                        // before the anchor, which keeps patternIndex. If its character equals the
                        // anchor, it may also be the anchor itself, which advances patternIndex
                        // without spending a rack letter.
                        var subword = new StringBuilder(entry.subword.Length + 1).Append(entry.subword).Append(nodeValue);
                        IList<int> wildcardPositions = entry.wildcardPositions;
                        char[] remainingLetters = null;
                        // Becomes false when the node's character is neither in the rack nor
                        // coverable by a blank; then only the anchor route below remains.
                        bool websterDeprecated = true;
                        int index = Array.FindIndex(entryLetters, element => element == nodeValue);
                        if (index > -1) remainingLetters = RemoveIndex(entryLetters, index);
                        else
                        {
                            index = Array.FindIndex(entryLetters, element => element == '?');
                            if (index > -1)
                            {
                                remainingLetters = RemoveIndex(entryLetters, index);
                                wildcardPositions = wildcardPositions == null ? new List<int>() : new List<int>(entry.wildcardPositions);
                                wildcardPositions.Add(entry.subword.Length);
                            }
                            else websterDeprecated = false;
                        }
                        if (websterDeprecated)
                        {
                            AddCandidates(stack, patternTokens, patternIndex, node, remainingLetters, subword.ToString(), wildcardPositions);
                        }
                        if (nodeValue == patternToken.letter)
                        {
                            patternIndex += 1;
                            if (patternIndex == patternTokensSize && CanTerminate(node)) words.Add(subword.ToString());
                            // The anchor comes from the pattern, so the unreduced rack
                            // entryLetters and the earlier wildcard list are passed on.
                            AddCandidates(stack, patternTokens, patternIndex, node, entryLetters, subword.ToString(), entry.wildcardPositions);
                        }
                    }
                }
                else
                {
                    var subword = new StringBuilder(entry.subword.Length + 1).Append(entry.subword);
                    IList<int> wildcardPositions = entry.wildcardPositions;
                    char[] chars = entry.chars;
                    // At the root nothing is spent or appended; the search only fans out to the
                    // root's children.
                    if (node != Nodes[0])
                    {
                        int index = Array.FindIndex(entryLetters, element => element == nodeValue);
                        if (index > -1) chars = RemoveIndex(entryLetters, index);
                        else
                        {
                            index = Array.FindIndex(entryLetters, element => element == '?');
                            // No matching letter and no blank left, so this branch ends.
                            if (index <= -1) continue;
                            chars = RemoveIndex(entryLetters, index);
                            wildcardPositions = wildcardPositions == null ? new List<int>() : new List<int>(entry.wildcardPositions);
                            wildcardPositions.Add(entry.subword.Length);
                        }

                        if (nodeValue != 0)
                        {
                            subword.Append(nodeValue);
                        }

                        // With the pattern fully matched, every word-ending node reached from here
                        // is a result. For example, with rack "AB" and no pattern, the path root,
                        // B, A yields "B" and then "BA" wherever those nodes end words.
                        if (CanTerminate(node)) words.Add(subword.ToString());
                    }
                    // The reduced rack is passed on, so each rack letter is spent at most once
                    // along a path.
                    AddCandidatesFromLetters(stack, node, chars, subword.ToString(), wildcardPositions, patternIndex);
                }
            }
            return words;
        }

        private static char[] RemoveIndex(char[] array, int removeIndex)
        {
            // Copies every element except the one at removeIndex; e.g. ['A','B','A'] with index 1
            // gives ['A','A']. Each caller passes an index that Array.FindIndex has just found, so
            // the index is in range.
            char[] newArray = new char[array.Length - 1];
            for (int i = 0, j = 0; i < array.Length; i++)
            {
                if (i == removeIndex) continue;
                newArray[j] = array[i];
                j += 1;
            }
            return newArray;
        }

        private ChildIterator GetChildIterator(int parent)
        {
            return new ChildIterator(parent, Nodes);
        }

        private static bool LettersValid(string letters)
        {
            // A null or one-character rack is rejected, and Subwords then returns null.
            if (ReferenceEquals(null, letters) || letters.Length < 2) return false;
            return LettersRegex.Matches(letters).Count > 0;
        }

        private static bool PatternValid(string pattern)
        {
            // A null pattern is accepted; it later yields no tokens, so the search uses rack
            // letters only.
            if (ReferenceEquals(null, pattern)) return true;
            return PatternRegex.Matches(pattern).Count > 0;
        }

        private IList<PatternToken> processPattern(string pattern)
        {
            IList<PatternToken> tokens = new List<PatternToken>();
            // A leading '$' becomes a required 0 and any other first character an optional anchor.
            // Middle characters are required, and a last character is added only when the pattern
            // has at least two characters, with '$' becoming -1. For example, "$A?B$" gives 0,
            // 'A', '?', 'B', -1, all required.
            if (!string.IsNullOrEmpty(pattern))
            {
                int patternLength = pattern.Length;
                char head = pattern[0];
                if ('$' == head) tokens.Add(new PatternToken(0, true));
                else tokens.Add(new PatternToken(head, false));
                // Covers indices 1 to length-2 and leaves the last character to the tail handling;
                // for a two-character pattern it runs zero times.
                for (int i = 1; i < patternLength - 1; i++)
                    tokens.Add(new PatternToken(pattern[i], true));
                char tail = pattern[patternLength - 1];
                if (patternLength > 1)
                {
                    if ('$' == tail) tokens.Add(new PatternToken(-1, true));
                    else tokens.Add(new PatternToken(tail, true));
                }
            }
            return tokens;
        }
        private int FindChild(int node, char c)
        {
            // Scans the children of node in stored order and returns the packed int of the first
            // child whose character is c, or -1.
            ChildIterator childIterator = GetChildIterator(node);
            while (childIterator.HasNext())
            {
                childIterator.MoveNext();
                int child = childIterator.Current;
                if (GetChar(child) == c) return child;
            }
            return -1;
        }

        private void AddCandidates(Stack<StackEntry> stack, IList<PatternToken> patternTokens, int patternIndex,
            int node, char[] letters, string subword, IList<int> wildcardPositions)
        {
            // For the closing '$', the node itself is pushed, so the next pop tests whether it
            // ends a word. For a required '?', all children are pushed when a blank is held,
            // otherwise the child for each distinct rack letter. For a required letter, only that
            // letter's child is pushed. For the optional anchor, its child plus the rack-letter
            // children are pushed. Past the last token, only rack letters decide.
            if (patternIndex < patternTokens.Count)
            {
                PatternToken patternToken = patternTokens[patternIndex];
                if (patternToken.required)
                    switch (patternToken.letter)
                    {
                        case -1:
                            stack.Push(new StackEntry(node, letters, subword, wildcardPositions, patternIndex));
                            break;
                        case 63:
                            // required wildcard. any char different from '?' can be bound to it.
                            foreach (char c in GetUniqueLetters(letters))
                            {
                                // if '?', we expand the branch
                                if (Array.FindIndex(letters, element => element == '?') > -1)
                                {
                                    ChildIterator childIterator = GetChildIterator(node);
                                    while (childIterator.HasNext())
                                    {
                                        childIterator.MoveNext();
                                        stack.Push(new StackEntry(childIterator.Current, letters, subword, wildcardPositions, patternIndex));
                                    }
                                }
                                else
                                {
                                    int child = FindChild(node, c);
                                    if (-1 != child)
                                    {
                                        stack.Push(new StackEntry(child, letters, subword, wildcardPositions, patternIndex));
                                    }
                                }
                            }
                            break;
                        default:
                        {
                            int child = FindChild(node, (char)patternToken.letter);
                            if (child != -1)
                            {
                                stack.Push(new StackEntry(child, letters, subword, wildcardPositions, patternIndex));
                            }
                            break;
                        }
                    }
                else
                {
                    // Skipped for an optional '?', whose children come only from the rack below.
                    if (patternToken.letter != '?')
                    {
                        int child = FindChild(node, (char)patternToken.letter);
                        if (child != -1)
                        {
                            stack.Push(new StackEntry(child, letters, subword, wildcardPositions, patternIndex));
                        }
                    }
                    AddCandidatesFromLetters(stack, node, letters, subword, wildcardPositions, patternIndex);
                }
            }
            else
            {
                AddCandidatesFromLetters(stack, node, letters, subword, wildcardPositions, patternIndex);
            }
        }

        private void AddCandidatesFromLetters(Stack<StackEntry> stack, int node, char[] letters, string subword, IList<int> wildcardPositions, int patternIndex)
        {
            // Holding a blank lets any child follow, so all children are pushed; otherwise only
            // children whose characters are in the rack are pushed, one per distinct letter.
            if (Array.FindIndex(letters, element => element == '?') > -1)
            {
                ChildIterator childIterator = GetChildIterator(node);
                while (childIterator.HasNext())
                {
                    childIterator.MoveNext();
                    stack.Push(new StackEntry(childIterator.Current, letters, subword, wildcardPositions, patternIndex));
                }
            }
            else
                foreach (char c in GetUniqueLetters(letters))
                {
                    int child = FindChild(node, c);
                    if (-1 != child)
                    {
                        stack.Push(new StackEntry(child, letters, subword, wildcardPositions, patternIndex));
                    }
                }
        }

        private static IEnumerable<char> GetUniqueLetters(IEnumerable<char> letters)
        {
            // Collapses repeats so the same child is not looked up and pushed twice, e.g. for rack
            // "AAB" only A and B are tried.
            ISet<char> letterSet = new HashSet<char>();
            foreach (char c in letters) letterSet.Add(c);
            return letterSet;
        }
        public int GetChildrenNumber(int parent)
        {
            // Counts children by reading from the first child until one carries the last-child
            // flag; a first-child index of -1 gives zero.
            int childIndex = 0;
            int child = GetFirstChildIndex(parent);
            if (child != -1)
                do
                {
                    child = GetChildAt(parent, childIndex);
                    AssertTool.AssertIsTrue(child != -1);
                    childIndex++;
                } while (!IsLastChild(child));

            return childIndex;
        }

        public int GetChildAt(int parent, int index)
        {
            int child = GetFirstChildIndex(parent);
            AssertTool.AssertIsTrue(child != -1);
            // Children are stored next to each other, so child i sits at first-child index plus i;
            // index is not checked against the child count.
            return Nodes[child + index];
        }

        public bool Contains(string word)
        {
            // Words shorter than two letters are reported absent. Characters are compared as
            // given, and the builder upper-cases words, so lower-case input is not found.
            if (word.Length < 2) return false;
            int node = Root;
            for (int charIndex = 0; charIndex < word.Length; charIndex++)
            {
                char c = word[charIndex];
                int childrenNumber = GetChildrenNumber(node);
                bool found = false;
                for (int i = 0; i < childrenNumber; i++)
                {
                    int child = GetChildAt(node, i);
                    if (GetChar(child) == c)
                    {
                        node = child;
                        found = true;
                        break;
                    }
                }
                // The walk fails if any character has no matching child. It also fails if the node
                // for the last character does not end a word, so a stored prefix such as "AB" of
                // "ABC" is found only if it was itself added.
                if (!found || (charIndex == word.Length - 1 && !CanTerminate(node))) return false;
            }

            return true;
        }

        private sealed class ChildIterator : IEnumerator<int>
        {
            /// <summary>
            /// Array index of the next child to read; it starts at the parent's first child and
            /// advances after each read.
            /// </summary>
            int childIndex;

            internal ChildIterator(int parent, int[] nodes)
            {
                childIndex = GetFirstChildIndex(parent);
                TmpNodes = nodes;
            }

            private int[] TmpNodes { get; }

            public bool MoveNext()
            {
                // Passing the end throws instead of returning false, so the loops in this class
                // test HasNext before each MoveNext.
                if (!HasNext()) throw new Exception("Has no next item");
                Current = TmpNodes[childIndex++];
                return true;
            }

            public int Current { get; private set; }

            object System.Collections.IEnumerator.Current => Current;

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
            }

            public bool HasNext()
            {
                // Before the first MoveNext, Current is 0, whose last-child bit is clear, so the
                // first child is offered whenever a first-child index exists. Afterwards,
                // iteration stops once the child just read carried the last-child flag.
                if (childIndex == -1) return false;
                if (IsLastChild(Current)) return false;
                return true;
            }
        }

        private static int GetFirstChildIndex(int node)
        {
            // Arithmetic shift; bits 10 and up hold the first child's array index.
            return node >> 10;
        }

        private static bool IsLastChild(int node)
        {
            return ((node >> 9) & 1) == 1;
        }

        public static bool CanTerminate(int node)
        {
            return ((node >> 8) & 1) == 1;
        }

        public static char GetChar(int node)
        {
            // Only 8 bits are kept, so characters above 255 cannot be stored in a node.
            return (char)(node & 0xFF);
        }

        public void Store(string outputFilePath)
        {
            // Four bytes per int, copied in the machine's byte order, with no header or length
            // prefix.
            var bytes = new byte[Nodes.Length*4];
            Buffer.BlockCopy(Nodes, 0, bytes, 0, bytes.Length);
            File.WriteAllBytes(outputFilePath, bytes);
        }

        private class PatternToken
        {
            /// <summary>
            /// Character code to match, or 0 for a leading '$' and -1 for a trailing '$'. The code
            /// 63 is '?'.
            /// </summary>
            public readonly int letter;
            /// <summary>
            /// False only for a first pattern character other than '$', which lets rack letters
            /// come before it.
            /// </summary>
            public readonly bool required;

            public PatternToken(int letter, bool required)
            {
                this.letter = letter;
                this.required = required;
            }
        }

        private class StackEntry
        {
            /// <summary>
            /// Rack letters still available on this path. The array is cloned in the constructor,
            /// so entries never share one.
            /// </summary>
            public readonly char[] chars;
            public readonly int node;
            /// <summary>
            /// Index of the next pattern token this entry must satisfy.
            /// </summary>
            public readonly int patternIndex;
            public readonly string subword;
            /// <summary>
            /// Positions in subword that were filled by blanks. It is null until the first blank is
            /// used and is copied rather than changed when extended.
            /// </summary>
            public readonly IList<int> wildcardPositions;

            public StackEntry(int node, char[] chars, string subword, int patternIndex)
            {
                this.node = node;
                this.chars = (char[])chars.Clone();
                this.subword = subword;
                this.patternIndex = patternIndex;
            }

            public StackEntry(int node, char[] chars, string subword, IList<int> wildcardPositions, int patternIndex): this(node, chars, subword, patternIndex)
            {
                this.wildcardPositions = wildcardPositions;
            }
        }
    }
}
