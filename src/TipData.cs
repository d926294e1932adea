/// <summary>
/// Tip data.
/// 팁 정보.
/// </summary>
public class TipData {
	public int tip_index				= 0;
	public string tip_illust_name		= string.Empty;
}
