/*
 * Item result popup whose scroll panel is frozen at start; closing destroys it and, when set, its
 * parent too.
 */
using UnityEngine;

public class PopupItemResult : MonoBehaviour {

	public UILabel labelTitle;
	public UILabel labelExplanation;
	
	public UIDraggablePanel draggablePanel;
	
	public GameObject parent { get; set; }
	void Start()
	{
		ClientManager.Instance.SetFreezeUIDraggablePanel(draggablePanel);
	}
	
	void Close()
	{
		if (null != parent) {
			Destroy(parent);
		}
		
		Destroy(this.gameObject);
	}
}
