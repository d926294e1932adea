/*
 * Holds the user-chosen key/value pairs that are appended to every outgoing log as extra JSON
 * properties. The table is static and created lazily by Instance. Adding a key that already exists
 * overwrites its value. Keys matching a reserved core or system field name are refused with a
 * console message.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Toast.LogNCrash.Implementation
{
	public class LogNCrashCustomField
	{
		static Hashtable tbCustomField = null;

		/* singleton */
		private static readonly LogNCrashCustomField instance = new LogNCrashCustomField ();
		public static LogNCrashCustomField Instance
		{
			get{
				// Every route to the single instance passes through this getter, so the table
				// exists before any other member runs.
				if( tbCustomField == null ) tbCustomField = new Hashtable();
				return instance;
			}
		}
		/* singleton */

		//ReservedFieldKey
		string[] strSystemKeyword = { "body", "host", "projectName", "projectVersion", "Platform", "DeviceModel", "NetworkType", "NeloSDK", "logLevel", "ExceptionType", "Location", "DmpData" , "SessionID" , "CountryCode", "Locale"};

		public string _getCustomFieldResult()
		{
			string strCustomCustomField = string.Empty;
			foreach (string key in tbCustomField.Keys)
			{
				// Each entry becomes a fragment with a leading comma, e.g. key userId with value 7
				// gives ,"userId":"7"; an empty table yields an empty string, so the result can be
				// appended straight after the core fields before the closing brace.
				strCustomCustomField += ",\"" + key + "\":\"" + JSONObject.EncodeJsString(tbCustomField[key].ToString()) + "\"";
			}

			return strCustomCustomField;
		}

		public int _getFieldCount()
		{
			return tbCustomField.Count;
		}

		public string _getFieldValue(string key)
		{
			if (tbCustomField == null) tbCustomField = new Hashtable ();

			if (!tbCustomField.ContainsKey (key))
				return string.Empty;

			return tbCustomField [key].ToString ();
		}

		public void _addField(string key, string value)
		{
			if (key == null || key == string.Empty)
				return;

			for ( int i = 0 ; i < strSystemKeyword.Length ; i++ )
			{
				// The comparison is case-sensitive, so "platform" is accepted while "Platform" is
				// refused.
				if( key.Equals(strSystemKeyword[i]) )
				{
					Debug.Log( "Invalid key : '"+key+"'. already used in LogNCrash." );
					return;
				}
			}

			if (!tbCustomField.ContainsKey(key))
				tbCustomField.Add (key, value);
			else
				tbCustomField [key] = value;
		}

		public void _removeField(string key)
		{
			for ( int i = 0 ; i < strSystemKeyword.Length ; i++ )
			{
				if( key == strSystemKeyword[i] )
				{
					Debug.Log( "Invalid key : '"+key+"'. already used in LogNCrash." );
					return;
				}
			}

			tbCustomField.Remove (key);
		}

		public void _removeAll()
		{
			tbCustomField.Clear ();
		}

	}
}
