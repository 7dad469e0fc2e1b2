using UnityEngine;

/// <summary>
/// Holds the collectibles' sprites, named as the levels in GameManager.collectibleLevels.
/// </summary>
public class Progress : MonoBehaviour
{
    public Sprite[] sprites;

    /// <summary>
    /// The sprite of that name, or null when none has it.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        foreach (Sprite sprite in sprites)
        {
            if (sprite.name == name)
            {
                return sprite;
            }
        }
        return null;
    }
}
