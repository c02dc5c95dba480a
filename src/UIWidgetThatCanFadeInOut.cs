/*
 * Fades a UIWidget's alpha between 0 and 1 over several frames. FadeIn and FadeOut enable this
 * component and run the Fade coroutine at speed 4, so counter passes 1 after about 0.25 seconds of
 * frame time; a null onDone is skipped.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIWidgetThatCanFadeInOut : MonoBehaviour {

    public UIWidget targ;


    public void FadeIn(Action onDone)
    {
        enabled = true;
        StartCoroutine(Fade(0f, 1f, 4f, () =>
        {
            if (onDone != null)
            {
                onDone();
            }
        }, (step) =>
        {
        }));
    }

    public void FadeOut(Action onDone)
    {
        enabled = true;
        StartCoroutine(Fade(1f, 0f, 4f, () =>
        {
            if (onDone != null)
            {
                onDone();
            }
        }, (step) =>
        {
        }));
    }

    /// <summary>
    /// Uses SmoothStep for eased steps and sets alpha exactly to endVal after the loop. At 60 fps,
    /// each frame adds about 0.067, so the fade lasts roughly 15 frames.
    /// </summary>
    public IEnumerator Fade(float startVal, float endVal, float speed, Action onDone, Action<float> onStepDelegate)
    {
        
        float counter = 0f;
        while(counter < 1f)
        {
            targ.alpha = Mathf.SmoothStep(startVal, endVal, counter);
            if (onStepDelegate != null)
            {
                onStepDelegate(counter);
            }
            counter = counter + Time.deltaTime * speed;
            yield return 0;
        }
        targ.alpha = endVal;
        if (onStepDelegate != null)
        {
            onStepDelegate(1f);
        }
        if (onDone != null)
        {
            onDone();
        }
        
    }

}
