/*
 * A serializable triple of three values in read-only fields, with value equality. Equals accepts
 * another Triplet with the same type arguments when each pair of fields is either both null or
 * equal by the other triplet's Equals. GetHashCode XORs the field hashes and counts null as zero.
 */
using System;

namespace TalreLia.utils
{
    [Serializable]
    public class Triplet<F, S, T>
    {
        public readonly F first;
        public readonly S second;
        public readonly T third;

        public Triplet(F first, S second, T third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        /// <summary>
        /// A shallow copy: fields of reference type still point to the same objects as in the
        /// source triplet.
        /// </summary>
        public Triplet(Triplet<F, S, T> triplet)
        {
            first = triplet.first;
            second = triplet.second;
            third = triplet.third;
        }

        public override bool Equals(object o)
        {
            // ReSharper disable once PatternAlwaysMatches
            if (!(o is Triplet<F, S, T> p))
            {
                return false;
            }

            // A pair fails if exactly one side is null or if the two differ by Equals; when both
            // are null the first condition is false and the pair counts as equal.
            if ((p.first != null || first != null) && (p.first == null || !p.first.Equals(first)))
            {
                return false;
            }

            if ((p.second != null || second != null) && (p.second == null || !p.second.Equals(second)))
            {
                return false;
            }

            if ((p.third != null || third != null) && (p.third == null || !p.third.Equals(third)))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // When second is null, third's hash is left out, so (1, null, 5) and (1, null, 7) hash
            // the same; this remains consistent with Equals.
            return (first != null ? first.GetHashCode() : 0) ^ (second != null ? second.GetHashCode() ^ (third != null ? third.GetHashCode() : 0) : 0);
        }

        /// <summary>
        /// The method's type parameters are independent of the class's, so A, B and C are inferred
        /// from the arguments, but the call still has to name some Triplet type arguments.
        /// </summary>
        public static Triplet<A, B, C> create<A, B, C>(A a, B b, C c)
        {
            return new Triplet<A, B, C>(a, b, c);
        }
    }
}
