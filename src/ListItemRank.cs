/*
 * Fills one ranking list row from a RankingData entry: a trophy icon and grade from the battle
 * score, a medal background for ranks 1 to 3, and rank text sized to its digit count. It also sets
 * up a button that opens the listed player's city, disabled on the player's own row.
 */
using System;
using UnityEngine;

public class ListItemRank : MonoBehaviour
{
    public UILabel				userName;
    public UILabel				guildName;
    public UILabel				battlePoint;
    public UILabel				rankGrade;
    public UISprite				rankIconSprite;
    public UISprite				rankBackgroundSprite;
    public UILabel				rank;
    public UITexture			userThumbnail;
    public Packet2.RankingData	rankingData;
    public UIImageButton		gotoCityBtn;
    
    public void SetRankItem(Packet2.RankingData data)
    {
        int iRank = 0;
        if(10000 <= data.battle_score)
        {
            iRank = 9;
        }
        else if(8000 <= data.battle_score)
        {
            iRank = 8;
        }
        else if(6000 <= data.battle_score)
        {
            iRank = 7;
        }
        else if(4800 <= data.battle_score)
        {
            iRank = 6;
        }
        else if(3600 <= data.battle_score)
        {
            iRank = 5;
        }
        else if(2600 <= data.battle_score)
        {
            iRank = 4;
        }
        else if(1800 <= data.battle_score)
        {
            iRank = 3;
        }
        else if(1000 <= data.battle_score)
        {
            iRank = 2;
        }
        else if(500 <= data.battle_score)
        {
            iRank = 1;
        }
        
        rankingData                 = data;
        userName.text               = data.name;
        guildName.text              = LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
        battlePoint.text            = data.battle_score.ToString();
        rankIconSprite.spriteName   = "trophy_" + iRank.ToString();
        // The grade string is looked up by the name of the RankGradeEnum member whose value is
        // iRank.
        rankGrade.text 			    = LocalizeManager.Instance.GetUIString(Enum.GetName(typeof(RankGradeEnum), iRank));
        
        Texture ButtonThumnail = ElhazData.cardThumbnail[data.thumbnail] as Texture;
        if (null != ButtonThumnail)
        {
            userThumbnail.mainTexture = ButtonThumnail;
        }

        // Only ranks 1 to 3 change the background; other rows keep the prefab's sprite.
        if (1 == data.rank)
        {
            rankBackgroundSprite.spriteName = "rank_gold";
        }

        if (2 == data.rank)
        {
            rankBackgroundSprite.spriteName = "rank_silver";
        }

        if (3 == data.rank)
        {
            rankBackgroundSprite.spriteName = "rank_bronze";
        }
        
        const int	LENGTH_TWO_DIGIT	= 9;
        const int	LENGTH_THREE_DIGIT	= 99;

        // Rank labels shrink as they gain digits: 1 to 9 keep their scale, 10 to 99 use 75, and
        // 100 and above use 58; for example, rank 150 gets scale 58.
        if (data.rank <= LENGTH_TWO_DIGIT)
        {
            rank.text = data.rank.ToString();
        }
        else if(data.rank <= LENGTH_THREE_DIGIT)
        {
            rank.gameObject.transform.localScale = new Vector3(75F, 75F, 1F);
            rank.text = data.rank.ToString();
        }
        else
        {
            rank.gameObject.transform.localScale = new Vector3(58F, 58F, 1F);
            rank.text = data.rank.ToString();
        }
        
        if(data.user_index.Equals(ElhazData.userDataRenewal.data.user_index))
        {
            gotoCityBtn.isEnabled = false;
            Function.FindChild(gotoCityBtn.gameObject, "Label").GetComponent<UILabel>().color = Color.gray;
        }
    }

    /// <summary>
    /// For another player, stores their user_index in otherUserData and loads the city scene with
    /// input blocked; for the own row it only closes the popup scene. enterBuildingEnum is reset to
    /// NONE in both cases.
    /// </summary>
    private void GotoCity()
    {
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        if ( rankingData.user_index != ElhazData.userDataRenewal.data.user_index )
        {
            PopupSceneManger.Instance.EventReceive(false);
            ElhazData.otherUserData.data.user_index = rankingData.user_index;
            FadeInOut.LoadLevel("CityScene", 0.8f, 0F, Color.black);
        }
        else
        {
            PopupSceneManger.Instance.CloseScene();
        }
    }
}
