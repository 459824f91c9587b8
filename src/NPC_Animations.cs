/*
 * Switches an Animator between five boolean states. Each method sets its own flag true and the
 * other four false, so one flag is true after any call, and Start begins in Idle.
 */
using UnityEngine;

public class NPC_Animations : MonoBehaviour
{
    Animator myState;

    // Start is called before the first frame update
    void Start()
    {
        // Expects an Animator on the same object.
        myState = this.gameObject.GetComponent<Animator>();
        Idle();
    }

    void Idle()
    {
        // Every method writes all five parameters, so a new state needs its flag added to every
        // method.
        myState.SetBool("isIdling", true);
        myState.SetBool("isWalking", false);
        myState.SetBool("isWorking", false);
        myState.SetBool("isInspecting", false);
        myState.SetBool("isShoked", false);
    }

    void Walk()
    {
        myState.SetBool("isIdling", false);
        myState.SetBool("isWalking", true);
        myState.SetBool("isWorking", false);
        myState.SetBool("isInspecting", false);
        myState.SetBool("isShoked", false);
    }

    void Work()
    {
        myState.SetBool("isIdling", false);
        myState.SetBool("isWalking", false);
        myState.SetBool("isWorking", true);
        myState.SetBool("isInspecting", false);
        myState.SetBool("isShoked", false);
    }

    void Inspect()
    {
        myState.SetBool("isIdling", false);
        myState.SetBool("isWalking", false);
        myState.SetBool("isWorking", false);
        myState.SetBool("isInspecting", true);
        myState.SetBool("isShoked", false);
    }

    void Shock()
    {
        myState.SetBool("isIdling", false);
        myState.SetBool("isWalking", false);
        myState.SetBool("isWorking", false);
        myState.SetBool("isInspecting", false);
        myState.SetBool("isShoked", true);
    }
}
