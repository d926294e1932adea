/*
 * Shows one support record (thumbnail, name, time) and opens the city of the user in that record;
 * SetSupportInfo must run first because GotoFriendCity reads the stored record.
 */
using UnityEngine;
using System;
using Packet2;

public class ListItemSupport : MonoBehaviour
{
    public UILabel userName;
    public UILabel supportTime;
    public UITexture thumbnail;
    ActionData supportData;

    public void SetSupportInfo ( Texture image, ActionData supportData, string name )
    {
        this.supportData = supportData;

        if ( null != image )
        {
            thumbnail.mainTexture = image;
        }

        userName.text = name;

        DateTime registerTime = DateTime.Parse( supportData.register_time );
        supportTime.text = registerTime.ToString( "yyyy.MM.dd HH:mm" );
    }

    void GotoFriendCity ()
    {
        // When the record's user is the current user, 0 is written instead of that index before
        // CityScene loads.
        bool isMine = supportData.other_user_index.Equals( ElhazData.userDataRenewal.data.user_index );
        ElhazData.otherUserData.data.user_index = isMine ? 0 : supportData.other_user_index;
        FadeInOut.LoadLevel( "CityScene", 0.8f, 0.0f, Color.black );
    }
}
