using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The adventure's local battle (AdventureManager's battle coroutines, CharacterDataSet) and its rules.
public class BattleTests
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static GameObject Find(string path) { return EngineHost.Find(path); }

    static bool Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }

    // A private member of the adventure manager: the overload taking these arguments.
    static object Call(AdventureManager m, string name, params object[] args)
    {
        MethodInfo method = typeof(AdventureManager).GetMethods(Any).Single(x => x.Name == name
            && x.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
        return method.Invoke(m, args);
    }

    static Hashtable Characters(AdventureManager m)
    {
        return (Hashtable)typeof(AdventureManager).GetField("characterDataSet", Any).GetValue(m);
    }

    // ---------------------------------------------------------------- rules (tables of data/Patch, no scene)

    public BattleTests()
    {
        Tables();
    }

    static void Tables()
    {
        T[] Rows<T>(string table) where T : class
        {
            return Function.XmlDeserialize<T>(File.ReadAllText(Path.Combine(Harness.Data, "Patch", table + ".xml")), "Elhaz/data").ToArray();
        }
        Cache.Item.data = Rows<Model.ItemData>("Xml_Item").ToList();
        Cache.EffectSet.data = Rows<Model.EffectSetData>("Xml_EffectSet").ToList();
        Cache.EffectSetDetail.data = Rows<Model.EffectSetDetailData>("Xml_EffectSetDetail").ToList();
        Cache.Target.data = Rows<Model.TargetData>("Xml_Target").ToList();
        Cache.AbilityLevel.data = Rows<Model.AbilityLevelData>("Xml_AbilityLevel").ToList();
    }

    // An adventure manager of its own (no frames run: no scene starts; the client's log on), with the characters given.
    static AdventureManager Battle(params CharacterDataSet[] characters)
    {
        EngineHost.Reset();
        new GameObject("Client").AddComponent<ClientManager>().isLog = true;
        AdventureManager m = new GameObject("Battle").AddComponent<AdventureManager>();
        foreach (CharacterDataSet dataSet in characters)
        {
            dataSet.targetIndex = EnumFunction.GetForcesPositionToTargetIndex(dataSet.data);
            Characters(m).Add(dataSet.targetIndex, dataSet);
        }
        return m;
    }

    // A knight card of a side and place with the attack and defence given (no critical, block or counter chance of
    // its own unless the test gives one).
    static CharacterDataSet Unit(int forces, int position, int damage, int defense)
    {
        var card = new CardData(new Packet2.ItemData { item_index = 10001, level = 1, quantity = 1, position = position });
        var data = new Packet2.CharacterData(card, 0, forces);
        data.total_status.damage = damage;
        data.total_status.defense = defense;
        data.total_status.dexterity = 0;
        data.SetEndStatus();
        return new CharacterDataSet(data);
    }

    static int Damage(AdventureManager m, CharacterDataSet attacker, CharacterDataSet target, bool critical, out bool block)
    {
        object set = Call(m, "GetDamage", attacker.targetIndex, target.targetIndex, critical, 1f);
        block = (bool)set.GetType().GetProperty("isBlock").GetValue(set);
        return Convert.ToInt32(set.GetType().GetProperty("damage").GetValue(set));
    }

    [Fact]
    public void DamageFollowsAttackDefenceCriticalAndBlock()
    {
        CharacterDataSet attacker = Unit(1, 1, 100, 0), open = Unit(2, 1, 10, 0), armoured = Unit(2, 2, 10, 100), wall = Unit(2, 3, 10, 500);
        open.data.end_status.blockRate = armoured.data.end_status.blockRate = -100;
        AdventureManager m = Battle(attacker, open, armoured, wall);

        Assert.Equal(100, Damage(m, attacker, open, false, out bool block));
        Assert.False(block);
        Assert.Equal(150, Damage(m, attacker, open, true, out block));
        // 100 x 100 / (100 + 100) defence, then x1.5 when critical.
        Assert.Equal(50, Damage(m, attacker, armoured, false, out block));
        Assert.Equal(75, Damage(m, attacker, armoured, true, out block));
        // Defence 500 blocks every hit (500 / 5 = 100 %): no damage; the over-time form has no block roll.
        Assert.Equal(0, Damage(m, attacker, wall, true, out block));
        Assert.True(block);
        object overTime = Call(m, "GetDamage", attacker.targetIndex, wall.targetIndex, false);
        Assert.Equal(17f, overTime.GetType().GetProperty("damage").GetValue(overTime));
        // A damage taken modifier of the target (+30 %) and the least damage of a hit (1).
        open.data.end_status.damageMagnification = 30;
        Assert.Equal(130, Damage(m, attacker, open, false, out block));
        attacker.data.end_status.damage = 0;
        Assert.Equal(1, Damage(m, attacker, open, false, out block));
    }

    [Fact]
    public void HealIsANegativeDamageOfTheCastersAttack()
    {
        CharacterDataSet healer = Unit(1, 1, 80, 0), hurt = Unit(1, 2, 10, 0);
        AdventureManager m = Battle(healer, hurt);
        float Heal(bool critical, float rate)
        {
            object set = Call(m, "GetHeal", healer.targetIndex, hurt.targetIndex, critical, rate);
            return (float)set.GetType().GetProperty("damage").GetValue(set);
        }

        Assert.Equal(-64f, Heal(false, 0.8f));
        Assert.Equal(-96f, Heal(true, 0.8f));
        hurt.data.end_status.healMagnification = 50;
        Assert.Equal(-96f, Heal(false, 0.8f));
        Assert.Equal(-1f, Heal(false, 0f));
    }

    [Fact]
    public void AddDamageTargetsFollowTheTargetRows()
    {
        CharacterDataSet caster = Unit(1, 1, 10, 0), ally = Unit(1, 2, 10, 0), front = Unit(2, 1, 10, 0), back = Unit(2, 3, 10, 0), fallen = Unit(2, 5, 10, 0);
        fallen.isDead = true;
        AdventureManager m = Battle(caster, ally, front, back, fallen);
        bool Is(int targetRow, CharacterDataSet target) { return (bool)Call(m, "IsAddDamageTarget", targetRow, caster.targetIndex, target.targetIndex); }

        // ENEMY_FRONT (count 1): only the front-most living enemy.
        Assert.True(Is(1, front));
        Assert.False(Is(1, back));
        Assert.False(Is(1, ally));
        // ENEMY_RANDOM: any living enemy may be the one; ENEMY_ALL: every living enemy.
        Assert.True(Is(2, back));
        Assert.True(Is(4, front) && Is(4, back));
        Assert.False(Is(4, fallen));
        // ALLY_LOWEST_HEALTH: the ally with the lowest health ratio (the caster itself is an ally).
        ally.data.current_health = 1;
        Assert.True(Is(3, ally));
        Assert.False(Is(3, caster));
    }

    [Fact]
    public void EffectSetTurnsRunOutAndTheirStatusGoesWithThem()
    {
        CharacterDataSet unit = Unit(1, 1, 100, 0);
        Battle(unit);

        // Effect set 7: damage +5 % for two turns; the synergy 2001 (+10 %) stays for the battle.
        unit.AddEffectSet(7, 2);
        unit.AddEffectSet(2001, CharacterDataSet.ALWAYS_TURN);
        unit.ApplyEffectSet();
        Assert.Equal(115, unit.data.end_status.damage);

        unit.EffectTurnDecrease();
        unit.RemoveEffectSet();
        Assert.Equal(115, unit.data.end_status.damage);
        Assert.Single(unit.buffEffect);

        unit.EffectTurnDecrease();
        unit.RemoveEffectSet();
        Assert.Empty(unit.buffEffect);
        Assert.Equal(CharacterDataSet.ALWAYS_TURN, Assert.Single(unit.synergyEffect).remainingTurn);
        Assert.Equal(110, unit.data.end_status.damage);

        // Added again while running: the longer turn count holds, no second copy.
        unit.AddEffectSet(7, 3);
        unit.AddEffectSet(7, 1);
        Assert.Equal(3, Assert.Single(unit.buffEffect).remainingTurn);
        // The battle's end clears every effect set and its status.
        unit.SetBattleEnd();
        Assert.Empty(unit.synergyEffect);
        Assert.Equal(100, unit.data.end_status.damage);
    }

    [Fact]
    public void EndCheckDecidesOnlyWhenASideIsDownOrTheTurnsAreOver()
    {
        CharacterDataSet ally = Unit(1, 1, 10, 0), enemy = Unit(2, 1, 10, 0);
        AdventureManager m = Battle(ally, enemy);
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            // Both sides standing: the battle goes on.
            m.isPlayBattle = true;
            ((IEnumerator)Call(m, "BattleEndCheck", false)).MoveNext();
            Assert.True(m.isPlayBattle);

            // The turn limit with both sides standing: a draw.
            m.StartCoroutine((IEnumerator)Call(m, "BattleEndCheck", true));
            Assert.False(m.isPlayBattle);
            Assert.Contains("Battle End : Draw", log.ToString());

            // The enemy down: a victory, at once (no turn limit needed); an ended battle is not decided again.
            m.isPlayBattle = true;
            enemy.data.current_health = 0;
            m.StartCoroutine((IEnumerator)Call(m, "BattleEndCheck", false));
            Assert.False(m.isPlayBattle);
            Assert.Contains("Battle End : Victory", log.ToString());
            int ends = log.ToString().Split("Battle End").Length;
            m.StartCoroutine((IEnumerator)Call(m, "BattleEndCheck", true));
            Assert.Equal(ends, log.ToString().Split("Battle End").Length);

            // The player's side down: a defeat.
            m.isPlayBattle = true;
            enemy.data.current_health = 10;
            ally.isDead = true;
            m.StartCoroutine((IEnumerator)Call(m, "BattleEndCheck", false));
            Assert.Contains("Battle End : Defeat", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    // ---------------------------------------------------------------- a whole battle in the adventure scene

    // A new player (patch, guest, name): the tables, the models and the server session a battle scene needs.
    static void NewPlayer()
    {
        Harness.NewPlayer("Fighter" + Guid.NewGuid().ToString("N").Substring(0, 6));
        Harness.Until(() => Application.loadedLevelName == "CityScene", 3000);
    }

    // The adventure scene outside a journey (its Start stops after the shared effects), then the player's team 1 and
    // the monster team built by the scene's own CreateCharacterSet, the monsters' attack and health as given.
    static AdventureManager Arena(int monsterTeam, int monsterDamage, int monsterHealth)
    {
        EngineHost.RealTimeFrames = false;
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        ElhazData.adventureProcess = new Packet2.TravelResult { team_index = monsterTeam };
        ElhazData.adventureVictory = new Packet2.TravelResult();
        AdventureManager before = AdventureManager.Instance;
        Application.LoadLevel("AdventureScene");
        Harness.Until(() => Application.loadedLevelName == "AdventureScene" && AdventureManager.Instance != null
            && AdventureManager.Instance != before && AdventureManager.Instance.camera2d.enabled, 100000);
        AdventureManager m = AdventureManager.Instance;

        var team = ElhazData.userDataRenewal.team1.Select(deck => ElhazData.inventory.GetCardData(deck.user_item_index))
            .Select(card => (card, forces: 1))
            .Concat(Cache.SystemItem.GetList(monsterTeam).Select(row => (card: new CardData(row, true) { variableData = { position = row.position } }, forces: 2)))
            .ToList();
        bool built = false;
        IEnumerator Build()
        {
            foreach (var (card, forces) in team)
            {
                var dataSet = new CharacterDataSet(new Packet2.CharacterData(card, 0, forces));
                yield return m.StartCoroutine((IEnumerator)Call(m, "CreateCharacterSet", dataSet, card.baseData.character_set_index, dataSet.targetIndex));
                if (forces == 2)
                {
                    dataSet.data.total_status.damage = monsterDamage;
                    dataSet.data.total_status.health = monsterHealth;
                    dataSet.data.SetEndStatus();
                    dataSet.data.current_health = dataSet.data.max_health;
                }
                Characters(m).Add(dataSet.targetIndex, dataSet);
            }
            built = true;
        }
        m.StartCoroutine(Build());
        Harness.Until(() => built, 100000);
        return m;
    }

    // Runs the scene's battle (a boss battle: a win ends in the result popup) to its end.
    static void Fight(AdventureManager m)
    {
        m.StartCoroutine("MainBattleFunction", true);
        Harness.Until(() => m.battleTurnCount > 0, 100000);
        Harness.Until(() => false == m.isPlayBattle, 400000);
    }

    [Fact]
    public void WholeBattleOfTwoSmallTeamsIsWonLostOrDrawn()
    {
        NewPlayer();
        UnityEngine.Random.seed = 4;

        // The knight against two weak goblins: a victory, the result popup with the stars of a team without losses.
        AdventureManager m = Arena(1, 1, 30);
        Fight(m);
        Harness.Until(() => Find("Manager/uiPopup/UIPopupBattleResult(Clone)") != null, 100000);
        Assert.True(Find("Manager/uiPopup/UIPopupBattleResult(Clone)/win").activeSelf);
        Assert.All(Characters(m).Values.Cast<CharacterDataSet>().Where(c => c.data.forces == 2), c => Assert.True(c.isDead));
        Assert.True(m.battleTurnCount < 50);

        // Against goblins that hit for 1000: a defeat, the monsters' defeat talk.
        m = Arena(1, 1000, 120);
        Fight(m);
        PopupMonsterTalk talk = Find("Manager/uiPopup/UIPopupMonsterTalk").GetComponent<PopupMonsterTalk>();
        Harness.Until(() => talk.gameObject.activeSelf && false == talk.isVictory, 100000);
        CharacterDataSet knight = Characters(m).Values.Cast<CharacterDataSet>().Single(c => c.data.forces == 1);
        Assert.True(knight.isDead);
        Assert.Equal(0, knight.data.current_health);

        // Neither side can fell the other: the fiftieth turn ends it in a draw, shown as the defeat talk.
        m = Arena(1, 0, 100000);
        knight = Characters(m).Values.Cast<CharacterDataSet>().Single(c => c.data.forces == 1);
        knight.data.total_status.damage = 0;
        knight.data.total_status.health = 100000;
        knight.data.SetEndStatus();
        Fight(m);
        Assert.Equal(50, m.battleTurnCount);
        Assert.False(knight.isDead);
        talk = Find("Manager/uiPopup/UIPopupMonsterTalk").GetComponent<PopupMonsterTalk>();
        Harness.Until(() => talk.gameObject.activeSelf && false == talk.isVictory, 100000);
    }
}
