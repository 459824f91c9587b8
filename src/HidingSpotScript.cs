using UnityEngine;

/// <summary>
/// Flag read by the detective when it inspects this spot; hasBody must be set by other objects.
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
}
