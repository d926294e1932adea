/*
 * Holds one player's user data, a team list of items and a score list as settable properties; the
 * three-argument constructor sets all three at once.
 */
using Packet;
using System.Collections.Generic;
using UnityEngine;

public class AttackPostUserData {

	public AttackPostUserData() {
	}
	
	public AttackPostUserData( UserData userData, List< ItemData > teamList, ScoreList scoreList ) {
		this.userData	= userData;
		this.teamList	= teamList;
		this.scoreList	= scoreList;
	}

	public UserData			userData	{ get; set; }
	public List< ItemData >	teamList	{ get; set; }
	public ScoreList		scoreList	{ get; set; }
}
