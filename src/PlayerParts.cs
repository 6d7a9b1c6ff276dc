/*
 * Caches the part's Rigidbody and applies downward acceleration only after the part has entered a
 * Water trigger. Touching an Explosion trigger gives it a unit impulse in a random direction in
 * the XY plane. The methods are virtual so subclasses can extend them.
 */
using UnityEngine;

public class PlayerParts : MonoBehaviour
{
    protected Rigidbody rb;
    protected bool inWater;

    protected float gravity = 9.8f;

    // Use this for initialization
    protected virtual void Start()
    {
        rb = this.GetComponent<Rigidbody>();
        inWater = false;
    }

    protected virtual void FixedUpdate()
    {
        if (!inWater)
        {
            return;
        }
        // Applied once per physics step, so the pull does not vary with frame rate.
        rb.AddForce(Vector3.down * gravity, ForceMode.Acceleration);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Water"))
        {
            inWater = true;
        }
        if (other.CompareTag("Explosion"))
        {
            // r is uniform over a full turn, so (sin r, cos r, 0) always has length 1 and z = 0.
            float r = Random.Range(0, 2 * Mathf.PI);
            Vector3 direction = new Vector3(Mathf.Sin(r), Mathf.Cos(r), 0);
            rb.AddForce(direction, ForceMode.Impulse);
        }

    }
    void OnCollisionEnter(Collision other)
    {
        if (!inWater)
        {
            return;
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
    }
}
