using UnityEngine;

/// <summary>
/// The player. While a round runs, it dies once when it falls below the bottom edge of the main camera's view.
/// </summary>
public class Baby : MonoBehaviour
{
    public Animator animator;
    /// <summary>
    /// Cleared by GameManager when a countdown starts.
    /// </summary>
    public static bool isDead;

    public delegate void PlayerDelegate();
    public static event PlayerDelegate OnPlayerDied;       // GameManager shows the game over page

    void Update()
    {
        if (GameManager.Instance.GameOver || isDead)
        {
            return;
        }

        // Screen point (0, 0) is the bottom-left corner of the view.
        float bottom = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y;
        if (transform.position.y < bottom)
        {
            isDead = true;
            animator.SetBool("isDead", true);
            if (OnPlayerDied != null)
            {
                OnPlayerDied();
            }
        }
    }
}
