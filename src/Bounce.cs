using UnityEngine;

/// <summary>
/// Scale pulses between 0.9 and 1.1 over time.
/// </summary>
public class Bounce : MonoBehaviour
{
    float meh = 1f;
    void Update()
    {
        meh = 1f + Mathf.Sin(Time.time) * 0.1f; //change scale over time
        this.transform.localScale = new Vector3(meh, meh, meh);
    }
}
