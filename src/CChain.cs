/*
 * Destroys its object about 0.3 seconds after Start, checked each physics step.
 */
using UnityEngine;

public class CChain : MonoBehaviour
{
    float endTime;

    void Start()
    {
        endTime = Time.time + 0.3f;
    }

    private void FixedUpdate()
    {
        if(Time.time > endTime)
        Destroy(gameObject);
    }
}
