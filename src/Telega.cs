/*
 * Moves an object sideways in fixed steps and spins its two wheels while it moves. It registers
 * with the apple manager, randomizes the wheel angles and takes steps from the D and A keys or the
 * public Move methods. Each step covers 2 units at 2 units per second and ends by notifying the
 * apple manager through EndMove.
 */
using UnityEngine;

public class Telega : MonoBehaviour {

    public Transform wheel1;
    public Transform wheel2;

    private float moveSpeed = 2.0f;
    private float distanceMove = 2.0f;

    private bool isMoving;
    private Vector3 targetPosition;
    /// <summary>
    /// Number of steps taken right, kept between 0 and 10; left steps can only undo right ones.
    /// </summary>
    private int iterationMove;

	// Use this for initialization
	void Start () {

        AppleGameManager manager = BaseGameManager.instance.GetAppleGameManager();
        if (manager)
        {
            manager.telega = this;
        }

        Vector3 eulerWheel1 = wheel1.localEulerAngles;
        Vector3 eulerWheel2 = wheel2.localEulerAngles;

        eulerWheel1.z = Random.Range(0, 360);
        eulerWheel2.z = Random.Range(0, 360);

        wheel1.localEulerAngles = eulerWheel1;
        wheel2.localEulerAngles = eulerWheel2;

        targetPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.D))
        {
            MoveRight();
        }
        else if (Input.GetKeyDown(KeyCode.A))
        {
            MoveLeft();
        }

        MoveToTarget();
	}

    public void MoveLeft()
    {
        // Left is refused at step 0, so the object never moves left of its starting position.
        if (isMoving || (iterationMove <= 0))
        {
            return;
        }

        isMoving = true;
        iterationMove -= 1;
        targetPosition -= Vector3.right * distanceMove;
    }

    public void MoveRight()
    {
        // Requests made while moving are dropped, as in MoveLeft; one at step 10 still calls
        // EndMove, so the apple manager is notified at once.
        if (isMoving)
        {
            return;
        }

        if (iterationMove >= 10)
        {
            EndMove();
            return;
        }

        isMoving = true;
        iterationMove += 1;
        targetPosition += Vector3.right * distanceMove;
    }

    private void MoveToTarget()
    {
        if (isMoving)
        {
            // MoveTowards returns the target exactly on the last step, which lets the equality
            // test below end the move.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

            Vector3 eulerWheel1 = wheel1.localEulerAngles;
            Vector3 eulerWheel2 = wheel2.localEulerAngles;

            // Wheels turn by moveSpeed times 70, 140 degrees per second, in the same direction for
            // both move directions.
            eulerWheel1.z -= moveSpeed * Time.deltaTime * 70;
            eulerWheel2.z -= moveSpeed * Time.deltaTime * 70;

            wheel1.localEulerAngles = eulerWheel1;
            wheel2.localEulerAngles = eulerWheel2;

            if (transform.position == targetPosition)
            {
                EndMove();
            }
        }
    }

    private void EndMove()
    {
        isMoving = false;
        if (BaseGameManager.instance && BaseGameManager.instance.GetAppleGameManager())
        {
            BaseGameManager.instance.GetAppleGameManager().EndMoveTelega();
        }
    }
}
