/*
 * Estimates this object's velocity each physics step from how far it moved since the previous
 * step, for Bullet to read.
 */
using UnityEngine;

public class KeyManager : MonoBehaviour
{
    private Vector3 lastPos;
    public Vector3 CurrentVelocity;
    void Start()
    {
        lastPos = transform.position;
    }

    void FixedUpdate()
    {
        CurrentVelocity = (transform.position - lastPos) / Time.deltaTime;

        lastPos = transform.position;
    }
}
