/*
 * A result that adds only the device id string to the common Result fields.
 */
namespace Packet2
{
	public class UdidCheckResult : Result
	{
		public UdidCheckResult(){}

		public string udid { get; set; }
	}
}
