/*
 * One day slot in the attendance popup. SetData fills the day number, reward icon and localized
 * reward name and shows the stamp for days already checked; PlayAni turns the stamp and its
 * animator on and hands the animator back so the caller can wait on it.
 */
using UnityEngine;

public class ListItemAttendance : MonoBehaviour
{
	public UILabel		dayCount;
	public UILabel		value;
	public UITexture	rewardIcon;
	
	public GameObject 	alreadyCheck;
	public GameObject	stemp;
	public Animator		stempAnim;
		
	private int day;
	public int	dayIndex	{	get { return day;}	}
	
	private void Awake()
	{
		alreadyCheck.SetActive(false);
		stemp.SetActive(false);
		stempAnim.enabled = false;
	}
	
	public void SetData(int day, int itemIndex, bool isCheck, bool isReview)
	{
		this.day = day;
		
		dayCount.text = day.ToString();
		
		// If the item has no loaded icon, the texture is left as it was.
		if(ElhazData.itemIcon.ContainsKey(itemIndex))
		{
			rewardIcon.mainTexture = ElhazData.itemIcon[itemIndex] as Texture;
		}
		
		// The lookup key is "N" followed by the item index, e.g. index 12 gives "N12".
		this.value.text = LocalizeManager.Instance.GetItemString("N"+itemIndex);
		
		alreadyCheck.SetActive(isCheck);
		stemp.SetActive(isCheck);
	}
	
	public Animator PlayAni()
	{
		stemp.SetActive(true);
		stempAnim.enabled = true;
		
		return stempAnim;
	}
}
