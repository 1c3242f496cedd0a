/*
 * Starts matchmaking when the scene opens; Back leaves the match and loads MainMenu, while Play
 * loads PlayMultiplayer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FindMatchMultiplayer : MonoBehaviour {

	void Start () {
        MultiplayerController.instance.StartMatchMaking();
	}
	
    public void ClickBack()
    {
        MultiplayerController.instance.Leave();
        SceneManager.LoadScene("MainMenu");
    }

    public void Play()
    {
        SceneManager.LoadScene("PlayMultiplayer");
    }
}
