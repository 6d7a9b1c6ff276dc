/*
 * Pulses an object's scale when Flash is called. Over flashSec seconds, the added scale follows
 * half a sine wave up to flashScale on the x axis, the y axis or both, chosen by horiz and vert.
 * The scale then returns to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImegeFlash : MonoBehaviour {

    public float flashScale;
    public float flashSec;

    public bool vert;
    public bool horiz;

    Vector3 defaultScale;
    float startTime;
    bool flashFlag;
    bool playFrame;

	void Start ()
    {
        defaultScale = Vector3.one;
        flashFlag = false;
        playFrame = false;

	}
	
	// Update is called once per frame
	void Update ()
    {
	    if(flashFlag == false)
        {
            return;
        }

        float diffTime = Time.time - startTime;

        if (diffTime > flashSec)
        {
            transform.localScale = defaultScale;
            flashFlag = false;
            return;
        }


        // With flashScale 0.2 and flashSec 0.4, at 0.2 seconds sin(π/2) = 1 gives a scale of 1.2;
        // at 0 and 0.4 seconds the scale is 1.
        float scale = Mathf.Sin(Mathf.PI * (diffTime / flashSec)) * flashScale;
        if (horiz)
        {
            transform.SetLocalScaleX(scale + defaultScale.x);
        }
        if (vert)
        {
            transform.SetLocalScaleY(scale + defaultScale.y);
        }
	}

    void LateUpdate()
    {
        playFrame = false;
    }

    /// <summary>
    /// playFrame is cleared in LateUpdate, so Flash acts at most once per frame; a call in a later
    /// frame restarts the pulse.
    /// </summary>
    public void Flash()
    {
        if (playFrame)
        {
            return;
        }
        playFrame = true;
        flashFlag = true;
        transform.localScale = Vector3.one;
        startTime = Time.time;
    }
}
