/*
 * Opens or closes an object along X, Y or both. It steps one shared value between 0 and 1 each
 * frame and writes it straight into the chosen local scale axes. Awake collapses those axes to 0.
 * The step of 1/(60 × fadeSec) finishes in 60 × fadeSec frames.
 */
using UnityEngine;

public class ScalingFade : MonoBehaviour
{
    // フェード秒数
    public float fadeSec;

    // 上下にフェードするか
    public bool verticalFade;

    // 左右にフェードするか
    public bool horizontalFade;

    // 始まりからフェードイン
    public bool fadeInOnAwake;

    bool fadeFlag;

    float transScale;

    float scaleValue;

    void Awake()
    {
        fadeFlag = false;
        scaleValue = 0;
        SetScale();
        if (fadeInOnAwake)
        {
            StartFadeIn();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (fadeFlag)
        {
            // Clamp01 lands the value exactly on 0 or 1, which the check below uses to stop.
            scaleValue = Mathf.Clamp01(scaleValue + transScale);
            SetScale();
            if (1.0f - scaleValue < float.Epsilon ||
                scaleValue < float.Epsilon)
            {
                fadeFlag = false;
                return;
            }
        }
    }

    public void StartFadeIn()
    {
        transScale = 1.0f / (60 * fadeSec);
        fadeFlag = true;
    }

    public void StartFadeOut()
    {
        transScale = -1.0f / (60 * fadeSec);
        fadeFlag = true;
    }

    void SetScale()
    {
        // X方向を更新
        if (horizontalFade)
        {
            gameObject.transform.SetLocalScaleX(scaleValue);
        }

        // Y方向を更新
        if (verticalFade)
        {
            gameObject.transform.SetLocalScaleY(scaleValue);
        }

    }
}
