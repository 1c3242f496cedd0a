using UnityEngine;

public class BottlesGameManager : MonoBehaviour
{
    public int lives = 3;

    /// <summary>
    /// A bottle was lost; with no lives left the round is lost.
    /// </summary>
    public void DecreaseLive()
    {
        lives -= 1;
        if (lives == 0)
        {
            FindObjectOfType<MenuInGame>().GameOver(false);
        }
    }
}
