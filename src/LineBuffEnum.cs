using UnityEngine;

enum LineBuffEnum
{
	ALLY_LINE1 = 1,
	ALLY_LINE2 = 2, 
	ALLY_LINE3 = 3, 
	ALLY_LINE4 = 4, 
	
	ENEMY_LINE1 = 5, 
	ENEMY_LINE2 = 6, 
	ENEMY_LINE3 = 7, 
	ENEMY_LINE4 = 8
}
