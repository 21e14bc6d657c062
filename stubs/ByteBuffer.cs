// 代替厂商自己的 LorbebexDataPack 数据打包库（不可获得）：按大端序写入字节的缓冲区。
using System.Collections.Generic;
using System.Text;

namespace LorbebexDataPack
{
    /// <summary>
    /// 字节缓冲区（大端序）
    /// </summary>
    public class ByteBuffer
    {
        private List<byte> bytes = new List<byte>();

        public void writeShort(short value)
        {
            this.bytes.Add((byte)(value >> 8));
            this.bytes.Add((byte)value);
        }

        public void writeInt(int value)
        {
            this.writeShort((short)(value >> 16));
            this.writeShort((short)value);
        }

        /// <summary>
        /// 先写 short 字节长度，再写 UTF-8 字节
        /// </summary>
        public void writeString(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            this.writeShort((short)data.Length);
            this.bytes.AddRange(data);
        }

        public byte[] ToArray()
        {
            return this.bytes.ToArray();
        }
    }
}
