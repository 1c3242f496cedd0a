/*
 * Drives a bow-wielding ragdoll for both the player and enemies. For the player, Update turns
 * mouse press, drag and release into TouchBegan, TouchMoved and TouchEnded. During a match, each
 * frame's touch phase and positions are then sent to the multiplayer controller. The drag vector
 * sets an aim angle and a draw length from 0 to 1, which samples the aiming animation and sets
 * arrow speed on release. Arrow hits lower health, and at zero the character becomes a physics
 * ragdoll, reports to the managers and drops its bow.
 */
using UnityEngine;

public class RagdollWithBow : BaseRagdoll
{
    protected Animator animator;
    /// <summary>
    /// Drag start and current end in world space; both are reset to zero after a release has been
    /// sent.
    /// </summary>
    protected Vector2 startPosition, endPosition;
    /// <summary>
    /// Draw strength from 0 to 1, derived from drag distance in prepareArrow and cleared after each
    /// shot.
    /// </summary>
    private float length;
    public GameObject aimObject;
    public GameObject arrowPrefab;
    public Transform transformForArrow;
    public GameObject bowBody, arrowBody;
    public GameObject touchCircleBegin, touchCircleEnd;
    private LineRenderer touchesLineRenderer;
    public GameObject healthViewObject;
    public GameObject healthGreen;
    /// <summary>
    /// Enemies ignore mouse input, accept any aim direction when mirrored, shoot on the EnemyArrow
    /// layer and award score and diamonds when hit.
    /// </summary>
    public bool isEnemy;
    public int maxHealth;
    public int currentHealth;

    public Transform bowString1;
    public Transform bowString2;
    /// <summary>
    /// Rest pose of the strings, captured in Start2 and used to undo animation changes.
    /// </summary>
    private Vector3 rotationBowString1, rotationBowString2;
    private Vector3 scaleBowString1, scaleBowString2;

    public MenuInGame menuInGame;

    public AudioClip soundAiming;
    public AudioClip soundShoot;
    public AudioClip soundDamage1;
    public AudioClip soundDamage2;

    protected float reloadDuration = 0.0f;
    private bool isReloading = false;
    /// <summary>
    /// Stays false until SetAccessShoot(true), so no touch does anything before then.
    /// </summary>
    private bool isAccessShoot;

    /// <summary>
    /// Last accepted touch phase: 0 before any touch, 1 press, 2 drag, 3 release. It keeps its
    /// value when a touch is rejected and is sent with every update.
    /// </summary>
    private int typeTouch = 0;

    private void Start()
    {
        Start2();
        menuInGame = FindObjectOfType<MenuInGame>();
    }

    /// <summary>
    /// Captures the strings' rest transform, caches the animator and line renderer, and sizes the
    /// health bar. Registers this instance as player1 whenever a match has started, and a non-enemy
    /// as the manager's hero. bowString1 and bowString2 must be assigned.
    /// </summary>
    public void Start2()
    {
        menuInGame = FindObjectOfType<MenuInGame>();
        rotationBowString1 = bowString1.localEulerAngles;
        rotationBowString2 = bowString2.localEulerAngles;
        scaleBowString1 = bowString1.localScale;
        scaleBowString2 = bowString2.localScale;

        animator = GetComponent<Animator>();
        if (touchCircleEnd)
        {
            touchesLineRenderer = touchCircleEnd.GetComponent<LineRenderer>();
        }

        RefreshHealth();

        if (MultiplayerController.instance && MultiplayerController.instance.isStartMultiplayerMatch)
        {
            MultiplayerController.instance.player1 = this;
        }

        if (!isEnemy && BaseGameManager.instance)
        {
            BaseGameManager.instance.hero = this;
        }
    }

    /// <summary>
    /// Runs after animation each frame and restores the strings' original x scale, so animation can
    /// change their other axes but never the x scale.
    /// </summary>
    void LateUpdate()
    {
        if (bowString1 && bowString2)
        {
            Vector3 tempScale = bowString1.localScale;
            tempScale.x = scaleBowString1.x;
            bowString1.localScale = tempScale;

            tempScale = bowString2.localScale;
            tempScale.x = scaleBowString2.x;
            bowString2.localScale = tempScale;
        }
    }

