/*
 * Pulses this object's uniform scale between 0.9 and 1.1, following a sine of game time.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
    float scale = 1f;
    void Update()
    {
        scale = 1f + Mathf.Sin(Time.time) * 0.1f; //change scale over time
        this.transform.localScale = new Vector3(scale, scale, scale);
    }
}
