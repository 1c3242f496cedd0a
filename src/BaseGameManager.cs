using UnityEngine;

/// <summary>
/// Runs a round: lets the hero shoot, keeps the score and brings on enemy after enemy. A mode's
/// own manager sits on the same object.
/// </summary>
public class BaseGameManager : MonoBehaviour
{
    public static BaseGameManager instance;
    public RagdollWithBow hero;
    public GameObject enemyPrefab;
    public Transform spawnPointEnemy;
    public int score;
    private RagdollWithBow enemy;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        hero.SetAccessShoot(true);
        if (enemyPrefab)
        {
            SpawnEnemy();
        }
    }

    public AppleGameManager GetAppleGameManager()
    {
        return GetComponent<AppleGameManager>();
    }

    public BottlesGameManager GetBottlesGameManager()
    {
        return GetComponent<BottlesGameManager>();
    }

    public void IncScore()
    {
        score += 1;
    }

    /// <summary>
    /// The dead enemy is cleared away and the next one takes its place.
    /// </summary>
    public void AddNewEnemy()
    {
        enemy.ChangeChildrenPhysicLayer();
        SpawnEnemy();
    }

    private void SpawnEnemy()
    {
        enemy = Instantiate(enemyPrefab, spawnPointEnemy.position, Quaternion.identity).GetComponent<RagdollWithBow>();
        enemy.SetAccessShoot(true);
    }
}
