/*
 * Builds two tries from the same word list, one of the words as given and one of each word
 * reversed, and turns either into a Dawg. Add walks or extends a trie for each word and marks its
 * last node terminal. Build(isReverse) first runs Compress, which numbers the nodes breadth-first,
 * counts each node's siblings, computes its distance to a terminal below it, and merges equal
 * only-child nodes at the same distance by pointing their parents at one shared node. Build then
 * renumbers the reachable nodes breadth-first from the root, so the root gets index 0, and packs
 * each one with Node.ToInteger into the int array that Dawg reads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.dawg.builder
{
    public class DawgBuilder
    {
        private Node normalRoot = new ((char)0);
        private Node reverseRoot = new ((char)0);
        /// <summary>
        /// Nodes in breadth-first order; Compress fills this list and Build clears and refills it.
        /// </summary>
        private readonly List<Node> normalNodeList = new();
        private readonly List<Node> reverseNodeList = new();
        /// <summary>
        /// Nodes grouped by childDepth, filled by Compress and used to choose merge candidates.
        /// </summary>
        private readonly Dictionary<int, List<Node>> normalChildDepths = new();
        private readonly Dictionary<int, List<Node>> reverseChildDepths = new();
        private int WordCount { get; set; } = 0;
        private int ReverseWordCount { get; set; } = 0;

        public void Add(string line)
        {
            // Null and one-character lines are ignored. Only the text before the first '/' is
            // kept, upper-cased; e.g. "chat/S" adds "CHAT" to the forward trie and "TAHC" to the
            // reverse trie.
            if (ReferenceEquals(null, line) || line.Length < 2) return;
            Logger.Log(line);

            string[] parts = line.Split('/');
            string word = parts[0].ToUpper();
            string reverse = TextTool.Reverse(word);

            // --- build normal DAWG ---
            char[] chars = word.ToCharArray();
            AddChars(chars, normalRoot, false);

            // --- build reverse DAWG ---
            chars = reverse.ToCharArray();
            AddChars(chars, reverseRoot, true);
        }

        private void AddChars(char[] chars, Node ptr, bool isReverse)
        {
            // Stays true only if every character already had a node.
            bool exists = true;

            foreach (char c in chars)
            {
                Node next = ptr.findChild(c);
                if (next != null)
                {
                    ptr = next;
                }
                else
                {
                    exists = false;
                    ptr = ptr.addChild(c);
                }
            }


            // A new path, or an existing path not yet marked terminal, is marked and counted,
            // while re-adding a stored word changes nothing. For example, adding "AB" after "ABC"
            // creates no node but marks B and counts one word.
            if (!(exists && ptr.terminal))
            {
                ptr.terminal = true;

                if (isReverse)
                    ReverseWordCount++;
                else
                    WordCount++;
            }
        }

        public DawgBuilder Add(string[] words)
        {
            foreach (string w in words) Add(w);
            return this;
        }

        public DawgBuilder Add(Collection<string> words)
        {
            foreach (string w in words) Add(w);
            return this;
        }
        
        public int NodeCount()
        {
            int count = 0;
            // Counts visits in the forward trie through child and nextChildren; after Compress, a
            // shared node is counted once for each parent that reaches it.
            Stack<Node> stack = new();
            stack.Push(normalRoot);
            while (stack.Any())
            {
                Node n = stack.Pop();
                count += 1;
                foreach (Node child in n.nextChildren) stack.Push(child);
                if (n.child != null) stack.Push(n.child);
            }

            return count;
        }

        private bool Contains(string word)
        {
            if (ReferenceEquals(null, word) || word.Length < 2) return false;
            // Same walk as Add, but read-only and only on the forward trie.
            word = word.ToUpper();
            char[] chars = word.ToCharArray();
            Node ptr = normalRoot;
            foreach (char c in chars)
            {
                ptr = ptr.findChild(c);
                if (ptr == null) return false;
            }

            return ptr.terminal;
        }

        private void Compress(bool isReverse)
        {
            var queue = new LinkedList<Node>();
            int idx = 0;
            var r = isReverse ? reverseRoot : normalRoot;
            var nodeList = isReverse ? reverseNodeList : normalNodeList;
            var childDepths = isReverse ? reverseChildDepths : normalChildDepths;
            // First pass: breadth-first numbering into nodeList. siblings is set to the number of
            // other children of the same parent; the root has no parent and is skipped.
            queue.AddLast(r);
            while (queue.Any())
            {
                Node n = queue.First.Value;
                queue.RemoveFirst();
                n.index = idx++;
                if (!ReferenceEquals(r, n))
                    n.siblings = n.parent.nextChildren.Count - 1
                                 + (ReferenceEquals(null, n.parent.child) ? 0 : 1);
                nodeList.Add(n);
                foreach (var nn in n.nextChildren) queue.AddLast(nn);
                if (n.child != null) queue.AddLast(n.child);
            }

            // Second pass: from each terminal node, climb toward the root and raise each parent's
            // childDepth to the climb distance. The climb stops at the first parent that already
            // holds an equal or greater value, since every node above it was raised by that
            // earlier climb.
            foreach (var tmpNode in nodeList)
            {
                if (!tmpNode.terminal) continue;
                tmpNode.childDepth = 0;
                var p = tmpNode;
                var pd = 0;
                while (!ReferenceEquals(r, p))
                {
                    p = p.parent;
                    pd++;
                    if (pd <= p.childDepth) break;
                    p.childDepth = pd;
                }
            }

            // Nodes with equal childDepth are grouped so that only those are compared for merging.
            foreach (var n in nodeList)
            {
                if (!childDepths.ContainsKey(n.childDepth))
                    childDepths.Add(n.childDepth, new List<Node>());
                var tmp = childDepths[n.childDepth];
                tmp.Add(n);
            }

            var maxDepth = -1;
            foreach (var depth in childDepths.Keys)
                if (depth > maxDepth)
                    maxDepth = depth;
            // Depths are handled from 0 upward. Within a depth, a node that is not yet replaced,
            // is flagged isChild and has no siblings is compared with every later such node. Each
            // equal one is dropped by pointing its parent's child at the first, so two equal lone
            // leaves at depth 0 become one node.
            for (var depth = 0; depth <= maxDepth; depth++)
            {
                Logger.Log("depth: " + depth);
                var tmp = childDepths[depth];
                if (ReferenceEquals(null, tmp)) continue;
                for (var i = 0; i < tmp.Count; i++)
                {
                    var n = tmp[i];
                    if (n.replaceMeWith != null || !n.isChild || n.siblings != 0) continue;
                    for (var j = i + 1; j < tmp.Count; j++)
                    {
                        var n2 = tmp[j];
                        if (n2.replaceMeWith != null || !n2.isChild || n2.siblings != 0 || !n.Equals(n2))
                            continue;
                        n2.parent.child = n;
                        n2.replaceMeWith = n;
                    }
                }
            }
        }

        public Dawg Build(bool isReverse)
        {
            Logger.Log("BUILDING " + (isReverse ? "reverse " : "") + "DAWG...");
            Compress(isReverse);
            Logger.Log((isReverse ? "reverse " : "") + "dawg compressed");
            var root = isReverse ? reverseRoot : normalRoot;
            var nodeList = isReverse ? reverseNodeList : normalNodeList;

            // re-index the nodes after compression so the nodes form a complete serialized list
            foreach (var n in nodeList)
            {
                n.index = -1;
            }

            var queue = new LinkedList<Node>();
            nodeList.Clear();
            queue.Clear();
            queue.AddLast(root); // BFS order
            // The root is dequeued first and gets index 0, the slot Dawg reads as Root.
            var idx = 0;
            while (queue.Any())
            {
                var n = queue.First.Value;
                queue.RemoveFirst();
                // A merged node can be reached from several parents. Only the first visit assigns
                // an index, though later visits queue it again and add it to nodeList again.
                if (n.index == -1)
                    n.index = idx++;
                nodeList.Add(n);
                foreach (var nn in n.nextChildren) queue.AddLast(nn);
                if (n.child != null) queue.AddLast(n.child);
            }

            // idx counts distinct nodes, so the array has one slot per node; repeated nodeList
            // entries rewrite the same slot with the same value.
            var ints = new int[idx];
            foreach (var n in nodeList)
            {
                ints[n.index] = n.ToInteger();
            }

            Logger.Log((isReverse ? "reverse " : "") + "DAWG BUILT");
            return new Dawg(ints);
        }
    }
}
