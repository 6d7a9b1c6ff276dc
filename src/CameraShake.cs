/*
 * Shakes this object's local position for a set number of frames around the position it held when
 * ShakeCamera was called, then restores that position.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    int shakeFrameCount;
    float posZ;
    float shakeVolume;
    float minShakeRadian, maxShakeRadian;
    Vector3 tempPos;

    void Start()
    {
        shakeFrameCount = 0;
        tempPos = Vector3.zero;
    }

    void Update()
    {
        if (shakeFrameCount>0)
        {
            var radian = Random.Range(minShakeRadian, maxShakeRadian);
            // The offset has a random angle within the given radian range and a random length up
            // to shakeVolume, in the XY plane only.
            Vector3 setPos = new Vector3(Mathf.Cos(radian) * Random.Range(0, shakeVolume), Mathf.Sin(radian) * Random.Range(0, shakeVolume), 0);
            transform.localPosition = tempPos + setPos;
            shakeFrameCount--;

            if (shakeFrameCount<=0)
            {
                transform.localPosition = tempPos;
            }
        }
    }

    public void ShakeCamera(int shakeFrameCount, float shakeVolume,float minShakeRadian=0,float maxShakeRadian=2*Mathf.PI)
    {
        // A shake that is still running is undone first, so the new rest position is not a
        // displaced one.
        if (this.shakeFrameCount>0)
        {
            transform.localPosition = tempPos;
        }
        this.tempPos = transform.localPosition;
        this.shakeFrameCount = shakeFrameCount;
        this.shakeVolume = shakeVolume;
        this.minShakeRadian = minShakeRadian;
        this.maxShakeRadian = maxShakeRadian;
    }
}
