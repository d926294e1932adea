using UnityEngine;
using System;
using System.Collections;
using Cache;

public class Client : MonoBehaviour 
{
    //-----------------------------------------
    public delegate void AsyncFunction();
    public delegate void EVENT(float vale);
    //-----------------------------------------
    public int version = 1;
    public string startupPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    private static Client instance = null;

    public static Client Instance
    {
        get
        {
            if (null == instance)
            {
                instance = FindObjectOfType<Client>();
            }

            return instance;
        }
    }

    //-----------------------------------------


    public Client()
    {
    }

    /// <summary>
    /// 데이터 캐쉬.
    /// </summary>
    /// <returns>코루틴</returns>
    public IEnumerator CacheInitialize(EVENT func)
    {
        EventFunc = func;
        StartCoroutine(SetLog());
        yield return StartCoroutine(DataLoad());

        // 능력 레벨 캐시 
        Cache.AbilityLevel.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 여행 이벤트 캐시
        Cache.TravelEvent.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 지역 팀 캐시
        Cache.AreaTeam.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 건물 캐시
        Cache.Building.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 건물 레벨 정보 캐시 
        Cache.BuildingLevel.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 카드 레벨 캐시 
        Cache.CardLevel.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 장비 레벨 정보 캐시 
        Cache.EquipLevel.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 캐릭터 모델 캐시
        Cache.CharaterModel.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 캐릭터 애니메이션 캐시
        Cache.CharacterAnimation.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 캐릭터 효과 캐시
        Cache.CharacterEffect.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 캐릭터 복장 캐시
        Cache.CharacterSet.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 컬렉션 캐시 
        Cache.Collection.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 아이템 캐시 
        Cache.Item.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 맵 캐시 
        Cache.Map.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 맵 지역 캐시 
        Cache.MapArea.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 맵 지역 상세 캐시 
        Cache.MapAreaDetail.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 보상 캐시 
        Cache.Reward.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 보상 항목 캐시 
        Cache.RewardSet.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 시나리오 캐시 
        Cache.Scenario.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 시나리오 장면 캐시 
        Cache.ScenarioScene.Initialize();
        this.loadXmlCount++;
        yield return null;
         
        // 시나리오 캐릭터 캐시 
        Cache.ScenarioCharacter.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 장면 캐시 
        Cache.Scene.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 훈련 캐시
        Cache.Training.Initialize();
        this.loadXmlCount++;
        yield return null;
        
        // 능력 효과 ID 리스트 캐시
        Cache.AbilityEffectId.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 그룹 캐시
        Cache.Group.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 효과 캐시
        Cache.Effect.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 효과 세트 캐시
        Cache.EffectSet.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 효과 세트 상세 캐시
        Cache.EffectSetDetail.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 대상 캐시
        Cache.Target.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 종족 캐시
        Cache.Race.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 고용주 랭크 그룹 보상 캐시
        Cache.RankGradeReward.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 업적 캐시
        Cache.Achievement.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 지역 몬스터 캐시
        Cache.AreaMonster.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 랭킹 보상 캐시
        Cache.RankingReward.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 날씨 캐시
        Cache.Weather.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 시스템 아이템 캐시
        Cache.SystemItem.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 팀 캐시
        Cache.Team.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 과금 상품 캐시
        Cache.BillingItem.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 출석 보상 캐시
        Cache.AttendReward.Initialize();
        this.loadXmlCount++;
        yield return null;

        // 스페셜 상품 보상 캐시
        Cache.SpecialShopReward.Initialize();
        this.loadXmlCount++;
        yield return null;
        

        // ------------------------------------------------------------------------------

        // 캐릭터 모델 이펙트 데이터 설정.
        ElhazData.characterModel.effect.Clear();

        System.Collections.Generic.List<Model.CharacterEffectData> effectList = Cache.CharacterEffect.data;
        Model.CharacterEffectData effectData = new Model.CharacterEffectData();
        for (int i = 0; i < effectList.Count; i++)
        {
            effectData = effectList[i];
            ElhazData.characterModel.effect.Add(effectData.character_effect_index, Download.Instance.GetData("Character_" + effectData.name));
            if (ElhazData.characterModel.effect[effectData.character_effect_index] == null) ElhazData.characterModel.effect.Remove(effectData.character_effect_index);
        }

        ElhazData.itemIcon.Clear();

        foreach (Model.ItemData itemData in Cache.Item.data)
        {
            if (itemData.item_type_index != 1)
                ElhazData.itemIcon.Add(itemData.item_index, Download.Instance.GetData("Item_" + itemData.item_index));
        }

        UnityEngine.Object res = Download.Instance.GetData("Atlas_ItemWeapon");
        GameObject obj = res as GameObject;

        ElhazData.itemWeapon = obj.GetComponent<UIAtlas>();
        ElhazData.itemArmor = (Download.Instance.GetData("Atlas_ItemArmor") as GameObject).GetComponent<UIAtlas>();

        // ------------------------------------------------------------------------------
    }

    /// <summary>
    /// 로딩된 데이터 로그 설정.
    /// </summary>
    public IEnumerator SetLog()
    {
        while (true)
        {
            int currCount = Download.Instance.loadThisCount + this.loadXmlCount;
            int maxCount = Download.Instance.loadMaxCount + 40;
            float result = (float)currCount / (float)maxCount;

            if (EventFunc != null)
            {
                EventFunc(result);
            }

            yield return null;

            if (currCount >= maxCount || ClientManager.Instance.IsSocketClosed)
            {
                EventFunc = null; 
                yield break;
            }
        }
    }

    /// <summary>
    /// 캐릭터, 프리펩 화면 데이터 로드.
    /// </summary>
    public IEnumerator DataLoad()
    {
        yield return StartCoroutine(Download.Instance.FactorLoadData(new string[] { "Character", "Atlas" }));
    }

    /// <summary>
    /// 버전 정보 반환.
    /// </summary>
    public int GetVersion()
    {
        return this.version;
    }

    /// <summary>
    /// 비동기 실행.
    /// </summary>
    public IAsyncResult AsyncCaller(AsyncFunction asyncFunction, AsyncCallback asyncCallback)
    {
        return asyncFunction.BeginInvoke(asyncCallback, null);
    }

    /// <summary>
    /// 시작 경로 정보 반환.
    /// </summary>
    public string GetStartupPath()
    {
        return this.startupPath;
    }

    /// <summary>
    /// XML 읽기 카운트.
    /// </summary>
    private int loadXmlCount = 0;
    private EVENT EventFunc;
};
