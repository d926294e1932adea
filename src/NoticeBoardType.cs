/// <summary>
/// Notice-board action kinds; NONE is zero, the default, and means no action.
/// </summary>
public enum NoticeBoardType 
{ 
	NONE		= 0, 
	SAY_MODIFY	= 1, 
	BOARD_ADD	= 2, 
} 
