/*
 * Paid confirmation prompt with two modes: topping up social points at a fixed cost, or finishing
 * a building operation at once. In the second mode, Update recomputes the cost every frame from
 * the operation's remaining time. Yes starts the caller's coroutine and then closes the window.
 */
using UnityEngine;

public class PopupSocialConfirmWindow : MonoBehaviour {
	public delegate System.Collections.IEnumerator ButtonEvent();
	
	public UILabel cost;
	public Localizer costMark;
	public Localizer title;
	public UILabel mainText;
	public Localizer subText;
	public Transform objectLeft;
	public Transform objectRight;
	
	private ButtonEvent YesButtonEvent;
	private OperateBuildingInfo operateInfo;
	
	public void Init(int cost, int chargeSocialPoint, ButtonEvent YesButtonEvent) {
		this.cost.text = Function.MonetaryUnit(cost);
		this.YesButtonEvent = YesButtonEvent;
		title.Key = "SHORTAGE_SOCIAL_POINT";
		// %d is replaced by the number of social points to be charged.
		mainText.text = LocalizeManager.Instance.GetSystemString("CHARGE_SOCIAL_POINT_TEXT").Replace("%d", chargeSocialPoint.ToString());
		subText.Key = "CHARGE_SOCIAL_POINT_CHECK_TEXT";
		costMark.Key = "BUY_COST";
		
		// The Left pivot is switched in only to read the label's left-edge position. The side
		// pieces go 3 units outside that edge and mirror it, so x -200 gives -203 and 203.
		mainText.pivot = UIWidget.Pivot.Left;
		Vector2 pos = mainText.transform.localPosition;
		mainText.pivot = UIWidget.Pivot.Center;
		objectLeft.localPosition = new Vector3(pos.x - 3f, pos.y, 0f);
		objectRight.localPosition = new Vector3(-pos.x + 3f, pos.y, 0f);
	}
	
	public void Init(BuildingEnum buildingEnum, ButtonEvent YesButtonEvent) {
		operateInfo = TimerController.Instance.GetOperateData(buildingEnum);
		this.YesButtonEvent = YesButtonEvent;
		title.Key = "IMMEDIATE_COMMIT";
		mainText.text = LocalizeManager.Instance.GetSystemString("OPERATE_IMMEDIATE_COMMIT_TEXT");
		subText.Key = "OPERATE_IMMEDIATE_COMMIT_CHECK_TEXT";
		costMark.Key = "OPERATE_IMMEDIATELY_COMPLETE_COST";
		
		mainText.pivot = UIWidget.Pivot.Left;
		Vector2 pos = mainText.transform.localPosition;
		mainText.pivot = UIWidget.Pivot.Center;
		objectLeft.localPosition = new Vector3(pos.x - 3f, pos.y, 0f);
		objectRight.localPosition = new Vector3(-pos.x + 3f, pos.y, 0f);
	}
	
	void Update() {
		if (null != operateInfo) {
			// The cost is one unit per started 1800 of remaining time, at least 1, and 0 when
			// done; a remaining time of 2000 gives ceil(1.11) = 2.
			int recoverySp = operateInfo.remainingTime.Equals(0) ? 0 :
				         Mathf.Max(1, Mathf.CeilToInt(operateInfo.remainingTime / 1800f));
			
			if(null != cost) {
				cost.text = Function.MonetaryUnit(recoverySp);
			}
		}
	}
	
	private void YesButton() {
		if( null != YesButtonEvent )
		StartCoroutine(YesButtonEvent());
		NoButton();
	}
	
	private void NoButton() {
		Destroy(this.gameObject);
	}
}
