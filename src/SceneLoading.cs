using UnityEngine;
using System.Collections;

public class SceneLoading : MonoBehaviour
{
    // 보여줄 텍스쳐 이미지.
    public UITexture loadingImage;
    public UILabel tip;

    float delayTime;

    void Awake()
    {
        if (null != tip)
        {
            delayTime = 30f;
            preIndex = Random.Range(1, LocalizeManager.Instance.loadingStringCount + 1);
            tip.text = LocalizeManager.Instance.GetLoadingString("LONDING_TEXT" + preIndex);
        }
    }

    void Start()
    {
        // 게임 스타트시 랜덤으로 이미지 가져오기
        int count = ClientManager.Instance.loadingImages.Length;
        int index = Random.Range(0, count);
        Texture loadImage = ClientManager.Instance.loadingImages[index];

        loadingImage.mainTexture = loadImage;
    }

    int preIndex;

    void Update()
    {
        if (null != tip)
        {
            if (0f >= delayTime)
            {
                delayTime = 30f;
                int randomIndex = 0;
                do
                {
                    randomIndex = Random.Range(1, LocalizeManager.Instance.loadingStringCount + 1);
                }
                while (preIndex.Equals(randomIndex));

                tip.text = LocalizeManager.Instance.GetLoadingString("LONDING_TEXT" + randomIndex);
                preIndex = randomIndex;
            }
            else
            {
                delayTime -= Time.deltaTime;
            }
        }
    }

    /**
     * 로딩화면의 알파값을 줄이며 삭제.
     */

    public void RemoveLoading()
    {
        StartCoroutine(RemoveLoadingProcess());
    }

    IEnumerator RemoveLoadingProcess()
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();

        while (panel.alpha > 0.1f)
        {
            yield return null;
            panel.alpha -= (4 * Time.deltaTime);
        }

        // 불필요해진 로딩화면 삭제.
        Destroy(gameObject);

        // 리소스 안쓰는 애들 전부 정리.
        Resources.UnloadUnusedAssets();
    }
}
