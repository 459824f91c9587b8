/*
 * Marks an evidence object; the detective sets isDiscovered once it counts it.
 */
using UnityEngine;

public class EvidenceScript : MonoBehaviour
{
    public bool isDiscovered = false;

}
