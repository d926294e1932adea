/*
 * Picks a checksum generator by CRCType, building a new one on each call, and returns its result
 * as a uint.
 */
namespace cctalklib.generate
{
    public static class CRCGenerater
    {
        public enum CRCType { CRC_16_CCITT = 0, CRC_16, CRC_32 }

        public static uint GetCRC(CRCType crcType, byte[] bytes)
        {
            switch (crcType)
            {
                case CRCType.CRC_32:
                    CRC_32 crc_32 = new CRC_32 ();
                    return crc_32.GetCRC(bytes);

                case CRCType.CRC_16:
                    CRC_16 crc_16 = new CRC_16();
                    return crc_16.GetCRC(bytes);

                // CRC_16_CCITT, and any value outside the enum, falls through to the CCITT
                // variant.
                default:
                    CRC_16_CCITT crc_16_CCITT = new CRC_16_CCITT();
                    return crc_16_CCITT.GetCRC(bytes);
            }
        }
    }
}
