/*
 * Keeps a persistent ResolutionManager that other screens find lazily and use to fit UI roots to
 * the screen's aspect ratio against 16:9. SetResolution scales a root evenly and adds the blank
 * prefab to it. SetUnresolution changes only the Y and Z scale of a root, leaving X as it was.
 */
using UnityEngine;

public class ResolutionManager : MonoBehaviour
{
    private static ResolutionManager instance = null;
    public static ResolutionManager Instance
    {
        get
        {
            if (null == instance)
            {
                // Searched for only while the cached reference is null.
                instance = (ResolutionManager)FindObjectOfType(typeof(ResolutionManager));
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SetResolution(GameObject rootObject)
    {
        int width = Screen.width;
        int height = Screen.height;

        Vector3 scale;

        scale = rootObject.transform.localScale;
        // Screen aspect divided by 16:9: 1920x1080 gives 1.0, and 2048x1536 gives 2048 / 2730.67 =
        // 0.75, applied on all three axes.
        scale.x = (float)width / ((float)height * 16 / 9);
        scale.y = scale.x;
        scale.z = scale.x;

        // 화면 비율 조정
        rootObject.transform.localScale = scale;

        // 비율에 따른 빈 공간을 묻지마..칩
        GameObject blank = (GameObject)Resources.Load("Prefab/UI/UI_Blank");
        Function.AddChild(rootObject, blank);
    }

    public void SetUnresolution(GameObject rootObject)
    {
        int width = Screen.width;
        int height = Screen.height;

        Vector3 scale;

        scale = rootObject.transform.localScale;
        scale.x = scale.x;
        // Inverse ratio 16 / (9 * aspect): a 4:3 screen gives 16 / 12 = 1.33 and a 16:9 screen
        // gives 1.0.
        scale.y = (float)16 / (((float)9 * ((float)width / (float)height)));
        scale.z = scale.y;

        rootObject.transform.localScale = scale;
    }
}
