using System.IO;

namespace DravatroSerialization
{
    /// <summary>A class that saves itself in a binary stream (read through DravatroSerializerClass).</summary>
    public interface IDravatroSerializable
    {
        void Clean();
        void ResetData();
        IDravatroSerializable ReadBinary(BinaryReader aInput);
        void WriteBinary(BinaryWriter aOutput);
    }
}
