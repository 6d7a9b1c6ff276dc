/*
 * Pulses local scale on the chosen axes as 1 + sin(radian) × scalingSize. radian advances 2π every
 * scalingSecond seconds, from StartScale until EndScale resets the scale to 1.
 */
using UnityEngine;

public class ScalingImage : MonoBehaviour {

    // デフォルトだと拡大、縮小するサイズ
    public float scalingSize;

    // 何秒でそのサイズ変化を終えるか
    public float scalingSecond;

    // 上下方向への変化
    public bool vertical;

    // 左右方向への変化
    public bool horizontal;

    // 動作中に使用するラジアン値
    float radian;

    bool scaleFlag;

    // Use this for initialization
	void Start () {
        radian = 0;
	}
	
    public void StartScale()
    {
        scaleFlag = true;
        radian = 0;
    }

    public void EndScale()
    {
        scaleFlag = false;
        transform.SetLocalScale(1, 1, 1);
    }

	// Update is called once per frame
	void Update () {
        if (!scaleFlag)
        {
            return;
        }
        // Zero or negative durations skip the update, which avoids dividing by zero.
        if (scalingSecond <= 0)
        {
            return;
        }
        // With scalingSize 0.1 and scalingSecond 1, the scale swings between 0.9 and 1.1 once per
        // second, whatever the frame rate.
        radian += 2 * Mathf.PI * Time.deltaTime * (1 / scalingSecond);
        float scaling = Mathf.Sin(radian) * scalingSize + 1;
        if (vertical)
        {
            transform.SetLocalScaleY(scaling);
        }
        if (horizontal)
        {
            transform.SetLocalScaleX(scaling);
        }
	}
}
