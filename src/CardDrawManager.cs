/*
 * Runs the card-draw reveal scene: Awake hides every intro, result and special effect and the
 * background, and leaves drawAnimation on. WaitAnimator holds for an animation's length and can
 * stop early on a tap, which it records in the isSkip field. End waits for a tap and then tears
 * the scene down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet2;

public partial class CardDrawManager : MonoBehaviour
{    
    public GameObject drawAnimation;
    public GameObject background;

    public GameObject effectGachaIntro;
    public GameObject effectGachaDrawIntro;
    public GameObject effectGachaDrawResult;

	public GameObject onceCardIntroEffect;
	public GameObject moreCardIntroEffect;
	public GameObject onceEuipIntroEffect;
	public GameObject moreEquipIntroEffect;

    GameObject introEffect;
    GameObject resultEeffect;

    private bool isFirst = true;
    private bool isInit = false;
    
    private bool isSkip = false;

    public GameObject specialGachaIntro;
    public GameObject specialGachaDraw;

	void Awake()
	{
		if (background)
		{
			background.SetActive(false);
		}
		
        onceCardIntroEffect.SetActive(false);
        moreCardIntroEffect.SetActive(false);
        onceEuipIntroEffect.SetActive(false);
        moreEquipIntroEffect.SetActive(false);
        effectGachaIntro.SetActive(false);
        effectGachaDrawIntro.SetActive(false);
        effectGachaDrawResult.SetActive(false);
        drawAnimation.SetActive(true);
        specialGachaIntro.SetActive(false);
        specialGachaDraw.SetActive(false);

        isInit = true;
    }

    IEnumerator End()
    {
		// GetMouseButtonDown is true only in the frame of the press, so this polls once per frame
		// until a new tap arrives.
		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

        PopupSceneManger.Instance.EventReceiveOnly2DActive();
		// Destroy takes effect after the current frame, so the log below still runs.
		Destroy(this.gameObject);

        ClientManager.Instance.Log("End");
        yield break;
    }

	IEnumerator WaitAnimator(float time, bool isSkip)
    {
		// On a first wait, one frame's delta is taken off up front: with time 1.0 and a steady
		// 0.02 delta this leaves 0.98, so the loop yields 48 frames.
		float rateTime = time - ((isFirst) ? Time.deltaTime : 0);
		float closeTime = 0.0f;
        while (closeTime < (rateTime -= Time.deltaTime))
        {
            // The parameter isSkip shadows the field: the parameter allows skipping, and a release
            // then sets the field and ends the wait.
            if (isSkip && Input.GetMouseButtonUp(0))
            {
                this.isSkip = true;
                yield break;
            }
            yield return null;
		}
    }
}
