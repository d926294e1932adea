/*
 * Fills in a money-received confirmation with a currency icon and formatted amount, then shows it;
 * Close hides it again.
 */
using UnityEngine;

public class PostReceiveMoneyConfirmWindow : MonoBehaviour
{
    public UITexture icon;
    public UILabel money;

    public PostReceiveMoneyConfirmWindow()
    {
    }

    public void Init(int type, int value)
    {
        // An unknown type keeps the previous icon, and a non-Texture entry clears it through the
        // as cast.
        if (null != icon && ElhazData.itemIcon.ContainsKey(type))
        {
            icon.mainTexture = ElhazData.itemIcon[type] as Texture;
        }

        if (null != money)
        {
            money.text = Function.MonetaryUnit(value);
        }

        gameObject.SetActive(true);
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
