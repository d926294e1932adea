/*
 * Switches a scenario character's visible face among three objects keyed 1 to 3. ChangeFace shows
 * the first requested face at once, and after that it cross-fades from the current face to the new
 * one as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ObjectScenarioCharacter : MonoBehaviour 
{	
	public GameObject characterBase;
	public GameObject face1;
	public GameObject face2;
	public GameObject face3;

	int currentFaceIndex = 0;

	Hashtable faceList = new Hashtable();

	void Awake()
	{
		faceList.Add(1, face1);
		faceList.Add(2, face2);
		faceList.Add(3, face3);
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public IEnumerator ChangeFace(int faceIndex)
	{
		if (currentFaceIndex == 0)
		{
			GameObject currentFace = (GameObject)faceList[faceIndex];			
			
			currentFaceIndex = faceIndex;
			
			currentFace.SetActive(true);
		}
		else
		{
			GameObject beforeFace = (GameObject)faceList[currentFaceIndex];
			GameObject currentFace = (GameObject)faceList[faceIndex];

			// Asking for the face that is already shown ends the coroutine without any change.
			if (beforeFace == currentFace)
				yield break;

			currentFaceIndex = faceIndex;

			Color beforeColor = beforeFace.GetComponent<UITexture>().color;
			Color currentColor = currentFace.GetComponent<UITexture>().color;

			beforeColor.a = 1.0f;
			currentColor.a = 0.0f;

			beforeFace.GetComponent<UITexture>().material.color = beforeColor;
			currentFace.GetComponent<UITexture>().material.color = currentColor;

			currentFace.SetActive(true);

			int count = 1;
			// Twenty frames of 0.05 steps take the old face from alpha 1 to 0 and the new one from
			// 0 to 1, after which the old object is hidden.
			while(count <= 20)
			{
				beforeColor.a -= 0.05f;
				currentColor.a += 0.05f;

				beforeFace.GetComponent<UITexture>().color = beforeColor;
				currentFace.GetComponent<UITexture>().color = currentColor;
				yield return null;
				count++;
			}

			beforeFace.SetActive(false);
		}

	}
}
