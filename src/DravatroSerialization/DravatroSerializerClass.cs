using System.IO;

namespace DravatroSerialization
{
    /// <summary>
    /// An IDravatroSerializable object: a bool telling whether one follows, then its WriteBinary data.
    /// Read builds a new object, resets it, then lets it read itself (so a missing one comes back with its defaults).
    /// </summary>
    public static class DravatroSerializerClass<T> where T : IDravatroSerializable, new()
    {
        public static void Write(BinaryWriter aOutput, T aValue)
        {
            aOutput.Write(aValue != null);
            if (aValue != null)
                aValue.WriteBinary(aOutput);
        }

        public static void Read(BinaryReader aInput, out T aValue)
        {
            aValue = new T();
            aValue.ResetData();
            if (aInput.ReadBoolean())
                aValue = (T)aValue.ReadBinary(aInput);
        }
    }
}
