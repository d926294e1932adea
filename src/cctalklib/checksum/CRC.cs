/*
 * An abstract checksum base. Its constructor takes an initial value but stores nothing.
 */
namespace cctalklib.checksum
{
	internal abstract class CRC : ICRC
	{		
		public abstract byte[] ComputeChecksumBytes( byte[] arr );
		protected abstract uint ComputeChecksum( byte[] bytes );

		public CRC(InitialCrcValue val)
		{}
	}
}
