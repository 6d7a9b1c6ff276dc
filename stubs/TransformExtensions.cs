// Stand-in for the outside Transform helpers the scripts call: each sets, or adds to, one part of
// localEulerAngles or localScale.
using UnityEngine;

public static class TransformExtensions
{
    public static void SetLocalEulerAnglesZ(this Transform t, float z)
    {
        Vector3 e = t.localEulerAngles;
        t.localEulerAngles = new Vector3(e.x, e.y, z);
    }

    public static void SetLocalScale(this Transform t, float x, float y, float z) { t.localScale = new Vector3(x, y, z); }
    public static void SetLocalScaleX(this Transform t, float x) { Vector3 s = t.localScale; t.localScale = new Vector3(x, s.y, s.z); }
    public static void SetLocalScaleY(this Transform t, float y) { Vector3 s = t.localScale; t.localScale = new Vector3(s.x, y, s.z); }
    public static void AddLocalScaleX(this Transform t, float x) { t.SetLocalScaleX(t.localScale.x + x); }
    public static void AddLocalScaleY(this Transform t, float y) { t.SetLocalScaleY(t.localScale.y + y); }
    public static void AddLocalScaleZ(this Transform t, float z) { Vector3 s = t.localScale; t.localScale = new Vector3(s.x, s.y, s.z + z); }
}
