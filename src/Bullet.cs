/*
 * A projectile that flies along its forward axis and destroys itself after TimeLife seconds. The
 * first time it touches a layer-8 collider it turns around, and HasBeenReflect tells T_RexScript
 * that the hit counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float SpeedBullet = 5;
    public float RefletSpeed = 1;

    public float TimeLife = 20;

    private bool hasBeenReflect = false;

    public bool HasBeenReflect
    {
        get
        {
            return hasBeenReflect;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(WaitBeforeKill());
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += transform.forward * Time.deltaTime * SpeedBullet;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            if (!hasBeenReflect)
            {
                // Because the flag is set here, later layer-8 contacts leave the direction alone.
                hasBeenReflect = true;

                // The layer-8 object must carry a KeyManager, whose velocity is read here.
                float TempSpeed = Mathf.Max(Vector3.Magnitude(other.gameObject.GetComponent<KeyManager>().CurrentVelocity) * RefletSpeed, 1);
                transform.rotation = Quaternion.LookRotation(transform.forward * -1 * TempSpeed);
            }
        }
    }

    IEnumerator WaitBeforeKill()
    {
        yield return new WaitForSeconds(TimeLife);
        Destroy(gameObject);
    }
}
