using UnityEngine;

/// <summary>
/// Moves its bricks down the screen while a round runs. A brick that passes below the bottom edge of the view goes
/// back above the top and is worth points.
/// </summary>
public class BricksParallaxer : MonoBehaviour
{
    public delegate void BrickDelegate(int points);
    public static event BrickDelegate BrickOffscreen;       // GameManager adds the points to the score

    public Transform[] bricks;
    public float speed;
    public int points;

    private Vector3[] startingPositions;

    void Start()
    {
        startingPositions = new Vector3[bricks.Length];
        for (int i = 0; i < bricks.Length; i++)
        {
            startingPositions[i] = bricks[i].position;
        }
    }

    void OnEnable()
    {
        GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
    }

    void OnDisable()
    {
        GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
    }

    void Update()
    {
        if (GameManager.Instance.GameOver)
        {
            return;
        }

        float bottom = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y;
        float top = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).y;
        foreach (Transform brick in bricks)
        {
            brick.position += Vector3.down * speed * Time.deltaTime;
            if (brick.position.y < bottom)
            {
                // As far above the top as it has passed below the bottom.
                var pos = brick.position;
                pos.y = top + (bottom - pos.y);
                brick.position = pos;
                if (BrickOffscreen != null)
                {
                    BrickOffscreen(points);
                }
            }
        }
    }

    /// <summary>
    /// Puts the bricks back where they started, for the next round.
    /// </summary>
    void OnGameOverConfirmed()
    {
        for (int i = 0; i < bricks.Length; i++)
        {
            bricks[i].position = startingPositions[i];
        }
    }
}
