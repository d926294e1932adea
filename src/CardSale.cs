/*
 * Acts as a sale drop target: SetSale passes the dropped card's user item index to target through
 * SendMessage, and clicks replay clickEffect.
 */
using UnityEngine;

public class CardSale : MonoBehaviour {
    public GameObject clickEffect = null;
	public GameObject target = null;
    public string functionName = string.Empty;

	public void SetSale(Packet2.ItemData data)
	{
		target.SendMessage(functionName, data.user_item_index, SendMessageOptions.DontRequireReceiver);
	}

    void OnDisable()
    {
        clickEffect.SetActive(false);
    }

    void OnClick()
    {
        // Turning it off first makes the re-enable restart the effect even when it is already
        // showing.
        clickEffect.SetActive(false);
        clickEffect.SetActive(true);
    }
}
