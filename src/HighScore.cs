using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour
{
    Text score;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Reads the value on every enable, so it shows the HighScore saved at the last death.
    /// </summary>
    private void OnEnable()
    {
        score = GetComponent<Text>();
        score.text = "High Score: " + PlayerPrefs.GetInt("HighScore");
    }
}
