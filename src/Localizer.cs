using UnityEngine;

/// <summary>
/// 각각의 문구가 저장될 오브젝트에 컴포넌트로 들어갈 클래스
/// </summary>
[RequireComponent(typeof(UILabel))]
public class Localizer : MonoBehaviour
{

	/// <summary>
	/// 폰트 종류
	/// </summary>
	public enum FONTTYPE
	{
		NORMAL,
		OUTLINE
	};

	/// <summary>
	/// 문구 종류
	/// </summary>
	public enum TEXTTYPE
	{
		// 없음
		NONE,
		UI,							// UI 문구
		SYSTEM,						// 게임시스템 문구
		ADVENTURE,					// 모험지역 문구
		RACE,						// 종족 문구
	};

	UILabel uiLabel;				// 라벨 컴포넌트 객체

	public FONTTYPE fontType;		// 폰트 종류
	public TEXTTYPE textType;		// 문구 종류

	[SerializeField]
	string key = string.Empty;		// 키

	public UILabel UILabel
	{
		get
		{
			return null != uiLabel ? uiLabel : GetComponent<UILabel>();
		}
	}

	/// <summary>
	/// UILabel을 구성하는 객체에 대한 Color 프로퍼티
	/// </summary>
	public Color color
	{
		get
		{
			if (null != UILabel)
			{
				return UILabel.color;
			}
			return Color.white;
		}
		set
		{
			if (null != UILabel)
			{
				UILabel.color = value;
			}
		}
	}

	/// <summary>
	/// UILabel에 출력될 문자열에 대한 프로퍼티
	/// </summary>
	public string text
	{
		get
		{
			return null != UILabel ? UILabel.text : null;
		}
		set
		{
			if (null != UILabel)
			{
				UILabel.text = value;
			}
		}
	}

	public string Key
	{
		get
		{
			return key;
		}
		set
		{
			key = value;
			Localize();
		}
	}

	void Start()
	{
		uiLabel = this.GetComponent<UILabel>();
		Localize();
	}

	/// <summary>
	/// key에 따라 Text를 변경해 주는 함수
	/// </summary>
	void Localize()
	{
		if (null != UILabel)
		{
			// 폰트를 바꾼다
			switch (fontType)
			{
				case FONTTYPE.NORMAL:
					if (null != LocalizeManager.Instance.Font)
					{
						UILabel.font = LocalizeManager.Instance.Font;
					}
					break;
				case FONTTYPE.OUTLINE:
					if (null != LocalizeManager.Instance.OutlineFont)
					{
						UILabel.font = LocalizeManager.Instance.OutlineFont;
					}
					break;
				default:
					break;
			}

			// 키가 있는경우
			if (!string.IsNullOrEmpty(key) && LocalizeManager.Instance.Contains(key))
			{
				// 문구 종류에 따라 다르게 설정한다.
				switch (textType)
				{
					case TEXTTYPE.UI:
						UILabel.text = LocalizeManager.Instance.GetUIString(key);
						break;
					case TEXTTYPE.SYSTEM:
						UILabel.text = LocalizeManager.Instance.GetSystemString(key);
						break;
					case TEXTTYPE.ADVENTURE:
						UILabel.text = LocalizeManager.Instance.GetAdventureAreaString(key);
						break;
					case TEXTTYPE.RACE:
						UILabel.text = LocalizeManager.Instance.GetRaceString(key);
						break;
					default :
						break;
				}
			}
			// 라벨에 키가 있는경우
			else if (!string.IsNullOrEmpty(UILabel.text) && LocalizeManager.Instance.Contains(UILabel.text))
			{
				switch (textType)
				{
					case TEXTTYPE.UI:
		                UILabel.text = LocalizeManager.Instance.GetUIString(UILabel.text);
		                break;
					case TEXTTYPE.SYSTEM:
		                UILabel.text = LocalizeManager.Instance.GetSystemString(UILabel.text);
		                break;
					case TEXTTYPE.ADVENTURE:
		                UILabel.text = LocalizeManager.Instance.GetAdventureAreaString(UILabel.text);
		                break;
					case TEXTTYPE.RACE:
		                UILabel.text = LocalizeManager.Instance.GetRaceString(UILabel.text);
		                break;
				}
			}
			else if (!string.IsNullOrEmpty(key) && !textType.Equals(TEXTTYPE.NONE))
			{
				UILabel.text = key;
			}
		}
	}
}
