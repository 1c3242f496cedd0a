using Multiplayer;
using UnityEngine;

/// <summary>
/// Kept across scene loads: finds a quick match, sends the hero's drags to the peer and lets the
/// peer's drags drive player1.
/// </summary>
public class MultiplayerController : MonoBehaviour, IMatchListener
{
    public static MultiplayerController instance;
    public bool isStartMultiplayerMatch;
    public RagdollWithBow player1;

    private void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartMatchMaking()
    {
        MatchService.QuickMatch(this);
    }

    public void Leave()
    {
        MatchService.Leave(this);
    }

    public void OnRoomConnected()
    {
        isStartMultiplayerMatch = true;
        FindObjectOfType<FindMatchMultiplayer>().Play();
    }

    /// <summary>
    /// A message is the drag phase and the drag's start and end points, as five floats.
    /// </summary>
    public void SendMyUpdate(int typeTouch, float startX, float startY, float endX, float endY)
    {
        byte[] data = new byte[20];
        System.Buffer.BlockCopy(new float[] { typeTouch, startX, startY, endX, endY }, 0, data, 0, 20);
        MatchService.SendMessage(this, data);
    }

    public void OnMessage(byte[] data)
    {
        float[] values = new float[5];
        System.Buffer.BlockCopy(data, 0, values, 0, 20);
        Vector2 start = new Vector2(values[1], values[2]);
        Vector2 end = new Vector2(values[3], values[4]);
        switch ((int)values[0])
        {
            case 1:
                player1.TouchBegan(start, false);
                break;
            case 2:
                player1.TouchMoved(end, false);
                break;
            case 3:
                player1.TouchEnded(end, false);
                break;
        }
    }
}
