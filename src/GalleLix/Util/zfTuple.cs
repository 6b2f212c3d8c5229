/*
 * Immutable pair of two values with value equality. == compares both items with object.Equals,
 * Equals accepts only the exact same closed type, and GetHashCode combines both items so equal
 * pairs hash alike. The parameterless constructor leaves both items at their defaults.
 */
using System;
namespace GalleLix.Util
{
    public sealed class zfTuple<T1, T2>
    {
        private readonly T1 item1;
        private readonly T2 item2;

        public zfTuple()
        {
        }

        public zfTuple(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        public T1 Item1 { get { return item1; } }
        public T2 Item2 { get { return item2; } }

        public override string ToString()
        {
            return string.Format("zfTuple({0}, {1})", Item1, Item2);
        }

        public override int GetHashCode()
        {
            // Starts at 17 and folds in each item as hash*23+itemHash, with null counting as 0.
            // For item hashes 1 and 2 this gives (17*23+1)*23+2 = 9018.
            var hash = 17;

            hash = hash * 23 + (item1 == null ? 0 : item1.GetHashCode());
            hash = hash * 23 + (item2 == null ? 0 : item2.GetHashCode());

            return hash;
        }

        public override bool Equals(object o)
        {
            // Pairs with other type arguments fail this check and compare unequal even when their
            // items match.
            if (o == null || o.GetType() != typeof(zfTuple<T1, T2>))
            {
                return false;
            }

            zfTuple<T1, T2> zftuple = (zfTuple<T1, T2>)o;
            return this == zftuple;
        }

        public static bool operator ==(zfTuple<T1, T2> a, zfTuple<T1, T2> b)
        {
            return Equals(a.item1, b.item1) && Equals(a.item2, b.item2);
        }

        public static bool operator !=(zfTuple<T1, T2> a, zfTuple<T1, T2> b)
        {
            return !(a == b);
        }

        public void Unpack(Action<T1, T2> unpackerDelegate)
        {
            unpackerDelegate(Item1, Item2);
        }
    }
}
