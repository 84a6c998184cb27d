/*
 * Fades a set of renderer materials between colours over LerpTime seconds, using one coroutine per
 * fade. Awake gathers the materials and can set an initial solid colour. The public Fade methods
 * each start FadeRoutine with a start colour, an end colour and one of the events. That event
 * fires once the lerp reaches 1.
 */
using UnityEngine;
using System.Collections;

public class FadeQuad : MonoBehaviour {

    public Transform[] FadeTransforms;
    Material[] fadeMaterials;

    public float LerpTime;

    Color black;
    Color clearBlack;
    public bool StartBlack = false;

    Color clearWhite;
    public bool StartWhite = false;

    private bool fadeing;

    // Use this for initialization
    void Awake () {
	    fadeMaterials = new Material[FadeTransforms.Length];
        for(int i = 0; i < FadeTransforms.Length; i++) {
            Transform fadeTrans = FadeTransforms[i];

            fadeMaterials[i] = new Material(fadeTrans.renderer.material.shader);
            // renderer.material hands back this renderer's own material instance, so colour
            // changes affect only these transforms.
            fadeMaterials[i] = fadeTrans.renderer.material;

        }

        clearBlack = Color.black;
        clearBlack.a = 0;

        clearWhite = Color.white;
        clearWhite.a = 0;

        black = Color.black;

        // StartBlack takes priority when both flags are set.
        if(StartBlack) {
            SetColor(black);
        } else if(StartWhite) {
            SetColor(Color.white);
        }
	}

    void SetColor(Color color) {
        foreach(Material mat in fadeMaterials) {
            mat.color = color;
        }   
    }

    public void FadeToBlack() {
        StartCoroutine(FadeRoutine(clearBlack, black, FadedToBlack));
    }

    public void FadeToClear() {
        StartCoroutine(FadeRoutine(black, clearBlack, FadedToClear));
    }

    public void FadeToClearFromWhite() {
        StartCoroutine(FadeRoutine(Color.white, clearWhite, FadedToClear));
    }

    public void FadeToWhite() {
        StartCoroutine(FadeRoutine(clearWhite, Color.white, FadedToWhite));
    }

    IEnumerator FadeRoutine(Color startColor, Color endColor, FadeQuadDelegate endDelegate ) {
        fadeing = true;
        float currentLerpValue = 0;
        while(currentLerpValue < 1.0) {
            // Each frame adds deltaTime/LerpTime. With LerpTime 2 at 60 fps, that is about 0.0083
            // per frame, or roughly 120 frames. Color.Lerp clamps t, so any overshoot past 1 still
            // lands exactly on endColor.
            currentLerpValue += (1.0f/LerpTime)* Time.deltaTime;
            foreach(Material mat in fadeMaterials) { 
                mat.color = Color.Lerp(startColor, endColor, currentLerpValue);
            }
            yield return null;
        }
        fadeing = false;
        // An event with no subscribers is null, so it is checked before being invoked.
        if(endDelegate != null)
            endDelegate();
    }

	public delegate void FadeQuadDelegate();

    public event FadeQuadDelegate FadedToBlack;

    public event FadeQuadDelegate FadedToClear;

    public event FadeQuadDelegate FadedToWhite;

	internal bool isFadeing ()
	{
		return fadeing;
	}
}
