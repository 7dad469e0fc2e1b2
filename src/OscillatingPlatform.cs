using UnityEngine;

public class OscillatingPlatform : MonoBehaviour
{
    public Vector3 posA; // Specify the start point using Unity's editor
    public Vector3 posB; // Specify the end point using Unity's editor
    public float speed; // Specify the speed using Unity's editor
    public float shiftSpeed; // Specify the shift speed using Unity's editor
    public bool goingLeft = true;
    public bool showAtStart; // Specify if platform shows at start or not
    private GameManager game;

    public GameObject prefab;
    public Camera cam;
    private Renderer rend;

    // Temporary Variables
    private float leftEdge;
    private float rightEdge;
    private Vector3 screenPos;
    private float halfWidth;
    private Vector3 borders; // To work out upper and lower bounds of platform
    private float transitionTimer;
    public float necessaryTime;



    // Start is called before the first frame update
    void Start()
    {
        game = GameManager.Instance;
        rend = prefab.GetComponentInChildren<Renderer>();
        screenPos = Camera.main.WorldToScreenPoint(prefab.transform.position);
        // Computed once; the edge test uses ±borders.x, so it treats the view as centred on world
        // x = 0.
        borders = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Half the width, so the platform turns when its edge reaches the border, not its centre.
        halfWidth = rend.bounds.size.x / 2;


    }

    // Update is called once per frame
    void Update()
    {
        transitionTimer += Time.deltaTime;
        if ((goingLeft && prefab.transform.position.x < -borders.x + halfWidth) || (!goingLeft && prefab.transform.position.x > borders.x - halfWidth))
        {
            // Turns only while heading toward the edge it is past; necessaryTime is the minimum
            // number of seconds between these turns.
            if (transitionTimer > necessaryTime)
            {
                goingLeft = !goingLeft;
                transitionTimer = 0;
            }
        }
        if (goingLeft == true)
        {
            prefab.transform.position += -Vector3.right * shiftSpeed * Time.deltaTime;
        }
        else
        {
            prefab.transform.position += Vector3.right * shiftSpeed * Time.deltaTime;
        }


    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == ("Wall"))
        {
            // Wall hits flip direction at once and do not reset transitionTimer.
            goingLeft = !goingLeft;
        }
    }
}
