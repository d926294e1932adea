/*
 * Runs a patch flow and a cached asset loader from one persistent singleton component.
 * PatchProcess moves a state machine through its steps: fetching and parsing the server list
 * (LoadXml), comparing it with the client database and the cache folder (GetDownloadList),
 * downloading and MD5-checking changed files (PatchDownLoad), and finishing (EndProcess). Each
 * step checks the current state before it acts, and Init must be called first. The load methods
 * then read cached files as asset bundles into loadDataList by name, using the entries in
 * loadInfoList, and only one batch runs at a time. Progress, log text, versions and errors reach
 * the caller only through the public callback fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

using cctalklib.generate;
using md5.checksum;
using Extension.String;
using Extension.Xml;

using PatchLibrary;

//============================================================
//  Download Source Code
//============================================================

public class Download : MonoBehaviour
{
    //============================================================
    //  Delegate
    //============================================================

    public delegate System.Collections.IEnumerator ENUMERATOR(long size);

    public delegate void VOID();

    public delegate void STRING(string str);

    /// <summary>
    /// Carries two floats. Progress sends the fraction from 0 to 1 and the percent rounded to one
    /// decimal. The count callback sends the current file number and the file total.
    /// </summary>
    public delegate void DFLOAT(float flv, float frv);

    //============================================================
    //  CallEvent
    //============================================================

    public Download.STRING CallbackLog;       //로그콜백

    /// <summary>
    /// Called by SetBuildVersion, first with the BuildVersion read from the client database, then
    /// with the server patch version once the version check passes.
    /// </summary>
    public Download.STRING Callversion;       //버전

    public Download.STRING CallbackProcessError;	//에러 콜백

    public Download.DFLOAT CallbackProgress;		//진행시 콜백

    /// <summary>
    /// While set, PatchDownLoad reports each file's own progress instead of overall progress. It
    /// also calls this with the file number, starting at 1, and the file count as each file starts.
    /// </summary>
    public Download.DFLOAT CallbackCheckCount;	//진행시 콜백

    public Download.VOID CallbackEndProcess;		//끝났을시 콜백

    /// <summary>
    /// Receives the summed size of every queued file. The patch flow waits for the returned
    /// enumerator to finish before the first download starts.
    /// </summary>
    public Download.ENUMERATOR CallbackOnStartPatchProcess;		//패치파일 다운로드 시작

    //============================================================
    //  Local
    //============================================================

    private bool isLogRun = false;

    /// <summary>
    /// Set in Ready. Cache file paths are built by appending a file name directly to this string.
    /// </summary>
    private string cachingURL = string.Empty;       //캐시폴더 경로

    /// <summary>
    /// Replaced in GetDownloadList by the stored client database or a new one. PatchDownLoad
    /// updates its Data entries and saves it after each file.
    /// </summary>
    private XmlDocument clientDoc = new XmlDocument();      //클라이언트 패치 데이터

    /// <summary>
    /// Keyed by the Name attribute of the server patch list, and replaced wholesale when
    /// SetPatchList parses a new list.
    /// </summary>
    private Dictionary<string, LoadDataInfo> loadInfoList = new Dictionary<string, LoadDataInfo>(); //리스트로 불러온 데이터
    /// <summary>
    /// Holds loaded main assets under the same names. Entries leave only through DataListClear.
    /// </summary>
    private Dictionary<string, Object> loadDataList = new Dictionary<string, Object>();     //파일 오브젝트로 불러온 데이터

    /// <summary>
    /// Seconds a file download may go without measurable progress before the patch fails.
    /// </summary>
    private const float checkTime = 20f;

    //============================================================
    //  Private Variable
    //============================================================

    private bool isLoadData = false;
    private bool isLoadDataClear = false;

    /// <summary>
    /// loadMaxCount is the size of the current load batch, and loadThisCount counts names that
    /// finished, were skipped or failed. LoadCacheData waits until the two match.
    /// </summary>
    public int loadMaxCount;
    public int loadThisCount;

    private float progress;

    /// <summary>
    /// Set only while PatchDownLoad fetches files. Every state step refuses to run while it is
    /// true.
    /// </summary>
    private bool isPatchRun = false;

    //============================================================
    //  Private Patch Info
    //============================================================
    private string clientURL = string.Empty;        //클라이언트 데이터 경로
    private string serverURL = string.Empty;        //서버 데이터 경로

    /// <summary>
    /// Drives PatchProcess. Init sets READY, and each step moves it forward or to FAIL or
    /// INVALID_STATE.
    /// </summary>
    private PatchState patchState;		//패치 상태

    private string currBuildVersion = string.Empty;		//클라이언트 버전
    private string currPatchVersion = string.Empty;     //패치파일 버전

    /// <summary>
    /// Filled by GetDownloadList, then emptied and set to null by EndProcess. GetDownloadList
    /// recreates it when it is null.
    /// </summary>
    private List<DownloadDataInfo> downloadList = new List<DownloadDataInfo>();     //다운로드 파일리스트

    //============================================================
    //  Instance
    //============================================================

    private static readonly object lockObject = new object();
    private static Download instance = null;
    /// <summary>
    /// Created lazily on first access as a component on a new GameObject named Download, which
    /// DontDestroyOnLoad keeps across scene loads. The lock stops two simultaneous first accesses
    /// from creating two objects.
    /// </summary>
    public static Download Instance
    {
        get
        {
            lock (lockObject)
            {
                if (null == instance)
                {
                    GameObject gameObject = new GameObject();
                    gameObject.name = "Download";
                    DontDestroyOnLoad(gameObject);
                    instance = gameObject.AddComponent(typeof(Download)) as Download;
                }
                return instance;
            }
        }
    }

    //============================================================
    //  Call Event Clear
    //============================================================

    public void CallbackClear ()
    {
        // Drops all seven callbacks so no handler is invoked afterwards.
        CallbackLog = null;
        Callversion = null;
        CallbackProgress = null;
        CallbackEndProcess = null;
        CallbackCheckCount = null;
        CallbackProcessError = null;
        CallbackOnStartPatchProcess = null;
    }

    //============================================================
    //  Property
    //============================================================

    private bool isDone
    {
        // True while a load batch runs and no clear is in progress.
        get { return isLoadData && !isLoadDataClear; }
    }

    public bool Exists (string name)
    {
        return loadDataList.ContainsKey (name);
    }

    //============================================================
    //  Load Cache Data
    //============================================================
    private IEnumerator LoadCacheData (string[] nameArray, bool isLocked)
    {
        // A missing document or a null or empty name list means there is nothing to load.
        if (null == clientDoc) yield break;
        if (null == nameArray) yield break;
        if (0 >= nameArray.Length) yield break;

        while (isLoadDataClear) yield return null;

        while (isLoadData) yield return null;

        // The waits above hold this call until any earlier batch has cleared isLoadData, so
        // counters are reset only for one batch at a time.
        loadThisCount = 0;
        isLoadData = true;

        // Rotating status messages run for as long as the batch lasts.
        isLogRun = true;
        StartCoroutine (LogProcess ());

        XmlNode parentNode = clientDoc.DocumentElement;

        loadMaxCount = nameArray.Length;

        for (int i = 0; i < loadMaxCount; i++)
        {
            string fileName = nameArray[i];

            // Names that are already loaded, or absent from the patch list, count as done at once.
            // Each other name starts its own load coroutine, one per frame, and that coroutine
            // bumps the counter when its request completes.
            if (loadDataList.ContainsKey (fileName))
                loadThisCount++;
            else if (loadInfoList.ContainsKey (fileName))
            {
                StartCoroutine (LoadCacheDataProcess (loadInfoList[fileName], isLocked, i));
                yield return null;
            }
            else
                loadThisCount++;
        }

        // Waits until every started load has counted itself, failures included. For example, 3
        // names with 1 already loaded finish once two requests complete.
        while (!loadThisCount.Equals (loadMaxCount))
            yield return null;

        Progress = 1f;
        isLoadData = false;

        isLogRun = false;

        // Releases assets left unreferenced after the batch.
        Resources.UnloadUnusedAssets ();
    }

    /// <summary>
    /// Reads one cached bundle file from disk, keeps its main asset in loadDataList, and records
    /// the outcome in info.assetBundleState.
    /// </summary>
    private IEnumerator LoadCacheDataProcess (LoadDataInfo info, bool isLocked, int index)
    {
        info.assetBundleState = AssetBundleState.Loading;

        using (WWW www = new WWW ("file://" + cachingURL + info.name_md5))
        {
            while (!www.isDone)
                yield return null;

            // The counter rises before the error checks, so LoadCacheData still finishes when this
            // load fails. Progress lags one step behind: with 4 names, the third completion
            // reports (3 - 1) / 4 = 0.5.
            loadThisCount++;
            Progress = (float)(loadThisCount - 1) / loadMaxCount;

            if (!string.IsNullOrEmpty (www.error))
            {
                info.assetBundleState = AssetBundleState.Error;
                yield break;
            }

            try
            {
                Object data = www.assetBundle.mainAsset;

                bool isExist = (null != data);

                // Unload(false) releases the bundle but keeps the extracted main asset alive. With
                // no main asset, Unload(true) drops everything.
                www.assetBundle.Unload (!isExist);

                if (isExist)
                {
                    // If the name is already present, its earlier object is kept.
                    if (!loadDataList.ContainsKey (info.name))
                        loadDataList.Add (info.name, data);

                    info.isLocked = isLocked;
                    info.assetBundleState = AssetBundleState.Loaded;
                }
                else
                    info.assetBundleState = AssetBundleState.Error;

            }
            catch (System.Exception e)
            {
                Debug.LogError (e.ToString ());
                info.assetBundleState = AssetBundleState.Error;
                yield break;
            }
        }
    }

    public IEnumerator FactorLoadData (string factor, bool isLocked)
    {
        // Picks every known name whose text before the first '_' equals factor. Factor Ui matches
        // Ui_Main and a plain Ui, but not Uix_Main.
        string[] nameArray = loadInfoList.Keys.ToList ()
            .FindAll (data => data.Split ('_')[0].Equals (factor))
            .ToArray ();

        yield return StartCoroutine (LoadCacheData (nameArray, isLocked));
    }

    public IEnumerator FactorLoadData (string factor)
    {
        yield return StartCoroutine (FactorLoadData (factor, false));
    }

    public IEnumerator FactorLoadData (string[] factors, bool isLocked)
    {
        // Gathers the matches for every factor into one batch, so they load and report progress
        // together.
        List<string> nameList = new List<string> ();

        for (int i = 0; i < factors.Length; ++i)
        {
            string[] nameArray = loadInfoList.Keys.ToList ()
            .FindAll (data => data.Split ('_')[0].Equals (factors[i]))
            .ToArray ();

            foreach (var name in nameArray)
                nameList.Add (name);
        }

        yield return StartCoroutine (LoadCacheData (nameList.ToArray (), isLocked));
    }

    public IEnumerator FactorLoadData (string[] factors)
    {
        yield return StartCoroutine (FactorLoadData (factors, false));
    }

    public IEnumerator LoadData<T> (string name) where T : Object
    {
        // Loads the single name; the result is read afterwards with GetData.
        yield return StartCoroutine (LoadCacheData (new string[] { name }, false));
    }

    public IEnumerator LoadData (string[] arrName, bool isLocked)
    {
        yield return StartCoroutine (LoadCacheData (arrName, isLocked));
    }

    public IEnumerator LoadData (string[] arrName)
    {
        yield return StartCoroutine (LoadData (arrName, false));
    }

    public IEnumerator LoadData (string name, bool isLocked)
    {
        yield return StartCoroutine (LoadData (new string[] { name }, isLocked));
    }

    public IEnumerator LoadData (string name)
    {
        yield return StartCoroutine (LoadData (name, false));
    }

    public bool IsExist (string name)
    {
        return loadDataList.ContainsKey (name);
    }

    public Object GetData (string name)
    {
        // Returns null for a name that was never loaded, failed to load or was cleared by
        // DataListClear.
        if (!loadDataList.ContainsKey (name))
            return null;

        return loadDataList[name];
    }

    public void DataListClear (bool isAllClear)
    {
        if (isLoadDataClear) return;
        // Removes loaded objects and resets their entries to Ready. When isAllClear is false,
        // entries marked isLocked at load time are kept. While the flag is set, a nested call
        // returns at once and LoadCacheData holds back.
        isLoadDataClear = true;

        List<string> nameList = new List<string>();

        foreach (var key in loadInfoList.Keys)
        {
            LoadDataInfo info = loadInfoList[key];

            if (!isAllClear && info.isLocked)
                continue;

            info.isLocked = false;
            info.assetBundleState = AssetBundleState.Ready;

            loadDataList.Remove(key);
        }

        isLoadDataClear = false;
    }

    public void DataListClear ()
    {
        // Keeps locked entries. EndProcess calls this once patching is done.
        DataListClear (false);
    }

    //============================================================
    //  Build Version Property
    //============================================================
    private void SetBuildVersion (string value)
    {
        // Every version change passes through here so Callversion sees it.
        currBuildVersion = value;

        if (Callversion != null)
            Callversion (value);
    }

    public string buildVersion
    {
        get { return currBuildVersion; }
    }

    private float Progress
    {
        get { return progress; }
        set
        {
            // Clamped to the range 0 to 1 and reported with a one-decimal percent. For example,
            // 0.4567 reports (0.4567, 45.7).
            progress = Mathf.Clamp01 (value);
            if (CallbackProgress != null)
                CallbackProgress (progress, (float)System.Math.Round ((double)(progress * 100), 1));
        }
    }

    private string log
    {
        // Write-only: assigning a string just forwards it to CallbackLog.
        set
        {
            if (CallbackLog != null)
                CallbackLog (value);
        }
    }

    public bool patchStateErrorCheck
    {
        // True for the three states in which PatchProcess stops without finishing.
        get { return patchState.Equals (PatchState.NONE) || patchState.Equals (PatchState.FAIL) || patchState.Equals (PatchState.INVALID_STATE); }
    }

    //============================================================
    // Initialize
    //============================================================

    public void Init (string clientURL, string serverURL)
    {
        // Must run before PatchProcess. It stores the client database path and the patch list
        // address, then arms the state machine at READY.
        this.clientURL = clientURL;     //클라이언트 데이터 경로
        this.serverURL = serverURL;     //서버 데이터 경로

        patchState = PatchState.READY;
    }

    public IEnumerator PatchProcess ()
    {
        // Runs one step per state, waiting a frame between steps, until END_PROCESS completes or a
        // failure state is reached. Each step sets the next state itself.
        while (true)
        {
            switch (patchState)
            {
                case PatchState.READY:
                    yield return StartCoroutine (Ready ());
                    break;

                case PatchState.CALL_PATCH_LIST:
                    yield return StartCoroutine (SetPatchList ());
                    break;

                case PatchState.COMPARE_PATCH_LIST:
                    yield return StartCoroutine (Compare ());
                    break;

                case PatchState.DOWNLOAD:
                    yield return StartCoroutine (PatchDownLoad ());
                    break;

                case PatchState.END_PROCESS:
                    yield return StartCoroutine (EndProcess ());
                    yield break;

                case PatchState.FAIL:
                    isLogRun = false;
                    yield break;

                case PatchState.NONE:
                case PatchState.INVALID_STATE:
                    isLogRun = false;

                    if (CallbackProcessError != null)
                        CallbackProcessError ("Invalid State Error!!");

                    yield break;
            }

            yield return null;
        }
    }


    private IEnumerator Ready ()
    {
        // Each step first checks that the state is its own and that no download is running.
        // Otherwise it sets INVALID_STATE, and PatchProcess reports the error.
        if (!patchState.Equals (PatchState.READY) || isPatchRun)
        {
            patchState = PatchState.INVALID_STATE;
            yield break;
        }

        // The result is used later as a prefix, joined to file names by plain string
        // concatenation.
        cachingURL = ExtensionString.GetDirectory (Application.persistentDataPath + "/Cache/");

        patchState = PatchState.CALL_PATCH_LIST;

        log = LocalizeManager.Instance.GetSystemString ("CHECK_VERSION_INFO");
    }

    private IEnumerator SetPatchList ()
    {
        if (!patchState.Equals (PatchState.CALL_PATCH_LIST) || isPatchRun)
        {
            patchState = PatchState.INVALID_STATE;
            yield break;
        }

        // This local 10-second stall limit hides the 20-second field for the list request.
        float checkTime = 10f;
        float preProgress = 0f;

        using (WWW www = new WWW (serverURL))
        {
            while (!www.isDone)
            {
                // Progress that moves by 0.00001 or less counts as a stall, and any larger move
                // resets the timer.
                if (0.00001f >= (www.progress - preProgress))
                    checkTime -= Time.deltaTime;
                else
                    checkTime = 10f;

                // Fails after 10 seconds without progress, or as soon as the request reports an
                // error.
                if ((0f >= checkTime) || (!string.IsNullOrEmpty (www.error)))
                {
                    if (CallbackProcessError != null)
                        CallbackProcessError ("PATCH_NETWORK_WARNING");

                    patchState = PatchState.FAIL;
                    while (true)
                        yield return new WaitForSeconds (1f);
                }

                preProgress = www.progress;
                yield return null;
            }

            if (!string.IsNullOrEmpty (www.error))
            {
                Debug.LogError (www.error);

                if (CallbackProcessError != null)
                    CallbackProcessError (www.error);

                patchState = PatchState.FAIL;
                yield break;
            }

            try
            {
                // Any fault in the list, such as a missing attribute, a non-numeric version or a
                // duplicate name, lands in the catch below and fails the patch.
                loadInfoList = LoadXml (www.text);
            }
            catch (System.Exception e)
            {
                Debug.LogError (e.ToString ());

                if (CallbackProcessError != null)
                    CallbackProcessError (e.Message);

                patchState = PatchState.FAIL;
                yield break;
            }

            patchState = PatchState.COMPARE_PATCH_LIST;
        }
    }

    private IEnumerator Compare ()
    {
        if (!patchState.Equals (PatchState.COMPARE_PATCH_LIST) || isPatchRun)
        {
            patchState = PatchState.INVALID_STATE;
            yield break;
        }

        try
        {
            log = LocalizeManager.Instance.GetSystemString ("PREPARE_PATCH_LIST");

            int code = GetDownloadList ();

            // A positive count means there are files to fetch, zero means everything is current,
            // and -1 means the version check failed.
            if (0 < code)
                patchState = PatchState.DOWNLOAD;
            else if (code.Equals (0))
            {
                Progress = 1f;
                patchState = PatchState.END_PROCESS;
            }
            else
            {
                if (CallbackProcessError != null)
                    CallbackProcessError ("version check error!");

                patchState = PatchState.FAIL;
                yield break;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError (e.ToString ());

            if (CallbackProcessError != null)
                CallbackProcessError (e.Message);

            patchState = PatchState.FAIL;
            yield break;
        }
    }
    
    private IEnumerator PatchDownLoad()
    {
        // Fetches each queued file in order, verifies its MD5, and records its new version in the
        // client database after each file. Files finished earlier keep their records if a later
        // file fails.
        if (!patchState.Equals(PatchState.DOWNLOAD) || isPatchRun)
        {
            patchState = PatchState.INVALID_STATE;
            yield break;
        }

        long totalSize = 0;

        // Sums the byte sizes from the patch list; entries without a Size attribute count as 0.
        for (int i = 0; i < downloadList.Count; ++i)
            totalSize += downloadList[i].data.size;

        if (CallbackOnStartPatchProcess != null)
            yield return StartCoroutine(CallbackOnStartPatchProcess(totalSize));

        isLogRun = true;
        StartCoroutine(LogProcess());

        XmlNode parentNode = clientDoc.DocumentElement;

        isPatchRun = true;
        
        Downloader.NetworkStreamDownloader downloader = new Downloader.NetworkStreamDownloader();

        int downloadCount = downloadList.Count;

        for (int downloadIndex = 0; downloadIndex < downloadCount; ++downloadIndex)
        {
            DownloadDataInfo info = downloadList[downloadIndex];    //다운로드 리스트에 있는 정보 하나

            // Each file is stored under the 32-character MD5 hex string of its name.
            string cacheFilePath = cachingURL + MD5.GetMD5Hash(info.data.name);

            downloader.FileDownloadStart(info.data.url, cacheFilePath);

            if (CallbackCheckCount != null)
                CallbackCheckCount(downloadIndex + 1, downloadCount);

            float rateTime = checkTime;
            float preProgress = 0f;

            while (!downloader.IsSuccess)
            {
                float currProgress = downloader.Progress;

                // Without CallbackCheckCount, progress is overall. For example, with 4 files and
                // the second file (index 1) half done, it reports (1/4) * (0.5 + 1) = 0.375.
                if (CallbackCheckCount != null)
                    Progress = currProgress;
                else
                    Progress = (1f / downloadCount) * (currProgress + downloadIndex);

                // Same stall rule as the list request, but with the 20-second checkTime.
                if (0.00001f >= currProgress - preProgress)
                    rateTime -= Time.deltaTime;
                else
                    rateTime = checkTime;

                if ((0f >= rateTime) || (!string.IsNullOrEmpty(downloader.Error)))
                {
                    if (!string.IsNullOrEmpty(downloader.Error))
                        Debug.LogError(downloader.Error);

                    if (CallbackProcessError != null)
                        CallbackProcessError("PATCH_NETWORK_WARNING");

                    patchState = PatchState.FAIL;
                    while (true)
                        yield return new WaitForSeconds(1f);
                }

                preProgress = currProgress;

                yield return null;
            }

            // On a mismatch, the written file is deleted so the bad copy is not found in the cache
            // later, and the patch stops.
            if (!MD5.VerifyMd5HashToObject(cacheFilePath, info.data.md5))
            {
                Debug.LogError("checksum mismatch : " + info.data.name);

                if (File.Exists(cacheFilePath))
                    File.Delete(cacheFilePath);

                if (CallbackProcessError != null)
                    CallbackProcessError("patch file checksum error!");

                isPatchRun = false;
                patchState = PatchState.FAIL;
                yield break;
            }

            try
            {
                // Updates the existing Data element for this name or appends a new one, then saves
                // the whole document once per file.
                XmlNode node = ExtensionXml.FindChild(parentNode, "Name", info.data.name);

                if (null != node)
                    node.Attributes["Version"].Value = info.data.version.ToString();
                else
                {
                    XmlElement element = clientDoc.CreateElement("Data");
                    element.SetAttribute("Name", Path.GetFileName(info.data.name));
                    element.SetAttribute("Version", info.data.version.ToString());

                    parentNode.AppendChild(element);
                }

                XmlAESHelper.AESSave(clientDoc, clientURL);
            }
            catch (System.Xml.XmlException e)
            {
                Debug.LogError(e.ToString());

                if (CallbackProcessError != null)
                    CallbackProcessError(e.Message);

                isPatchRun = false;
                patchState = PatchState.FAIL;
                yield break;
            }
        }

        isLogRun = false;
        isPatchRun = false;
        Progress = 1f;

        patchState = PatchState.END_PROCESS;
    }

    private IEnumerator EndProcess ()
    {
        // EndProcess runs only from END_PROCESS; any other state turns into FAIL.
        if (!patchState.Equals (PatchState.END_PROCESS))
        {
            patchState = PatchState.FAIL;
            yield break;
        }

        // Releases the list; GetDownloadList makes a new one on the next run.
        if (downloadList != null)
        {
            downloadList.Clear ();
            downloadList = null;
        }

        if (CallbackEndProcess != null)
            CallbackEndProcess ();

        // After the end callback, unloads every loaded object that is not marked locked.
        DataListClear ();
    }

    //============================================================
    //  Load Patch Xml
    //============================================================

    private Dictionary<string, LoadDataInfo> LoadXml (string xmlStr)
    {
        try
        {
            // Parses the server list into entries keyed by Name. The root needs PatchVersion,
            // Extension and Url attributes, and each Data node needs Name, Path, Version and MD5.
            // Size is optional and defaults to 0. Any fault is rethrown to SetPatchList.
            XmlDocument doc = new XmlDocument ();
            // With no resolver set, external references in the list are not fetched.
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            XmlAESHelper.AESLoadXml (doc, xmlStr);

            XmlNode rootNode = doc.DocumentElement;
            XmlNodeList dataNodes = doc.SelectNodes ("PatchDatabase/Data");

            // Kept for the version check in GetDownloadList and as the version of a newly created
            // client database.
            currPatchVersion = rootNode.Attributes["PatchVersion"].Value;
            string exten = rootNode.Attributes["Extension"].Value;
            string url = rootNode.Attributes["Url"].Value;

            Dictionary<string, LoadDataInfo> infoList = new Dictionary<string, LoadDataInfo> ();

            foreach (XmlNode node in dataNodes)
            {
                string _name = node.Attributes["Name"].Value;
                long _size = (null != node.Attributes["Size"]) ? long.Parse(node.Attributes["Size"].Value) : 0;

                // The address is Url, then Path, then '/', then the name with its extension
                // replaced by Extension and escaped. For example, Name Ui_Main.xml with Extension
                // bundle yields an escaped Ui_Main.bundle. A duplicate Name throws from Add.
                infoList.Add (_name, new LoadDataInfo
                                (_name, (url + node.Attributes["Path"].Value + "/" + EscapeURL (Path.ChangeExtension (_name, exten))),
                                int.Parse (node.Attributes["Version"].Value), node.Attributes["MD5"].Value, _size));
            }

            return infoList;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    private string EscapeURL (string text)
    {
        string escapeURL = WWW.EscapeURL (text);

        escapeURL = escapeURL.Replace ("+", "%20");

        return escapeURL;
    }

    //============================================================
    //  Get Download List
    //============================================================

    private int GetDownloadList ()
    {
        try
        {
            // Starts from the stored client database, or from a new one whose BuildVersion is the
            // server patch version when none exists yet.
            clientDoc = new XmlDocument ();

            if (File.Exists (clientURL))
                XmlAESHelper.AESLoad (clientDoc, clientURL);
            else
                CreatePatchDatabase (clientDoc, currPatchVersion);

            XmlNode rootNode = clientDoc.DocumentElement;

            SetBuildVersion (rootNode.Attributes["BuildVersion"].Value);

            bool isUpdate = false;

            // Proceeds only if the server patch version is not lower than the client build
            // version. An empty build version, or patch 1.0 against build 1.1, returns -1.
            if (string.IsNullOrEmpty (buildVersion))
                isUpdate = true;
            else
                isUpdate = !CompareVersion (currPatchVersion, buildVersion);

            if (isUpdate) return -1;

            // From here on, the patch version is reported as the build version. The BuildVersion
            // attribute in clientDoc is not changed here.
            SetBuildVersion (currPatchVersion);

            List<string> cacheNameList = new List<string> ();

            DirectoryInfo dirInfo = new DirectoryInfo (cachingURL);

            // Starts with every file in the cache folder. Files kept for unchanged entries are
            // struck off below, and the rest are deleted.
            foreach (FileInfo fileFInfo in dirInfo.GetFiles ())
                if (!cacheNameList.Contains (fileFInfo.Name))
                    cacheNameList.Add (fileFInfo.Name);

            List<ClientPatchInfo> clinetPatchInfoList = new List<ClientPatchInfo> ();

            foreach (XmlNode node in rootNode.ChildNodes)
                clinetPatchInfoList.Add (new ClientPatchInfo
                    { name = node.Attributes["Name"].Value, version = int.Parse (node.Attributes["Version"].Value) });

            if (null == downloadList)
                downloadList = new List<DownloadDataInfo> ();

            foreach(LoadDataInfo info in loadInfoList.Values)
            {
                ClientPatchInfo clientPatchInfo = clinetPatchInfoList.Find (data => data.name.Equals (info.name));

                // An entry is queued if the client has no record of it, its cache file is missing,
                // or the versions differ. Names containing Xml_ are also queued when the cached
                // file's MD5 differs from the list.
                bool isClinetExist = (null != clientPatchInfo) && cacheNameList.Contains (info.name_md5);

                bool isDataDifferent = !isClinetExist;

                if (isClinetExist)
                {
                    isDataDifferent = !clientPatchInfo.version.Equals (info.version);

                    if (!isDataDifferent && info.name.Contains ("Xml_"))
                        isDataDifferent = !(MD5.GetMD5HashToObject (cachingURL + info.name_md5).Equals (info.md5));
                }

                if (isDataDifferent)
                    downloadList.Add (new DownloadDataInfo { data = info, exist = isClinetExist });

                else
                    cacheNameList.Remove (info.name_md5);
            }

            // Deletes every cache file not claimed by an unchanged entry. This includes old copies
            // of files about to be downloaded and files no longer in the list.
            for (int i = 0; i < cacheNameList.Count; ++i)
                File.Delete (cachingURL + cacheNameList[i]);

            cacheNameList.Clear ();

        }
        catch (System.Exception e)
        {
            throw e;
        }

        return downloadList.Count;
    }

    private void CreatePatchDatabase (XmlDocument clientDoc, string version)
    {
        // Builds an empty database: an XML declaration and a PatchDatabase root whose BuildVersion
        // is the given version, or 0.1.0 when that is empty.
        clientDoc.AppendChild (clientDoc.CreateXmlDeclaration ("1.0", "utf-8", "yes"));

        XmlNode parentNode = clientDoc.CreateElement ("PatchDatabase");
        clientDoc.AppendChild (parentNode);

        XmlAttribute attribute = clientDoc.CreateAttribute ("BuildVersion");
        attribute.Value = string.IsNullOrEmpty (version) ? "0.1.0" : version;

        parentNode.Attributes.Append (attribute);
    }

    private bool CompareVersion (string version, string value)
    {
        // Returns true when version is at least value, comparing dot-separated integers from left
        // to right. On a shared prefix, true needs version to have at least as many parts. So
        // 1.2.3 vs 1.2 gives true, 1.2 vs 1.3 gives false, and 1.2 vs 1.2.0 gives false. A part
        // that is not a number throws FormatException.
        string[] versionStr = version.Split ('.');
        string[] valueStr = value.Split ('.');

        bool isSame = true; bool retValue = false;

        int range = Mathf.Min (versionStr.Length, valueStr.Length);

        for (int i = 0; i < range; ++i)
        {
            int _version = int.Parse (versionStr[i]);
            int _value = int.Parse (valueStr[i]);

            if (_version != _value)
            {
                retValue = (_version > _value);
                isSame = (false);
                break;
            }
        }

        if (isSame)
            retValue = (versionStr.Length >= valueStr.Length);

        return retValue;
    }

    private string NameReplace (string str)
    {
        // Removes each of \ / : * ? " < > |, so a:b?c becomes abc.
        return str.Replace("\\", string.Empty).Replace ("/", string.Empty).Replace (":", string.Empty)
            .Replace ("*", string.Empty).Replace ("?", string.Empty).Replace ("\"", string.Empty)
            .Replace ("<", string.Empty).Replace (">", string.Empty).Replace ("|", string.Empty);
    }

    //============================================================
    //  Log Process
    //============================================================
    private IEnumerator LogProcess ()
    {
        // Shows a random localized status line at once, then every 10 seconds until isLogRun turns
        // false. The same index never comes twice in a row.
        int preindex = 0;

        float delayTime = 0f;

        while (isLogRun)
        {
            while (0f < delayTime)
            {
                if (!isLogRun) yield break;

                yield return null;
                delayTime -= Time.deltaTime;

                if (!isLogRun) yield break;
            }

            delayTime = 10f;

            int index = 0;

            if (patchState.Equals (PatchState.END_PROCESS))
            {
                do
                {
                    // Random.Range with ints excludes its upper bound, so indexes run 1 to 6 for
                    // LOADING_FILES and 1 to 11 for DOWNLOAD_PATCH_FILE.
                    index = Random.Range (1, 7);
                } while (preindex.Equals (index));

                log = LocalizeManager.Instance.GetSystemString ("LOADING_FILES" + index);
            }
            else
            {
                do
                {
                    index = Random.Range (1, 12);
                } while (preindex.Equals (index));

                log = LocalizeManager.Instance.GetSystemString ("DOWNLOAD_PATCH_FILE" + index);
            }

            preindex = index;
        }

        yield break;
    }
}
