/*
 * Drives the player: right-mouse thrust along the mesh's facing, mouse-look that turns the camera
 * dolly and tilts the camera through an animator float, and carrying and throwing objects.
 * OnTriggerStay puts a touching object into the shared item field, and Update keeps it posed at a
 * slot until a throw releases it. actionCooldown gates both the pickup and the throw. A thrown
 * object is held in thrownItem so the collision callbacks can stop it hitting the player until
 * contact ends.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    Rigidbody characterRigidbody;
    Transform characterMesh;
    Transform pivot;
    Animator cameroni;

    float thrust = 7.5f;
    float maximumVelocity = 20f;
    float tiltValue;

    Animator animationController;
    bool hasSpeed = false;
    float animationSpeed;

    Transform package;
    Transform tool;
    bool hasTool;
    bool hasPackage;

    /// <summary>
    /// Seconds until the next pickup or throw is allowed. A pickup sets it to maxActionCooldown
    /// (1), a throw sets it to 5, and Update counts it down.
    /// </summary>
    public float actionCooldown = 0;
    float maxActionCooldown = 1f;

    /// <summary>
    /// A percent chance per physics step, compared against Random.Range(0, 100). The 0.005 default
    /// is 0.00005 per step, about one blood spawn every 20000 steps while a package is held.
    /// </summary>
    public float bleedChance = 0.005f;

    GameObject item;
    GameObject thrownItem;

    public GameObject blood;

    // Start is called before the first frame update
    void Start()
    {
        characterRigidbody = GetComponent<Rigidbody>();
        characterMesh = this.gameObject.transform.Find("CameraDolly/DonPenguin").transform;
        pivot = this.gameObject.transform.Find("CameraDolly").transform;
        animationController = characterMesh.GetComponent<Animator>();
        cameroni = this.gameObject.transform.Find("CameraDolly/CameraPivot/CharacterCamera").GetComponent<Animator>();
        Cursor.lockState = CursorLockMode.Locked;

        cameroni.SetFloat("angle", 0.5f);

        package = this.gameObject.transform.Find("Package").transform;
        tool = this.gameObject.transform.Find("Tool").transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(1))
        {
            // Force is added only while speed is under maximumVelocity (20).
            if (characterRigidbody.velocity.magnitude < maximumVelocity)
            {
                characterRigidbody.AddForce(characterMesh.forward * thrust);
            }
        }

        // These two checks run in sequence each frame. At a speed of 0.5, hasSpeed is set true and
        // then false again, so the flag ends the frame true only at speeds of 1 or more.
        if (characterRigidbody.velocity.magnitude > 0)
        {
            hasSpeed = true;
            animationController.SetBool("hasSpeed", hasSpeed);
        }
        if (hasSpeed == true)
        {
            if (characterRigidbody.velocity.magnitude < 1)
            {
                hasSpeed = false;
                animationController.SetBool("hasSpeed", hasSpeed);
            }
        }

        // The animation plays faster at high speed: a speed of 10 gives 2x, while a speed of 3
        // gives 0.6, which is raised to 1x.
        animationSpeed = characterRigidbody.velocity.magnitude * 0.2f;
        if (animationSpeed > 1)
        {
            animationController.speed = animationSpeed;
        }
        else
        {
            animationController.speed = 1f;
        }

        pivot.Rotate(Vector3.up * Input.GetAxisRaw("Mouse X"));

        // Vertical mouse motion builds up in tiltValue, scaled by 0.025 and kept within -1 to 1,
        // before it drives the camera animator's angle parameter.
        tiltValue += Input.GetAxisRaw("Mouse Y") * 0.025f;
        if (tiltValue > 1)
        {
            tiltValue = 1;
        }
        if (tiltValue < -1)
        {
            tiltValue = -1;
        }
        cameroni.SetFloat("angle", tiltValue);

        if (Input.GetMouseButtonDown(2))
        {
            switch (Cursor.lockState)
            {
                case CursorLockMode.None:
                    Cursor.lockState = CursorLockMode.Locked;
                    break;
                case CursorLockMode.Locked:
                    Cursor.lockState = CursorLockMode.None;
                    break;
            }
        }

        //This very inefficient one!!!
        if (item) 
        {
            // Package and Tool items are snapped to their slot every frame. A held Corpse has no
            // case here and follows the package slot through the parenting set at pickup.
            switch (item.tag)
            {
                case "Package":
                    item.transform.position = package.transform.position;
                    item.transform.rotation = package.transform.rotation;
                    break;
                case "Tool":
                    item.transform.position = tool.transform.position;
                    item.transform.rotation = tool.transform.rotation;
                    break;
            }

            // A throw restores physics on the held object (collider on, dynamic body, gravity),
            // pushes it along the camera's forward direction, unparents it, and clears the holding
            // flags and animator bools.
            if (Input.GetMouseButtonDown(0) && item && (actionCooldown <= 0)) //Yeet "item" to the direction of the camera
            {
                actionCooldown = 5f;
                // thrownItem is remembered so collisions with the player can be ignored
                // until it has left contact.
                thrownItem = item; //Workaround to avoid collision with own colliders
                Rigidbody rb = item.GetComponent<Rigidbody>();
                item.GetComponent<Collider>().enabled = true;
                rb.WakeUp();
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.AddForce(cameroni.transform.forward * 50f);
                rb.detectCollisions = true;

                animationController.SetBool("hasPackage", false);
                animationController.SetBool("hasTool", false);

                item.transform.SetParent(null);
                item = null;

                if (hasPackage == true)
                {
                    hasPackage = false;
                }
                hasTool = false;

                Debug.Log("Yeeted");
            }
        }

        if (actionCooldown > 0) //Cooldown between actions
        {
            actionCooldown -= Time.deltaTime;
        }
    }

    void FixedUpdate()
    {
        if (hasPackage && (Random.Range(0f, 100f) < bleedChance))
        {
            GameObject localBlood = Instantiate(blood);
            localBlood.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - 0.75f, this.transform.position.z);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // A pickup needs an expired cooldown, the left button held and empty hands. Because this
        // runs for each touching trigger, the item check lets only the first object be taken in a
        // frame.
        if ((actionCooldown <= 0) && (Input.GetMouseButton(0)) && !item)
        {
            if (other.tag == "Package" || other.tag == "Corpse")
            {
                // Packages and corpses become kinematic, non-colliding children of the package
                // slot, so they move with the player without physics.
                item = other.gameObject;

                Rigidbody itemRB = other.GetComponent<Rigidbody>();
                itemRB.isKinematic = true;
                itemRB.useGravity = false;
                itemRB.detectCollisions = false;

                other.transform.position = package.transform.position;
                other.transform.rotation = package.transform.rotation;

                other.transform.SetParent(package);

                animationController.SetBool("hasPackage", true);
                other.GetComponent<Collider>().enabled = false;

                Debug.Log("I has a package");

                hasPackage = true;

                actionCooldown = maxActionCooldown;
            }

            // Tools are not parented. Their body sleeps with gravity and collisions off, and
            // Update copies the tool slot's pose onto them every frame.
            if (other.tag == "Tool")
            {
                other.GetComponent<Collider>().enabled = false;
                item = other.gameObject;
                Rigidbody itemRB = other.GetComponent<Rigidbody>();

                itemRB.isKinematic = false;
                itemRB.useGravity = false;
                itemRB.detectCollisions = false;
                itemRB.Sleep();

                other.transform.position = tool.transform.position;
                other.transform.rotation = tool.transform.rotation;

                animationController.SetBool("hasTool", true);
                hasTool = true;

                Debug.Log("I has a tool");

                actionCooldown = maxActionCooldown;
            }
        }
    }
    private void OnCollisionStay(Collision collision)
    {
        // Matching is by GameObject name; IgnoreCollision then turns off contact between that
        // object's collider and the player's.
        if (thrownItem && collision.transform.gameObject.name == thrownItem.transform.gameObject.name)
        {
            Physics.IgnoreCollision(collision.transform.GetComponent<Collider>(), this.gameObject.transform.GetComponent<Collider>());
        }
    }
    void OnCollisionExit(Collision collision)
    {
        // Once the thrown object leaves contact, thrownItem is cleared and later collisions are no
        // longer compared against it.
        if (thrownItem && (collision.gameObject.name == thrownItem.gameObject.name))
        {
            thrownItem = null;
        }
    }
}
