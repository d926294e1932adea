using System.Xml;
using System.IO;

public static class XmlAESHelper
{
	public static void AESLoad(this XmlDocument doc, string path)
	{
		// path 에 있는 Xml File을 읽어들인다.
		string encryptedText = File.ReadAllText(path);
		// 읽어들인 XML File을 복호화하여 Xml DOM에 자료를 입력한다.
		doc.LoadXml(RijndaelAES.DecryptString(encryptedText, "YOUR_AES_KEY"));
	}

	public static void AESLoadXml(this XmlDocument doc, string encryptedText)
	{
		// 읽어들인 XML File을 복호화하여 Xml DOM에 자료를 입력한다.
		doc.LoadXml(RijndaelAES.DecryptString(encryptedText, ""));
	}

	public static void AESSave(this XmlDocument doc, string path)
	{
		// XML 데이터를 읽어들인다.
		string unencryptedText = doc.InnerXml;

		// 읽어들인 XML 데이터를 암호화하여 Xml File에 저장한다.
		RijndaelAES.CreateAESFile(unencryptedText, path, "YOUR_AES_KEY");
	}
}
