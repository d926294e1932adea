/*
 * Battle pause popup. Start saves the current time scale and chooses texts by building, and Update
 * then holds the scale at 0 while pauseTrigger is set. BattleContinue restores the saved scale and
 * destroys the popup. BattleStop sets the scale to 1 and returns to CityScene, first posting to
 * the server when in the hunter post.
 */
using UnityEngine;
using System.Collections;

public class PopupBattlePause : MonoBehaviour {
		
		private void Start()
		{
				// Saved before Update can zero it, so continuing resumes at the earlier speed,
				// e.g. 2 if the battle was running at double speed.
				this.beforeTimeScale = Time.timeScale;
				this.pauseTrigger = true;
		
				switch (ElhazData.enterBuildingEnum) {
				case BuildingEnum.ATTACK_POST:
						// A non-empty battleLog.character list marks the battle as a replay.
						if(null != ElhazData.battleLog && null != ElhazData.battleLog.character && 0 < ElhazData.battleLog.character.Count)
						{
								this.mainText.text = LocalizeManager.Instance.GetSystemString("PAUSE_REPLAY_MAIN");
								this.subText.text = LocalizeManager.Instance.GetSystemString("PAUSE_REPLAY_SUB");
						}
						else
						{
								this.mainText.text = LocalizeManager.Instance.GetSystemString("PAUSE_ATTACK_POST_MAIN");
								this.subText.text = LocalizeManager.Instance.GetSystemString("PAUSE_ATTACK_POST_SUB");
						}
						
						break;
				case BuildingEnum.HUNTER_POST:
						this.mainText.text = LocalizeManager.Instance.GetSystemString("PAUSE_HUNTER_POST_MAIN");
						this.subText.text = LocalizeManager.Instance.GetSystemString("PAUSE_HUNTER_POST_SUB");
						break;
				}
		}
		
		public Localizer mainText;
		public Localizer subText;

		private bool pauseTrigger = false;
		public float beforeTimeScale = 1f;

		private void Update()
		{
				// Applied every frame rather than once, so anything that raises the scale while
				// the popup is open is undone on the next frame.
				if (pauseTrigger && Time.timeScale > 0f) {
						Time.timeScale = 0f;
				}
		}
		
		private IEnumerator BattleStop()
		{
				// The trigger is cleared first; otherwise Update would zero the scale again after
				// the reset below.
				pauseTrigger = false;
		
				Time.timeScale = 1;
				ElhazData.battleuUserActionIndex = 0;
		
				// For any other building value only the scale and action index are reset, and the
				// popup stays open.
				switch (ElhazData.enterBuildingEnum) {
				case BuildingEnum.ATTACK_POST:
			
						if(null != ElhazData.battleLog && null != ElhazData.battleLog.character && 0 < ElhazData.battleLog.character.Count)
						{
								// Clearing the building and log stops the next entry from being
								// treated as a replay.
								ElhazData.enterBuildingEnum = BuildingEnum.NONE;
								ElhazData.battleLog = null;
						}
						
						AdventureManager.Instance.EventReceive(false);
						Download.Instance.DataListClear();
						ElhazData.battlePvpUserData = new Packet2.UserData();
						FadeInOut.LoadLevel("CityScene", 0.8f, 0, Color.black);
						break;
				case BuildingEnum.HUNTER_POST:
						// 서버로 버텼다고 전송.
						yield return StartCoroutine (ClientManager.Instance.http.Request ("/adventureVictory").AddParam("victory","2").DoPost ());
						AdventureManager.Instance.EventReceive(false);
						Download.Instance.DataListClear();
						FadeInOut.LoadLevel("CityScene", 0.8f, 0, Color.black);
						break;
				}
		}

		private void BattleContinue()
		{
				pauseTrigger = false;
				Time.timeScale = beforeTimeScale;
				Destroy(this.gameObject);
		}
}
