/*
 * Table-driven 16-bit CRC that processes each byte most significant bit first, starting from the
 * chosen initial value.
 */
namespace cctalklib.checksum
{
    class CRC16CCITT : CRC
    {
        private const ushort poly = 4129;
        private ushort initialValue = 0;
        private ushort[] table = new ushort[256];

        public CRC16CCITT(InitialCrcValue val) : base(val)
        {
            initialValue = (ushort)val;

            unchecked
            {
                ushort temp, a;
                // Each table entry is the CRC of one byte value placed in the high byte, worked
                // out bit by bit with poly.
                for (int i = 0; i < table.Length; ++i)
                {
                    temp = 0;
                    a = (ushort)(i << 8);
                    for (int j = 0; j < 8; ++j)
                    {
                        if (((temp ^ a) & 0x8000) != 0)
                        {
                            temp = (ushort)((temp << 1) ^ poly);
                        }
                        else
                        {
                            temp <<= 1;
                        }
                        a <<= 1;
                    }
                    table[i] = temp;
                }
            }
        }

        public override byte[] ComputeChecksumBytes(byte[] arr)
        {
            uint crc = ComputeChecksum(arr);
            // High byte first, so 0x1234 gives { 0x12, 0x34 }.
            return new byte[] { (byte)(crc >> 8), (byte)(crc & 0xff) };
        }

        protected override uint ComputeChecksum(byte[] bytes)
        {
            unchecked
            {
                ushort crc = initialValue;

                // Each step indexes the table with the high byte of crc XOR the input byte, and
                // the ushort cast keeps 16 bits. Empty input returns the initial value.
                for (int i = 0; i < bytes.Length; ++i)
                    crc = (ushort)((crc << 8) ^ table[(crc >> 8) ^ (0xff & bytes[i])]);

                return crc;
            }
        }
    }
}
