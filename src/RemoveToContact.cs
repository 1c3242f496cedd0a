/*
 * Destroys whatever enters this trigger; objects tagged Bottle also make the bottles manager lose
 * a life.
 */
using UnityEngine;

public class RemoveToContact : MonoBehaviour {

    private void OnTriggerEnter2D(Collider2D other)
    {
        BottlesGameManager script = BaseGameManager.instance.GetBottlesGameManager();
        if ((other.gameObject.tag == "Bottle") && script)
        {
           script.DecreaseLive();
        }
        Destroy(other.gameObject);
    }
}
