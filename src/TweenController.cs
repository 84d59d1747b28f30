using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each call starts an untracked coroutine on this component. Two tweens on one target both write
/// every frame. Disabling this object stops them all, and Instance is the last one awoken.
/// </summary>
public class TweenController : MonoBehaviour
{

    // The instance of the TweenController
    public static TweenController Instance;

	void Awake ()
    {
        Instance = this;
    }

    // Will tween a label to target value in tweenTime seconds
    public void TweenLabelToValue(UILabel label, int baseVal, int finalVal, float tweenTime, string suffixVal = "")
    {
        StartCoroutine(LerpLabelToValue(label, baseVal, finalVal, tweenTime, suffixVal));
    }

    private IEnumerator LerpLabelToValue(UILabel label, int baseVal, int finalVal, float tweenTime, string suffixVal)
    {
        if (label != null)
        {
            float tweenStartTime = Time.time;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                // Inside the loop T stays below 1, and the line after the loop snaps to the
                // target. A zero or negative tweenTime skips the loop entirely, so there is no
                // division by zero. Time.time is scaled, so timeScale 0 freezes the tween.
                float T = (Time.time - tweenStartTime) / tweenTime;
                // The cast truncates. For example, Lerp(0, 10, 0.55) = 5.5 is shown as 5.
                label.text = ((int)(Mathf.Lerp(baseVal, finalVal, T))).ToString() + (suffixVal);
                yield return null;
            }
            label.text = finalVal.ToString() + (suffixVal);
        }
    }
    // Will tween a slider to target value in tweenTime seconds
    public void TweenSliderToValue(UISlider slider, float val, float tweenTime)
    {
        StartCoroutine(LerpSliderToValue(slider, val, tweenTime));
    }
    private IEnumerator LerpSliderToValue(UISlider slider, float val, float tweenTime)
    {
        if (slider != null)
        {
            float tweenStartTime = Time.time;
            // The start value is the slider's value when the coroutine begins, not when the tween
            // was requested.
            float baseVal = slider.sliderValue;
            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                slider.sliderValue = Mathf.Lerp(baseVal, val, T);
                yield return null;
            }
            slider.sliderValue = val;
        }
    }

    // Rotates a given transform back and forth a given amount of rads/sec by a given amount of degrees for T secs
    public void ShakeTransformRot(Transform trans, Vector3 rotVects, float rotSpeed, float T)
    {
        StartCoroutine(LerpTransformRot(trans, rotVects, rotSpeed, T));
    }
    /// <summary>
    /// Each half swing lasts 1/rotSpeed seconds, so rotSpeed 4 gives 0.25 s. The first swing goes
    /// toward +rotVects. Every swing starts its own LerpTransToRot, and the last swing can run past
    /// lerpTime by up to one swing.
    /// </summary>
    public IEnumerator LerpTransformRot(Transform trans, Vector3 rotVects, float rotSpeed, float lerpTime)
    {
        float shakeStartTime = Time.time;
        var baseRotation = trans.rotation;

        int dir = 1;

        Quaternion leftRot = baseRotation * Quaternion.Euler(rotVects);
        Quaternion rightRot = baseRotation * Quaternion.Euler(-rotVects);

        Quaternion targetQuat = Quaternion.identity;

        float tweenTime = 0.0f;
        float distance = 0.0f;

        while (shakeStartTime + lerpTime > Time.time)
        {
            targetQuat = (dir == 1) ? leftRot : rightRot;
            tweenTime = 0.0f;
            distance = Vector3.Distance(trans.rotation.eulerAngles, targetQuat.eulerAngles);

            // Calculate the time to get where we want in units of rotation/sec
            tweenTime = 1.0f / rotSpeed;
            TweenTransToRot(trans, targetQuat, tweenTime);
            dir *= -1;
            yield return new WaitForSeconds(tweenTime);
        }

        // Lock the transform back to base rotation
        Debug.Log("Reset rotation to " + baseRotation.eulerAngles);
        // Snaps back to the rotation captured at the start, whatever the swings reached.
        trans.rotation = baseRotation;
    }

    // Shifts the position of a given transform back and forth a given amount of pos/sec by a given amount of units for T secs
    public void ShakeTransformPos(Transform trans, Vector3 posVects, float shakeSpeed, float T)
    {
        StartCoroutine(LerpTransformPos(trans, posVects, shakeSpeed, T));
    }
    public IEnumerator LerpTransformPos(Transform trans, Vector3 posVects, float shakeSpeed, float lerpTime)
    {
        yield break;
    }

    // Scales a gieven transform back and forth a given amount of scale/sec by a given amount of units for T secs
    public void ShakeTransformScale(Transform trans, Vector3 scaleVects, float scaleSpeed, float T)
    {
        StartCoroutine(LerpTransformScale(trans, scaleVects, scaleSpeed, T));
    }
    public IEnumerator LerpTransformScale(Transform trans, Vector3 scaleVects, float scaleSpee, float lerpTime)
    {
        yield break;
    }

    // Will tween a UITexture from its current texture to a target texture in tweenTime seconds
    public void TweenToNewImage(UITexture tex, Texture2D tweenTarget, float tweenTime)
    {
        StartCoroutine(LerpToNewImage(tex, tweenTarget, tweenTime));
    }

    private IEnumerator LerpToNewImage(UITexture tex, Texture2D tweenTarget, float tweenTime)
    {
        if (tex != null && tweenTarget != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            // The cast throws if mainTexture is not a Texture2D.
            Texture2D startTex = (Texture2D)tex.mainTexture;
            Texture2D endTex = tweenTarget;

            // With the same texture on both ends nothing is blended. The loop only waits tweenTime
            // before the final assignment.
            bool shouldTween = (startTex != endTex);
            Texture2D lerpedTex = null;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                if (shouldTween)
                {
                    float T = (Time.time - tweenStartTime) / tweenTime;
                    // The previous frame's blend is released once the new one shows
                    Destroy(lerpedTex);
                    lerpedTex = LerpTexture(startTex, endTex, T);
                    tex.mainTexture = lerpedTex;
                    tex.Update();
                }

                yield return null;
            }

            // Finish the tween by setting the texture to the target, and release the last blend
            tex.mainTexture = endTex;
            Destroy(lerpedTex);
        }
    }

    // Runs a pixel wise lerp between two given textures
    public Texture2D LerpTexture(Texture2D startTex, Texture2D endTex, float T)
    {
        // GetPixels needs both textures to be readable. A new texture is built every frame.
        Color[] startPixels = startTex.GetPixels();
        Color[] endPixels = endTex.GetPixels();
        Color[] lerpedPixels = new Color[startPixels.Length];

        // When the sizes differ the result is an unchanged copy of the start texture, so the tween
        // shows the start and then snaps.
        if (endPixels.Length == startPixels.Length &&
            startTex.width == endTex.width &&
            startTex.height == endTex.height)
        {
            for (int i = 0; i < startPixels.Length; i++)
            {
                if (i < endPixels.Length && i < startPixels.Length)
                {
                    Color lerpedColor = Color.Lerp(startPixels[i], endPixels[i], T);
                    lerpedPixels[i] = new Color(lerpedColor.r, lerpedColor.g, lerpedColor.b, lerpedColor.a);
                }
            }
		}
		else
		{
            lerpedPixels = startPixels;	
		}

        // The blend keeps the start texture's size and format and has no mipmaps.
        Texture2D lerpedTexture = new Texture2D(startTex.width, startTex.height, startTex.format, false);
        lerpedTexture.SetPixels(lerpedPixels);
        lerpedTexture.Apply(false);
        return lerpedTexture;
    }

    // Will tween a transforms scale from its current scale to a target scale in tweenTime seconds
    public void TweenTransToScale(Transform trans, Vector3 targetScale, float tweenTime)
    {
        StartCoroutine(LerpTransScale(trans, targetScale, tweenTime));
    }

    private IEnumerator LerpTransScale(Transform trans, Vector3 targetScale, float tweenTime)
    {
        if (trans != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            // The base scale is captured once, so outside changes during the tween are
            // overwritten.
            Vector3 baseScale = trans.localScale;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.localScale = Vector3.Lerp(baseScale, targetScale, T);
                yield return null;
            }

            // Finish the tween by setting the scale to the target
            trans.localScale = targetScale;
        }
    }

    // Will tween a transforms position from its current position to a target position in tweenTime seconds
    public void TweenTransToPos(Transform trans, Vector3 taretPos, float tweenTime)
    {
        StartCoroutine(LerpTransPos(trans, taretPos, tweenTime));
    }

    private IEnumerator LerpTransPos(Transform trans, Vector3 taretPos, float tweenTime)
    {
        if (trans != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            Vector3 basePos = trans.position;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.position = Vector3.Lerp(basePos, taretPos, T);
                yield return null;
            }

            // Finish the tween by setting the position to the target
            trans.position = taretPos;
        }
    }
    // Will tween a transforms position from its local current position to a target position in tweenTime seconds
    public void TweenTransToLocalPos(Transform trans, Vector3 taretPos, float tweenTime)
    {
        StartCoroutine(LerpTransLocalPos(trans, taretPos, tweenTime));
    }

    private IEnumerator LerpTransLocalPos(Transform trans, Vector3 taretPos, float tweenTime)
    {
        if (trans != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            Vector3 basePos = trans.localPosition;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                trans.localPosition = Vector3.Lerp(basePos, taretPos, T);
                yield return null;
            }

            // Finish the tween by setting the position to the target
            trans.localPosition = taretPos;
        }
    }

    // Will tween a transforms rotation from its current rotation to a target rotation in tweenTime seconds
    public void TweenTransToRot(Transform trans, Quaternion rot, float T)
    {
        StartCoroutine(LerpTransToRot(trans, rot, T));
    }
    public IEnumerator LerpTransToRot(Transform trans, Quaternion rot, float tweenTime)
    {
        if (trans != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            Quaternion baseRot = trans.rotation;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                // Quaternion.Lerp normalizes the result, so intermediate rotations stay valid.
                trans.rotation = Quaternion.Lerp(baseRot, rot, T);
                yield return null;
            }

            // Finish the tween by setting the rotation to the target
            trans.rotation = rot;
        }
    }

    // Will tween a sprites alpha from its current alpha to a target alpha in tweenTime seconds
    public void TweenAlpha(UIWidget sprite, float targetAlpha, float tweenTime)
    {
        StartCoroutine(LerpAlpha(sprite, targetAlpha, tweenTime));
    }
    private IEnumerator LerpAlpha(UIWidget sprite, float targetAlpha, float tweenTime)
    {
        if (sprite != null)
        {
            // Capture the current time
            float tweenStartTime = Time.time;
            float baseAlpha = sprite.color.a;
            // Only alpha is tweened. The RGB values captured here are written back every frame,
            // which overrides any color change made during the tween.
            Color c = sprite.color;

            // Lerp begin
            while (tweenStartTime + tweenTime > Time.time)
            {
                float T = (Time.time - tweenStartTime) / tweenTime;
                c.a = Mathf.Lerp(baseAlpha, targetAlpha, T);
                sprite.color = c;
                yield return null;
            }

            // Finish the tween by setting the alpha to the target
            c.a = targetAlpha;
            sprite.color = c;
        }
    }
}
