using UnityEngine;

/// <summary>
/// Flies once shot; on its first collision it sticks in what it hit and hands the hit to the
/// ragdoll above it.
/// </summary>
public class Arrow : MonoBehaviour
{
    /// <summary>
    /// Scales the contact's relative velocity into the push given to the struck part.
    /// </summary>
    public float forcePower = 1.0f;
    private bool isConnect;

    public void Shoot(Vector2 velocity)
    {
        GetComponent<Rigidbody2D>().velocity = velocity;
    }

    public bool IsConnect()
    {
        return isConnect;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (isConnect)
        {
            return;
        }

        isConnect = true;
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        body.velocity = Vector2.zero;
        body.isKinematic = true;
        transform.SetParent(coll.transform);

        BaseRagdoll ragdoll = coll.gameObject.GetComponentInParent<BaseRagdoll>();
        if (ragdoll)
        {
            ragdoll.ContactWithArrow(this, coll, forcePower);
        }
    }
}