    private void Update()
    {
        if (isEnemy) {
            return;
        }

        // Only one phase runs per frame, and each is followed by a send, so the remote side sees
        // press, drag and release in order.
        if (Input.GetMouseButtonDown(0))
        {
            TouchBegan(Input.mousePosition, true);
            TrySendMultiplayerData();
        }
        else if (Input.GetMouseButton(0))
        {
            TouchMoved(Input.mousePosition, true);
            TrySendMultiplayerData();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            TouchEnded(Input.mousePosition, true);
            TrySendMultiplayerData();
        }
    }

    public void TrySendMultiplayerData()
    {
        if (MultiplayerController.instance && MultiplayerController.instance.isStartMultiplayerMatch)
        {
            MultiplayerController.instance.SendMyUpdate(typeTouch, startPosition.x, startPosition.y, endPosition.x, endPosition.y);
        }

        // Positions are cleared only after the release has been sent, so the remote side still
        // receives the final drag.
        if (typeTouch == 3)
        {
            startPosition = Vector2.zero;
            endPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Ignored without shoot access, while reloading, when dead or while time is paused; of the
    /// three touch handlers, only this one checks the pause.
    /// </summary>
    public void TouchBegan(Vector2 point, bool needConvert)
    {
        if (!isAccessShoot)
        {
            return;
        }

        if (isReloading)
        {
            return;
        }

        if (isDead) {
            return;
        }

        if (Time.timeScale == 0.0f)
        {
            return;
        }

        length = 0.0f;
        typeTouch = 1;

        if (SoundManager.instance && SoundManager.instance.isSound)
        {
            GetComponent<AudioSource>().PlayOneShot(soundAiming);
        }

        // Clears pending triggers and forces one animator update so the aim state is entered this
        // frame rather than the next.
        animator.Stop();
        animator.StopPlayback();
        animator.ResetTrigger("resetAim");
        animator.ResetTrigger("shoot");
        animator.SetTrigger("aim");
        animator.Update(Time.deltaTime);

        // With needConvert true the point is a screen position, projected onto the z = 0 plane;
        // with false the caller supplies world coordinates.
        if (needConvert)
        {
            startPosition = GetWorldPositionOnPlane(point, 0);
            endPosition = GetWorldPositionOnPlane(point, 0);
        }
        else
        {
            startPosition = point;
            endPosition = point;
        }

        if (touchCircleBegin && touchCircleEnd)
        {
            touchCircleBegin.SetActive(true);
            touchCircleEnd.SetActive(true);
        }

        prepareArrow();
    }

    public void TouchMoved(Vector2 point, bool needConvert)
    {
        if (!isAccessShoot)
        {
            return;
        }

        if (isReloading)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        typeTouch = 2;

        if (needConvert)
        {
            endPosition = GetWorldPositionOnPlane(point, 0);
        }
        else
        {
            endPosition = point;
        }

        prepareArrow();
    }

    public void TouchEnded(Vector2 point, bool needConvert)
    {
        if (!isAccessShoot)
        {
            return;
        }

        if (isReloading)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        typeTouch = 3;

        if (needConvert)
        {
            endPosition = GetWorldPositionOnPlane(point, 0);
        }
        else
        {
            endPosition = point;
        }

        // The aim is recomputed at the release point before firing, so the final drag position
        // sets angle and speed.
        prepareArrow();
        shootArrow();

        if (touchCircleBegin && touchCircleEnd)
        {
            touchCircleBegin.SetActive(false);
            touchCircleEnd.SetActive(false);
        }

        animator.Rebind();
    }

    /// <summary>
    /// Casts a ray from the main camera through the screen point and returns where it meets the
    /// plane facing +z at depth z.
    /// </summary>
    public static Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        Plane plane = new Plane(Vector3.forward, new Vector3(0, 0, z));
        float distance;
        plane.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    private float normalizeAngle(float angle)
    {
        while (angle > 360)
            angle -= 360;
        while (angle < 0)
            angle += 360;
        return angle;
    }

    /// <summary>
    /// Player aiming needs both touch circles assigned and active; otherwise nothing is aimed and
    /// length keeps its value.
    /// </summary>
    private void prepareArrow()
    {
        if (!isEnemy)
        {
            if (!touchCircleBegin || !touchCircleEnd)
            {
                return;
            }

            if (!touchCircleBegin.activeSelf || !touchCircleEnd.activeSelf)
            {
                return;
            }
        }

        RefreshTouchCircles();

        // The angle is the drag direction turned by 180 degrees, so pulling back aims forward.
        // Example: a drag from (0,0) to (-3,-3) gives atan2 -135, normalized to 225, so the angle
        // is 45.
        var vector = endPosition - startPosition;
        var angle = normalizeAngle(Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg) - 180;
        float maxLength = 1.0f;
        // Facing right (positive x scale), any direction works but is clamped to ±60 degrees.
        // Length is (distance - 1) / 5, capped at 1: distance 3.5 gives 0.5, under 1 gives 0, and
        // 6 or more gives 1.
        if (transform.localScale.x > 0)
        {
            angle = Mathf.Clamp(angle, -60, +60);
            aimObject.transform.eulerAngles = new Vector3(0, 0, angle);
            length = Mathf.Max(0, vector.magnitude - 1) / 5f;
            length = Mathf.Clamp(length, 0, maxLength);
        }
        else if (((angle >= -180) && (angle <= -120)) || ((angle >= +120) && (angle <= +180)) || isEnemy)
        {
            // Reached when mirrored. The player's aim updates only for angles within 60 degrees of
            // ±180, a drag toward +x; other angles keep the previous aim and length, while enemies
            // skip that test. The aim is turned back by 180 degrees.
            aimObject.transform.eulerAngles = new Vector3(0, 0, angle - 180);
            length = Mathf.Max(0, vector.magnitude - 1) / 5f;
            length = Mathf.Clamp(length, 0, maxLength);
        }

        // The draw length 0..1 is used as the sample time in the aiming clip, so the pose follows
        // the pull.
        SetAnimationFrameForAiming(length);
    }

    /// <summary>
    /// A release under 0.2 length only plays resetAim and fires nothing; otherwise shoot plays and
    /// an arrow is spawned. The shot sound plays in both cases.
    /// </summary>
    private void shootArrow()
    {
        if (SoundManager.instance && SoundManager.instance.isSound)
        {
            GetComponent<AudioSource>().PlayOneShot(soundShoot);
        }

        animator.StopPlayback();
        animator.ResetTrigger("aim");

        if (length < 0.2)
        {
            animator.SetTrigger("resetAim");
        }
        else
        {
            animator.SetTrigger("shoot");
            AddPhysArrow();
        }
        animator.StopPlayback();

        aimObject.transform.eulerAngles = Vector3.zero;

        length = 0.0f;
    }

    /// <summary>
    /// Samples every clip named AimingWithBow at the given time directly on this object, outside
    /// the state machine.
    /// </summary>
    private void SetAnimationFrameForAiming(float time)
    {
        animator.StopPlayback();
        RuntimeAnimatorController ac = animator.runtimeAnimatorController;
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name == "AimingWithBow")
            {
                ac.animationClips[i].SampleAnimation(gameObject, time);
            }
        }
    }

