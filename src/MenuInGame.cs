using UnityEngine;

public class MenuInGame : MonoBehaviour
{
    public GameObject panelWin;
    public GameObject panelLose;
    public GameObject prefabPlusDiamonds;

    public void GameOver(bool isWin)
    {
        panelWin.SetActive(isWin);
        panelLose.SetActive(!isWin);
    }

    /// <summary>
    /// Adds to the saved diamonds and shows "+count" at the point for a second.
    /// </summary>
    public void AddPlusDiamonds(int count, Vector3 position)
    {
        PlayerPrefs.SetInt("diamonds", PlayerPrefs.GetInt("diamonds", 0) + count);

        GameObject effect = Instantiate(prefabPlusDiamonds, position, Quaternion.identity);
        effect.GetComponent<TextMesh>().text = "+" + count;
        Destroy(effect, 1.0f);
    }
}
