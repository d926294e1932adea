/*
 * Exposes the protected CRC16CCITT checksum, starting from a zero initial value, to CRCGenerater.
 */
using cctalklib.checksum;

namespace cctalklib.generate
{
    internal class CRC_16_CCITT : CRC16CCITT
    {
        public CRC_16_CCITT() : base(InitialCrcValue.Zeros) { }

        public uint GetCRC(byte[] bytes)
        {
            return base.ComputeChecksum(bytes);
        }
    }
}
