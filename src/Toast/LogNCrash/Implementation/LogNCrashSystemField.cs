/*
 * Holds the SDK-managed key/value pairs, such as SessionID, device details and the per-crash
 * exception fields, which are serialized into each record after the custom fields. It works like
 * the custom field table but accepts any key, reserved names included, and its table is public and
 * static.
 */
using System.Collections;

namespace Toast.LogNCrash.Implementation
{
	public class LogNCrashSystemField
	{
		public static Hashtable tbCustomField = null;

		/* singleton */
		private static readonly LogNCrashSystemField instance = new LogNCrashSystemField ();
		public static LogNCrashSystemField Instance
		{
			get{
				if( tbCustomField == null ) tbCustomField = new Hashtable();
				return instance;
			}
		}
		/* singleton */

		public string _getFieldValue(string key)
		{
			if (!tbCustomField.ContainsKey (key))
				return string.Empty;
			return tbCustomField [key].ToString ();
		}

		public string _getCustomFieldResult()
		{
			string strCustomCustomField = string.Empty;
			foreach (string key in tbCustomField.Keys)
			{
				strCustomCustomField += ",\"" + key + "\":\"" + JSONObject.EncodeJsString(tbCustomField[key].ToString()) + "\"";
			}

			return strCustomCustomField;
		}

		public int _getFieldCount()
		{
			return tbCustomField.Count;
		}

		public void _addField(string key, string value)
		{
			// Adding a key that already exists overwrites its value.
			if (!tbCustomField.ContainsKey(key))
				tbCustomField.Add (key, value);
			else
				tbCustomField [key] = value;
		}

		public void _removeField(string key)
		{
			tbCustomField.Remove (key);
		}

		public void _removeAll()
		{
			tbCustomField.Clear ();
		}
	}
}
