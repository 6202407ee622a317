using UnityEngine;

public class lookAtCamera : MonoBehaviour
{
    public Transform target;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a MainCamera-tagged object at Start. The target is cached, so a later camera swap
        // is not followed.
        target = GameObject.FindGameObjectWithTag("MainCamera").transform;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(target);
    }
}
