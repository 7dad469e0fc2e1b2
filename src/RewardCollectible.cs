using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collectible that the baby catches. It shows the first level whose achieved count is below its required
/// count, or the last level once all are met.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class RewardCollectible : MonoBehaviour
{
    /// <summary>
    /// Set when a round starts, so GameManager raises DisplayCollectible from then on.
    /// </summary>
    public static Sprite currentSprite;
    /// <summary>
    /// 1 for the first collectible of a round; Leaderboard.SetAndGetName takes currentCollectible - 1 as the count
    /// caught.
    /// </summary>
    public int currentCollectible;

    void OnEnable()
    {
        GameManager.OnGameStarted += OnGameStarted;
        GameManager.DisplayCollectible += DisplayCollectible;
    }

    void OnDisable()
    {
        GameManager.OnGameStarted -= OnGameStarted;
        GameManager.DisplayCollectible -= DisplayCollectible;
    }

    void OnGameStarted()
    {
        currentCollectible = 1;
        DisplayCollectible();
    }

    void DisplayCollectible()
    {
        List<Dictionary<string, object>> levels = GameManager.collectibleLevels;
        Dictionary<string, object> level = levels[levels.Count - 1];
        foreach (Dictionary<string, object> candidate in levels)
        {
            if ((int)candidate["achieved"] < (int)candidate["required"])
            {
                level = candidate;
                break;
            }
        }
        currentSprite = GameManager.Instance.progress.GetComponent<Progress>().GetSprite(level["name"] as string);
        GetComponent<SpriteRenderer>().sprite = currentSprite;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the baby's hit box catches it.
        if (other.GetComponent<HitBox>() != null)
        {
            GameManager.Instance.AddCollectible(currentSprite.name, tag);
            currentCollectible++;
        }
    }
}
