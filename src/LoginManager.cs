/*
 * Drives the login scene up to the scene change. Start waits for the loading data, then shows the
 * terms menu or posts /UdidCheck, and that reply picks which login menu is shown. The guest,
 * new-account, saved-game and Google paths all end in a /Login post. LoginSuccess then posts
 * /Enter, and Enter branches on the server step to ask for a name, restart, or load the encrypted
 * tables and assets and open a scene. The UI camera is off while requests run, and the PlayerPrefs
 * keys Provider and accessTermsMenu carry state between steps and launches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Torvevan;
using Torvevan.Models;
using Module;
using Model;
using Packet2;
using Cache;
using Toast.Analytics;
using Pathfinding.Serialization.JsonFx;
using ItemData = Model.ItemData;
using EffectSetData = Model.EffectSetData;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Disabled while a request runs so input is blocked, and turned back on by the failure
    /// handlers and by the naming popup.
    /// </summary>
    public UICamera uiCamera;
    public GameObject uiPanel;
    /// <summary>
    /// Parent for server error messages and for the naming popup.
    /// </summary>
    public GameObject uiPopup;
    /// <summary>
    /// Hidden in Awake, before login, and by every failure handler, so the dialog does not stay
    /// open over an error message.
    /// </summary>
    public PoupGuestLoginConfirm guestLoginConfirm;
    public LoadGameMenuManager loadGameMenu;
    public AccessTermsMenuManager accessTermsMenu;
    public UILabel version;
    public UIPanel uiLogin;
    public UISlider progressBar;
    public UILabel labelProgress;
    /// <summary>
    /// initLoginMenu and LoginManu are shown one at a time: UdidCheckSuccess shows LoginManu and
    /// UdidCheckFailure shows initLoginMenu.
    /// </summary>
    public GameObject initLoginMenu;
    public GameObject gusetLoginConfirm;
    public GameObject LoginManu;
    /// <summary>
    /// Shown only while no Provider is stored.
    /// </summary>
    public GameObject gusetLoginNote;
    public GameObject newsNoticeViewer;

    void Awake()
    {
        GL.SetRevertBackfacing(false);

        this.guestLoginConfirm.gameObject.SetActive(false);

        // The ScreenDarken pref is a bool stored as text and defaults to "False", so the device
        // keeps its own sleep setting unless the option was turned on.
        bool isChecked = bool.Parse(PlayerPrefs.GetString("ScreenDarken", false.ToString()));
        Screen.sleepTimeout = isChecked ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

        // Removed again in OnDestroy so the purchase event stops reaching this component once it
        // is destroyed.
        InappStore.OnGetPurchase += OnGetPurchase;
    }

    void OnDestroy()
    {
        InappStore.OnGetPurchase -= OnGetPurchase;
    }

    IEnumerator Start()
    {
        ResolutionManager.Instance.SetResolution(this.uiPanel);

        this.version.text = "Ver. " + Download.Instance.buildVersion;

        // Everything below waits for ClientManager's loading data.
        yield return StartCoroutine(ClientManager.Instance.GetLoadingData());

        int dayOfYear = DateTime.Today.DayOfYear;

        // Clears the list of notice pages the player hid, once a day: when the stored day
        // differs from today, or on day 1 of the year. For example, stored 40 and today 41 clears
        // it, and stored 360 and today 5 clears it too, since 360 differs from 5.
        if (PlayerPrefs.GetInt("DayOfYear", 0) != dayOfYear || dayOfYear.Equals(1))
        {
            PlayerPrefs.SetInt("DayOfYear", dayOfYear);
            PlayerPrefs.SetString("DontOpenWebView", string.Empty);
        }

        // The daily reset above runs before the news viewer is activated, because the viewer
        // filters its pages by DontOpenWebView.
        this.newsNoticeViewer.SetActive(true);

        // Defaults to true. LoginSuccess writes false, and the NEWBIE step's DeleteAll removes it,
        // so the terms menu appears on launch until a login succeeds. After that, startup goes
        // straight to /UdidCheck.
        bool isAccessTermsMenu = bool.Parse(PlayerPrefs.GetString("accessTermsMenu", true.ToString()));
        this.accessTermsMenu.gameObject.SetActive(isAccessTermsMenu);

        if (isAccessTermsMenu)
            this.accessTermsMenu.Init(this.AgreementEvent);
        else
            StartCoroutine(ClientManager.Instance.http.Request("/UdidCheck").DoPost(UdidCheckSuccess, UdidCheckFailure));

        ClientManager.Instance.SetBannedWords();
    }

    IEnumerator AgreementEvent()
    {
		// Agreeing to the terms starts again with no stored provider, so UdidCheckSuccess will
		// show the guest note.
		PlayerPrefs.SetString("Provider", string.Empty);
        StartCoroutine(ClientManager.Instance.http.Request("/UdidCheck").DoPost(UdidCheckSuccess, UdidCheckFailure));
        yield return null;
    }

    private void LinkNaver()
    {

    }

    /// <summary>
    /// Signs in through the platform social API when not already signed in, then asks the server
    /// about the Google profile; both server answers continue into /AccountProcess. Provider is
    /// written as google before the request and cleared if authentication fails.
    /// </summary>
    private void LinkGoogle()
    {
        // Input stays blocked until a failure handler or a later step turns the camera back on.
        this.uiCamera.enabled = false;

        bool isLogin = Social.localUser.authenticated;

		PlayerPrefs.SetString("Provider", "google");

        if (isLogin)
            StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck")
                .AddParam("profileid", Social.localUser.id)
                .AddParam("provider", "google")
                .DoPost(GoogleAccountCheckSuccess, GoogleAccountCheckFailure));
        else
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("Authentication successful");

                    StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck")
                        .AddParam("profileid", Social.localUser.id)
						.AddParam("provider", "google")
                        .DoPost(GoogleAccountCheckSuccess, GoogleAccountCheckFailure));
                }
                else
                {
					Debug.Log("Authentication failed");
					PlayerPrefs.SetString("Provider", string.Empty);
                    // A null result makes AccountProcessFailure skip the error popup and only
                    // clear Provider and restore input.
                    StartCoroutine(AccountProcessFailure(string.Empty, null));
                }
            });
    }

    private void MakeGuest()
    {
        // Input stays on so the player can answer the dialog; its OK button runs
        // NewUserAccountAdd.
        this.uiCamera.enabled = true;

        this.guestLoginConfirm.gameObject.SetActive(true);
        this.guestLoginConfirm.Init(NewUserAccountAdd);
    }

    IEnumerator UdidCheckSuccess(string text)
    {
        this.initLoginMenu.SetActive(false);
        this.LoginManu.SetActive(true);

		string provider = PlayerPrefs.GetString("Provider", string.Empty);
		this.gusetLoginNote.SetActive(string.IsNullOrEmpty(provider));
        
		yield return null;
    }

    /// <summary>
    /// Falls back to the initial menu when the device check is rejected.
    /// </summary>
    public IEnumerator UdidCheckFailure(string text, Result result)
    {
        this.initLoginMenu.SetActive(true);
        this.LoginManu.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// The account check's outcome is passed on as accept=1 on success and accept=0 on failure;
    /// either way a successful /AccountProcess goes to StartLogin(string) and then to /Login.
    /// </summary>
    IEnumerator GoogleAccountCheckSuccess(string text)
    {
        StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess")
            .AddParam("accept", "1")
            .DoPost(StartLogin, AccountProcessFailure));

        yield return null;
    }

    IEnumerator GoogleAccountCheckFailure(string text, Result result)
    {
        StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess")
            .AddParam("accept", "0")
            .DoPost(StartLogin, AccountProcessFailure));

        yield return null;
    }

    /// <summary>
    /// Shared failure path for Google linking: it clears Provider, shows the server reason only
    /// when a result exists, and always restores input.
    /// </summary>
    public IEnumerator AccountProcessFailure(string text, Result result)
    {
		PlayerPrefs.SetString("Provider", string.Empty);

        if (result != null)
        {
            ClientManager.Instance.SystemErrorMessage(this.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
            this.guestLoginConfirm.gameObject.SetActive(false);
        }

        this.uiCamera.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Opens the saved-game menu and gives it two ways to sign in: StartLogin for a plain /Login,
    /// and Login for one with a user id and password.
    /// </summary>
    private void LoadGame()
    {
        this.loadGameMenu.gameObject.SetActive(true);
        this.loadGameMenu.Init(this.uiCamera, this.uiPopup, StartLogin, Login);
    }

    /// <summary>
    /// Unlike StartLogin, this /Login post carries explicit credentials and has no separate error
    /// callback.
    /// </summary>
    IEnumerator Login(string id, string password)
    {
        yield return StartCoroutine(ClientManager.Instance.http.Request("/Login")
            .AddParam("user_id", id)
            .AddParam("password", password)
            .DoPost(LoginSuccess, LoginFailure));
    }

    /// <summary>
    /// Stores the deserialized user data, registers the user index with Toast Analytics, marks the
    /// terms as accepted and then posts /Enter, whose reply goes to Enter.
    /// </summary>
    public IEnumerator LoginSuccess(string text)
    {
		ElhazData.userDataRenewal = JsonReader.Deserialize<Packet2.UserInfo>(text);

		// setUserId reports success as 0. Only then is analytics marked active and activation
		// traced; any other value is logged and login continues.
		ClientManager.Instance.resultSetUserId = GameAnalytics.setUserId(ElhazData.userDataRenewal.data.user_index.ToString(), false);
		if(!ClientManager.Instance.resultSetUserId.Equals(0))
		{
                Debug.Log("Toast UserId Setting Failed");
        }
        else
        {
                ClientManager.Instance.isActiveToastAnalytics = true;
	            ClientManager.Instance.activate = GameAnalytics.traceActivation();
        }
                
        PlayerPrefs.SetString("accessTermsMenu", false.ToString());
        // When no provider is stored but the player is already signed in to Google, the link is
        // checked in the background. Provider becomes google only if that check succeeds, and
        // /Enter does not wait for it.
        if (PlayerPrefs.GetString("Provider",string.Empty).Equals(string.Empty))
        {
			bool isLogin = Social.localUser.authenticated;
			if(isLogin)
			{
                StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck")
                    .AddParam("profileid", Social.localUser.id)
					.AddParam("provider", "google")
                    .DoPost(SetGoogleProvier));
			}
        }

         yield return StartCoroutine(ClientManager.Instance.http.Request("/Enter")
            .DoPost(Enter, RequestFailure));
    }

    IEnumerator SetGoogleProvier(string text)
    {
        PlayerPrefs.SetString("Provider", "google");
        yield return null;
    }

    /// <summary>
    /// These three handlers only log, and have the shapes of a socket's opened, closed and error
    /// events.
    /// </summary>
    public void OpenedEvent(object sender, EventArgs e)
    {
        Debug.Log("socket_Opened:" + sender);
    }

    public void ClosedEvent(object sender, EventArgs e)
    {
        Debug.Log("socket_Closed:" + sender);
    }

    public void ErrorEvent(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
    {
        Debug.Log("socket_Error: " + sender + " " + e.Exception.Message);
    }

    /// <summary>
    /// Failure handler for /UserAdd and /Enter: shows the server reason, hides the guest dialog and
    /// restores input.
    /// </summary>
    public IEnumerator RequestFailure(string text, Result result)
    {
		ClientManager.Instance.SystemErrorMessage(this.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        this.guestLoginConfirm.gameObject.SetActive(false);
        this.uiCamera.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Clears the stored UDID pref, then reports the reason as RequestFailure does.
    /// </summary>
    public IEnumerator LoginFailure(string text, Result result)
    {
		PlayerPrefs.SetString("UDID", string.Empty);

        ClientManager.Instance.SystemErrorMessage(this.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		this.guestLoginConfirm.gameObject.SetActive(false);
        this.uiCamera.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Passed only with the parameterless /Login in StartLogin. It shows no message and calls
    /// SetSocketClosedTrigger instead.
    /// </summary>
    public IEnumerator RequestError(string error)
    {
        this.guestLoginConfirm.gameObject.SetActive(false);
        ClientManager.Instance.SetSocketClosedTrigger();

        this.uiCamera.enabled = true;
        yield return null;
    }

    /// <summary>
    /// Reuses the terms menu, but here agreeing creates an account through NewUserAccountAdd
    /// instead of running AgreementEvent.
    /// </summary>
    private void MakeNewAccount()
    {
        this.accessTermsMenu.gameObject.SetActive(true);
        this.accessTermsMenu.Init(this.NewUserAccountAdd);
    }

    /// <summary>
    /// Shared by the guest dialog and the new-account terms menu. It blocks input, waits half a
    /// second and posts /UserAdd; success runs StartLogin(string).
    /// </summary>
    IEnumerator NewUserAccountAdd()
    {
        this.uiCamera.enabled = false;

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(ClientManager.Instance.http.Request("/UserAdd")
            .DoPost(StartLogin, RequestFailure));
    }

    /// <summary>
    /// Posts /Login with no explicit parameters. Success goes to LoginSuccess, a rejection to
    /// LoginFailure, and a request error to RequestError.
    /// </summary>
    IEnumerator StartLogin()
    {
        this.uiCamera.enabled = false;
        this.guestLoginConfirm.gameObject.SetActive(false);

            yield return StartCoroutine(ClientManager.Instance.http.Request("/Login")
                .DoPost(LoginSuccess, LoginFailure, RequestError));
    }

    /// <summary>
    /// Has the one-string shape of a success callback, so the /UserAdd and /AccountProcess replies
    /// can start a login.
    /// </summary>
    IEnumerator StartLogin(string text)
    {
        yield return StartCoroutine(StartLogin());
    }

    /// <summary>
    /// Progress callback for the cache load. The slider gets the raw 0–1 value, and the label shows
    /// it as a percentage rounded to two decimals and clamped to 0–100; for example, 0.4567 shows
    /// 45.67% and 1.2 shows 100%.
    /// </summary>
    void ViewLog(float value)
    {
        this.progressBar.gameObject.SetActive(true);

        this.progressBar.sliderValue = value;
        this.labelProgress.text = Mathf.Clamp((float)Math.Round(value * 100, 2), 0, 100) + "%";
    }

    /// <summary>
    /// Reports each pending purchase to /RequestCashItem and then asks the store to consume it.
    /// </summary>
    private void OnGetPurchase(List<PurchaseBuyItem> buyItemList)
    {
        foreach (PurchaseBuyItem buyItem in buyItemList)
        {
            // Writes the extra entries by hand as a flat JSON object with string values; for
            // example, keys a and b with values 1 and 2 give {"a":"1","b":"2"}, with each value
            // passed through EncodeJsString.
            StringBuilder builder = new StringBuilder();
            bool is_first = true;

            foreach (KeyValuePair<string, string> item in buyItem.extra)
            {
                if (is_first)
                {
                    builder.Append("{");
                    is_first = false;
                }
                else
                {
                    builder.Append(",");
                }

                builder.AppendFormat("\"{0}\":\"{1}\"", item.Key, JSONObject.EncodeJsString(item.Value));
            }

            builder.Append("}");

            // The post runs as its own coroutine, and the loop does not wait for its reply.
            StartCoroutine(ClientManager.Instance.http.Request("/RequestCashItem")
                .AddParam("store", buyItem.storeType.ToString())
                .AddParam("item_id", buyItem.itemId)
                .AddParam("payload", buyItem.payLoad)
                .AddParam("extra", builder.ToString())
                .DoPost());

            InappStore.RequestConsume(buyItem);
        }
    }

    /// <summary>
    /// Handles the /Enter reply: resets the per-session globals, then branches on the server step.
    /// NAMMING opens the naming popup, NEWBIE wipes prefs and logs in again, CHOOSE_CITY does
    /// nothing here, and START fades the login UI, loads all game data and changes scene.
    /// </summary>
    IEnumerator Enter(string text)
    {
        // Pending store purchases are requested only after entry succeeds.
        InappStore.GetPurchase();
        ClientManager.Instance.SetCurrentClickTimeLimit();

        EnterResult enter = Function.JsonDeserialize<EnterResult>(text);

        ElhazData.rankingAbout = enter.system.ranking_about;
        ElhazData.totalShopItemList = enter.system.shop;
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        ElhazData.otherUserData.data.user_index = 0;

        switch ((StepEnum)enter.step)
        {
            case StepEnum.NAMMING:
                this.SetExpedition();
                break;

            case StepEnum.NEWBIE:
                Debug.Log("Init playerpref");
                // DeleteAll also removes accessTermsMenu, Provider and DayOfYear. The new login
                // posts /Enter again and comes back into this switch.
                PlayerPrefs.DeleteAll();
                yield return StartCoroutine(StartLogin());
                break;

            case StepEnum.CHOOSE_CITY:
                break;

            case StepEnum.START:

                // Lowers alpha by one unit per second, so the fade from 1 takes about a second.
                // The value is copied to the saved-game and terms panels so all three fade
                // together.
                while (0f < this.uiLogin.alpha)
                {
                    this.uiLogin.alpha -= Time.deltaTime;
                    this.loadGameMenu.panelAlpha = this.uiLogin.alpha;
                    this.accessTermsMenu.panelAlpha = this.uiLogin.alpha;
                    yield return null;
                }

                // Waits for the cache to load and reports progress through ViewLog.
                yield return StartCoroutine(ClientManager.Instance.client.CacheInitialize(this.ViewLog));

                // ** 변수설정
                ElhazData.variable.Clear();

                // Each variable is keyed as variable-row-col; for example, variable_index 3,
                // row_index 0 and col_index 2 give "3-0-2". Add throws if two rows give the same
                // key.
                XmlDocument variableXml = new XmlDocument();
                variableXml.LoadXml(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_Variable") as TextAsset).text, "YOUR_DATA_DECRYPTION_KEY"));

                foreach (XmlNode node in variableXml.SelectNodes("Elhaz/data"))
                {
                    string dataKey = string.Empty;

                    dataKey += node.Attributes["variable_index"].InnerText.Trim() + "-";
                    dataKey += node.Attributes["row_index"].InnerText.Trim() + "-";
                    dataKey += node.Attributes["col_index"].InnerText;

                    ElhazData.variable.Add(dataKey, node.Attributes["value"].InnerText);
                }

                // ** 캐릭터 셋
                ElhazData.characterModel.animation.Clear();

                // animation is rebuilt from scratch. damageRate and addDamageRate are not cleared
                // and only gain indices they lack, so values kept from an earlier pass are not
                // replaced.
                foreach (CharacterAnimationData data in CharacterAnimation.data)
                {
                    ElhazData.characterModel.animation.Add(data.character_animation_index, Download.Instance.GetData("Character_" + data.name));

                    if (!ElhazData.characterModel.damageRate.ContainsKey(data.character_animation_index))
                        ElhazData.characterModel.damageRate.Add(data.character_animation_index, data.damage_rate.StringToFloatArray());

                    if (!ElhazData.characterModel.addDamageRate.ContainsKey(data.character_animation_index))
                        ElhazData.characterModel.addDamageRate.Add(data.character_animation_index, data.add_damage_rate.StringToFloatArray());
                }

                ElhazData.characterModel.characterSet.Clear();

                foreach (CharacterSetData data in CharacterSet.data)
                {
                    ElhazData.characterModel.characterSet.Add(data.character_set_index, data);
                }

                // ** 아이템 2D 텍스쳐
                ElhazData.cardThumbnail.Clear();
                ElhazData.itemIcon.Clear();

                // item_type_index 1 stores the Thumbnail_<index> asset in cardThumbnail; every
                // other type stores Item_<index> in itemIcon.
                foreach (ItemData itemData in Item.data)
                {
                    if (itemData.item_type_index == 1)
                        ElhazData.cardThumbnail.Add(itemData.item_index, Download.Instance.GetData("Thumbnail_" + itemData.item_index));
                    else
                        ElhazData.itemIcon.Add(itemData.item_index, Download.Instance.GetData("Item_" + itemData.item_index));
                }

                // ** 버프
                foreach (EffectSetData data in EffectSet.data)
                {
                    // buffIcon, adventureMapObj and areaIcon are not cleared, so the ContainsKey
                    // checks stop a repeated START pass from adding keys twice. Missing buff and
                    // area textures are skipped, but a missing map object is stored as null.
                    int key = data.effect_set_index;

                    if (!ElhazData.buffIcon.ContainsKey(key))
                    {
                        Texture texture = Download.Instance.GetData("Buff_" + key) as Texture;
                        if (null != texture)
                            ElhazData.buffIcon.Add(key, texture);
                    }
                }

                // ** 월드액션 맵
                foreach (MapAreaData mapData in MapArea.data)
                {
                    if (!ElhazData.adventureMapObj.ContainsKey(mapData.map_index))
                    {
                        GameObject obj = Download.Instance.GetData("AdventureMap_Map" + mapData.map_index) as GameObject;
                        ElhazData.adventureMapObj.Add(mapData.map_index, obj);
                    }
                }
                // ** 월드액션 지역 # 맵 인덱스로 경로가 잡아지니 중첩 방지용
                foreach (MapAreaData mapAreaData in MapArea.data)
                {
                    int key = mapAreaData.map_area_index;

                    if (!ElhazData.areaIcon.ContainsKey(key))
                    {
                        Texture texture = Download.Instance.GetData("Adventure_Area" + key) as Texture;
                        if (null != texture)
                            ElhazData.areaIcon.Add(key, texture);
                    }
                }

                // ** 배틀 스테이지
                ElhazData.stage.stageGround.Clear();
                ElhazData.stage.stagePlane.Clear();
                ElhazData.stage.adventure.Clear();

                // Stages are keyed by field_index. Each row's adventure prefab is loaded before
                // GetData fetches it.
                XmlDocument battleStageXml = new XmlDocument();
                battleStageXml.LoadXml(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_Stage") as TextAsset).text, "YOUR_DATA_DECRYPTION_KEY"));

                foreach (XmlNode node in battleStageXml.SelectNodes("Elhaz/data"))
                {
                    int index = Convert.ToInt32(node.Attributes["field_index"].InnerText);
                    string advnetureName = node.Attributes["adventure_prefab_name"].InnerText;

                    yield return StartCoroutine(Download.Instance.LoadData("EtcObject_" + advnetureName));
                    ElhazData.stage.adventure.Add(index, Download.Instance.GetData("EtcObject_" + advnetureName));
                }

                // The season index is fixed at 1, so FactorLoadData loads Season1.
                int seasonIndex = 1;

                yield return StartCoroutine(Download.Instance.FactorLoadData("Season" + seasonIndex.ToString(), true));

                // ** 캐시 정리.
                Download.Instance.DataListClear();
                // Download's data list is released and a collection is forced, then one frame
                // passes before the scene change.
                System.GC.Collect();
                yield return null;

                // Scenario indices 1 through 6 open the prologue and any other the city; for
                // example, 0 or 7 opens CityScene and 3 opens PrologueScene. SetInventory runs
                // first in both cases.
                int scenarioIndex = ElhazData.userDataRenewal.data.current_scenario_index;
                ElhazData.SetInventory();
                if (1 > scenarioIndex || 6 < scenarioIndex)
                    FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
                else
                    FadeInOut.LoadLevel("PrologueScene", 0.8f, 0f, Color.black);
                break;
        }

        yield return null;
    }



    IEnumerator BuySuccess(string text)
    {
        PlayerPrefs.DeleteKey("Purchase");
        yield return null;
    }

    /// <summary>
    /// Naming popup, created on first use and reused when a name is rejected.
    /// </summary>
    private GameObject popupExpedition;
    /// <summary>
    /// Shows the naming popup under uiPopup and turns input back on so the player can type; the
    /// popup calls back into SetExpedition(string).
    /// </summary>
    private void SetExpedition()
    {
        if (!this.popupExpedition)
        {
            this.popupExpedition = Instantiate(Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupExpedition")) as GameObject;
            Function.AttachChild(this.uiPopup, this.popupExpedition);
        }
        popupExpedition popupExpedition = this.popupExpedition.GetComponent<popupExpedition>();
        if (null != popupExpedition)
        {
            popupExpedition.Init(this);
            this.uiCamera.enabled = true;
        }
    }

    public void SetExpedition(string expeditionName)
    {
        StartCoroutine(this.SetExpeditionProcess(expeditionName));
    }

    /// <summary>
    /// Blocks input while /UserName runs. Success posts /Enter again, and failure reports the
    /// reason and reopens the popup.
    /// </summary>
    IEnumerator SetExpeditionProcess(string expeditionName)
    {
        this.uiCamera.enabled = false;

        yield return StartCoroutine(ClientManager.Instance.http.Request("/UserName")
            .AddParam("name", expeditionName)
            .DoPost(UserNameSuccess, UserNameFailure));
    }

    public IEnumerator UserNameFailure(string text, Result result)
    {
		ClientManager.Instance.SystemErrorMessage(this.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        // The existing popup instance is shown again for another try.
        this.SetExpedition();
        yield return null;
    }

    IEnumerator UserNameSuccess(string text)
    {
        // Once the name is accepted, the popup is destroyed and Enter runs again with the server's
        // next step.
        Destroy(this.popupExpedition);

        yield return StartCoroutine(ClientManager.Instance.http.Request("/Enter")
            .DoPost(Enter, RequestFailure));
    }
}
