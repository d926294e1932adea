/// <summary>
/// Friend request responses and invites, numbered 1 to 3, with no zero member.
/// </summary>
public enum FriendEnum 
{ 
	ACCEPT			= 1, 
	INVITE_REQUEST	= 2, 
	DENY			= 3, 
} 
