/*
 * Exposes the protected CRC16 checksum, constructed with Zeros, to CRCGenerater.
 */
using cctalklib.checksum;

namespace cctalklib.generate
{
    internal class CRC_16 : CRC16
    {
        public CRC_16() : base(InitialCrcValue.Zeros) { }

        public uint GetCRC(byte[] bytes)
        {
            return base.ComputeChecksum(bytes);
        }
    }
}
