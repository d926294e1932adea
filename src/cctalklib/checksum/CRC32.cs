/*
 * Table-driven 32-bit CRC using the reflected, least significant bit first form of poly.
 */
using System;

namespace cctalklib.checksum
{
    internal class CRC32 : CRC
    {
        uint[] table;

        public CRC32(InitialCrcValue val) : base(val)
        {
            uint poly = 0xedb88320;
            table = new uint[256];
            uint temp = 0;

            unchecked
            {
                // Each entry is byte value i shifted right eight times, XORing poly whenever the
                // dropped bit was 1.
                for (uint i = 0; i < table.Length; ++i)
                {
                    temp = i;

                    for (int j = 8; j > 0; --j)
                    {
                        if ((temp & 1) == 1)
                            temp = ((temp >> 1) ^ poly);
                        else
                            temp >>= 1;
                    }

                    table[i] = temp;
                }
            }
        }

        public override byte[] ComputeChecksumBytes(byte[] arr)
        {
            // BitConverter uses the machine's byte order, which is little-endian on most
            // platforms.
            return BitConverter.GetBytes(ComputeChecksum(arr));
        }

        protected override uint ComputeChecksum(byte[] bytes)
        {
            // Starts from all ones and complements the result, so empty input returns 0.
            uint crc = 0xffffffff;
            byte index;

            unchecked
            {
                for (int i = 0; i < bytes.Length; ++i)
                {
                    index = (byte)(((crc) & 0xff) ^ bytes[i]);
                    crc = (uint)((crc >> 8) ^ table[index]);
                }

                return ~crc;
            }
        }
    }
}
