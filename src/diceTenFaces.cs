/*
 * Animates a thrown ten-sided die whose result is chosen beforehand. Start flings it toward a
 * point at radiusDiceObj from the world origin, and AsistRot freezes its physics after rotTimer
 * seconds. Update then eases it onto targetRotation[diceRoll], and showUI spawns the number label.
 */
using UnityEngine;

public class diceTenFaces : MonoBehaviour
{
    public Rigidbody rb;
    public Vector3 direction;
    public float forceAmount = 3f;
    public Vector3[] targetRotation;
    public Vector3 currentRotation;
    public float lerpSpeed = 0.1f;
    public bool rotSafe;
    public float rotTimer = 3f;
    public int diceRoll;
    public Rigidbody UIdisplayer;
    public float numberOffset = 3f;
    public float showTimer = 3f;
    public Material[] material;

    // Start is called before the first frame update
    void Start()
    {
        // The impulse grows with the distance to the target, so a die spawned farther away is
        // thrown harder.
        direction = new Vector3(GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>().radiusDiceObj * Mathf.Cos(GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>().diceAng), 0, GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>().radiusDiceObj * Mathf.Sin(GameObject.FindGameObjectWithTag("GameManager").GetComponent<gameManager>().diceAng)) - transform.position;
        rb = GetComponent<Rigidbody>();
        rb.AddForce(direction * forceAmount, ForceMode.Impulse);
        Invoke("AsistRot", rotTimer);
    }

    // Update is called once per frame
    public void Update()
    {
        if (rotSafe)
        {
            // Each frame closes a fraction lerpSpeed * deltaTime of the remaining gap, e.g. 0.1 *
            // 0.02 = 0.2% at 50 fps, so the die settles slowly.
            currentRotation = new Vector3(Mathf.Lerp(currentRotation.x, targetRotation[diceRoll].x, lerpSpeed * Time.deltaTime),
                                      Mathf.Lerp(currentRotation.y, targetRotation[diceRoll].y, lerpSpeed * Time.deltaTime),
                                      Mathf.Lerp(currentRotation.z, targetRotation[diceRoll].z, lerpSpeed * Time.deltaTime));
            transform.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, currentRotation.z);
        }
    }


    public void AsistRot()
    {
        // Starting from the die's current angles keeps it from jumping once physics stops.
        currentRotation = transform.eulerAngles;
        rotSafe = true;
        rb.isKinematic = true;
        Invoke("showUI", showTimer);
    }
    public void showUI()
    {
        Rigidbody digit = Instantiate(UIdisplayer, transform.position + new Vector3(0, numberOffset, 0), transform.rotation);//muestro el número que cayó en el dado
        // diceRoll is zero-based, so index 6 is shown as 7.
        digit.GetComponent<UIsimpleAdmin>().myText.text = (diceRoll + 1).ToString();
    }
}
