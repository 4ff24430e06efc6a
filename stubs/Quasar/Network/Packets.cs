// Stand-in for network packet writer and reader: a byte buffer written and read with BinaryWriter/BinaryReader.
using System.IO;

namespace Quasar.GameUtils.Network
{
    public partial interface IPacketWriter
    {
        void Write(int value);
        void Write(float value);
        void Write(string value);
    }

    public partial interface IPacketReader
    {
        int ReadInt32();
        float ReadSingle();
        string ReadString();
    }

    internal class PacketBufferWriter : IPacketWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        internal PacketBufferWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }

        public void Write(float value)
        {
            writer.Write(value);
        }

        public void Write(string value)
        {
            writer.Write(value);
        }

        /// <summary>
        /// Returns a copy of what was written and empties the writer.
        /// </summary>
        internal byte[] TakeData()
        {
            writer.Flush();
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    internal class PacketBufferReader : IPacketReader
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(new byte[0]));

        public int ReadInt32()
        {
            return reader.ReadInt32();
        }

        public float ReadSingle()
        {
            return reader.ReadSingle();
        }

        public string ReadString()
        {
            return reader.ReadString();
        }

        internal void Load(byte[] data)
        {
            reader = new BinaryReader(new MemoryStream(data));
        }
    }
}
