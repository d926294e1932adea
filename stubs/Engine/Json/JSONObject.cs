// Stand-in for the global JSONObject helper (as bundled with the store / Soomla plug-ins): EncodeJsString only.
using System.Text;

public class JSONObject
{
	/// Escapes s for use inside a JSON string literal (no surrounding quotes); characters outside
	/// printable ASCII become \uXXXX.
	public static string EncodeJsString(string s)
	{
		StringBuilder sb = new StringBuilder();
		if (s == null) return string.Empty;
		foreach (char c in s)
		{
			switch (c)
			{
				case '\"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					int i = (int)c;
					if (i < 32 || i > 127) sb.AppendFormat("\\u{0:X04}", i);
					else sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}
}