    private void EndReloading()
    {
        isReloading = false;
    }

    /// <summary>
    /// Sets the reload flag before spawning, so only one arrow can leave per reload window even if
    /// this is called again.
    /// </summary>
    private void AddPhysArrow()
    {
        if (isReloading)
        {
            return;
        }

        isReloading = true;
        Invoke("EndReloading", reloadDuration);

        GameObject obj = Instantiate(arrowPrefab, Vector3.zero, Quaternion.identity);
        obj.transform.position = transformForArrow.position;
        obj.transform.rotation = transformForArrow.rotation;
        // Arrow size follows the character's y scale, since x may be negative when mirrored.
        obj.transform.localScale = Vector3.one * gameObject.transform.localScale.y;
        if (isEnemy) {
            obj.layer = LayerMask.NameToLayer("EnemyArrow");
        }

        var rot = obj.transform.eulerAngles.z;
		if (transform.localScale.x < 0)
		{
            rot -= 180;
		}

        // Speed is length * 1000, so a half draw launches at 500.
        var rad = Mathf.Deg2Rad * rot;
        var abs_velocity = length*1000f;
        var vel = new Vector2(Mathf.Cos(rad) * abs_velocity, Mathf.Sin(rad) * abs_velocity);
        obj.GetComponent<Arrow>().Shoot(vel);
    }

