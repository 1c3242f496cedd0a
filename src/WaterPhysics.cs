/*
 * Lowers gravity on any rigidbody entering the trigger, to 0.5 for objects named Bow or Arrow and
 * 0.15 for others, then cycles the body through sleep and wake.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterPhysics : MonoBehaviour {

    private List<Rigidbody2D> bodies = new List<Rigidbody2D>();

	void Start () {
	}
	
	void Update () {
	}

    private void OnTriggerEnter2D(Collider2D other)
    {
        Rigidbody2D rb = other.gameObject.GetComponent<Rigidbody2D>();
        if (rb)
        {
            if (other.gameObject.name == "Bow" || other.gameObject.name == "Arrow")
            {
                rb.gravityScale = 0.5f;
            }
            else
            {
                rb.gravityScale = 0.15f;
            }

            rb.Sleep();
            rb.WakeUp();
        }
    }
}
