/*
 * Makes the protected CRC32 checksum, constructed with Zeros, callable from CRCGenerater.
 */
using cctalklib.checksum;

namespace cctalklib.generate
{
    internal class CRC_32 : CRC32
    {
        public CRC_32() : base(InitialCrcValue.Zeros) { }

        public uint GetCRC(byte[] bytes)
        {
            return base.ComputeChecksum(bytes);
        }
    }
}
