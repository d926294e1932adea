/*
 * Declares one operation that turns a byte array into its checksum bytes.
 */
namespace cctalklib
{
    interface ICRC
    {
        byte[] ComputeChecksumBytes(byte[] arr);
    }
}
