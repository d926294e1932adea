/// <summary>
/// Shop item kinds that pick the icon background of PopupConfirmWindow.SetItemType.
/// </summary>
public static class ElhazSerial2
{
	public enum ShopItemSerial
	{
		POWER_UP	= 1, 
		COIN_UP		= 2, 
		KEY			= 3, 
		TRAP		= 4, 
		OBSTACLE	= 5, 
		BLESSING	= 6
	} 
}
