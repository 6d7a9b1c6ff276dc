/*
 * Fades the alpha of the Image on this object over fadeSec seconds, in or out, and can disable the
 * Image once it is fully transparent. StartAlphaFadeIn or StartAlphaFadeOut sets the direction and
 * restarts the timer; Update then advances the timer each frame and writes the alpha through
 * SetColor until the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaFade : MonoBehaviour
{
    public float fadeSec;
    public bool fadeOnAwake;
    public bool disableAlphaZero;

    /// <summary>
    /// Direction read by Update: 1 fades in, -1 fades out and 0 idles.
    /// </summary>
    int fadeFlag;
    float passedSec;
    float alphaValue;

    Image image;

    public float FadeSecond => fadeSec;

    void Awake()
    {
        fadeFlag = 0;
        passedSec = 0;
        image = GetComponent<Image>();

        if(fadeOnAwake)
        {
            alphaValue = 1;
            SetColor();
            StartAlphaFadeOut();
        } else
        {
            alphaValue = image.color.a;
            if(disableAlphaZero && alphaValue < float.Epsilon)
            {
                image.enabled = false;
            }
        }
    }

    void Update()
    {
        if(fadeFlag==0)
        {
            return;
        }

        passedSec += Time.deltaTime;

        if(fadeFlag==1)
        {
            if (passedSec>=fadeSec)
            {
                alphaValue = 1;
                fadeFlag = 0;
            }
            else
            {
                // The ramp is linear: with fadeSec 2 and 0.5 s elapsed, alpha is 0.25.
                alphaValue = passedSec / fadeSec;
            }
        } else if(fadeFlag==-1)
        {
            if (passedSec>=fadeSec)
            {
                alphaValue = 0;
                fadeFlag = 0;
                if (disableAlphaZero)
                {
                    image.enabled = false;
                }
            }
            else
            {
                // The same timing gives an alpha of 0.75 on the way out.
                alphaValue = (fadeSec - passedSec) / fadeSec;
            }
        }

        SetColor();
    }

    public void StartAlphaFadeIn()
    {
        fadeFlag = 1;
        // Re-enables an Image that disableAlphaZero may have hidden.
        image.enabled = true;
        passedSec = 0;
    }

    public void StartAlphaFadeOut()
    {
        fadeFlag = -1;
        passedSec = 0;
    }

    void SetColor()
    {
        var setColor = image.color;
        setColor.a = alphaValue;
        image.color = setColor;
    }

}
