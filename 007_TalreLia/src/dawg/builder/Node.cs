/*
 * A trie node used while building a word graph: each node holds one character, a parent link, a
 * first child plus a list of further children, and a terminal flag. Children are created with
 * addChild and looked up with findChild. Once indexes are assigned, ToInteger packs a node into
 * one int. Equals compares whole subtrees.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace TalreLia.dawg.builder
{
	public class Node
	{
		private char value;

		public Node parent;
		public Node child;
		public List<Node> nextChildren = new();
		public bool terminal;
		public bool isChild;
		private bool lastChild;
		public int index = -1;
		public int childDepth = -1;

		public int siblings;

		public Node replaceMeWith;

		// for all but version at root
		private Node(Node parent, char value)
		{
			this.parent = parent;
			this.value = value;
		}

		// for root version
		public Node(char value)
		{
			this.value = value;
		}

		private Node() { }

		public char getValue()
		{
			return value;
		}

		public Node findChild(char value)
		{
			if (child == null)
			{
				return null;
			}

			if (value == child.value)
			{
				return child;
			}

			foreach (var next in nextChildren)
			{
				if (next.value == value)
				{
					return next;
				}
			}

			return null;
		}

		/// <summary>
		/// The first child is stored in child and flagged isChild and lastChild; later ones are
		/// appended to nextChildren. No check for an existing value is made, so adding the same
		/// character twice gives two children.
		/// </summary>
		public Node addChild(char value)
		{
			if (child == null)
			{
				var childNode = child = new Node(this, value);
				child.isChild = true;
				child.lastChild = true;
				return childNode;
			}

			var nextChild = new Node(this, value);
			nextChildren.Add(nextChild);
			return nextChild;
		}

		public override string ToString()
		{
			var prefix = GetPrefix();

			var o = new System.Text.StringBuilder();
			o.Append("[value:").Append(value)
				.Append(" prefix:").Append(prefix)
				.Append(" child:").Append(child != null ? child.value.ToString() : "n/a")
				.Append(" next:");
			foreach (var next in nextChildren)
			{
				o.Append(next.value);
			}

			o.Append("]");
			return o.ToString();
		}

		/// <summary>
		/// The pointer is the index of the first entry in nextChildren if there is one, otherwise
		/// the child's index, otherwise -1; it is followed by the lastChild bit, the terminal bit
		/// and the character in the low bits. Example: with child index 3, lastChild false,
		/// terminal true and 'a' (97), the result is ((3&lt;&lt;1|0)&lt;&lt;1|1)&lt;&lt;8|97 =
		/// 3425.
		/// </summary>
		public int ToInteger()
		{
			int o;

			if (!nextChildren.Any())
			{
				if (child == null)
				{
					o = -1;
				}
				else
				{
					o = child.index;
				}
			}
			else
			{
				o = nextChildren[0].index;
			}

			o = (o << 1) | (lastChild ? 1 : 0);
			o = (o << 1) | (terminal ? 1 : 0);
			o = (o << 8) | value;

			return o;
		}

		private string GetPrefix()
		{
			var o = new System.Text.StringBuilder();

			// The loop stops at the node without a parent, so the root's character is left out;
			// characters are gathered from leaf to root, then reversed.
			for (var node = this; node.parent != null; node = node.parent)
			{
				o.Append(node.value);
			}

			return new string(o.ToString().Reverse().ToArray());
		}

		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}

			if (this == o)
			{
				return true;
			}

			if (GetType() != o.GetType())
			{
				return false;
			}

			var node = (Node)o;
			if (value != node.value)
			{
				return false;
			}

			if (terminal != node.terminal)
			{
				return false;
			}

			if (child != null && node.child == null)
			{
				return false;
			}

			if (child == null && node.child != null)
			{
				return false;
			}

			// The recursion makes equality cover whole subtrees, while parent, index and the
			// sibling flags are not compared.
			if (child != null && !child.Equals(node.child))
			{
				return false;
			}

			if (nextChildren.Count != node.nextChildren.Count)
			{
				return false;
			}

			for (int i = 0, n = nextChildren.Count; i < n; i++)
			{
				if (!nextChildren[i].Equals(node.nextChildren[i]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
