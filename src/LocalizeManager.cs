/*
 * Keeps one persistent manager that picks the game language and font and holds sixteen lists of
 * keyed entries, each with Korean, English and Japanese text. Init loads the fonts and three
 * tables from bundled Resources, and InitServerXml later decrypts downloaded data to fill the
 * other thirteen. Each Get method runs the same linear search: the first entry with a matching key
 * gives the text for the current language, and English is used for any language other than Korean
 * or Japanese. A missing key is returned unchanged. Contains lets label components check whether a
 * key exists before they pick a table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


/// <summary>
/// 해당 언어의 데이터를 갖고 있는 클래스
/// </summary>
public class CLocalData
{
    /// <summary>
    /// Lookup key; each Get method compares it with the requested key using an exact,
    /// case-sensitive string match.
    /// </summary>
    public string key { get; set; }

    public string ko { get; set; }

    /// <summary>
    /// Also the text returned for English and for any language value other than Korean or Japanese.
    /// </summary>
    public string en { get; set; }

    public string jp { get; set; }
}

/// <summary>
/// 언어를 설정하는 클래스
/// </summary>
public class LocalizeManager : MonoBehaviour
{

	#region singleton

	/// <summary>
	/// Filled lazily by Instance; the lock makes concurrent first calls agree on one object.
	/// </summary>
	private static LocalizeManager instance = null;
	private static readonly object lockObject = new System.Object();

	/// <summary>
	/// Never returns null: it finds or creates the manager on first access.
	/// </summary>
	public static LocalizeManager Instance
	{
		get
		{
			lock (lockObject)
			{
				if (null == instance)
				{
					// A manager already present in the loaded scenes is reused before a new one is
					// created.
					instance = FindObjectOfType(typeof(LocalizeManager)) as LocalizeManager;
					if (null == instance)
					{
						GameObject localizeManager = new GameObject();
						localizeManager.name = "LocalizeManager";
						// AddComponent runs Awake at once on this active object, so the new
						// manager is also kept across scene loads.
						instance = (LocalizeManager)localizeManager.AddComponent<LocalizeManager>();
					}
				}
				return instance;
			}
		}
	}

	#endregion

	/// <summary>
	/// Public so it can be preset; None makes Init choose from the operating system language.
	/// </summary>
	public LocalLanguage Language;							// 언어설정
	/// <summary>
	/// Set on the first Init call so that later calls return without reloading fonts or tables.
	/// </summary>
	bool isInit = false;									// 설정이 되었는지
	UIFont font = null;										// 폰트
	UIFont outlineFont = null;								// 테두리가 있는 폰트

	/// <summary>
	/// Names of font prefabs under Resources/Fonts; Init replaces empty names with built-in
	/// defaults.
	/// </summary>
	public string koreanFont = string.Empty;				// 한국어 폰트
	public string japaneseFont = string.Empty;				// 일본어 폰트
	public string englishFont = string.Empty;				// 영어 폰트

	string fontName = string.Empty;							// 폰트 이름

	/// <summary>
	/// Each list stays empty until Init or InitServerXml replaces it, and lookups on an empty list
	/// return the key.
	/// </summary>
	List<CLocalData> achievementString = new List<CLocalData>();		// 업적 이름 스트링 리스트
	List<CLocalData> adventureAreaString = new List<CLocalData>();		// 모험 지역 스트링 리스트
	List<CLocalData> abilityString = new List<CLocalData>();			// 능력 스트링 리스트
	List<CLocalData> cardString = new List<CLocalData>();				// 카드 이름 스트링 리스트
	List<CLocalData> citizenString = new List<CLocalData>();			// 시민 이름 스트링 리스트
	List<CLocalData> collectionString = new List<CLocalData>();			// 컬렉션 스트링 리스트
	List<CLocalData> effectString = new List<CLocalData>();				// 장비,마법 옵션 스트링 리스트
	List<CLocalData> equipString = new List<CLocalData>();				// 장비 이름 스트링 리스트
	List<CLocalData> itemString = new List<CLocalData>();				// 아이템 이름 스트링 리스트
	List<CLocalData> monsterTalkString = new List<CLocalData>();		// 몬스터 대사 스트링 리스트
	List<CLocalData> raceString = new List<CLocalData>();				// 종족 스트링 리스트
	List<CLocalData> scenarioString = new List<CLocalData>();			// 시나리오 스트링 리스트
	List<CLocalData> systemString = new List<CLocalData>();				// 시스템 스트링 리스트
	List<CLocalData> serverSystemString = new List<CLocalData>();		// 서버 전용 시스템 스트링 리스트
	List<CLocalData> uiString = new List<CLocalData>();					// UI 스트링 리스트
	List<CLocalData> loadingString = new List<CLocalData>();			// 로딩 스트링 리스트

	/// <summary>
	/// 게임 폰트
	/// </summary>
	public UIFont Font
	{
		// Null until Init loads the font; the Localizer component skips the font change while it
		// is null.
		get
		{
			return font;
		}
	}

	/// <summary>
	/// 배경이 있는 게임 폰트
	/// </summary>
	public UIFont OutlineFont
	{
		get
		{
			return outlineFont;
		}
	}

	/// <summary>
	/// 중도접속 방지
	/// </summary>
	void Start()
	{
		// Keeps the device screen from sleeping; since the object survives scene loads, one call
		// covers the whole session.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// UI 문구를 찾는 함수
	/// </summary>
	public string GetUIString(string key)
	{
		// List.Find walks the list in order, so with duplicate keys the first entry wins, and each
		// call costs time in proportion to the list length.
		CLocalData data = uiString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			// For a found key, Korean returns ko and Japanese returns jp, while English or None
			// falls through to en.
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		// An unknown key comes back unchanged, which callers such as Localizer can display
		// directly.
		return key;
	}

	/// <summary>
	/// 게임시스템 스트링을 찾는 함수
	/// </summary>
	public string GetSystemString(string key)
	{
		// Same search and language choice as GetUIString, over the system table that Init loads
		// from Resources.
		CLocalData data = systemString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 서버전용 스트링을 찾는 함수
	/// </summary>
	public string GetServerSystemString(string key)
	{
		// Reads the table filled by InitServerXml; before that call, every key comes back
		// unchanged.
		CLocalData data = serverSystemString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 카드 문구를 찾는 함수
	/// </summary>
	public string GetCardString(string key)
	{
		// Reads a table that InitServerXml fills; the search and fallback match GetUIString.
		CLocalData data = cardString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 장비이름 스트링을 찾는 함수
	/// </summary>
	public string GetEquipString(string key)
	{
		CLocalData data = equipString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 아이템이름 스트링을 찾는 함수
	/// </summary>
	public string GetItemString(string key)
	{
		CLocalData data = itemString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 몬스터 대사 스트링을 찾는 함수
	/// </summary>
	public string GetMonsterTalkString(string key)
	{
		CLocalData data = monsterTalkString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 업적 스트링을 찾는 함수
	/// </summary>
	public string GetAchievementString(string key)
	{
		CLocalData data = achievementString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 모험지역 스트링을 찾는 함수
	/// </summary>
	public string GetAdventureAreaString(string key)
	{
		// Localizer uses this for its ADVENTURE text type, and Contains also searches this table.
		CLocalData data = adventureAreaString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 능력 스트링을 찾는 함수
	/// </summary>
	public string GetAbilityString(string key)
	{
		CLocalData data = abilityString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 시민 이름 스트링을 찾는 함수
	/// </summary>
	public string GetCitizenString(string key)
	{
		CLocalData data = citizenString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 컬렉션 스트링을 찾는 함수
	/// </summary>
	public string GetCollectionString(string key)
	{
		CLocalData data = collectionString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 옵션 효과 스트링을 찾는 함수
	/// </summary>
	public string GetEffectString(string key)
	{
		CLocalData data = effectString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 종족 스트링을 찾는 함수
	/// </summary>
	public string GetRaceString(string key)
	{
		// Backs the RACE text type in Localizer; this is also one of the tables Contains searches.
		CLocalData data = raceString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 시나리오 스트링을 찾는 함수
	/// </summary>
	public string GetScenarioString(string key)
	{
		CLocalData data = scenarioString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// 로딩 스트링을 찾는 함수
	/// </summary>
	public string GetLoadingString(string key)
	{
		// Loading strings come from Resources in Init, so this works before any server data
		// arrives.
		CLocalData data = loadingString.Find(delegate(CLocalData item)
		{
			return item.key.Equals(key);
		});
		if (data != null)
		{
			switch (Language)
			{
				case LocalLanguage.Korean:
					return data.ko;
				case LocalLanguage.Japanese:
					return data.jp;
			}
			return data.en;
		}
		return key;
	}

	/// <summary>
	/// string을 리스트 안에 있는지 확인하는 함수
	/// </summary>
	public bool Contains(string key)
	{
		// Checks only the UI, system, server-system, adventure-area and race tables, in that
		// order; a key found only in, say, the card table gives false.
		if (uiString.Find(delegate(CLocalData data)
		{
			return data.key.Equals(key);
		}) != null)
			return true;
		if (systemString.Find(delegate(CLocalData data)
		{
			return data.key.Equals(key);
		}) != null)
			return true;
		if (serverSystemString.Find(delegate(CLocalData data)
		{
			return data.key.Equals(key);
		}) != null)
			return true;
		if (null != adventureAreaString.Find(delegate(CLocalData data)
		{
			return data.key.Equals(key);
		}))
			return true;
		// Localizer의 RACE 문구도 키로 찾을 수 있도록
		if (null != raceString.Find(delegate(CLocalData data)
		{
			return data.key.Equals(key);
		}))
			return true;
		// When no table here matches, Localizer ends up writing the raw key to its label instead
		// of a looked-up text.
		return false;
	}

	public int loadingStringCount
	{
		get
		{
			// Number of entries in the loading table, zero before Init has loaded it.
			return loadingString.Count;
		}
	}

	void Awake()
	{
		// Keeps the manager, with its loaded fonts and tables, alive across scene changes.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Needs the downloaded assets under these names, since each is cast to TextAsset and read
	/// directly; it leaves the UI, system and loading tables alone.
	/// </summary>
	public void InitServerXml()
	{
		string decryptString = string.Empty;

		// Each asset's text is decrypted and parsed into a fresh list that replaces the previous
		// one, so calling this again reloads every table.
		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_ServerSystemString")).text, "YOUR_XML_DECRYPTION_KEY");
		serverSystemString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_AchievementString")).text, "YOUR_XML_DECRYPTION_KEY");
		achievementString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_CardString")).text, "YOUR_XML_DECRYPTION_KEY");
		cardString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_EquipString")).text, "YOUR_XML_DECRYPTION_KEY");
		equipString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_ItemString")).text, "YOUR_XML_DECRYPTION_KEY");
		itemString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_MonsterTalkString")).text, "YOUR_XML_DECRYPTION_KEY");
		monsterTalkString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_AdventureAreaString")).text, "YOUR_XML_DECRYPTION_KEY");
		adventureAreaString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_ScenarioString")).text, "YOUR_XML_DECRYPTION_KEY");
		scenarioString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_AbilityString")).text, "YOUR_XML_DECRYPTION_KEY");
		abilityString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_CitizenString")).text, "YOUR_XML_DECRYPTION_KEY");
		citizenString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_CollectionString")).text, "YOUR_XML_DECRYPTION_KEY");
		collectionString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_EffectString")).text, "YOUR_XML_DECRYPTION_KEY");
		effectString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");

		decryptString = RijndaelAES.DecryptString(((TextAsset)Download.Instance.GetData("LocalXml_RaceString")).text, "YOUR_XML_DECRYPTION_KEY");
		raceString = Function.XmlDeserialize<CLocalData>(decryptString, "Elhaz/data");
	}

	/// <summary>
	/// 언어백터 만드는 함수
	/// </summary>
	public void Init()
	{
		// 중복초기화 방지
		if (isInit)
		{
			// Repeat calls return here, so changing Language later does not change the loaded
			// font.
			return;
		}
		isInit = true;

		// 폰트가 설정되지 않았다면 기본 폰트를 넣는다.
		if (string.IsNullOrEmpty(koreanFont))
			koreanFont = "Busan";
		if (string.IsNullOrEmpty(japaneseFont))
			japaneseFont = "Mplus2C";
		if (string.IsNullOrEmpty(englishFont))
			englishFont = "Busan";

		// 설정된 언어가 없는 경우
		if (Language.Equals(LocalLanguage.None))
		{
			// 운영체제의 언어를 불러온다.
			switch (Application.systemLanguage)
			{
				// 한국어
				case SystemLanguage.Korean:
					Language = LocalLanguage.Korean;
					fontName = koreanFont;
					break;
				// 일본어
				case SystemLanguage.Japanese:
					Language = LocalLanguage.Japanese;
					fontName = japaneseFont;
					break;
				// 영어 또는 기타
				default:
					Language = LocalLanguage.English;
					fontName = englishFont;
					break;
			}
		}
		else
		{
			// 설정된 언어 폰트를 넣는다.
			switch (Language)
			{
				case LocalLanguage.Korean:
					fontName = koreanFont;
					break;
				case LocalLanguage.Japanese:
					fontName = japaneseFont;
					break;
				case LocalLanguage.English:
					fontName = englishFont;
					break;
			}
		}
		// Both fonts come from prefabs under Fonts/: for a font name F, the outline prefab is F
		// followed by OutLine.
		font = Resources.Load<GameObject>("Fonts/" + fontName).GetComponent<UIFont>();
		outlineFont = Resources.Load<GameObject>("Fonts/" + fontName + "OutLine").GetComponent<UIFont>();

		TextAsset text = new TextAsset();

		// UI 문구를 불러온다.
		text = Resources.Load<TextAsset>("Xml/UIString");
		// Only these three tables are bundled with the app; the rest wait for InitServerXml.
		uiString = Function.XmlDeserialize<CLocalData>(text.text, "Elhaz/data");

		// 게임시스템 스트링을 불러온다.
		text = Resources.Load<TextAsset>("Xml/SystemString");
		// AccessTermsMenuManager reads this table in Awake, so Init must run before that menu is
		// created.
		systemString = Function.XmlDeserialize<CLocalData>(text.text, "Elhaz/data");

		// 로딩 스트링을 불러온다.
		text = Resources.Load<TextAsset>("Xml/LoadingString");
		loadingString = Function.XmlDeserialize<CLocalData>(text.text, "Elhaz/data");
	}
}
