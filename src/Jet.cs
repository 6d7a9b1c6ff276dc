/*
 * A craft part that pushes its rigidbody and shows a fire effect only while inside a trigger
 * tagged Water.
 */
using UnityEngine;

public class Jet : PlayerParts {

	public GameObject fireParticlePrefab;
    public Vector3 power = Vector3.up;

	protected override void Start () {
        base.Start();
        fireParticlePrefab.SetActive(false);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // With power pointing up and the block rotated 90 degrees about z, the force points along
        // -x.
        if (inWater)
        {
            // Thrust is power turned by the block rotation, applied each physics step only while
            // in water.
            rb.AddForce(gameObject.transform.rotation * power);
        }
    }

    /// <summary>
    /// The fire effect is switched on when entering Water and off again on leaving it.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if (other.CompareTag("Water"))
        {
            fireParticlePrefab.SetActive(true);
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);

        if (other.CompareTag("Water"))
        {
            fireParticlePrefab.SetActive(false);
        }
    }
}
