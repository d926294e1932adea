/*
 * Shows one of three messages (patch size, new client version, server maintenance), each setting
 * okEventTrigger, and OkButton acts on that mode; callers wait until the popup hides itself.
 */
using UnityEngine;

public class PopupNewPatch : MonoBehaviour
{
	private const long gb = 1073741824; // 1GB = 1024 * 1024 * 1024 Byte
	private const long mb = 1048576;	// 1Mb = 1024 * 1024 Byte
	private const long kb = 1024;		// 1Kb = 1024 Byte

	public Localizer dataSizeText;
	int okEventTrigger = 1;
	/// <summary>
	/// Uses the largest unit the size reaches, rounded, e.g. 3,000,000 bytes → 2.86 → "3MB"; under
	/// 1024 it stays e.g. "500Bytes".
	/// </summary>
	public void SetData(long size)
	{
		string convert = size + "Bytes";
		if(size >= gb)
		{
			convert = Mathf.RoundToInt(System.Convert.ToSingle(size) / gb) + "GB";
		}
		else if (size >= mb)
		{
			convert = Mathf.RoundToInt(System.Convert.ToSingle(size) / mb) + "MB";
		}
		else if (size >= kb)
		{
			convert = Mathf.RoundToInt(System.Convert.ToSingle(size) / kb) + "KB";
		}

		string text = LocalizeManager.Instance.GetSystemString("PATCH_CHECK");
		// The localized text's "%s" is replaced by the formatted size.
		text = text.Replace("%s", convert);
		dataSizeText.text = text;
	}

	public void SetNewClientDownload()
	{
		okEventTrigger = 2;
		dataSizeText.text = LocalizeManager.Instance.GetSystemString("VERSION_CHECK");
	}

	public void SetServerCheck(string datetime)
	{
		okEventTrigger = 3;
		dataSizeText.text = LocalizeManager.Instance.GetSystemString("SERVER_CHECK_ACCESS_DISABLED").Replace("%s", datetime);
	}

	/// <summary>
	/// Mode 1 hides the popup so waiting coroutines continue; mode 2 opens the store page and
	/// leaves it shown; mode 3 quits the app.
	/// </summary>
	void OkButton()
	{
		switch (okEventTrigger)
		{
			case 1:
				gameObject.SetActive(false);
				break;
			case 2:
				// 다운로드 페이지로 이동
				Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
				break;
			case 3:
				Application.Quit();
				break;
		}
	}
}
