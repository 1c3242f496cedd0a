using UnityEngine;

public class AppleGameManager : MonoBehaviour
{
    public RagdollWithApple enemy;
    public Telega telega;
    public GameObject prefabApple;
    private GameObject apple;

    /// <summary>
    /// Once the cart stops, a fresh apple is put on the target's head in place of the old one.
    /// </summary>
    public void EndMoveTelega()
    {
        if (apple)
        {
            Destroy(apple);
        }
        apple = Instantiate(prefabApple, enemy.spawnerApple.position, Quaternion.identity);
    }
}
