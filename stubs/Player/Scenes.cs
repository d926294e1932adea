// Stand-in for the Unity player's scene files: each scene's root objects, built with the game's own classes.
using System;
using UnityEngine;

public static class Scenes
{
    // CiScene: the persistent "Client" object, the resolution manager and the CI logo scene.
    public static void Load(string name)
    {
        Console.WriteLine("[Scene] " + name);
        switch (name)
        {
            case "CiScene":
                EngineHost.CreateSceneObject("Client", typeof(ClientManager), typeof(Module.Http), typeof(Client));
                EngineHost.CreateSceneObject("ResolutionManager", typeof(ResolutionManager));
                UiRoot();
                EngineHost.CreateSceneObject("CIScene", typeof(CIScene));
                break;
            case "PatchScene":
                UiRoot();
                GameObject patch = EngineHost.CreateSceneObject("Manager", typeof(PatchClient));
                patch.transform.Find("firstScenario").gameObject.AddComponent<FirstScenarioAnimation>();
                break;
            case "LoginScene":
                UiRoot();
                EngineHost.CreateSceneObject("Manager", typeof(LoginManager));
                break;
            case "PrologueScene":
                UiRoot();
                EngineHost.CreateSceneObject("Manager", typeof(PrologueManager), typeof(ScenarioManager));
                break;
            case "CityScene":
                UiRoot();
                EngineHost.CreateSceneObject("Manager", typeof(CityManager), typeof(DataRequest), typeof(ObserverManager),
                    typeof(TimerController), typeof(PopupSceneManger), typeof(ScenarioManager));
                break;
            case "AdventureScene":
                UiRoot();
                EngineHost.CreateSceneObject("Manager", typeof(AdventureManager), typeof(DataRequest), typeof(ObserverManager));
                break;
            default:
                Debug.LogError("Unknown scene " + name);
                break;
        }
    }

    // The NGUI root every scene holds: "UI Root (2D)/Camera/UIPopup".
    static void UiRoot()
    {
        GameObject root = EngineHost.CreateSceneObject("UI Root (2D)", typeof(UIRoot));
        GameObject camera = EngineHost.CreateSceneObject("Camera", typeof(Camera), typeof(UICamera));
        camera.transform.parent = root.transform;
        GameObject popup = EngineHost.CreateSceneObject("UIPopup");
        popup.transform.parent = camera.transform;
    }
}
