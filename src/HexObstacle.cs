/*
 * Once smashTimer seconds have passed after Start, the obstacle becomes lethal. From then on, for
 * each object it overlaps, it destroys Explorer objects and deactivates terrain hexes and hex
 * walls.
 */
using UnityEngine;

public class HexObstacle : MonoBehaviour
{
    public bool smasher;
    public float smashTimer = 0.5f;

    public void Start()
    {
        Invoke("smash", smashTimer);
    }

    public void smash()
    {
        smasher = true;
    }
    void OnTriggerStay(Collider other)
    {
        if (smasher)
        {
            if (other.tag == "Explorer")
            {
                Destroy(other.gameObject);
            }

            // An object is switched off only if it has both the tag and the matching component.
            if (other.tag == "HexBase" && other.GetComponent<HexBase>() != null)
            {
                other.gameObject.SetActive(false);
            }
            if (other.tag == "HexWall" && other.GetComponent<ParedHexHijo>() != null)
            {
                other.GetComponent<ParedHexHijo>().enabled = false;
                other.gameObject.SetActive(false);
            }
        }
    }
}
