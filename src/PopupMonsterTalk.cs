/*
 * Plays a monster dialogue popup as a small state machine driven from Update, and offers the same
 * scene exits as the battle result popups. Phase 0 waits for the start animation, or moves on at
 * once when isTalk is false. Phase 1 waits for a tap or auto mode. A victory then plays the end
 * animation and reaches phase 3 through phase 2, while a defeat plays a defeat animation and stops
 * at phase 4. Callers poll isNextPhase to learn when a victorious talk has finished.
 */
using UnityEngine;
using System.Collections;

public class PopupMonsterTalk : MonoBehaviour
{
    private int phase = 0;
    private bool isAuto = false;

    /// <summary>
    /// True only in phase 3, which only the victory path reaches. A defeat ends in phase 4, so this
    /// never turns true after a defeat.
    /// </summary>
    public bool isNextPhase
    {
        get
        {
            return this.phase.Equals(3);
        }
    }

    /// <summary>
    /// Read in phase 1 to choose the victory or defeat path. Init resets it to true, so a defeat
    /// has to be set after Init.
    /// </summary>
    public bool isVictory = true;

    public bool isTalk = true;

    /// <summary>
    /// Restarts the sequence at phase 0. With isAuto true, phase 1 advances without waiting for a
    /// tap.
    /// </summary>
    public void Init(bool isAuto)
    {
        this.phase = 0;
        this.isAuto = isAuto;

        isVictory = true;
    }

    void Update()
    {
        switch (phase)
        {
            case 0:
                {
                    // Either condition moves on to phase 1: talk is off, or the start animation
                    // has stopped.
                    if (false == isTalk)
                    {
                        phase = 1;
                    }

                    if (false == animation.IsPlaying("UIPopupMonsterTalkStart"))
                    {
                        phase = 1;
                    }
                }
                break;
            case 1:
                {
                    if (Input.GetMouseButtonDown(0) || this.isAuto)
                    {
                        if (isVictory)
                        {
                            if (isTalk)
                            {
                                this.animation.Play("UIPopupMonsterTalkEnd");
                            }
                            this.phase = 2;
                        }
                        else
                        {
                            if (isTalk)
                            {
                                this.animation.Play("UIPopupMonsterTalkDefeat");
                            }
                            else
                            {
                                this.animation.Play("UIPopupMonsterDefeat");
                                this.gameObject.audio.Play();
                            }
                            this.phase = 4;
                        }
                    }
                }
                break;
            case 2:
                {
                    // Phase 2 only waits for the end animation to stop. No case handles phase 3 or
                    // 4, so Update leaves the object idle there.
                    if (false == this.animation.IsPlaying("UIPopupMonsterTalkEnd"))
                    {
                        this.phase = 3;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sets the building to NONE before the shared reset and CityScene load. GotoAdventureMap takes
    /// the same path but keeps the current building.
    /// </summary>
    IEnumerator GotoCity()
    {
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        yield return StartCoroutine(GotoPreScene());
    }

    IEnumerator GotoAdventureMap()
    {
        yield return StartCoroutine(GotoPreScene());
    }

    IEnumerator AdventureAgain()
    {
        if (!AdventureManager.Instance.isScenarioCheck)
        {
            yield return StartCoroutine(AdventureCheck(ElhazData.currentMapAreaData.map_area_detail_index));
        }
        else
        {
            yield return StartCoroutine(GotoPreScene());
        }
    }

    /// <summary>
    /// Resets the shared PvP and adventure result objects before fading to CityScene in black.
    /// </summary>
    IEnumerator GotoPreScene()
    {
        ElhazData.battlePvpUserData = new Packet2.UserData();
        ElhazData.battlePvpCheck = new Packet.BattlePvpCheck();
        ElhazData.battlePvpProcess = new Packet.BattlePvpProcess();
        ElhazData.adventureProcess = new Packet2.TravelResult();
        FadeInOut.LoadLevel("CityScene", 0.8f, 0, Color.black);
        yield break;
    }


    /// <summary>
    /// Checks the card and equipment limits against the user data already held; no refresh is
    /// requested here. A count equal to its maximum already blocks entry. Otherwise it posts
    /// /TravelEnter with the area index.
    /// </summary>
    IEnumerator AdventureCheck(int mapAreaDetailIndex)
    {
        AdventureManager.Instance.camera2d.enabled = false;
        int cardCount = ElhazData.userDataRenewal.data.card_count;
        int maxCardCount = ElhazData.userDataRenewal.data.max_card_count;
        int equipCount = ElhazData.userDataRenewal.data.equip_count;
        int maxEquipCount = ElhazData.userDataRenewal.data.max_equip_count;
        if (maxCardCount <= cardCount)
        {
            ClientManager.Instance.SystemErrorMessage(AdventureManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_CARD_POSSESSION_QUANTITIES_LIMIT"));
            AdventureManager.Instance.camera2d.enabled = true;
            yield break;
        }

        if (maxEquipCount <= equipCount)
        {
            ClientManager.Instance.SystemErrorMessage(AdventureManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_EQUIP_POSSESSION_QUANTITIES_LIMIT"));
            AdventureManager.Instance.camera2d.enabled = true;
            yield break;
        }

        ElhazData.adventureEnter.success = false;
        yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelEnter").AddParam("map_area_detail_index", mapAreaDetailIndex.ToString()).DoPost(ElhazData.SetAdventureEnter, this.TravelEnterFailure));
        if (ElhazData.adventureEnter.success)
        {
            // The area and scene change only when SetAdventureEnter has marked success.
            ElhazData.currentMapAreaData = Cache.MapAreaDetail.GetData(mapAreaDetailIndex);
            FadeInOut.LoadLevel("AdventureScene", 0.8f, 0, Color.black);
            AdventureManager.Instance.camera2d.enabled = true;
        }
    }

    /// <summary>
    /// Logs the stored reason, calls CheckUseItem and re-enables the camera that AdventureCheck
    /// turned off.
    /// </summary>
    IEnumerator TravelEnterFailure(string text, Packet2.Result result)
    {
        Debug.LogError(ElhazData.adventureEnter.reason);
        AdventureManager.Instance.CheckUseItem();
        AdventureManager.Instance.camera2d.enabled = true;
        yield break;
    }
}
