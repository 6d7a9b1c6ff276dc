using UnityEngine;

public class Float : PlayerParts
{
    public float bouyancy;

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!inWater) { return; }
        // A constant upward force is added each physics step, but only while in water.
        rb.AddForce(Vector3.up * bouyancy);
    }
}
