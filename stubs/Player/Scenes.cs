// Stand-in for the Unity player's scene files: each scene's root objects, built with the game's own classes.
using System;
using UnityEngine;

public static class Scenes
{
    // CiScene: the persistent "Client" object, the resolution manager, the store and profile starters and the CI logo scene.
    public static void Load(string name)
    {
        Console.WriteLine("[Scene] " + name);
        switch (name)
        {
            case "CiScene":
                // A development build: ClientManager.Log prints the game's own log lines (journey steps, battle turns).
                ClientManager client = EngineHost.CreateSceneObject("Client", typeof(ClientManager), typeof(Module.Http), typeof(Client)).GetComponent<ClientManager>();
                client.isLog = true;
                // The message popup's label shows a key it is given as a system string (keys such as GET_LETTER), other text as it is.
                client.systemErrorMessage.GetComponent<PopupErrorMesage>().GetComponentInChildren<Localizer>().textType = Localizer.TEXTTYPE.SYSTEM;
                // So does the caution popup of the banned-word and name checks (keys such as INPUT_CAUTION_BOARD_CHARACTER).
                client.popupBannedWordsObj.GetComponent<PopupSystemMessage>().text.textType = Localizer.TEXTTYPE.SYSTEM;
                EngineHost.CreateSceneObject("ResolutionManager", typeof(ResolutionManager));
                // The in-app store and the profile service start with the first scene.
                EngineHost.CreateSceneObject("InappInit", typeof(InappInit));
                EngineHost.CreateSceneObject("SoomlaInit", typeof(SoomlaInit));
                UiRoot();
                EngineHost.CreateSceneObject("CIScene", typeof(CIScene));
                break;
            case "PatchScene":
                UiRoot();
                PatchClient patch = EngineHost.CreateSceneObject("Manager", typeof(PatchClient)).GetComponent<PatchClient>();
                patch.firstScenario.AddComponent<FirstScenarioAnimation>();
                // Hidden in the scene until the code shows them.
                patch.popupNewPatch.gameObject.SetActive(false);
                patch.firstScenario.SetActive(false);
                // The error popup's label shows its key as a system string (ProcessError passes keys such as PATCH_NETWORK_WARNING).
                patch.errorPopup.text.textType = Localizer.TEXTTYPE.SYSTEM;
                break;
            case "LoginScene":
                GameObject uiPopup = UiRoot();
                LoginManager login = EngineHost.CreateSceneObject("Manager", typeof(LoginManager)).GetComponent<LoginManager>();
                UnityEngine.Object.DestroyImmediate(login.uiPopup);
                login.uiPopup = uiPopup;
                // Hidden in the scene until the code shows them; the terms boxes start unticked.
                foreach (GameObject menu in new[] { login.initLoginMenu, login.LoginManu, login.loadGameMenu.gameObject, login.accessTermsMenu.gameObject, login.progressBar.gameObject })
                    menu.SetActive(false);
                login.accessTermsMenu.checkboxAccessTerms.startsChecked = false;
                login.accessTermsMenu.checkboxPersonalInformation.startsChecked = false;
                login.newsNoticeViewer.SetActive(false);
                NewsNoticeViewer news = login.newsNoticeViewer.AddComponent<NewsNoticeViewer>();
                news.bottomBar.SetActive(false);
                news.dontOpenCheckBox.startsChecked = false;
                break;
            case "PrologueScene":
                UiRoot();
                // The story's end asks DataRequest for the user data and the completions, which tell ObserverManager.
                ScenarioLayer(EngineHost.CreateSceneObject("Manager", typeof(PrologueManager), typeof(ScenarioManager), typeof(DataRequest),
                    typeof(ObserverManager)).GetComponent<ScenarioManager>());
                break;
            case "CityScene":
                UiRoot();
                GameObject city = EngineHost.CreateSceneObject("Manager", typeof(CityManager), typeof(DataRequest), typeof(ObserverManager),
                    typeof(TimerController), typeof(PopupSceneManger), typeof(ScenarioManager));
                ScenarioLayer(city.GetComponent<ScenarioManager>());
                // The town's own camera for touches on buildings, apart from the NGUI camera (a popup scene hides it).
                city.GetComponent<CityManager>().uiCamera3d = Child(city, "TownCamera", typeof(Camera), typeof(UICamera)).GetComponent<UICamera>();
                // The HUD's quest mark: its button runs MainUICityPlayer.ScenarioQuest (the city story's tutorial mask lets it through).
                MainUICityPlayer hud = city.GetComponent<CityManager>().playerUI;
                UIButtonMessage quest = Child(hud.gameObject, "QuestMark", typeof(BoxCollider), typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
                quest.target = hud.gameObject;
                quest.functionName = "ScenarioQuest";
                // The HUD's city development gauge (MainUICityPlayer.CityDevelopProgress): its value starts at 0.
                GameObject develop = Child(city.GetComponent<CityManager>().playerUI.gameObject, "UICityDevelop");
                Child(develop, "LabelDevelopValue", typeof(UILabel)).GetComponent<UILabel>().text = "0";
                Child(develop, "TextureIcon", typeof(UITexture));
                // The HUD gauges' numbers (Function.ProgressBar): action, defence and stamina points.
                foreach (GameObject bar in new[] { hud.apProgressBar, hud.dpProgressBar, hud.tpProgressBar })
                {
                    Child(bar, "LabelCurrentValue", typeof(UILabel));
                    Child(bar, "LabelMaxValue", typeof(UILabel));
                }
                break;
            case "AdventureScene":
                UiRoot();
                GameObject adventure = EngineHost.CreateSceneObject("Manager", typeof(AdventureManager), typeof(DataRequest), typeof(ObserverManager));
                ScenarioLayer(adventure.GetComponent<AdventureManager>().scenarioManager);
                // The auto and 2x buttons each hold the activation effect their handlers show while switched on.
                foreach (UICheckbox toggle in new[] { adventure.GetComponent<AdventureManager>().auto, adventure.GetComponent<AdventureManager>().doubleSpeed })
                    Child(toggle.gameObject, "EffectAdventureButtonActivation");
                // The area name shows its key (the map area's name) as an adventure string.
                adventure.GetComponent<AdventureManager>().areaName.textType = Localizer.TEXTTYPE.ADVENTURE;
                break;
            default:
                Debug.LogError("Unknown scene " + name);
                break;
        }
    }

    // The story layer a scene gives its ScenarioManager: the named children its Start looks up, the text group inside a
    // panel with the fade animation, every group hidden until a scenario shows it, and the tutorial mask (its four
    // blocks hidden behind the full-screen base block) pointing back at the manager.
    static void ScenarioLayer(ScenarioManager scenario)
    {
        scenario.textGroup.transform.parent = Child(scenario.gameObject, "TextPanel", typeof(Animation)).transform;
        Child(scenario.textGroup, "LabelText", typeof(UILabel));
        Child(scenario.nameGroup, "LabelName", typeof(UILabel));
        foreach (string position in new[] { "LeftPosition", "CenterPosition", "RightPosition" })
        {
            Child(scenario.characterGroup, position).SetActive(false);
            Child(scenario.textureGroup, position, typeof(UITexture)).SetActive(false);
        }
        Child(scenario.background, "Texture", typeof(UITexture));
        Child(scenario.rewardGroup, "RewardList", typeof(UITable));
        PopupTutorialLayer mask = scenario.tutorialLayer.GetComponent<PopupTutorialLayer>();
        mask.manager = scenario;
        mask.layerGroup.SetActive(false);
        foreach (GameObject hidden in new[] { scenario.textGroup, scenario.nameGroup, scenario.characterGroup, scenario.textureGroup,
            scenario.background, scenario.effectGroup, scenario.effect3DGroup, scenario.rewardGroup, scenario.skipBtn, scenario.blackout,
            scenario.tutorialLayer, scenario.scenarioBGM })
            hidden.SetActive(false);
    }

    // A scene object under parent with the components the scene gives it.
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = EngineHost.CreateSceneObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    // The NGUI root every scene holds: "UI Root (2D)/Camera/UIPopup".
    static GameObject UiRoot()
    {
        GameObject root = EngineHost.CreateSceneObject("UI Root (2D)", typeof(UIRoot));
        GameObject camera = EngineHost.CreateSceneObject("Camera", typeof(Camera), typeof(UICamera));
        camera.transform.parent = root.transform;
        camera.tag = "MainCamera";
        GameObject popup = EngineHost.CreateSceneObject("UIPopup");
        popup.transform.parent = camera.transform;
        return popup;
    }
}
