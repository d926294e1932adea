/*
 * Shows the player's six collection piece counts and their sum, each clamped to 0..999, using the
 * user data already held in ElhazData.
 */
using UnityEngine;

public class PopupCollectionComplete : MonoBehaviour
{
    public GameObject talianCoin;
    public GameObject[] pieceObject = new GameObject[6];

    /// <summary>
    /// A piece with a count above zero gets its number and a white texture. An empty piece turns
    /// gray and keeps whatever label text it had.
    /// </summary>
    public void SetCollectionComplete()
    {
        int[] pieces = new int[6];

        pieces[0] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece1, 0, 999);
        pieces[1] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece2, 0, 999);
        pieces[2] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece3, 0, 999);
        pieces[3] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece4, 0, 999);
        pieces[4] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece5, 0, 999);
        pieces[5] = Mathf.Clamp(ElhazData.userDataRenewal.data.piece6, 0, 999);

        int total = 0;
        for (int i = 0; i < pieces.Length; i++)
        {
            int pieceData = pieces[i];
            GameObject piece = this.pieceObject[i];
            if (pieceData > 0)
            {
                piece.GetComponentInChildren<UILabel>().text = pieceData.ToString();
                piece.GetComponentInChildren<UITexture>().color = Color.white;
            }
            else
            {
                piece.GetComponentInChildren<UITexture>().color = Color.gray;
            }
            
            total += pieceData;
        }

        // The sum is clamped again. For example, pieces of 999 and 5 give 1004, which is shown as
        // 999.
        this.talianCoin.GetComponentInChildren<UILabel>().text = Mathf.Clamp(total, 0, 999).ToString();
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }
}
