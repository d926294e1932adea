/*
 * Prompt to re-attack or take revenge from the battle log. Start picks wording from the building
 * the player entered and shows the action-point cost. GotoPvp opens the attack-post scene against
 * battlePvpUserData and closes both the log and this prompt.
 */
using UnityEngine;

public class PopupGotoPvp : MonoBehaviour {

	public PopupBattleLog manager;
	public UILabel 		  mainText;
	public UILabel 		  subText;
	public UILabel		  needAp;
	public Packet2.UserData battlePvpUserData;
	
	void Start()
	{
		
		if(ElhazData.enterBuildingEnum == BuildingEnum.ATTACK_POST)
		{
			mainText.text = LocalizeManager.Instance.GetSystemString("REATTACK_TEXT_MAIN");
			subText.text = LocalizeManager.Instance.GetSystemString("REATTACK_TEXT_SUB");
		}
		else if (ElhazData.enterBuildingEnum == BuildingEnum.DEFENSE_POST)
		{
			mainText.text = LocalizeManager.Instance.GetSystemString("REVENGE_TEXT_MAIN");
			subText.text = LocalizeManager.Instance.GetSystemString("REVENGE_TEXT_SUB");
		}
		
		// Cost is 50 plus three times each team2 card's cost; cards costing 4 and 6 need 50 + 12 +
		// 18 = 80.
		int apCount = 50;
		
		var team = ElhazData.userDataRenewal.team2;
		
		for (var i = 0; i < team.Count; i++) {
			CardData data = ElhazData.inventory.GetCardData(team[i].user_item_index);
			apCount += data.baseData.cost * 3;
		}
		
		needAp.text = apCount.ToString();
	}
	
	
	void Close() {
		Destroy(this.gameObject);
	}
	
	void GotoPvp()
	{
		// Without opponent data nothing happens and both popups stay open.
		if(battlePvpUserData != null)
		{
			ElhazData.enterBuildingEnum = BuildingEnum.ATTACK_POST;
			ElhazData.battlePvpUserData = battlePvpUserData;
			Object obj = Resources.Load("Prefab/UI/PopupScene/PopupAttackPostScene");
			GameObject inst = Instantiate(obj) as GameObject;
			PopupSceneManger.Instance.InitPopupScene(inst);
			
			// close log popup
			Destroy(manager.gameObject);
			
			//close this popup
			Close();
		}
	}
}
