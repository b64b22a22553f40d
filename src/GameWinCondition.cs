/*
 * Gives the round two possible endings. A 120-second countdown ends it as lost, and a Bell-tagged
 * collider entering this trigger ends it as won. Either way the shared screen shows the result
 * text, and five seconds later the Start Menu scene is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameWinCondition : MonoBehaviour
{
    public GameObject _victoryScreen;

    void Start()
    {
        StartCoroutine(WaitForSecondsTillGameOver(120));
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Without an assigned victory screen, a bell that arrives is ignored.
        if (_victoryScreen)
        {
            if (collision.tag == "Bell")
            {
                _victoryScreen.SetActive(true);
                _victoryScreen.GetComponentInChildren<TextMeshProUGUI>().SetText("YOU DID IT!");
                StartCoroutine(WaitForSeconds(5));
            }
        }
    }
    /// <summary>
    /// Called both by the countdown and by Bell when it is destroyed, and sets whatever text it is
    /// given.
    /// </summary>
    public void setGameOver(string text)
    {
        _victoryScreen.SetActive(true);
        _victoryScreen.GetComponentInChildren<TextMeshProUGUI>().SetText(text);
        StartCoroutine(WaitForSeconds(5));
    }

    IEnumerator WaitForSeconds(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        SceneManager.LoadScene("Start Menu", LoadSceneMode.Single);
    }

    IEnumerator WaitForSecondsTillGameOver(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        setGameOver("Game Over");
    }
}
