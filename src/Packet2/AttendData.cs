/*
 * Attendance record deriving from Result. It has a 64-bit index, the user, a year-month with a day
 * and a type, and its times kept as strings.
 */
using System;

namespace Packet2
{
	/// <summary>UserAttend
	/// </summary>
	public class AttendData : Result
	{
		public AttendData()
		{

		}

        public Char u = 'R';

        public Int64 index { get; set; }

        public int user_index { get; set; }

        public string year_month { get; set; }

        public int day { get; set; }

        public int type { get; set; }

        public string received_time { get; set; }

        public string register_time { get; set; }

    }
}
