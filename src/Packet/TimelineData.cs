/*
 * Holds one timeline entry, made of four one-letter scalar members and a string-keyed dictionary
 * of object values. Unlike the other packets, it does not derive from Result.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Packet
{
	public class TimelineData
	{
		public TimelineData ()
		{
		}

		[DataMember (Name = "d")]
		public int d { get; set; }

		[DataMember (Name = "a")]
		public int a { get; set; }

		[DataMember (Name = "i")]
		public int i { get; set; }

		[DataMember (Name = "c")]
		public bool c { get; set; }

        [DataMember (Name = "p")]
        public Dictionary<string, object> p { get; set; }
	}
}
