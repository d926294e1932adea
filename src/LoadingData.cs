/// <summary>
/// Loading data.
/// 로딩 정보.
/// </summary>
public class LoadingData {
	public string image_area_name		= string.Empty;
	public string image_name			= string.Empty;
}
