using System;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// J10, J11, J35, J36: the prologue and scenarios, the attack post and the battle log, as a new player meets them.
public class StoryPvpJobTests
{
    const string Expedition = "UI Root (2D)/Camera/UIPopup/UIPopupExpedition(Clone)";
    static int joined;

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    // A new device joins as a guest named name: terms, guest, name; returns its server user once /Enter has started.
    static UserState Join(string name, int startScenario)
    {
        Harness.NewDevice();
        Settings settings = Harness.Server.Settings;
        int before = settings.StartScenario;
        settings.StartScenario = startScenario;
        try
        {
            Scenes.Load("CiScene");
            Harness.Until(() => Shown("Manager/popupNewPatch"));
            Harness.Send("Manager/popupNewPatch", "OkButton");
            Harness.Until(() => Shown("Manager/firstScenario"));
            Harness.Send("Manager/firstScenario", "SkipScenario");
            Harness.Until(() => Application.loadedLevelName == "LoginScene" && Shown("Manager/accessTermsMenu"));
            EngineHost.Frame();
            Harness.Send("Manager/accessTermsMenu/checkboxAccessTerms", "OnClick");
            Harness.Send("Manager/accessTermsMenu/checkboxPersonalInformation", "OnClick");
            Harness.Send("Manager/accessTermsMenu", "OnAgreementCheck");
            Harness.Until(() => Shown("Manager/initLoginMenu"));
            Harness.Send("Manager", "MakeGuest");
            Harness.Send("Manager/guestLoginConfirm", "Ok");
            Harness.Until(() => Shown(Expedition));
        }
        finally
        {
            settings.StartScenario = before;
        }
        Find(Expedition + "/expeditionName").GetComponent<UILabel>().text = name + (++joined) + DateTime.Now.Ticks % 100000;
        Harness.Send(Expedition, "SetExpedition");
        Harness.Until(() => Application.loadedLevelName == "PrologueScene" || Application.loadedLevelName == "CityScene", 1200);
        return Harness.Server.Store.ByUdid(PlayerPrefs.GetString("UDID"));
    }

    [Fact]
    public void Probe()
    {
        UserState u = Join("Story", 1);
        Assert.Equal("PrologueScene", Application.loadedLevelName);
        ScenarioManager sm = EngineHost.Find("Manager").GetComponent<ScenarioManager>();
        UILabel text = Function.FindChild(sm.textGroup, "LabelText").GetComponent<UILabel>();
        for (int i = 0; i < 12 && Application.loadedLevelName == "PrologueScene"; i++)
        {
            for (int k = 0; k < 120; k++) EngineHost.Frame();
            Console.WriteLine("step " + i + " text='" + text.text + "' textGroup=" + sm.textGroup.activeSelf + " reward=" + sm.rewardGroup.activeSelf + " idx=" + u.data.current_scenario_index + " playing=" + ElhazData.isScenarioPlaying);
            if (sm.rewardGroup.activeSelf) Harness.Send("Manager", "RewardClose");
            else EngineHost.Tap(null);
        }
        Harness.Until(() => Application.loadedLevelName == "CityScene", 600);
        for (int k = 0; k < 200; k++) EngineHost.Frame();
        Console.WriteLine("city idx=" + u.data.current_scenario_index + " gold=" + u.data.gold + " playing=" + ElhazData.isScenarioPlaying);
    }
}
