/*
 * Fills one card slot of an expected reward. An itemIndex of zero or less shows a question mark.
 * Otherwise the slot shows the cached thumbnail and the name. When isPromotion is set, a grade
 * letter and colour are added and the awake label is pushed further down.
 */
using UnityEngine;

public class ExpectGetCardInfo : MonoBehaviour {
	
	public UITexture icon;
	
	///<summary>
	///확정 상품이 아직 나오지 않았을때 출력하는 물음표 이미지
	///icon위에.
	///</summary>
	public GameObject questionMark;
	
	///<summary>
	///카드 이름 
	///</summary>
	public UILabel name;
	
	///<summary>
	///승급 단계 알파벳
	///</summary>
	public UILabel grade;
	
	///<summary>
	///현재 각성 값
	///</summary>
	public UILabel awake;
	
	/// <summary>
	/// 승급 단계 알파벳이 출력되는 게임오브젝트
	/// </summary>
	public GameObject gradeInfo;
	
	/// <summary>
	/// 각성 값이 출력되는 게임오브젝트. Y좌표 변경을 위해. 
	/// </summary>
	public Transform awakeInfo;
	
	public void SetData(int itemIndex, string name, GradeEnum grade, int awake, bool isPromotion)
	{
		// Zero or a negative index means the card is not decided yet.
		bool isQuestionMark = 0 >= itemIndex ? true : false;
		questionMark.SetActive(isQuestionMark);
		// The default texture is set first, so it stays in place when no thumbnail is cached.
		icon.mainTexture = Resources.Load<Texture>("Texture/UI/0");
		
		if(isQuestionMark)
		{
			this.name.text = "???";//데이터 테이블 미출력시 이거 보여줄것
			awakeInfo.gameObject.SetActive(false);
			gradeInfo.transform.localPosition = Vector3.down * 28.0f;
		}
		else
		{
			awakeInfo.gameObject.SetActive(true);
			// When the thumbnail is missing, the name label is not written either and keeps its
			// previous text.
			if(ElhazData.cardThumbnail.ContainsKey(itemIndex))
			{
				icon.mainTexture = ElhazData.cardThumbnail[itemIndex] as Texture;
				
				this.name.text = name;
			}
		}

		// With the grade shown, the awake label sits 56 units down; without it, 28 units down. A
		// grade not listed in the switch keeps the label's old text and colour.
		gradeInfo.SetActive(isPromotion);
		if(isPromotion)
		{
			switch(grade)
			{
			case GradeEnum.NORMAL:
				this.grade.text = "N";
				this.grade.color = Color.white;
				break;
			case GradeEnum.RARE:
				this.grade.text = "R";
				this.grade.color = new Color(0.48f, 1.0f, 0.4f);
				break;
			case GradeEnum.SPECIAL:
				this.grade.text = "S";
				this.grade.color = new Color(0.24f, 0.72f, 1.0f);
				break;
			case GradeEnum.HERO:
				this.grade.text = "H";
				this.grade.color = new Color(0.73f, 0.54f, 1.0f);
				break;
			case GradeEnum.SUPER_HERO:
				this.grade.text = "SH";
				this.grade.color = new Color(1.0f, 0.4f, 0.1f);
				break;
			case GradeEnum.LEGEND:
				this.grade.text = "L";
				this.grade.color = new Color(0.99f, 0.9f, 0.06f);
				break;
			}
			awakeInfo.localPosition = Vector3.down * 56.0f;
		}
		else
		{
			awakeInfo.localPosition = Vector3.down * 28.0f;
		}
		// An awake value of 3 shows as "+3".
		this.awake.text = "+" + awake;
	}
}
