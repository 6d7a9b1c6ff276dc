using UnityEngine;

public class Float : PlayerParts
{
    public float bouyancy;

    protected override void Update()
    {
        base.Update();
        if (!inWater) { return; }
        // A constant upward force is added each frame, but only while in water.
        rb.AddForce(Vector3.up * bouyancy);
    }
}
