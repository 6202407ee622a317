using UnityEngine;

public class deathTimer : MonoBehaviour
{
    public float deathtimer = 0.1f;
    // Start is called before the first frame update
    void Start()
    {
        // Removes its own object after deathtimer seconds; Invoke calls destroy by name.
        Invoke("destroy", deathtimer);
    }
    void destroy()
    {
        Destroy(this.gameObject);
    }
}
