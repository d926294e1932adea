/*
 * Record of one user action, deriving from Result. It names the acting and other user, a section
 * and index, an arguments string and a registration time kept as text.
 */
using System;

namespace Packet2
{
	/// <summary>UserAction
	/// </summary>
	public class ActionData : Result
	{
		public ActionData()
		{

		}

        public Char u = 'R';

        public Int64 user_action_index { get; set; }

        public int user_index { get; set; }

        public int other_user_index { get; set; }

        public string section { get; set; }

        public int index { get; set; }

        public string arguments { get; set; }

        public string register_time { get; set; }

    }
}
