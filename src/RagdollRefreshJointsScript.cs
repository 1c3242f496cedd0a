using UnityEngine;

public class RagdollRefreshJointsScript : MonoBehaviour
{
    /// <summary>
    /// Hands every body under this object from the animation to the physics.
    /// </summary>
    public void EnablePhysic()
    {
        foreach (Rigidbody2D body in gameObject.GetComponentsInChildren<Rigidbody2D>())
        {
            body.isKinematic = false;
        }
    }
}
