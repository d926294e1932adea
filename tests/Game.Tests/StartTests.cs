using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// The start as a new player meets it (CiScene, patch, login, naming, tables), the patch compare, a refused login.
public class StartTests
{
    const string Expedition = "UI Root (2D)/Camera/UIPopup/UIPopupExpedition(Clone)";

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    // CiScene → PatchScene (agree to the download, skip the first story) → LoginScene with the terms menu.
    static void StartToTerms()
    {
        Scenes.Load("CiScene");
        Harness.Until(() => Shown("Manager/popupNewPatch"));
        Harness.Send("Manager/popupNewPatch", "OkButton");
        Harness.Until(() => Shown("Manager/firstScenario"));
        Harness.Send("Manager/firstScenario", "SkipScenario");
        Harness.Until(() => Application.loadedLevelName == "LoginScene" && Shown("Manager/accessTermsMenu"));
        EngineHost.Frame(); // the boxes start (unticked) in the frame after the menu shows
        Harness.Send("Manager/accessTermsMenu/checkboxAccessTerms", "OnClick");
        Harness.Send("Manager/accessTermsMenu/checkboxPersonalInformation", "OnClick");
        Harness.Send("Manager/accessTermsMenu", "OnAgreementCheck");
    }

    [Fact]
    public void GuestIsNamedEntersAndLoadsEveryTableIntoTheCity()
    {
        FieldInfo[] tables = typeof(Cache.Building).Assembly.GetTypes().Where(t => t.Namespace == "Cache")
            .Select(t => t.GetField("data", BindingFlags.Public | BindingFlags.Static)).Where(f => f != null).ToArray();
        foreach (FieldInfo table in tables)
            ((IList)table.GetValue(null)).Clear();
        Harness.NewDevice();
        StartToTerms();
        Harness.Until(() => Shown("Manager/initLoginMenu"));
        Harness.Send("Manager", "MakeGuest");
        Harness.Send("Manager/guestLoginConfirm", "Ok");
        Harness.Until(() => Shown(Expedition));

        // An empty name is refused by the popup's own check: its caution popup, no request.
        Harness.Send(Expedition, "SetExpedition");
        Assert.True(Shown("UI Root (2D)/Camera/UIPopup/popupBannedWordsObj(Clone)"));
        Find(Expedition + "/expeditionName").GetComponent<UILabel>().text = "Ranger";
        UILabel progress = Find("Manager/labelProgress").GetComponent<UILabel>();
        Harness.Send(Expedition, "SetExpedition");
        Harness.Until(() => Application.loadedLevelName == "CityScene", 1200);

        var user = Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID"));
        Assert.Equal("Ranger", user.data.name);
        Assert.Equal(40, tables.Length);
        Assert.All(tables, table => Assert.NotEmpty((IList)table.GetValue(null)));
        Assert.Equal("100%", progress.text);
    }

    // Patch runs of one device through the game's Download; returns the sizes it asked to download (none: nothing to do).
    static List<long> Patch(bool newDevice)
    {
        if (newDevice)
            Harness.NewDevice();
        else
        {
            EngineHost.Reset();
            EngineHost.RealTimeFrames = true;
        }
        var asked = new List<long>();
        bool ended = false;
        Download download = Download.Instance;
        download.Init(Application.persistentDataPath + "/patchList.data", "http://patch.example/Patch/AndroidPatchList/AndroidPatchList.txt");
        download.CallbackOnStartPatchProcess = size => { asked.Add(size); return Enumerable.Empty<object>().GetEnumerator(); };
        download.CallbackEndProcess = () => ended = true;
        download.StartCoroutine(download.PatchProcess());
        Harness.Until(() => ended);
        return asked;
    }

    static string Cached(string name) { return Application.persistentDataPath + "/Cache/" + md5.checksum.MD5.GetMD5Hash(name); }

    [Fact]
    public void PatchDownloadsNewAndChangedFilesOnly()
    {
        List<long> first = Patch(true);
        string list = Application.persistentDataPath + "/patchList.data";
        string[] names = Directory.GetFiles(Harness.Data + "/Patch").Select(Path.GetFileNameWithoutExtension).ToArray();
        Assert.All(names, name => Assert.True(File.Exists(Cached(name)), name));
        Assert.Equal(names.Sum(name => new FileInfo(Cached(name)).Length), Assert.Single(first));

        // Unchanged: the second start downloads nothing and rewrites no file.
        var written = names.ToDictionary(n => n, n => File.GetLastWriteTimeUtc(Cached(n)));
        Assert.Empty(Patch(false));
        Assert.All(names, n => Assert.Equal(written[n], File.GetLastWriteTimeUtc(Cached(n))));

        // Changed: a table whose cached bytes differ (tables are re-hashed), a file whose listed version differs;
        // new: a file missing from the local list.
        string table = Cached("Xml_Building");
        byte[] tableBytes = File.ReadAllBytes(table);
        File.AppendAllText(table, "x");
        XmlDocument local = new XmlDocument();
        local.AESLoad(list);
        local.SelectSingleNode("PatchDatabase/Data[@Name='Item_1']").Attributes["Version"].Value = "1";
        XmlNode dropped = local.SelectSingleNode("PatchDatabase/Data[@Name='Thumbnail_10001']");
        dropped.ParentNode.RemoveChild(dropped);
        local.AESSave(list);
        string[] again = { "Xml_Building", "Item_1", "Thumbnail_10001" };
        written = names.ToDictionary(n => n, n => File.GetLastWriteTimeUtc(Cached(n)));

        Assert.Equal(tableBytes.Length + again.Skip(1).Sum(n => new FileInfo(Cached(n)).Length), Assert.Single(Patch(false)));
        Assert.Equal(tableBytes, File.ReadAllBytes(table));
        Assert.All(names, n => Assert.Equal(again.Contains(n), written[n] != File.GetLastWriteTimeUtc(Cached(n))));
        Assert.Empty(Patch(false));
    }

