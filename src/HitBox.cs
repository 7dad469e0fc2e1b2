using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class HitBox : MonoBehaviour
{

    public Rigidbody baby;
    // Start is called before the first frame update
    void Start()
    {
        // Searches this object and its parents for a 3D Rigidbody; returns null if none is found.
        baby = GetComponentInParent<Rigidbody>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {

    }
}
