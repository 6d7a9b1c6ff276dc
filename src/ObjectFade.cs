/*
 * Grows or shrinks an object's local scale in fixed per-frame steps between zero and targetScale.
 * The step is targetScale divided by 60 × fadeSec, so a fade lasts 60 × fadeSec frames. That
 * equals fadeSec seconds only at 60 frames per second. StartObjFadeIn and StartObjFadeOut set the
 * step's sign, and Update applies it until the end point is reached.
 */
using UnityEngine;

public class ObjectFade : MonoBehaviour {

    public float fadeSec;

    public Vector3 targetScale = Vector3.one;

    public bool fadeOnAwake;
    public bool autoDestroy;

    private Vector3 transScale;
    private bool fadeIn;
    private bool fadeOut;

    void Awake()
    {
        fadeIn = fadeOut = false;

        // With fadeOnAwake the object collapses to zero and starts growing at once. OnEnable
        // reruns this, so each re-enable restarts the fade.
        if (fadeOnAwake)
        {
            transform.SetLocalScale(0, 0, 0);
            fadeIn = true;
            transScale = new Vector3(targetScale.x / (60 * fadeSec),
                targetScale.y / (60 * fadeSec),
                targetScale.z / (60 * fadeSec));
        }
    }

    // Use this for initialization
    void OnEnable()
    {
        Awake();
    }
	
	// Update is called once per frame
	void Update () {
        if (fadeIn)
        {
            // Only X is tested. For target (2,2,2) and fadeSec 0.5 the step is 2/30, and on the
            // frame the next step would reach 2 the scale snaps exactly to the target.
            if (transform.localScale.x + transScale.x >= targetScale.x)
            {
                transform.localScale = targetScale;
                fadeIn = false;
            }
            else
            {
                transform.AddLocalScaleX(transScale.x);
                transform.AddLocalScaleY(transScale.y);
                transform.AddLocalScaleZ(transScale.z);
            }
        }
        if (fadeOut)
        {
            if (transform.localScale.x + transScale.x <= 0)
            {
                // With autoDestroy the object is destroyed rather than left at zero scale.
                if (autoDestroy)
                {
                    Destroy(gameObject);
                }
                else
                {
                    transform.localScale = Vector3.zero;
                    fadeOut = false;
                }
            }
            else
            {
                transform.AddLocalScaleX(transScale.x);
                transform.AddLocalScaleY(transScale.y);
                transform.AddLocalScaleZ(transScale.z);
            }
        }
	}

    public void StartObjFadeIn()
    {
        fadeIn = true;
        fadeOut = false;
        transScale = new Vector3(targetScale.x / (60 * fadeSec),
            targetScale.y / (60 * fadeSec),
            targetScale.z / (60 * fadeSec));
    }

    public void StartObjFadeOut()
    {
        fadeIn = false;
        fadeOut = true;
        transScale = new Vector3(-targetScale.x / (60 * fadeSec),
            -targetScale.y / (60 * fadeSec),
            -targetScale.z / (60 * fadeSec));
    }
}
