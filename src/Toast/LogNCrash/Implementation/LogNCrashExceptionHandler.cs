/*
 * Decides whether a log entry with a given message and stack trace is being seen for the first
 * time, so identical repeated exceptions are reported once. Both tables are created lazily and
 * live for the whole process.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Toast.LogNCrash.Implementation
{
	public sealed class LogNCrashExceptionHandler
	{
		public Hashtable tbHash;
		public Hashtable tbHashCount;

		/* singleton */
		private static readonly LogNCrashExceptionHandler instance = new LogNCrashExceptionHandler ();
		public static LogNCrashExceptionHandler Instance { get { return instance; } }
		/* singleton */

		public int GetHashTableLength()
		{
			if (tbHash == null) tbHash = new Hashtable ();
			return tbHash.Count;
		}

		public int GetHashCountTableLength()
		{
			if (tbHashCount == null) tbHashCount = new Hashtable ();
			return tbHashCount.Count;
		}

		public bool IsDuplication(string condition, string stackTrace)
		{
			bool bIsDuplication = false;

			if (tbHash == null) tbHash = new Hashtable ();
			if (tbHashCount == null) tbHashCount = new Hashtable ();

			// The joined message and trace are the identity; tbHash stores them under their
			// insertion index and tbHashCount starts them at zero.
			if (!tbHash.ContainsValue (condition + stackTrace)) {
				tbHash.Add (tbHash.Count, condition + stackTrace);
				tbHashCount.Add (condition + stackTrace, 0);
			}  

			string key = condition + stackTrace;

			int iCntSameError = (int)tbHashCount [key];

			// The count goes from 0 to 1 on the first call, which returns true; every later call
			// with the same pair finds 1 and returns false.
			if (iCntSameError < 1) {
				iCntSameError++;
				tbHashCount [key] = iCntSameError;

				bIsDuplication = true;
			} else
				bIsDuplication = false;

			return bIsDuplication;
		}
	}
}
