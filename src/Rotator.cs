/*
 * Spins the first child of this object about its y axis at speed degrees per second, finding that
 * child lazily in Update.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    Transform child = null;
    public float speed = 3f;

    void Awake()
    {
    }
    
    void Update()
    {
        if (!child)
        {
            foreach (Transform t in this.transform)
            {
                child = t;
                return;
            }
        }
        if (child)
            child.Rotate(new Vector3(0f, Time.deltaTime * speed, 0f));
    }
}
