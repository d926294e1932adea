/*
 * Drives the sample MonoBehaviour screens without a player: Screen<T> builds a fresh device and a
 * scene object carrying just that script. Frames calls its OnGUI and steps the engine once per
 * frame, and Press queues a button label for the next OnGUI. Field reads private screen state by
 * reflection, and WithSetting sets an environment variable for the span of one action. Tests that
 * change static state, such as store events, environment variables or shared data tables, put it
 * back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GameServer;
using Soomla.Profile;
using UnityEngine;
using Xunit;

// The sample screens as the player starts them with --screen: the scene holding just that script, its
// OnGUI called each frame, its IMGUI buttons pressed by label.
public class SampleScreenTests
{
    /// <summary>
    /// Each call resets the device and switches real-time frames off, then steps one frame before
    /// returning the screen; the crash-report test switches them back on after creation.
    /// </summary>
    static T Screen<T>() where T : MonoBehaviour
    {
        Harness.NewDevice();
        EngineHost.RealTimeFrames = false;
        T screen = EngineHost.CreateSceneObject(typeof(T).Name, typeof(T)).GetComponent<T>();
        EngineHost.Frame();
        return screen;
    }

    /// <summary>
    /// OnGUI is sent before each engine frame, and DontRequireReceiver keeps a screen without OnGUI
    /// from raising an error.
    /// </summary>
    static void Frames(MonoBehaviour screen, int count)
    {
        for (int i = 0; i < count; i++)
        {
            screen.SendMessage("OnGUI", SendMessageOptions.DontRequireReceiver);
            EngineHost.Frame();
        }
    }

    // The button of that label is pressed at the screen's next OnGUI.
    static void Press(MonoBehaviour screen, string label)
    {
        EngineHost.PressButton(label);
        Frames(screen, 1);
    }

    /// <summary>
    /// Reads a private instance field by name; with a wrong name GetField returns null and the
    /// GetValue call throws.
    /// </summary>
    static object Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// The previous value is restored even when run throws, and if the variable was unset, old is
    /// null and restoring null removes it again.
    /// </summary>
    static void WithSetting(string name, string value, Action run)
    {
        string old = Environment.GetEnvironmentVariable(name);
        Environment.SetEnvironmentVariable(name, value);
        try { run(); }
        finally { Environment.SetEnvironmentVariable(name, old); }
    }

    [Fact]
    public void InappTestListsTheCoinItemsAndEachBuyAnswersFailed()
    {
        var screen = Screen<InappTest>();
        string[] coins = { "el_30", "el_50", "el_100", "el_320", "el_550", "el_1200" };
        // Only the coin items are kept, and the Assert.Equal on their ids also checks that the
        // store lists them in this order.
        var items = Intivsoft.InappStore.GetInappItems().Where(i => coins.Contains(i.itemId)).ToList();
        Assert.Equal(coins, items.Select(i => i.itemId));
        Assert.Equal("30 코인", items[0].itemName);

        var failures = new List<string>();
        Action<string> failed = failures.Add;
        // The event is static, so the handler is removed in finally to keep it from collecting
        // failures raised in later tests.
        Intivsoft.InappStore.OnMarketPurchaseFailed += failed;
        try
        {
            foreach (var item in items)
                Press(screen, item.itemName + ":" + item.sellPrice + ":" + item.status);
            Assert.Equal(coins.Length, failures.Count);
            Press(screen, "Refresh Item");
            Assert.Equal(string.Empty, screen.OnMarketPurchaseResult);
        }
        finally
        {
            Intivsoft.InappStore.OnMarketPurchaseFailed -= failed;
        }
    }

    [Fact]
    public void TestSignsInTheLocalProfileAndPagesItsContacts()
    {
        // 23 contacts paged ten at a time give pages of 10, 10 and 3, holding friend1 to friend10,
        // friend11 to friend20 and friend21 to friend23.
        string contacts = string.Join(",", Enumerable.Range(1, 23).Select(i => "friend" + i));
        // The two settings are nested, so each is restored when the inner action ends, whether it
        // passes or fails.
        WithSetting("GAME_SOCIAL_USER", "alice", () => WithSetting("GAME_SOCIAL_CONTACTS", contacts, () =>
        {
            // Logging out first makes the Login press start from a signed-out provider, whatever
            // an earlier test left behind.
            SoomlaProfile.Logout(Provider.GOOGLE);
            var screen = Screen<Test>();
            Press(screen, "Login");
            Assert.True(SoomlaProfile.IsLoggedIn(Provider.GOOGLE));
            Assert.Equal("alice", ((UserProfile)Field(screen, "CurrentProfile")).ProfileId);

            // Page() rereads the field after each press instead of holding on to one page object.
            SocialPageData<UserProfile> Page() => (SocialPageData<UserProfile>)Field(screen, "ContactsPageData");
            Press(screen, "GetContacts");
            Assert.Equal(Enumerable.Range(1, 10).Select(i => "friend" + i), Page().PageData.Select(p => p.ProfileId));
            Assert.True(Page().HasMore);
            Press(screen, "More");
            Press(screen, "More");
            // Two More presses from page 1 reach page 3.
            Assert.Equal(3, Page().PageNumber);
            Assert.Equal(new[] { "friend21", "friend22", "friend23" }, Page().PageData.Select(p => p.ProfileId));
            // The last page has no More button; GetContacts starts again from the first page.
            Assert.False(Page().HasMore);
            Press(screen, "GetContacts");
            Assert.Equal(1, Page().PageNumber);

            Press(screen, "Logout");
            Assert.False(SoomlaProfile.IsLoggedIn(Provider.GOOGLE));
            Assert.Null(Field(screen, "CurrentProfile"));
        }));
    }

    [Fact]
    public void LogNCrashSampleButtonsEachReachTheCollector()
    {
        // The collector URI points at the harness server, which records each report it receives.
        WithSetting("GAME_LOGNCRASH_URI", "http://127.0.0.1:" + Harness.Server.Port, () =>
        {
            var screen = Screen<Toast.LogNCrash.SampleScript>();
            // Switched on only after creation, so the reports are sent while frames run in real
            // time.
            EngineHost.RealTimeFrames = true;
            int before;
            // Remembering the current count skips reports left by earlier tests, and each read of
            // the list takes a lock on it.
            lock (LogNCrashEndpoints.Received) before = LogNCrashEndpoints.Received.Count;
            List<string> Received() { lock (LogNCrashEndpoints.Received) return LogNCrashEndpoints.Received.Skip(before).ToList(); }
            // Next notes how many reports have arrived, presses the button, waits for one more and
            // returns the first new one.
            string Next(string label)
            {
                int count = Received().Count;
                Press(screen, label);
                Harness.Until(() => Received().Count > count, 300);
                return Received()[count];
            }

            Assert.Contains("\"body\":\"LogNCrash Init\"", Next("Init"));
            string info = Next("SendMessage");
            Assert.Contains("\"body\":\"LogNCrash SendMessage\"", info);
            Assert.Contains("\"logLevel\":\"INFO\"", info);
            // No custom field is set yet, so the info report must not carry it.
            Assert.DoesNotContain("\"AddCustomField\":\"Teltedex\"", info);

            // The field added here must appear in the next report, the divide-by-zero crash.
            Press(screen, "AddCustomField");
            string divide = Next("DivideByZeroException");
            Assert.Contains("\"logLevel\":\"FATAL\"", divide);
            Assert.Contains("DivideByZeroException", divide);
            Assert.Contains("Function4", divide);
            Assert.Contains("\"AddCustomField\":\"Teltedex\"", divide);

            // RemoveCustomField removes the field AddCustomField added.
            Press(screen, "RemoveCustomField");
            // Waits for the auto-init report first, so that Next does not take it for the crash
            // report of the following press.
            Harness.Until(() => Received().Any(log => log.Contains("LogNCrash Auto Init")), 300);
            string nullArray = Next("NULLPointException");
            Assert.Contains("NullReferenceException", nullArray);
            Assert.DoesNotContain("\"AddCustomField\":\"Teltedex\"", nullArray);
            // Each report is valid JSON, stack traces and all.
            foreach (string log in Received()) System.Text.Json.JsonDocument.Parse(log);
        });
    }

    [Fact]
    public void TestNPCSpawnsTheLevelsResidentsThatWalkTheirPaths()
    {
        var screen = Screen<TestNPC>();
        GameObject city = EngineHost.Find("TestNPC/panel/AI Path Only(Clone)/City");
        ResidentsFSM[] Residents() => city.GetComponentsInChildren<ResidentsFSM>();
        // Level 1 lists Resident_1 and Resident_2 (CityResident.xml); the level allows two at once.
        Assert.Equal(new[] { "Resident_1", "Resident_2" }, Residents().Select(r => r.name).OrderBy(n => n));

        // Resident_1 walks path 1 of PathType.xml, turning at each node.
        var paths = new System.Xml.XmlDocument();
        paths.Load(System.IO.Path.Combine(Harness.Data, "AI Path Tool/Xml/PathType.xml"));
        // Each node's position attribute has the form "(x, y, z)", so the parentheses are trimmed,
        // the text is split on commas and the three parts are parsed as floats.
        Vector3[] path = paths.SelectNodes("Resident/path[@path_id='1']/node").Cast<System.Xml.XmlNode>()
            .Select(n => n.Attributes["position"].Value.Trim('(', ')').Split(',').Select(float.Parse).ToArray())
            .Select(v => new Vector3(v[0], v[1], v[2])).ToArray();
        Assert.Equal(3, path.Length);
        ResidentsFSM walker = Residents().Single(r => r.name == "Resident_1");
        Assert.Equal(path[0], walker.transform.localPosition);
        float farthest = 0f;
        var clock = Stopwatch.StartNew();
        // Steps one frame at a time, stopping at arrival or after ten seconds of wall-clock time.
        while (!walker.isArrival && clock.Elapsed.TotalSeconds < 10)
        {
            Frames(screen, 1);
            Vector3 at = walker.transform.localPosition;
            // The distance to the nearer of the path's two segments must stay under 15 units.
            float off = Mathf.Min(DistanceToSegment(at, path[0], path[1]), DistanceToSegment(at, path[1], path[2]));
            Assert.True(off < 15f, "off the path at " + at);
            // x + z serves as a measure of progress along the path and must pass 350 for the walk
            // to count.
            farthest = Mathf.Max(farthest, at.x + at.z);
        }
        Assert.True(walker.isArrival);
        Assert.True(farthest > 350f, "did not walk the path: " + farthest);
        Assert.True(Vector3.Distance(walker.transform.localPosition, path[2]) < 15f);
        // An arrived resident leaves, and a new one takes its place (here the same resident again: the level lists no
        // other one that is free).
        Frames(screen, 2);
        // Unity's == reports a destroyed object as null, so this checks that the arrived resident
        // was removed.
        Assert.True(walker == null);
        // The replacement must stand near the start of the path, with x under 15.
        Assert.Contains(Residents(), r => r.name == "Resident_1" && r.transform.localPosition.x < 15f);

        // Another level: its own residents (Resident_3 and Resident_4), up to three at once.
        screen.cityLevel = TestNPC.CITYLEVEL.CITYLEVEL_LEVEL_2;
        Frames(screen, 2);
        Assert.Equal(new[] { "Resident_3", "Resident_4" }, Residents().Select(r => r.name).OrderBy(n => n));
    }

    /// <summary>
    /// Projects p onto the line through a and b, clamps the projection to the segment and measures
    /// to that point; e.g. a=(0,0,0), b=(10,0,0), p=(15,3,0) gives t=150/100=1.5, clamped to 1, so
    /// the distance is √(25+9)≈5.83.
    /// </summary>
    static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / Vector3.Dot(ab, ab));
        return Vector3.Distance(p, a + ab * t);
    }

    [Fact]
    public void CreateCharacterToolSpawnsEachCharacterSetOfTheTables()
    {
        // The tool runs in an editor session of its own: its model and animation lists start empty.
        CharacterModel models = ElhazData.characterModel;
        // The static model and animation data are saved here and put back in finally, so later
        // tests see the tables they had before.
        var animations = Cache.CharacterAnimation.data;
        ElhazData.characterModel = new CharacterModel();
        Cache.CharacterAnimation.data = new List<Model.CharacterAnimationData>();
        try
        {
            var tool = Screen<CreateCharacterTool>();
            Frames(tool, 10);

            var model = LibraryJobTests.Rows("Xml_CharacterModel").ToDictionary(o => o["character_model_index"], o => o["name"]);
            var animation = LibraryJobTests.Rows("Xml_CharacterAnimation").ToDictionary(o => o["character_animation_index"], o => o["name"]);
            var sets = LibraryJobTests.Rows("Xml_CharacterSet");
            // Only direct children of parentObj count, not data sets nested deeper inside them.
            var spawned = tool.parentObj.GetComponentsInChildren<CharacterDataSet>().Where(d => d.transform.parent == tool.parentObj.transform).ToList();
            // Each set must spawn one object named after its model, and the names are compared
            // sorted, so spawn order does not matter.
            Assert.Equal(sets.Select(set => model[set["character_model_index"]]).OrderBy(n => n), spawned.Select(d => d.name).OrderBy(n => n));
            foreach (var set in sets)
            {
                CharacterDataSet character = spawned.Single(d => d.name == model[set["character_model_index"]]);
                Assert.Equal("BOUND_BODY", character.boundBody.name);
                Assert.Equal("DUMMY_GROUND", character.groundDummy.name);
                // Its animations: the set's animation1..15 that are not 0, by name.
                var clips = Enumerable.Range(1, 15).Select(i => set["animation" + i]).Where(a => a != "0").Select(a => animation[a]);
                Animation anim = character.GetComponent<Animation>();
                Assert.All(clips, clip => Assert.NotNull(anim.GetClip(clip)));
                // The count uses distinct names because one clip can fill several slots, while the
                // Animation holds each clip name once.
                Assert.Equal(clips.Distinct().Count(), anim.GetClipCount());
            }
        }
        finally
        {
            ElhazData.characterModel = models;
            Cache.CharacterAnimation.data = animations;
        }
    }
}
