/*
 * Randomly reorders the Players list in place using a Fisher–Yates swap pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shuffle : MonoBehaviour
{
    public List<Player> Players;

    public void ShufflePlayers()
    {
        for (int i = Players.Count - 1; i > 0; i--)
        {
            // The int overload excludes its maximum, so i + 1 lets index i keep its own element.
            int randomIndex = Random.Range(0, i + 1);
            Player jugador = Players[i];
            Players[i] = Players[randomIndex];
            Players[randomIndex] = jugador;
        }
    }
}
