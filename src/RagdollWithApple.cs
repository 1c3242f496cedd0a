/*
 * Ragdoll that ends the round on its first arrow hit and has no health. On Start it registers
 * itself as the apple manager's enemy. On a hit it plays a sound, calls GameOver(true), switches
 * the struck body to physics, pushes it along the impact velocity and spawns blood.
 */
using UnityEngine;

public class RagdollWithApple : BaseRagdoll
{
    public Transform spawnerApple;
    public AudioClip soundDamage2;
    public MenuInGame menuInGame;

    private void Start()
    {
        AppleGameManager manager = BaseGameManager.instance.GetAppleGameManager();
        if (manager)
        {
            manager.enemy = this;
        }
    }

    public override void ContactWithArrow(Arrow arrow, Collision2D coll, float forcePower)
    {
        Debug.Log("RagdollWithApple ContactWithArrow = " + arrow.IsConnect());
        if (isDead) return;
        if (SoundManager.instance && SoundManager.instance.isSound)
        {
            GetComponent<AudioSource>().PlayOneShot(soundDamage2);
        }

        MenuInGame menuInGame = FindObjectOfType<MenuInGame>();
        if (menuInGame)
        {
            menuInGame.GameOver(true);
        }

        RagdollRefreshJointsScript refreshScript = coll.gameObject.GetComponentInParent<RagdollRefreshJointsScript>();
        if (refreshScript)
        {
            refreshScript.EnablePhysic();
        }

        coll.rigidbody.AddForce(coll.relativeVelocity * forcePower);

        AddBlood(true, coll.transform.position, arrow.gameObject.transform.eulerAngles);
    }

    /// <summary>
    /// Always spawns the largest blood prefab, tilted 130 degrees from the arrow's rotation, and
    /// removes it after seven seconds; all three prefabs must be assigned.
    /// </summary>
    private void AddBlood(bool isHead, Vector3 position, Vector3 rot)
    {
        if (prefabBloodMax && prefabBloodMiddle && prefabBloodMin)
        {
            rot.z += 130;
            GameObject effectBlood = Instantiate(prefabBloodMax, position, Quaternion.Euler(rot));
            Destroy(effectBlood, 7.0f);
        }
    }
}
