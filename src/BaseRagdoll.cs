using UnityEngine;

/// <summary>
/// A body that arrows can hit; each kind decides what a hit does.
/// </summary>
public abstract class BaseRagdoll : MonoBehaviour
{
    public bool isDead;
    public GameObject prefabBloodMax;
    public GameObject prefabBloodMiddle;
    public GameObject prefabBloodMin;

    public abstract void ContactWithArrow(Arrow arrow, Collision2D coll, float forcePower);
}
