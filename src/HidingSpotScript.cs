using UnityEngine;

/// <summary>
/// Flag read by the detective when it inspects this spot; hasBody is set while a collider tagged
/// Corpse is inside this spot's trigger.
/// </summary>
public class HidingSpotScript : MonoBehaviour
{
    //Determines if this hiding spot is suspicious for the NPC.

    public bool hasBody = false;

    private bool opened;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Corpse"))
        {
            hasBody = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Corpse"))
        {
            hasBody = false;
        }
    }
}
