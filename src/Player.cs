/*
 * Drives a 2D platformer character. Each frame, Update casts a short ray under the feet to detect
 * ground, turns keyboard and mouse state into flags, sets the camera's look-down state, checks the
 * fall-death height, mirrors state into a main and a reflection animator, plays a pending step
 * sound and loads the next scene at three collectables. FixedUpdate turns those flags into
 * Rigidbody2D velocity: walking, jumping, and a "leep" that charges while the left mouse button is
 * held on ground and launches toward the cursor on release. Both loops share the ray hit from the
 * latest Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Player : MonoBehaviour
{
    public float MoveSpeed = 1.6f;
    public float JumpSpeed = 1f;
    public LayerMask JumpableMask;
    public GameObject camera_reference;
    public Vector3 initial_respawn_pos;
    public Vector3 respawn_offset;
    public float LeepForce;
    public float MaxHoldTime;
    public Animator character_animator;
    public Animator reflection_reference;
    public bool StepSound;
    public int collectable;
    public Animator respawn_ref;
    public ParticleSystem particle_ref;
    public ParticleSystem particle_ref_mirror;

    Rigidbody2D rb2D;

    private bool LeftInput;
    private bool RightInput;
    private bool JumpInput;
    private bool ChargingLeep;
    private float time_held_down = 0f;
    private bool is_leeping;
    private float LeepStartTime;
    public SoundManager sound_manager;
    private bool Respawning = false;

    RaycastHit2D raycastHit;

    // Start is called before the first frame update
    void Start()
    {
        rb2D = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {

        // The ray starts 0.125 left of and 0.465 below the pivot and runs 0.25 to the right, so it
        // covers x-0.125 to x+0.125 under the feet. Only colliders in JumpableMask count as
        // ground.
        raycastHit = Physics2D.Raycast(transform.position + new Vector3(-0.125f, -0.465f, 0), Vector2.right, 0.25f, JumpableMask);

        MovementUpdate();
        CameraUpdate();
        DeathUpdate();
        AnimationUpdate();
        SoundUpdate();
        WinUpdate();
    }

    void MovementUpdate()
    {

        if (Input.GetKey("space"))
        {
            JumpInput = true;
        }
        else
        {
            JumpInput = false;
        }

        if (Input.GetKey("a"))
        {
            LeftInput = true;
        }
        else
        {
            LeftInput = false;
        }

        if (Input.GetKey("d"))
        {
            RightInput = true;
        }
        else
        {
            RightInput = false;
        }

        // Charging is refused until the camera's Level_Number exceeds 1.
        if (Input.GetMouseButton(0) && camera_reference.GetComponent<CameraScript>().Level_Number > 1)
        {
            ChargingLeep = true;
        }
        else
        {
            ChargingLeep = false;
        }

    }

    void LeepRelease()
    {
        is_leeping = true;
        LeepStartTime = Time.time;

        Vector3 forceDirection;
        if(camera_reference.GetComponent<CameraScript>().looking_down == false)
        {
            // The z term is part of the vector before normalizing, so any z difference left over
            // would shorten the x and y part of the launch.
            forceDirection = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position + new Vector3(0, 0, 10);
        }
        else
        {
            Vector3 cursor = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // While looking down, the cursor's y is reflected about y = -5 before aiming, so a
            // cursor at y = -7 aims at y = -3.
            forceDirection = new Vector3(cursor.x, -10 - cursor.y, 0) - transform.position;
        }
        forceDirection = forceDirection.normalized;

        // Launch speed grows linearly with hold time; for example, LeepForce 10 held 0.5 s gives
        // speed 5. Accumulation stops once MaxHoldTime is reached, so it can overshoot by at most
        // one step.
        rb2D.velocity = forceDirection * LeepForce * time_held_down;
        sound_manager.PlaySound(1);

    }

    void CameraUpdate()
    {

        if (Input.GetKey("s"))
        {
            LookDown();
        }
        else
        {
            LookUp();
        }

    }

    void DeathUpdate()
    {
        // The Respawning flag stops a new coroutine from starting each frame while the body stays
        // below -4.4 during the half-second wait.
        if (transform.position.y < -4.4 && Respawning == false)
        {
            StartCoroutine(Respawn());

            particle_ref.Play();
            particle_ref_mirror.Play();
        }
    }

    IEnumerator Respawn()
    {
        Respawning = true;
        sound_manager.PlaySound(0);
        respawn_ref.SetTrigger("Respawn");
        yield return new WaitForSeconds(0.5f);
        // Each level moves the respawn point by one more offset: at level 2 it is
        // initial_respawn_pos + 2 * respawn_offset.
        transform.position = initial_respawn_pos + respawn_offset * camera_reference.GetComponent<CameraScript>().Level_Number;
        Respawning = false;
    }

    void WinUpdate()
    {
        // This only fires at exactly 3, and the check repeats every frame while the count holds.
        if (collectable == 3)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

    void FixedUpdate() {

        Debug.DrawRay(transform.position + new Vector3(-0.125f, -0.465f, 0), Vector2.right * 0.25f, new Color32(255, 255, 255, 255));

        // Charge builds only while grounded, and horizontal motion is held at zero throughout.
        if (ChargingLeep == true && raycastHit.collider != null)
        {
            if (time_held_down < MaxHoldTime)
            {
                time_held_down += Time.deltaTime;
            }
            NoHorizontalMovement();
        }
        else
        {

            // A non-zero hold time here means charging just ended, whether the button was released
            // or the ground was lost, so the launch fires once before the reset.
            if (time_held_down != 0f)
            {
                LeepRelease();
            }
            time_held_down = 0f;

            if (JumpInput == true && is_leeping == false && raycastHit.collider != null)
            {
                Jump();
            }

            // From level 4 on, pressing jump mid-leep ends the leep and gives one extra airborne
            // jump.
            if (is_leeping == true && JumpInput == true && camera_reference.GetComponent<CameraScript>().Level_Number > 3)
            {
                is_leeping = false;
                Jump();
            }

            // Holding both keys, or neither, stops horizontal motion. During a leep the horizontal
            // velocity is left alone so the launch is not overwritten.
            if (LeftInput == true && RightInput == false && is_leeping == false)
            {
                MoveLeft();
            }
            else if (RightInput == true && LeftInput == false && is_leeping == false)
            {
                MoveRight();
            }
            else if (is_leeping == false)
            {
                NoHorizontalMovement();
            }

        }

        // Because && binds tighter than ||, this block runs when grounded or when the body is
        // fully at rest.
        if (raycastHit.collider != null || rb2D.velocity.x == 0 && rb2D.velocity.y == 0)
        {
            if (raycastHit.collider != null && raycastHit.collider.gameObject.tag == "moving_platform")
            {
                PlatformFollow();
            }

            // The 0.1 s grace keeps a leep from ending on the launch frame while the ray still
            // touches the ground.
            if(is_leeping == true && Time.time - LeepStartTime > 0.1)
            {
                is_leeping = false;
            }

        }

    }

    void AnimationUpdate()
    {
        // Every animator flag is set on both the character and its reflection so the two stay in
        // sync.
        if (raycastHit.collider == null)
        {
            character_animator.SetBool("Jumping", true);
            reflection_reference.SetBool("Jumping", true);
        }
        else
        {
            character_animator.SetBool("Jumping", false);
            reflection_reference.SetBool("Jumping", false);
        }

        if (ChargingLeep == true && raycastHit.collider != null)
        {
            character_animator.SetBool("Charging", true);
            reflection_reference.SetBool("Charging", true);
        }
        else
        {
            character_animator.SetBool("Charging", false);
            reflection_reference.SetBool("Charging", false);
        }

        if (is_leeping == true)
        {
            character_animator.SetBool("Leeping", true);
            reflection_reference.SetBool("Leeping", true);
        }
        else
        {
            character_animator.SetBool("Leeping", false);
            reflection_reference.SetBool("Leeping", false);
        }
    }

    void SoundUpdate()
    {
        // StepSound acts as a one-shot request: it is cleared after one playback.
        if(StepSound == true)
        {
            sound_manager.PlaySound(3);
            StepSound = false;
        }
    }

    void MoveLeft()
    {
        rb2D.velocity = new Vector3(-MoveSpeed, rb2D.velocity.y, 0);
        // Flipping the x scale mirrors the sprite to face the walking direction.
        transform.localScale = new Vector3(-1, 1, 1);
        character_animator.SetBool("Walking", true);
        reflection_reference.SetBool("Walking", true);

    }

    void MoveRight()
    {
        rb2D.velocity = new Vector3(MoveSpeed, rb2D.velocity.y, 0);
        transform.localScale = new Vector3(1, 1, 1);
        character_animator.SetBool("Walking", true);
        reflection_reference.SetBool("Walking", true);
    }

    void NoHorizontalMovement()
    {
        rb2D.velocity = new Vector3(0, rb2D.velocity.y, 0);
        character_animator.SetBool("Walking", false);
        reflection_reference.SetBool("Walking", false);
    }

    void Jump()
    {
        // Horizontal velocity is kept, so a jump does not cancel walking.
        rb2D.velocity = new Vector3(rb2D.velocity.x, JumpSpeed, 0);
        sound_manager.PlaySound(1);
    }

    void LookDown()
    {
        camera_reference.GetComponent<CameraScript>().looking_down = true;
    }

    void LookUp()
    {
        camera_reference.GetComponent<CameraScript>().looking_down = false;
    }

    void PlatformFollow()
    {

        // Adding the platform's per-step ChangeInPosition carries the player along with it.
        transform.position = transform.position + raycastHit.collider.GetComponent<Platform>().ChangeInPosition;

    }

}
