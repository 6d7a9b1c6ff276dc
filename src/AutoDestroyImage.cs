/*
 * Waits lifeTime plus the fade time, starts the ScalingFade fade-out, then destroys the object
 * after one more fade time.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoDestroyImage : MonoBehaviour
{
    public float lifeTime;

    ScalingFade sf;

    float fadeSec;

    void Awake()
    {
        sf = GetComponent<ScalingFade>();
        fadeSec = sf.fadeSec;
        Invoke("StartFadeOut", lifeTime + fadeSec);
    }

    void StartFadeOut()
    {
        sf.StartFadeOut();
        Invoke("SelfDestroy", fadeSec);
    }

    void SelfDestroy()
    {
        Destroy(gameObject);
    }
}
