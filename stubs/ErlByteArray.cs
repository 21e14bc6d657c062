// 代替厂商自己的 LorbebexDataPack 数据打包库（不可获得）：打包完成的数据包。
namespace LorbebexDataPack
{
    /// <summary>
    /// 打包完成的数据包
    /// </summary>
    public class ErlByteArray
    {
        public byte[] Bytes;

        public ErlByteArray(ByteBuffer buffer)
        {
            this.Bytes = buffer.ToArray();
        }
    }
}
