/*
 * Binary reading and writing of bool, int and string values, and of lists and dictionaries built
 * from them, in BinaryWriter's own encodings. The one-type class looks up a writer and a reader
 * delegate for T in the Primitives tables once for each closed type, in its static constructor.
 * The list and dictionary classes write an int count and then hand each element, key or value to
 * it. Reading mirrors writing step for step, so a stream must be read with the same type arguments
 * it was written with. A type missing from the tables fails only when Write or Read is called,
 * with NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DravatroSerialization
{
    /// <summary>
    /// Writes and reads one value of a primitive type (bool, int, string) with
    /// BinaryWriter's own encodings. A null string is written as "".
    /// </summary>
    public static class DravatroSerializer<T>
    {
        /// <summary>
        /// Set once for each closed T by the static constructor; every Write and Read for that T
        /// goes through these two delegates.
        /// </summary>
        private static readonly Action<BinaryWriter, T> m_Write;
        private static readonly Func<BinaryReader, T> m_Read;

        /// <summary>
        /// Both tables must hold T, so a type with only a writer still gets the throwing pair. The
        /// casts need the stored delegates to be exactly Action&lt;BinaryWriter, T&gt; and
        /// Func&lt;BinaryReader, T&gt;; a mismatched entry makes the cast throw and leaves the type
        /// unusable.
        /// </summary>
        static DravatroSerializer()
        {
            Delegate write, read;
            if (Primitives.Writers.TryGetValue(typeof(T), out write) && Primitives.Readers.TryGetValue(typeof(T), out read))
            {
                m_Write = (Action<BinaryWriter, T>)write;
                m_Read = (Func<BinaryReader, T>)read;
            }
            else
            {
                m_Write = (w, v) => { throw new NotSupportedException("DravatroSerializer cannot write " + typeof(T)); };
                m_Read = r => { throw new NotSupportedException("DravatroSerializer cannot read " + typeof(T)); };
            }
        }

        public static void Write(BinaryWriter aOutput, T aValue) { m_Write(aOutput, aValue); }
        /// <summary>
        /// The value passed in is ignored and overwritten; the ref form lets a caller read straight
        /// into a field.
        /// </summary>
        public static void Read(BinaryReader aInput, ref T aValue) { aValue = m_Read(aInput); }
        internal static T Read(BinaryReader aInput) { return m_Read(aInput); }
    }

    /// <summary>A list: its count (int), then each element. A null list is written as empty; Read refills the given list.</summary>
    public static class DravatroSerializer<TList, T> where TList : ICollection<T>, new()
    {
        /// <summary>
        /// A null list and an empty list both write a count of 0. For example, a List&lt;int&gt; of
        /// {3, 7} writes int 2, then int 3, then int 7, which is 12 bytes.
        /// </summary>
        public static void Write(BinaryWriter aOutput, TList aList)
        {
            aOutput.Write(aList == null ? 0 : aList.Count);
            if (aList != null)
                foreach (T item in aList)
                    DravatroSerializer<T>.Write(aOutput, item);
        }

        /// <summary>
        /// An existing list is cleared and refilled rather than replaced, so other holders of the
        /// same list see the new contents. A count of zero or less reads nothing.
        /// </summary>
        public static void Read(BinaryReader aInput, ref TList aList)
        {
            if (aList == null)
                aList = new TList();
            aList.Clear();
            for (int count = aInput.ReadInt32(); count > 0; count--)
                aList.Add(DravatroSerializer<T>.Read(aInput));
        }
    }

    /// <summary>A dictionary: its count (int), then each key and value. Read refills the given dictionary.</summary>
    public static class DravatroSerializer<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new()
    {
        public static void Write(BinaryWriter aOutput, TDict aDict)
        {
            aOutput.Write(aDict == null ? 0 : aDict.Count);
            if (aDict != null)
                foreach (KeyValuePair<TKey, TValue> pair in aDict)
                {
                    DravatroSerializer<TKey>.Write(aOutput, pair.Key);
                    DravatroSerializer<TValue>.Write(aOutput, pair.Value);
                }
        }

        /// <summary>
        /// Keys go in through the indexer, so a key repeated in the stream keeps its last value
        /// instead of throwing as Add would.
        /// </summary>
        public static void Read(BinaryReader aInput, ref TDict aDict)
        {
            if (aDict == null)
                aDict = new TDict();
            aDict.Clear();
            for (int count = aInput.ReadInt32(); count > 0; count--)
            {
                TKey key = DravatroSerializer<TKey>.Read(aInput);
                aDict[key] = DravatroSerializer<TValue>.Read(aInput);
            }
        }
    }

    /// <summary>
    /// Keyed by the exact Type; each entry's delegate type must match its key, and a new type needs
    /// both a writer and a reader entry.
    /// </summary>
    internal static class Primitives
    {
        internal static readonly Dictionary<Type, Delegate> Writers = new Dictionary<Type, Delegate>
        {
            { typeof(bool), (Action<BinaryWriter, bool>)((w, v) => w.Write(v)) },
            { typeof(int), (Action<BinaryWriter, int>)((w, v) => w.Write(v)) },
            { typeof(string), (Action<BinaryWriter, string>)((w, v) => w.Write(v ?? string.Empty)) },
        };

        internal static readonly Dictionary<Type, Delegate> Readers = new Dictionary<Type, Delegate>
        {
            { typeof(bool), (Func<BinaryReader, bool>)(r => r.ReadBoolean()) },
            { typeof(int), (Func<BinaryReader, int>)(r => r.ReadInt32()) },
            { typeof(string), (Func<BinaryReader, string>)(r => r.ReadString()) },
        };
    }
}
