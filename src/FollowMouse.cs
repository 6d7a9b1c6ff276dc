/*
 * Each frame moves this object to the mouse position projected through subCamera, with z set to 0.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    public Camera subCamera;

    void Update()
    {
        var mpos=Input.mousePosition;
        mpos.z = 0;
        var wpos = subCamera.ScreenToWorldPoint(mpos);
        wpos.z = 0;
        gameObject.transform.position = wpos;
    }
}