    /// <summary>
    /// Gives the bow and the held arrow their own rigidbodies so they fall away from the body. Each
    /// force is scaled by a random 0.7 to 1.3, and a random spin of up to 10 degrees per second
    /// either way is set.
    /// </summary>
    public void AddForceBow(Vector2 force1, Vector2 force2)
    {
        if (bowBody)
        {
            Rigidbody2D _rigidbody = bowBody.AddComponent<Rigidbody2D>();
            _rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            _rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
            _rigidbody.AddForce(force1 * Random.Range(0.7f, 1.3f));
            _rigidbody.angularVelocity = Random.Range(-10.0f, 10.0f);
        }

        if (arrowBody)
        {
            Rigidbody2D _rigidbody = arrowBody.AddComponent<Rigidbody2D>();
            _rigidbody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            _rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
            _rigidbody.AddForce(force2 * Random.Range(0.7f, 1.3f));
            _rigidbody.angularVelocity = Random.Range(-10.0f, 10.0f);
        }
    }

    /// <summary>
    /// Colours the circles and line green when length is above 0.2 and red at or below it. Places
    /// the circles at the drag ends, draws the line at z = -10 and rotates the start circle to the
    /// drag angle plus 135 degrees.
    /// </summary>
    private void RefreshTouchCircles()
    {
        if (touchCircleBegin && touchCircleEnd && touchesLineRenderer)
        {
            Color needColor = new Color(0f, 0.9f, 0f, 1f);
            if (length <= 0.2)
            {
                needColor = new Color(1f, 0f, 0f, 1f);
            }
            touchCircleBegin.GetComponent<SpriteRenderer>().color = needColor;
            touchCircleEnd.GetComponent<SpriteRenderer>().color = needColor;

            for (int i = 0; i < touchesLineRenderer.colorGradient.colorKeys.Length; ++i)
            {
                touchesLineRenderer.colorGradient.colorKeys[i].color = needColor;
            }

            for (int i = 0; i < touchesLineRenderer.colorGradient.alphaKeys.Length; ++i)
            {
                touchesLineRenderer.colorGradient.alphaKeys[i].alpha = 1;
            }

            touchesLineRenderer.startColor = needColor;
            touchesLineRenderer.endColor = needColor;

            touchCircleBegin.transform.position = startPosition;
            touchCircleEnd.transform.position = endPosition;

            Vector3 p_begin = touchCircleBegin.transform.position;
            Vector3 p_end = touchCircleEnd.transform.position;

            p_begin.z = -10;
            p_end.z = -10;

            touchesLineRenderer.SetPosition(0, p_begin);
            touchesLineRenderer.SetPosition(1, p_end);

            float angle = Mathf.Atan2((p_end.y - p_begin.y), (p_end.x - p_begin.x)) * Mathf.Rad2Deg + 135;
            touchCircleBegin.transform.localEulerAngles = new Vector3(0, 0, angle);
        }
    }

