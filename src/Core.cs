/*
 * Player part that clears the stage once when it enters a Finish-tagged trigger while in water: it
 * calls GameController.Clear, spawns the goal effect, plays a sound, shakes the camera and
 * destroys itself.
 */
using UnityEngine;

public class Core : PlayerParts
{
    public float effectSize;

    public GameObject goalEffectPrefab;

    bool clear=false;

    GameController gc;

    public GameController Gc { set { gc = value; } }

    void Awake()
    {
        clear = false;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored while GameController's CreateFlag is set.
        if (gc!=null && gc.CreateFlag) { return; }

        base.OnTriggerEnter(other);

        if (!clear && inWater && other.CompareTag("Finish"))
        {
            clear = true;

            if (gc == null)
            {
                Debug.Log("Not Set");
            } else { gc.Clear(); }


            Instantiate(goalEffectPrefab, transform.position, Quaternion.identity);
            Sound.PlaySe("explosion");
            CameraShake cs=Camera.main.GetComponent<CameraShake>();
            cs.ShakeCamera(60, 5, 0.5f, 1);
            Destroy(gameObject);
        }
    }

}
