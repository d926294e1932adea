/*
 * Shows one opponent row of the match popup and hands that opponent to the popup's manager when
 * chosen.
 */
using System.Collections;
using System.Collections.Generic;
using Packet2;
using UnityEngine;

public class ListItemPvp : MonoBehaviour
{
	public PopupPvpMatchSelect	manager;
    public UILabel				userName;
    public UILabel				defensePostLevel;
    public UILabel				matchingPoint;
    public UILabel				defensePoint;
    public UITexture			thumbnail;
    public UserData				battlePvpUserData;
    public Hashtable			teamThumbnail	= new Hashtable();
    
    /// <summary>
    /// Fills the row only if battlePvpUserData was assigned before Start runs.
    /// </summary>
    private IEnumerator Start()
    {
        if (battlePvpUserData != null)
        {
            yield return StartCoroutine ( SetListItemPvp ( battlePvpUserData ) );
        }
    }

    /// <summary>
    /// Labels are filled from the battlePvpUserData field, and the thumbnail is read from
    /// cardThumbnail only after the download coroutine has finished.
    /// </summary>
    public IEnumerator SetListItemPvp(UserData userData)
    {
        userName.text 			= battlePvpUserData.name;
        defensePoint.text 		= battlePvpUserData.dp.ToString();
        matchingPoint.text 		= battlePvpUserData.match_score.ToString();

		yield return StartCoroutine ( Download.Instance.LoadData<Texture> ( "Thumbnail_" + battlePvpUserData.thumbnail ) );
		
		Texture thumbnailTexture = ElhazData.cardThumbnail[battlePvpUserData.thumbnail] as Texture;
		if (null != thumbnailTexture)
		{
			thumbnail.mainTexture = thumbnailTexture;
		}
    }

    private void SelectPvpMatch()
    {
        StartCoroutine ( manager.SelectPvpMatch ( battlePvpUserData ) );
    }
}