    /// <summary>
    /// The green bar's x scale is the health fraction: 3 of 4 gives 0.75. The whole bar is hidden
    /// once health reaches zero.
    /// </summary>
    private void RefreshHealth()
    {
        if (healthGreen)
        {
            float needScaleX = (float)currentHealth / maxHealth;
            healthGreen.transform.localScale = new Vector3(needScaleX, healthGreen.transform.localScale.y, healthGreen.transform.localScale.z);

            if (healthViewObject && IsDead())
            {
                healthViewObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A hit on an object named golova costs 2 health and any other part costs 1, floored at 0.
    /// Example: with 3 health, a head hit leaves 1, then a body hit kills.
    /// </summary>
    public override void ContactWithArrow(Arrow arrow, Collision2D coll, float forcePower)
    {
        if (isDead)
        {
            return;
        }

        bool isContactWithHead = false;
        if (coll.gameObject.name == "golova")
        {
            isContactWithHead = true;
            currentHealth -= 2;
        }
        else
        {
            currentHealth -= 1;
        }

        currentHealth = Mathf.Max(0, currentHealth);

        if (IsDead())
        {
            isDead = true;

            if (SoundManager.instance && SoundManager.instance.isSound)
            {
                GetComponent<AudioSource>().PlayOneShot(soundDamage2);
            }

            if (touchCircleBegin && touchCircleEnd)
            {
                touchCircleBegin.SetActive(false);
                touchCircleEnd.SetActive(false);
                RefreshTouchCircles();
            }

            // In a match, an enemy's death calls GameOver(true); further down, the hero's death
            // calls GameOver(false) in any mode.
            if (isEnemy && MultiplayerController.instance && MultiplayerController.instance.isStartMultiplayerMatch && menuInGame)
            {
                menuInGame.GameOver(isEnemy);
            }

            // Every enemy death, in a match or not, raises the score and asks for a new enemy;
            // BaseGameManager.instance must exist here.
            if (isEnemy)
            {
                BaseGameManager.instance.IncScore();
                BaseGameManager.instance.AddNewEnemy();
            }
            else
            {
                if (menuInGame)
                {
                    menuInGame.GameOver(isEnemy);
                }
            }

            // The animator is stopped and disabled so it no longer overrides the bones that
            // physics now moves.
            ResetBowString();

            animator.Stop();
            animator.enabled = false;
            RagdollRefreshJointsScript refreshScript = coll.gameObject.GetComponentInParent<RagdollRefreshJointsScript>();

            if (refreshScript)
            {
                refreshScript.EnablePhysic();
            }

            coll.rigidbody.AddForce(coll.relativeVelocity * forcePower);

            // The bow and arrow are each flung with a seventh of the impact force.
            AddForceBow(coll.relativeVelocity * forcePower / 7.0f, coll.relativeVelocity * forcePower / 7.0f);
        }
        else
        {
            if (SoundManager.instance && SoundManager.instance.isSound)
            {
                GetComponent<AudioSource>().PlayOneShot(soundDamage1);
            }

            if (animator)
            {
                animator.SetTrigger("takeDamage");
            }
        }

        RefreshHealth();

        // Head hits on enemies award one diamond shown at the hit spot, whether or not the hit
        // killed.
        if (isContactWithHead && isEnemy)
        {
            if (menuInGame == null)
            {
                menuInGame = FindObjectOfType<MenuInGame>();
            }
            menuInGame.AddPlusDiamonds(1, coll.gameObject.transform.position);
        }

        AddBlood(isContactWithHead, coll.transform.position, arrow.gameObject.transform.eulerAngles);
    }

    /// <summary>
    /// Head hits spawn the largest effect, killing body hits the middle one and other hits the
    /// smallest. Each is tilted 130 degrees from the arrow and destroyed after seven seconds.
    /// </summary>
    private void AddBlood(bool isHead, Vector3 position, Vector3 rot)
    {
        if (prefabBloodMax && prefabBloodMiddle && prefabBloodMin)
        {
            rot.z += 130;

            GameObject effectBlood = null;
            if (isHead)
            {
                effectBlood = Instantiate(prefabBloodMax, position, Quaternion.Euler(rot));
            }
            else if(IsDead())
            {
                effectBlood = Instantiate(prefabBloodMiddle, position, Quaternion.Euler(rot));
            }
            else
            {
                effectBlood = Instantiate(prefabBloodMin, position, Quaternion.Euler(rot));
            }

            if (effectBlood)
            {
                Destroy(effectBlood, 7.0f);
            }
        }
    }

    private void ResetBowString()
    {
        bowString1.localEulerAngles = rotationBowString1;
        bowString2.localEulerAngles = rotationBowString2;
        bowString1.localScale = scaleBowString1;
        bowString2.localScale = scaleBowString2;
    }

    /// <summary>
    /// Moves the whole hierarchy to the IgnoreAllExceptGround layer and destroys the object five
    /// seconds later.
    /// </summary>
    public void ChangeChildrenPhysicLayer()
    {
        ChangeChildrenPhysicLayer(gameObject, LayerMask.NameToLayer ("IgnoreAllExceptGround"));
        Destroy(gameObject, 5.0f);
    }

    private void ChangeChildrenPhysicLayer(GameObject obj, int newLayer)
    {
        if (obj == null)
            return;
        obj.layer = newLayer;
       
        foreach(Transform child in obj.transform)
        {
            if (null == child)
                continue;
            //recursively
            ChangeChildrenPhysicLayer(child.gameObject, newLayer);
        }
    }

    public bool IsDead()
    {
        return currentHealth <= 0;
    }

    public void SetAccessShoot(bool value)
    {
        isAccessShoot = value;
    }
}
