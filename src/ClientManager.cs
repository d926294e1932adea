/*
 * Keeps one persistent client object that starts the platform services and a 60-second server
 * ping, watches input and session deadlines each frame, and turns a reported socket close into a
 * frozen game with an error popup that leads back to the first scene. Session state lives in
 * stayCity and two deadlines: every click inside the window pushes the click deadline 20 minutes
 * ahead, and when the connection deadline passes while clicks are still fresh, a seconds value is
 * posted to the server. Helpers check text against two downloaded word lists, disable NGUI scroll
 * panels whose content fits, and reference-count one shared loading effect.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml.Serialization;

public class ClientManager : MonoBehaviour
{
    #region This Class Variable
    // 클라이언트 버전
    public readonly string clientVersion = "1.0.1";

    /// <summary>
    /// Anchored pattern that matches a whole string made only of ASCII digits, Latin letters and
    /// Hangul syllables; the * also lets an empty string match.
    /// </summary>
    private const string krPattern = "^[0-9a-zA-Z가-힣]*$";
    /// <summary>
    /// Unanchored negated class: it matches any single character outside ASCII digits, Latin
    /// letters and the listed kana and kanji ranges.
    /// </summary>
    private const string jpPattern = "[^0-9a-zA-Zぁ-ゔゞァ-・ヽヾ゛゜ー-龯]";

    // 사용중?
    public bool isLog = false;

    public Texture[] loadingImages { get; set; }

    //*********************** HTTP
    // http
    public Module.Http http;

    // Client
    public Client client;

    public GameObject loadingScreen;
    public GameObject systemMessage;
    public GameObject systemErrorMessage;
    public GameObject commonLoadingSceneEffect;
    private GameObject commonLoading;
    /// <summary>
    /// Number of GetCommonLoading calls not yet balanced by DestroyCommonLoading; the shared effect
    /// is removed only when this drops to zero.
    /// </summary>
    private int loadingCallCount = 0; 


    #endregion

    #region xml variable
    /// <summary>
    /// Lower-cased, de-duplicated entries filled by SetBannedWords; both lists stay empty until it
    /// runs, so checks made before then catch only the length rule.
    /// </summary>
    private List<string> nickNameBannedWords = new List<string>();
    private List<string> bannedWords = new List<string>();
    #endregion
    #region session variable
    /// <summary>
    /// True while the player is held in the city stay; it enables the deadline re-post in Update
    /// and the scene reload after resume in CityReload.
    /// </summary>
    private bool stayCity = false;

    [SerializeField]
    public DateTime connectionTimeLimit = new DateTime();   // 세션 유지 시간

    [SerializeField]
    public DateTime currentClickTimeLimit = new DateTime(); // 조작 가능 시간
    #endregion
    /// <summary>
    /// Set by ClosedEvent or SetSocketClosedTrigger and consumed in Update, so the popup and scene
    /// work run in the frame loop rather than inside the caller.
    /// </summary>
    private bool isSocketClosedTrigger = false;
    /// <summary>
    /// True from the moment the closed popup is raised until ClosedEventSystemMessage clears it; a
    /// trigger set meanwhile stays pending and fires again after the clear.
    /// </summary>
    private bool isSocketClosed = false;

    public bool IsSocketClosed
    {
        get
        {
            return isSocketClosed;
        }
    }

    #region EscapeDossier
    public enum Direction
    {
        Horizontal,
        Vertical,
    }

    private GameObject escapePopup;


    #endregion

    #region Activate return value
    public int resultInit = 99;
    public int resultSetUserId = 99;
    public int activate = 99;
    #endregion
    public GameObject popupBannedWordsObj;
    #region Analytics flag
    public bool isActiveToastAnalytics = false;
    #endregion
    #region Singleton
    /// <summary>
    /// Set by the first Awake only; any later copy destroys itself, so Instance points at the one
    /// object kept across scene loads.
    /// </summary>
    public static ClientManager Instance = null;

    private static readonly object _lock = new object();
    #endregion

    #region Unity default function
    /// <summary>
    /// 최초 1회 실행[중복 실행 방지]
    /// </summary>
    void Awake()
    {
        if (ClientManager.Instance == null)
        {
            Application.targetFrameRate = 60;
			ClientManager.Instance = this;
            gameObject.name = "Client";
            DontDestroyOnLoad( gameObject );

            // Http and Client are looked up on this same GameObject; ServerPing in Start depends
            // on http being found here.
            http = gameObject.GetComponent<Module.Http>();
            client = gameObject.GetComponent<Client>();
        }
        else
        {
            Destroy( gameObject );
        }
    }

    void Start()
    {
        GooglePlayGames.PlayGamesPlatform.Activate();

        Toast.Analytics.GameAnalytics.initializeSdk("TOAST_APP_ID_PLACEHOLDER", "TOAST_COMPANY_ID_PLACEHOLDER", clientVersion, true);
        Toast.LogNCrash.LogNCrash.Initialize();
        // The preference is stored as the text of a bool; when missing it falls back to False,
        // which keeps the system sleep timeout, while True keeps the screen on.
        bool getSleep = bool.Parse(PlayerPrefs.GetString("ScreenDarken", bool.FalseString));
        Screen.sleepTimeout = getSleep ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

        // Never stopped, and the object survives scene loads, so the ping loop runs for the whole
        // session.
        StartCoroutine(ServerPing());
    }

    void Update()
    {
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            // Unity's overloaded null check also treats a destroyed popup as missing, so Escape
            // opens a new popup only when none is alive.
            if (!escapePopup)
            {
                // 프리팹을 불러와서 팝업을 오픈 합니다.
                escapePopup = Instantiate( Resources.Load( "Prefab/UI/Popup/UIPopupEscape" ) ) as GameObject;

                GameObject popup = Function.Find( "UIPopup" );
                if( popup != null )
                {
                    Function.AttachChild( popup, escapePopup );
                }
            }
        }

        // Click and session tracking apply only once a user index above zero has been loaded.
        if( (ElhazData.userDataRenewal.data).user_index > 0 )
        {
            if( Input.GetMouseButtonDown(0) )
            {
                // 조작 가능한 시간이 지나간 경우.
                if (currentClickTimeLimit <= DateTime.Now)
                {
                    // A click after the 20-minute window has lapsed stops the session re-post and
                    // creates the reset popup, attaching it under the popup root of the city or
                    // adventure scene.
                    stayCity = false;
                    
                    GameObject applicationPopUp = (Instantiate( Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupResetApplication" ) ) as GameObject);
                    if (Application.loadedLevelName.Equals("CityScene"))
                    {
                        Function.AttachChild(CityManager.Instance.uiPopup, applicationPopUp);
                    }
                    else if (Application.loadedLevelName.Equals("AdventureScene"))
                    {
                        Function.AttachChild(AdventureManager.Instance.uiPopup, applicationPopUp);
                    }
                }
                else
                {
                    // A click inside the window slides the deadline to 20 minutes from now.
                    SetCurrentClickTimeLimit();
                }
            }

            // 세션 저장
            if (stayCity && connectionTimeLimit <= DateTime.Now && currentClickTimeLimit > connectionTimeLimit)
            {
                // SetConnectionTimeLimit moves the connection deadline forward before the post
                // starts, so this branch fires once per deadline rather than every frame.
                StartCoroutine(BattleSessionRemove(SetConnectionTimeLimit()));
            }
        }
        // 서버와 연결 끊겼을때
        if (isSocketClosedTrigger && !isSocketClosed)
        {
            // Freezing the time scale stops time-scaled gameplay while the popup waits;
            // ClosedEventSystemMessage restores it to 1.
            Time.timeScale = 0.0f;

            isSocketClosedTrigger = false;
            isSocketClosed = true;

            UnityEngine.Object resObj = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupSystemMessage");
            if (null != resObj)
            {
                GameObject popup = Function.Find("UIPopup");
                if (popup)
                {
                    GameObject popupObj = Instantiate(resObj) as GameObject;
                    Function.AttachChild(popup, popupObj);
                    // Moves the popup 1160 units along negative local Z relative to where
                    // AttachChild placed it.
                    popupObj.transform.localPosition += (Vector3.back * 1160f);
                    PopupSystemMessage script = popupObj.GetComponent<PopupSystemMessage>();
                    if (null != script)
                    {
                        // Closing the message runs ClosedEventSystemMessage, which resets state
                        // and loads the first scene.
                        script.SetMessage("Network Connect Error!!", ClosedEventSystemMessage);
                    }
                    else
                    {
                        Destroy(popupObj);
                    }

                    // The UI camera is re-enabled so the popup can take input even if the scene
                    // had switched it off; in the city scene CityManager also gets
                    // EventReceive(false).
                    if (Application.loadedLevelName.Equals("CityScene"))
                    {
                        CityManager.Instance.EventReceive(false);
                        CityManager.Instance.uiCamera2d.enabled = true;
                    }
                    else
                    {
                        GameObject uiRoot = Function.Find("UI Root (2D)");
                        if (uiRoot)
                        {
                            GameObject cam = Function.FindChild(uiRoot, "Camera");
                            UICamera uiCamera = cam.GetComponent<UICamera>();
                            if (null != uiCamera)
                            {
                                uiCamera.enabled = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 서버 통신
    /// </summary>
    /// <returns></returns>
    IEnumerator ServerPing()
    {
        while (true)
        {
            // Each ping waits for its request to finish, so the gap between pings is 60 seconds
            // plus the request time.
            yield return StartCoroutine(http.Request( "/Ping" ).DoPost());
            yield return new WaitForSeconds(60f);
        }
    }
    #endregion

    #region Session function
    public void SetCurrentClickTimeLimit()
    {
        // Fixed 20-minute idle window measured from the latest click.
        currentClickTimeLimit = DateTime.Now.AddMinutes(20);
    }

    private int SetConnectionTimeLimit()
    {
        // Takes the seconds component of the gap between the two deadlines, sets the connection
        // deadline 1200 seconds minus that value from now, and returns the same value for the
        // server post.
        TimeSpan span = currentClickTimeLimit - connectionTimeLimit;
        connectionTimeLimit = DateTime.Now.AddSeconds(1200 - span.Seconds);

        return span.Seconds;
    }

    public void SetStayCity()
    {
        // Marks the stay first so Update's deadline check is live; BattleSessionRemove marks it
        // again after its request.
        stayCity = true;

        StartCoroutine(BattleSessionRemove());
    }

    public IEnumerator BattleSessionRemove()
    {
        // Both deadlines are refreshed before the request, so Update does not start a second post
        // while this one is in flight.
        SetCurrentClickTimeLimit();
        SetConnectionTimeLimit();

        // Posts with zero seconds and only then marks the stay, so the flag is true once the
        // request has completed.
        yield return StartCoroutine(BattleSessionRemove(0));
        stayCity = true;
    }

    private IEnumerator BattleSessionRemove(int seconds)
    {
        yield return StartCoroutine(this.http.Request("/battleSessionRemove").AddParam("time_second", seconds.ToString()).DoPost());
    }

    public IEnumerator BattleSessionAdd()
    {
        // Clearing the stay before the request stops both the deadline re-post and the reload
        // after resume.
        stayCity = false;
        yield return StartCoroutine(this.http.Request("/battleSessionAdd").DoPost());
    }
    #endregion

    #region Detect the connection is closed
    public void SetSocketClosedTrigger()
    {
        isSocketClosedTrigger = true;
    }

    public void ClosedEvent(object sender, EventArgs e)
    {
        SetSocketClosedTrigger();
    }

    public IEnumerator ClosedEventSystemMessage()
    {
        // Clears the closed flag so a later disconnect can raise the popup again, and destroys the
        // persistent LocalizeManager and Download objects so they are not carried into the loaded
        // scene.
        stayCity = false;
        isSocketClosed = false;

        GameObject localizeManager = Function.Find("LocalizeManager");
        if (localizeManager)
        {
            Destroy(localizeManager);
        }

        GameObject download = Function.Find("Download");
        if (download)
        {
            Destroy(download);
        }
        // The time scale must be restored here because Update set it to 0 when the popup appeared.
        Time.timeScale = 1.0f;
        Application.LoadLevel("CiScene");
        yield break;
    }
    #endregion

    #region Log function
    public void Log(object message)
    {
        if (isLog)
        {
            Debug.Log(message);
        }
    }
    #endregion

    #region SystemErrorMessage
    public void SystemErrorMessage(GameObject parent, string massageStr)
    {
        StartCoroutine(SystemErrorMessageProcess(parent, massageStr));
    }

    IEnumerator SystemErrorMessageProcess(GameObject parent, string massageStr)
    {
        GameObject systemErrorMessageObj = Instantiate(systemErrorMessage) as GameObject;
        (systemErrorMessageObj.GetComponent<PopupErrorMesage>()).SetString(massageStr);
        Function.AttachChild(parent, systemErrorMessageObj, false);

        // The animator can report zero length until its first state is evaluated, so this polls
        // each frame; the popup is then destroyed after one play of that state.
        while (systemErrorMessageObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length <= 0f)
        {
            yield return null;
        }
        yield return new WaitForSeconds(systemErrorMessageObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

        Destroy(systemErrorMessageObj);
    }
    #endregion

    #region loadingBackground function
    public IEnumerator GetLoadingData()
    {
        // Loads every texture under the Resources path Texture/Loading; as a coroutine it finishes
        // in the same frame.
        loadingImages = (Texture[])Resources.LoadAll<Texture>("Texture/Loading");
        yield break;
    }

    /// <summary>
    /// 스크롤 뷰를 움직일 수 있는 최소한의 조건을 알려준 뒤 결과를 받아 스크롤뷰의 불필요한 기능을 비활성화 시켜줌
    /// </summary>
    /// <param name="target">움직일 대상</param>
    /// <returns>움직일 수있는 스크롤 뷰인지, 움직일 수 없는 스크롤 뷰인지 반환</returns>
    public bool SetFreezeUIDraggablePanel(UIDraggablePanel target)
    {
        // A horizontal scroll bar wins when both exist; with no scroll bars the check defaults to
        // vertical.
        Direction dir = Direction.Vertical;

        if (null != target.horizontalScrollBar)
        {
            dir = Direction.Horizontal;
        }
        else if (null != target.verticalScrollBar)
        {
            dir = Direction.Vertical;
        }

        return SetFreezeUIDraggablePanel(target, dir, true);
    }

    public bool SetFreezeUIDraggablePanel(UIDraggablePanel target, bool isResetPosition)
    {
        Direction dir = Direction.Vertical;

        if (null != target.horizontalScrollBar)
        {
            dir = Direction.Horizontal;
        }
        else if (null != target.verticalScrollBar)
        {
            dir = Direction.Vertical;
        }

        return SetFreezeUIDraggablePanel(target, dir, isResetPosition);
    }

    public bool SetFreezeUIDraggablePanel(UIDraggablePanel target, Direction direction)
    {
        return SetFreezeUIDraggablePanel(target, direction, true);
    }

    public bool SetFreezeUIDraggablePanel(UIDraggablePanel target, Direction direction, bool isResetPosition)
    {
        // Resetting first measures the content from its start position.
        if (isResetPosition)
        {
            target.ResetPosition();
        }

        // 검사대상 bound
        Bounds b = target.bounds;
        // With soft clipping the measured bounds are widened by the softness on each side before
        // the ratio is taken.
        Vector2 min = b.min;
        Vector2 max = b.max;

        // 검사대상 자신을 포함하는 클리핑 영역이 잘려있는지 검사 시작
        UIPanel curPanel = target.panel;

        if (UIDrawCall.Clipping.SoftClip == curPanel.clipping)
        {
            Vector2 softness = curPanel.clipSoftness;
            min -= softness;
            max += softness;
        }

        float remainRatio = 0;

        switch (direction)
        {
            case Direction.Horizontal:
                // 클리핑 영역의 월드좌표 계산
                Vector4 clipRange = curPanel.clipRange;
                float scaleHalfX = (clipRange.z * 0.5f);

                // dx1 and dx2 are how far content passes the left and right clip edges, each
                // turned into a fraction of content length and clamped to 0..1.
                float dx1 = (clipRange.x - scaleHalfX) - min.x;
                float dx2 = max.x - scaleHalfX - clipRange.x;
                float lengthX = (max.x - min.x);

                dx1 = Mathf.Clamp01(dx1 / lengthX);
                dx2 = Mathf.Clamp01(dx2 / lengthX);
                float dxSum = (dx1 + dx2);
                remainRatio = 1.0f - dxSum;
            	break;
            case Direction.Vertical:
                Vector4 clipRange2 = curPanel.clipRange;
                float scaleHalfY = (clipRange2.w * 0.5f);

                // Example: clip centre 0, height 400, content from -300 to 100 and no softness:
                // dy1 = -200 - (-300) = 100, dy2 = 100 - 200 = -100, length 400, so dy1 = 0.25,
                // dy2 = 0 and remainRatio = 0.75.
                float dy1 = (clipRange2.y - scaleHalfY) - min.y;
                float dy2 = max.y - scaleHalfY - clipRange2.y;
                float lengthY = (max.y - min.y);

                dy1 = Mathf.Clamp01(dy1 / lengthY);
                dy2 = Mathf.Clamp01(dy2 / lengthY);
                float dySum = (dy1 + dy2);
                remainRatio = 1.0f - dySum;
            break;
        }

        // Any overflow leaves remainRatio below 1, so the panel stays draggable; content that fits
        // inside the clip gives exactly 1 and the panel is disabled and reset.
        bool returnBool = 1.0f > remainRatio;

        target.enabled = returnBool;
        if (!returnBool)
        {
            target.ResetPosition();
        }
        return returnBool;
    }
    #endregion

    #region CommonLoadingEffect
    public GameObject GetCommonLoading(GameObject package)
    {
        // Counts every call even when nothing is created, so each call must be matched by one
        // DestroyCommonLoading.
        loadingCallCount++;

        if( null != commonLoadingSceneEffect )
        {
            // Only the first call while no effect exists creates one; later calls, or a missing
            // prefab, return null while still raising the count.
            if( null == commonLoading )
            {
                commonLoading = Instantiate( commonLoadingSceneEffect ) as GameObject;
                Function.AttachChild( package, commonLoading );
                return commonLoading;
            }
        }

        return null;
    }

    public bool DestroyCommonLoading()
    {
        // Example: two Get calls then two Destroy calls give counts 1 and 0; the first returns
        // false, the second destroys the effect and returns true. Extra calls clamp the count back
        // to zero.
        loadingCallCount--;

        if( 0 >= loadingCallCount )
        {
            loadingCallCount = 0;
            // 호출된 이펙트가 있으면 제거 합니다.
            if( null != commonLoading )
            {
                Destroy( commonLoading );
                commonLoading = null;
            }

            return true;
        }
        else
        {
            // 호출 횟수만큼 DestroyCommonLoading()을 호출하지만 간혹 loadingCallCount를 증가 시키는 work들이 destroy되어 
            // 이펙트가 호출되는 부분들을 처리하지 못하고 -된 값으로 남아 버리는 경우가 발생한다.
            // 원인은 오직 DestroyCommonLoading()만 추적이 가능한 상황이며 예측되는 부분도 없다
            // 방어하는 수준으로 보이며 하단 unloadUnusedAssets를 호출하여 java.lang.OutOfMemory에러가 발생하지 않도록 방어한다.
            Resources.UnloadUnusedAssets();
            return false;
        }
    }
    #endregion

    #region Escape function
    /// <summary>
    /// Unity runs this as a coroutine. Analytics is traced only when the flag is set; on resume the
    /// Pong reply is passed to CityReload.
    /// </summary>
    IEnumerator OnApplicationPause(bool paused)
    {
        if( isActiveToastAnalytics )
        {
            if( paused )
            {
                Toast.Analytics.GameAnalytics.traceDeactivation();
            }
            else
            {
                Toast.Analytics.GameAnalytics.traceActivation();
            }
        }

        // paused가 false면 어플 활성화
        if (!paused)
        {
            yield return StartCoroutine(this.http.Request("/Pong").DoPost(CityReload));           
        }
    }

    IEnumerator CityReload(string text)
    {
        Packet2.CityReloadResult result = Function.JsonDeserialize<Packet2.CityReloadResult>(text);
        // Reloads the city only when the player is still in a stay and the reply parses with
        // reload set.
        if( stayCity && result != null && result.reload )
        {
            FadeInOut.LoadLevel( "CityScene", 0.8f, 0.0f, Color.black );
        }

        yield break;
    }

    // Always run
    void OnApplicationQuit()
    {
        // Traces deactivation whether or not the analytics flag was set, unlike the pause handler.
        Download.Instance.DataListClear(true);
        Toast.Analytics.GameAnalytics.traceDeactivation();
    }
    #endregion

    /// <summary>
    /// 금지어 텍스트 파일을 닉네임, 파일주소별로 리스트에 담아두며
    /// 해당 텍스트 파일에서 막을 시 특정 UI를 소환하여 막혔음을 표현
    /// </summary>
    /// <param name="text">검사할 텍스트</param>
    /// <returns></returns>
    public bool CheckNickNameBannedWordsAndSpecialWords(string text)
    {
        // Returns true when the text is rejected and a popup has been shown. Checks stop at the
        // first failure: fewer than 2 characters, then a nickname-list substring, then a
        // general-list substring, so at most one popup appears. Example: "a" fails the length rule
        // before any list is read.
        bool check = this.CheckSpecialWords(text, "INPUT_CAUTION_SPECIAL_CHARACTER");

        if (!check)
        {
            for (int i = 0; i < nickNameBannedWords.Count; i++)
            {
                // A case-insensitive substring test against lower-cased entries, so a listed entry
                // anywhere inside a longer name rejects it.
                if (text.ToLower().Contains(nickNameBannedWords[i]))
                {
                    GameObject nickNameBannedPopupObj = Instantiate(popupBannedWordsObj) as GameObject;
                    Function.AttachChild(Function.Find("UIPopup"), nickNameBannedPopupObj);
                    nickNameBannedPopupObj.GetComponent<PopupSystemMessage>().SetMessage("INPUT_CAUTION_SPECIAL_CHARACTER", null);
                    check = true;
                    break;
                }
                else
                {
                    continue;
                }
            }
        }

        if (!check)
        {
            check = this.CheckBannedWords(text, "INPUT_CAUTION_SPECIAL_CHARACTER");
        }

        return check;
    }

    private bool CheckSpecialWords(string text, string error)
    {
        if (2 > text.ToCharArray().Length)
        {
            GameObject nickNameBannedPopupObj = Instantiate(popupBannedWordsObj) as GameObject;
            Function.AttachChild(Function.Find("UIPopup"), nickNameBannedPopupObj);
            nickNameBannedPopupObj.GetComponent<PopupSystemMessage>().SetMessage(error, null);
            return true;
        }

        return false;
    }

    public bool CheckBannedWords(string text)
    {
        // Board text uses its own message key and skips the length and nickname checks.
        return this.CheckBannedWords(text, "INPUT_CAUTION_BOARD_CHARACTER");
    }

    private bool CheckBannedWords(string text, string error)
    {
        for (int i = 0; i < bannedWords.Count; i++)
        {
            if (text.ToLower().Contains(bannedWords[i]))
            {
                GameObject nickNameBannedPopupObj = Instantiate(popupBannedWordsObj) as GameObject;
                Function.AttachChild(Function.Find("UIPopup"), nickNameBannedPopupObj);
                nickNameBannedPopupObj.GetComponent<PopupSystemMessage>().SetMessage(error, null);
                return true;
            }
        }

        return false;
    }

    public void SetBannedWords()
    {
        // Each downloaded list is decrypted and read line by line; entries are lower-cased, empty
        // lines skipped and repeats ignored, so calling again only adds new words.
        string decryptBannedWordList = RijndaelAES.DecryptString((Download.Instance.GetData("Xml_FilterNickname") as TextAsset).text, "BANNED_WORDS_KEY_PLACEHOLDER");
        using (StringReader nickNameBannedWordList = new StringReader(decryptBannedWordList))
        {
            while (nickNameBannedWordList.Peek() > -1)
            {
                string nickNameBannedWord = nickNameBannedWordList.ReadLine();
                if (!nickNameBannedWords.Contains(nickNameBannedWord.ToLower()))
                {
                    if (!nickNameBannedWord.Equals("\n") && !string.IsNullOrEmpty(nickNameBannedWord))
                    {
                        nickNameBannedWords.Add(nickNameBannedWord.ToLower());
                    }
                }
            }
        }

        // The general list is loaded into bannedWords by the same rules.
        string decryptBannedWord = RijndaelAES.DecryptString((Download.Instance.GetData("Xml_Filter") as TextAsset).text, "BANNED_WORDS_KEY_PLACEHOLDER");
        using (StringReader bannedWordList = new StringReader(decryptBannedWord))
        {
            while (bannedWordList.Peek() > -1)
            {
                string bannedWord = bannedWordList.ReadLine();
                if (!bannedWords.Contains(bannedWord.ToLower()))
                {
                    if (!bannedWord.Equals("\n") && !string.IsNullOrEmpty(bannedWord))
                    {
                        bannedWords.Add(bannedWord.ToLower());
                    }
                }
            }
        }
    }
}
