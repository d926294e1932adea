/*
 * Keeps a single persistent instance that initializes Soomla Profile once; any later copy destroys
 * itself in Awake.
 */
using UnityEngine;

public class SoomlaInit : MonoBehaviour
{
    public static SoomlaInit Instance = null;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            gameObject.name = "SoomlaInit";
            DontDestroyOnLoad(gameObject);
            Soomla.Profile.SoomlaProfile.Initialize();
        }
        else
        {
            // A duplicate that loads with a later scene is removed, so Initialize runs only once.
            Destroy(gameObject);
        }
    }
}
