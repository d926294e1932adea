/*
 * Carries a success flag, a numeric code and a message, set by the constructor and exposed both as
 * public fields and as read-only properties.
 */
namespace Toast.LogNCrash.Implementation
{
	public class Result {

		public bool isSuccessful;
		public int resultCode;
		public string resultString;

		public Result(bool isSuccessful, int resultCode, string resultString)
		{
			this.isSuccessful = isSuccessful;
			this.resultCode = resultCode;
			this.resultString = resultString;
		}

		public bool IsSuccessful
		{
			get {
				return this.isSuccessful;
			}
		}

		public int ResultCode
		{
			get {
				return this.resultCode;
			}
		}

		public string ResultString
		{
			get {
				return this.resultString;
			}
		}
		public override string ToString ()
		{
			// Produces e.g. isSuccessful=True, resultCode=0, resultString=OK.
			return "isSuccessful=" + this.isSuccessful + ", resultCode=" + this.resultCode + ", resultString=" + this.resultString;
		}
	}
}
