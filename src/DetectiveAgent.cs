/*
 * Runs a NavMesh search agent as an integer state machine stepped in FixedUpdate. In state 1 it
 * wanders random points around searchTargetLocation, in state 2 it picks a visible hiding spot in
 * range, in state 3 it inspects the spot it reached, and state 5 ends the search. A coroutine
 * turns curious on every few seconds, which moves state 1 to 2 while the agent is inside the
 * radius, and OnTriggerEnter moves 2 to 3 on arrival. Each step a ray toward searchTargetLocation
 * can call BodyFound, which stops the agent and tells the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class DetectiveAgent : MonoBehaviour
{
    //This detective searches suspicious spots (Specified by tag "HidingSpot")
    //If they find evidence (Specified by tag "Evidence"), they'll narrow their search radius
    //AIState is used as a crude state machine.

    public float speed = 1.0f;
    /// <summary>
    /// The radius in world units around searchTargetLocation for wandering and for choosing hiding
    /// spots; each newly found piece of evidence halves it.
    /// </summary>
    public float searchRadius;
    public Vector3 walkTarget;
    public int AIState;
    public bool curious; //if true, go look for a random HidingSpot
    /// <summary>
    /// True while a DecreaseCooldown coroutine is pending, so state 1 runs only one at a time.
    /// </summary>
    bool curiosityOnCooldown = false;
    float curiousCooldown = 3f;

    Transform curiousTarget; //Target transform

    GameObject[] AllHidingSpots; //Contains all hiding spots
    GameObject PlaceToSearch;
    NavMeshAgent Agent;

    public Vector3 searchTargetLocation; //World point to search around

    public GameObject corpse;

    public GameManager GM;

    //AIState 1 = walk to places inside of area
    //AIState 2 = Look for random HidingSpot
    //AIState 3 = Go search HidingSpot
    //AIState 5 = Body found
    void Start()
    {
        Agent = this.GetComponent<NavMeshAgent>();

        AllHidingSpots = GameObject.FindGameObjectsWithTag("HidingSpot");

        AIState = 1;

        // Start runs after the spawner has set searchTargetLocation, so this line replaces that
        // value with the position of an object tagged Corpse.
        searchTargetLocation = GetBodyLocation();
        walkTarget = GetRandomLocation(searchRadius, searchTargetLocation);
        Agent.SetDestination(walkTarget);

        Debug.Log("started");
    }

    public void SetDestination()
    {
        walkTarget = GetRandomLocation(searchRadius, searchTargetLocation);
        Agent.SetDestination(walkTarget);
    }

    public Vector3 GetBodyLocation()
    {
        return GameObject.FindGameObjectWithTag("Corpse").transform.position;
    }

    private Vector3 GetRandomLocation(float radius, Vector3 searchTargetLocation)
    {
        //NavMeshHit stores data about randomized points.
        NavMeshHit hit;

        Vector3 newLocation = Vector3.zero;

        //Create Vector3 by adding a random radius (Vector3)
        Vector3 randomPoint = Random.insideUnitSphere * radius + searchTargetLocation;

        // SamplePosition snaps the point to the nearest NavMesh position within radius on area
        // mask 1. If none is found, Vector3.zero is returned and the agent heads for the world
        // origin. For example, with radius 10 the random point lies up to 10 from the centre and
        // the snap also searches up to 10.
        if (NavMesh.SamplePosition(randomPoint, out hit, radius, 1))
        {
            newLocation = hit.position;
        }

        return newLocation;
    }

    /// <summary>
    /// Uses straight-line distance. When no object qualifies it returns null rather than an empty
    /// array, and that null later turns into the exception that state 2 catches.
    /// </summary>
    private GameObject[] GetGameObjectsInArea(GameObject[] GameObjects, Vector3 location, float radius)
    {
        List<GameObject> objsInArea = new List<GameObject>();

        foreach (GameObject GObj in GameObjects)
        {
            if (Vector3.Distance(location, GObj.transform.position) <= radius)
            {
                objsInArea.Add(GObj);
            }
        }
        GameObject[] objsInAreaArray = objsInArea.ToArray();
        if (objsInAreaArray.Length != 0)
        {
            return objsInAreaArray;
        }
        else
        {
            return null;
        }
    }

    private Transform GetAnyVisibleTransform(GameObject[] GameObjects, string tag)
    {
        if (GameObjects != null)
        {
            // Only one random spot is tried per call. The ray succeeds if the first thing it hits
            // is tagged HidingSpot, which may be a different spot from the one chosen.
            GameObject chosenObj = GameObjects[Random.Range(0, GameObjects.Length)];

            Vector3 direction = chosenObj.transform.position - this.transform.position;

            Debug.DrawRay(this.transform.position, direction, Color.red, 3f);

            //First part of detection - RayCast
            RaycastHit hit;
            // The ray has no length limit. Both a miss and a hit on a non-spot object return null.
            if (Physics.Raycast(this.transform.position, direction, out hit, Mathf.Infinity))
            {
                if (hit.transform.gameObject.CompareTag("HidingSpot"))
                {
                    Debug.Log("Hmm, curious...");
                    return chosenObj.transform;
                }
                else
                {
                    Debug.Log("That's not in sight...");
                }
            }

            Debug.Log("Nothing in sight... (No raycast hit)");
            return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// After the cooldown, curious becomes true. With curiousCooldown at 3, an agent in state 1
    /// turns curious about every 3 seconds.
    /// </summary>
    public IEnumerator DecreaseCooldown(float cooldown)
    {
        curiosityOnCooldown = true;
        yield return new WaitForSeconds(cooldown);
        curious = true;
        curiosityOnCooldown = false;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(searchTargetLocation, searchRadius);
        if (curiousTarget != null)
        {
            Gizmos.DrawWireSphere(curiousTarget.position, 0.75f);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Arrival counts only for a HidingSpot whose position exactly equals the chosen target's,
        // and that spot is handed to state 3.
        if (other.gameObject.CompareTag("HidingSpot") && curiousTarget != null && other.transform.position == curiousTarget.position)
        {
            Debug.Log("Bonk");

            curious = false;
            curiousTarget = null;
            PlaceToSearch = other.gameObject;
            AIState = 3;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Evidence"))
        {
            // Each Evidence object halves the radius once, tracked by isDiscovered: a radius of 20
            // becomes 10, then 5 after a second piece. A MissingComponentException is logged
            // instead of counted.
            if (AIState != 5)
            {
                //Very safe, much wow. Have fun remembering this if you want to add more functionality.
                try
                {
                    EvidenceScript evidence = other.GetComponent<EvidenceScript>();
                    if (evidence.isDiscovered == false)
                    {
                        evidence.isDiscovered = true;
                        Debug.Log("PANIK!");
                        this.searchRadius /= 2;
                    }
                }
                catch (MissingComponentException)
                {
                    Debug.LogError("GameObject " + other.gameObject + " needs EvidenceScript to be discovered by detective!");
                }
            }
        }
    }

    private void TestForBodyFound()
    {
        RaycastHit raycastHit;
        Vector3 direction = searchTargetLocation - this.transform.position;
        // Casts up to 10 units toward searchTargetLocation and calls BodyFound if the first hit is
        // tagged Corpse.
        if (Physics.Raycast(this.transform.position, direction, out raycastHit, 10))
        {
            Debug.DrawRay(this.transform.position, direction, Color.cyan, 3f);
            if (raycastHit.transform.CompareTag("Corpse"))
            {
                BodyFound();
            }
            else
            {
                Debug.Log("Not seen");
            }
        }
    }

    private void BodyFound()
    {
        // Setting the destination to the current position stops the agent, and state 5 then
        // matches no FixedUpdate branch.
        Agent.SetDestination(this.transform.position);
        AIState = 5;
        Debug.Log("THERE'S A BODY! AAAAAA!");
        GM.DetectiveFoundBody();
    }

    void FixedUpdate()
    {
        // The state checks are separate ifs, not else-ifs, so a switch to state 2 here runs state
        // 2's selection in the same step.
        if (AIState == 1)
        {
            if (Vector3.Distance(this.transform.position, searchTargetLocation) <= searchRadius)
            {
                if (curious)
                {
                    AIState = 2;
                }
            }

            if (!curiosityOnCooldown)
            {
                StartCoroutine(DecreaseCooldown(curiousCooldown));
            }

            // Within half a unit of the current target, a new wander point is picked around the
            // same centre.
            if (Agent.remainingDistance < 0.5)
            {
                walkTarget = GetRandomLocation(searchRadius, searchTargetLocation);
                Agent.SetDestination(walkTarget);
            }
        }
        if (AIState == 2)
        {
            if (curiousTarget == null)
            {
                // A null list or a failed sight check leaves curiousTarget null, so reading its
                // transform throws. The catch then drops curiosity and returns the agent to
                // wandering.
                try
                {
                    curiousTarget = GetAnyVisibleTransform(GetGameObjectsInArea(AllHidingSpots, searchTargetLocation, searchRadius), "HidingSpot");
                    Agent.SetDestination(curiousTarget.transform.position);
                }
                catch (System.NullReferenceException)
                {
                    Debug.Log("No viable target this time");
                    this.curious = false;
                    AIState = 1;
                }
            }
        }
        if (AIState == 3)
        {
            Agent.SetDestination(this.transform.position);
            // Needs a HidingSpotScript on the spot. The agent stops, reads hasBody once, and
            // either calls BodyFound or goes back to state 1.
            if (PlaceToSearch.GetComponent<HidingSpotScript>().hasBody)
            {
                BodyFound();
            }
            else
            {
                Debug.Log("Nothing there this time");
                this.curious = false;
                curiousTarget = null;
                AIState = 1;
            }
        }
        // In every state except 0 and 5, the agent looks along an unlimited ray toward
        // searchTargetLocation, the point set at Start.
        if (AIState != 5 && AIState != 0)
        {
            RaycastHit raycastHit;
            Vector3 direction = searchTargetLocation - this.transform.position;
            if (Physics.Raycast(this.transform.position, direction, out raycastHit))
            {
                Debug.DrawRay(this.transform.position, direction, Color.cyan, 3f);
                if (raycastHit.transform.CompareTag("Corpse"))
                {
                    BodyFound();
                }
                else
                {
                    Debug.Log("Not seen");
                }
            }
        }
    }
}
