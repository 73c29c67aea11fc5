/*
 * Deterministic 32-bit generator. Each GetUint advances two 16-bit-based states and joins them, so
 * equal W and Z always give the same sequence.
 */
namespace SimpleRNG
{
    /// <summary>
    /// 可同步的随机数: 两个种子 W Z 的乘加进位序列 (multiply-with-carry), 同样的种子得到同样的序列
    /// </summary>
    public class SimpleRNGCore
    {
        private uint mW = 521288629;
        private uint mZ = 362436069;

        public uint W
        {
            get { return mW; }
            set { mW = value; }
        }

        public uint Z
        {
            get { return mZ; }
            set { mZ = value; }
        }

        public void SetSeed(uint w, uint z)
        {
            mW = w;
            mZ = z;
        }

        public uint GetUint()
        {
            mZ = 36969 * (mZ & 65535) + (mZ >> 16);
            mW = 18000 * (mW & 65535) + (mW >> 16);
            // The Z step fills the high half and the W step is added. uint arithmetic wraps rather
            // than failing.
            return (mZ << 16) + mW;
        }
    }
}
