using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows 3, 2, 1 on its Text, one second each, every time it is enabled, then raises OnCountdownFinished.
/// </summary>
[RequireComponent(typeof(Text))]
public class CountdownText : MonoBehaviour
{
    public delegate void CountdownFinished();
    public static event CountdownFinished OnCountdownFinished;     // GameManager starts the round

    Text countdown;

    void OnEnable()
    {
        countdown = GetComponent<Text>();
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        for (int count = 3; count > 0; count--)
        {
            countdown.text = count.ToString();
            yield return new WaitForSeconds(1);
        }

        if (OnCountdownFinished != null)
        {
            OnCountdownFinished();
        }
    }
}
