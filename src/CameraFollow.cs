/*
 * Each frame moves this object toward the target's position plus the offset diff, closing a
 * Time.deltaTime * speed share of the remaining gap, so it trails smoothly.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;

    public float speed;

    public Vector3 diff;

    void Start()
    {
        if (target != null)
        {
            SetTarget(target);
        }
    }

    void Update()
    {
        if (target != null)
        {
            transform.position = Vector3.Lerp(transform.position, target.position + diff, Time.deltaTime * speed);
        }
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
    }
}
