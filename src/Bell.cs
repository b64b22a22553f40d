/*
 * Shows the Game Over screen through the linked win condition when this object is destroyed, if
 * one is assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Bell : MonoBehaviour
{
    public GameWinCondition _gameWinCondition;

    void OnDestroy()
    {
        if (_gameWinCondition)
        {
            _gameWinCondition.setGameOver("Game Over");
        }
    }
}
