/*
 * Zooms the main camera by changing its field of view from the mouse wheel, clamped between
 * lowerLomitView and upperLimitView, but only after SetControlFlag(true); SetView and ResetView
 * set the field of view directly.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float upperLimitView;
    public float lowerLomitView;

    public float scroolSpeed;

    float defaultView;

    bool controlFlag;

    public void SetControlFlag(bool flag)
    {
        controlFlag = flag;
    }

    private void Awake()
    {
        defaultView = Camera.main.fieldOfView;
        controlFlag = false;
    }

    void Update()
    {
        if (!controlFlag) { return; }

        //マウスホイールのスクロール量を取得
        float scroll = Input.GetAxis("Mouse ScrollWheel");

        //視野を変更  
        float view = Camera.main.fieldOfView;
        // Wheel input adds scroll * scroolSpeed degrees before the clamp.
        Camera.main.fieldOfView = Mathf.Clamp(view + scroll * scroolSpeed, lowerLomitView, upperLimitView);
    }

    public void SetView(float view)
    {
        Camera.main.fieldOfView = view;
    }

    public void ResetView()
    {
        Camera.main.fieldOfView = 12f;
    }
}