    [Fact]
    public void RefusedLoginClearsTheStoredDeviceIdAndAnUnreachableServerShowsTheNetworkError()
    {
        Harness.NewDevice();
        StartToTerms();
        Harness.Until(() => Shown("Manager/initLoginMenu"));
        Assert.NotEqual("", PlayerPrefs.GetString("UDID", ""));

        // Load a saved game with a transfer code that does not match: /Login refuses, LoginFailure clears the UDID.
        Harness.Send("Manager", "LoadGame");
        Find("Manager/loadGameMenu/uniqueID").GetComponent<UILabel>().text = "1";
        Find("Manager/loadGameMenu/SuccessionCode").GetComponent<UILabel>().text = "wrong";
        Harness.Send("Manager/loadGameMenu", "Ok", Find("Manager/loadGameMenu/accountMenu"));
        Harness.Until(() => PlayerPrefs.GetString("UDID", null) == "");

        Harness.Until(() => Find("UI Root (2D)/Camera/UIPopup").transform.childCount > 0, 30);
        PopupErrorMesage error = Find("UI Root (2D)/Camera/UIPopup").GetComponentInChildren<PopupErrorMesage>();
        Assert.Equal(LocalizeManager.Instance.GetServerSystemString("INVALID_AUTH_CODE"), error.GetComponentInChildren<Localizer>().Key);
        Assert.True(Find("Manager").GetComponent<LoginManager>().uiCamera.enabled);
        Assert.Equal("LoginScene", Application.loadedLevelName);

        // The server out of reach: the login's request fails, the network error popup shows its text, and its button
        // starts the game again.
        const string NetworkError = "UI Root (2D)/Camera/UIPopup/UIPopupSystemMessage(Clone)";
        var proxy = (System.Net.WebProxy)System.Net.Http.HttpClient.DefaultProxy;
        Uri address = proxy.Address;
        proxy.Address = new Uri("http://127.0.0.1:9");
        try
        {
            Harness.Send("Manager", "StartLogin");
            Harness.Until(() => Find(NetworkError) != null, 600);
        }
        finally
        {
            proxy.Address = address;
        }
        Assert.Equal("Network Connect Error!!", Find(NetworkError + "/LabelMessage").GetComponent<UILabel>().text);
        Harness.Send(NetworkError + "/ButtonOk", "OnClick");
        Harness.Until(() => Application.loadedLevelName == "PatchScene");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MaintenanceNewVersionAndNoticePagesComeFromTheServersSettings()
    {
        GameServer.Settings settings = Harness.Server.Settings;
        try
        {
            // Under maintenance: the patch stops at the popup that names its end.
            settings.MaintenanceUntil = "2026-12-19 06:00";
            Harness.NewDevice();
            Scenes.Load("CiScene");
            Harness.Until(() => Shown("Manager/popupNewPatch"));
            Assert.Contains("2026/12/19 06:00", Find("Manager/popupNewPatch").GetComponent<PopupNewPatch>().dataSizeText.text);

            // A newer client version: the popup that sends the player to the store.
            settings.MaintenanceUntil = null;
            settings.ClientVersion = "1.0.2";
            Harness.NewDevice();
            Scenes.Load("CiScene");
            Harness.Until(() => Shown("Manager/popupNewPatch"));
            Assert.Equal(LocalizeManager.Instance.GetSystemString("VERSION_CHECK"), Find("Manager/popupNewPatch").GetComponent<PopupNewPatch>().dataSizeText.text);

            // Two notice pages: the login screen shows the first, its close the second.
            settings.ClientVersion = "1.0.1";
            settings.NoticePages = new[] { "http://notice.example/1", "http://notice.example/2" };
            Harness.NewDevice();
            StartToTerms();
            string Page() => ((Web.WebView)typeof(WebViewManager).GetField("webView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WebViewManager.Instance))?.url;
            Harness.Until(() => Page() == "http://notice.example/1");
            Harness.Send("Manager/newsNoticeViewer", "Close");
            Harness.Until(() => Page() == "http://notice.example/2");
        }
        finally
        {
            (settings.MaintenanceUntil, settings.ClientVersion, settings.NoticePages) = (null, "1.0.1", new string[0]);
        }
    }
}
