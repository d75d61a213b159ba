/*
 * Holds two mutable public values with value-based equality and hashing. The copy constructor
 * copies the two references, so members of reference type stay shared between the copies.
 */
using System;

namespace TalreLia.utils {
    [Serializable]
    public class Pair<F, S> {
        public F first;
        public S second;

        public Pair(F first, S second) {
            this.first = first;
            this.second = second;
        }

        public Pair(Pair<F, S> pair) {
            this.first = pair.first;
            this.second = pair.second;
        }

        public Pair() {
        }

        public override bool Equals(object o) {
            if (!(o is Pair<F, S>)) {
                return false;
            }
            Pair<F, S> other = (Pair<F, S>)o;
            return (((other.first == null) && (first == null)) || ((other.first != null) && (other.first.Equals(first)))) &&
                   (((other.second == null) && (second == null)) || ((other.second != null) && (other.second.Equals(second))));
        }

        /// <summary>
        /// XOR of the two halves' hashes, with null counting as 0. Equal halves give 0 (5 ^ 5 = 0),
        /// and swapped halves of the same type collide.
        /// </summary>
        public override int GetHashCode() {
            return (first == null ? 0 : first.GetHashCode()) ^ (second == null ? 0 : second.GetHashCode());
        }

        public static Pair<A, B> Create<A, B>(A a, B b) {
            return new Pair<A, B>(a, b);
        }
    }
}
