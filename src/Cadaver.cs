/*
 * Caches the Renderer and Animator at Start. Its public calls then tint the material brown or back
 * to white, or turn on the Chopped and Boxed animator flags.
 */
using UnityEngine;

public class Cadaver : MonoBehaviour
{
    Renderer myRenderer;
    Animator myStates;

    // Start is called before the first frame update
    void Start()
    {
        myRenderer = this.gameObject.GetComponent<Renderer>();
        myStates = this.gameObject.GetComponent<Animator>();

        myRenderer.material.SetColor("_Color", Color.white);
    }

    public void Burn()
    {
        myRenderer.material.SetColor("_Color", new Vector4(0.4f, 0.16f, 0.05f, 1f));
    }

    /// <summary>
    /// Chop and Box only ever set their flags true; nothing in this class clears them.
    /// </summary>
    public void Chop()
    {
        myStates.SetBool("Chopped", true);
    }

    public void Box()
    {
        myStates.SetBool("Boxed", true);
    }

    public void Unburn()
    {
        myRenderer.material.SetColor("_Color", Color.white);
    }
}
