/*
 * Computes a table-driven 16-bit CRC. The constructor builds a 256-entry table from the
 * polynomial, one entry per byte value, and ComputeChecksum folds each input byte through it.
 */
namespace cctalklib.checksum
{
	/// <summary>
	/// CRC 16 implementation.
	/// </summary>
	internal class CRC16 : CRC
	{		
		/// <summary>
		/// A reflected polynomial, which matches the right-shifting loops below.
		/// </summary>
		private const ushort polynomial = 0xa001;
		
		private ushort[] table = new ushort[256];
		public CRC16( InitialCrcValue val ) : base(val)
		{
			ushort value;
			ushort temp;
			for( ushort i = 0 ; i < table.Length; ++i ) {
				value = 0;
				temp = i;
				for( byte j = 0; j < 8; ++j ) {
					if( ((value ^ temp) & 0x0001) != 0 ) {
						value = (ushort)((value >> 1) ^ polynomial);
					} else {
						value >>= 1;
					}
					temp >>= 1;
				}
				table[i] = value;
			}
		}
		
		/// <inheritdoc />
		public override byte[] ComputeChecksumBytes( byte[] arr )
		{
			uint crc = this.ComputeChecksum( arr );
			// Returns the high byte first. For example, a CRC of 0x1234 gives {0x12, 0x34}.
			return new byte[] { (byte)( crc>>8 ), (byte)( crc&0xff ) };
		}

		/// <inheritdoc />
		protected override uint ComputeChecksum( byte[] bytes )
		{
			// The register starts at 0, whatever initial value was passed to the constructor.
			ushort crc = 0;
			byte index;
			for( int i = 0; i < bytes.Length; ++i ) {
				index = (byte)(crc ^ bytes[i]);
				crc = (ushort)((crc >> 8) ^ table[index]);
			}	
			return crc;
		}
	}
}
