/*
 * Drives a voxel-animated creature through a state machine whose Base, Attack, Heal, Death, Sleep,
 * Kicked and Blink states are registered in Awake. Each frame, Update runs the base animation
 * update, then the current state's update, then moves any carried object onto this transform and
 * turns the body toward EntityFaceDirection. Other objects act on it through Attack, Heal,
 * TakeDamage, ReceiveHealing, ReceiveKick and SetSleeping, and each of these may switch state. In
 * Attack and Heal the hit lands once, when a timer crosses the current animation's ActionTime;
 * Heal uses the same Damage value to restore health instead of removing it.
 */
using System;
using System.Linq;
using UnityEngine;

public class EntityController : VoxelAnimController
{
    /// <summary>
    /// Set by other code. UpdateBase multiplies it by MoveSpeed to get the walk velocity, and any
    /// non-zero value plays the walk animation in Base when MoveSpeed is above zero.
    /// </summary>
    [HideInInspector] public Vector3 EntityMoveDirection;
    [HideInInspector] public Vector3 EntityFaceDirection;
    public float MoveSpeed = 5f;
    public float Health = 10f;
    public bool Flying = false;
    public AudioSource Sound;
    public AudioArray BlinkBarkAudioArray;
    protected StateMachine StateMachine;
    public Collider BodyCollider;
    [HideInInspector] public CarryableObject CarriedObject;
    protected GameObject AttackTarget;
    protected String[] AttackTargetTagList;
    /// <summary>
    /// Seconds since Attack or Heal was entered, compared against the animation's ActionTime so the
    /// hit fires once.
    /// </summary>
    protected float AttackTimer;

    public float BlinkTimeMin = 3f;
    public float BlinkTimeMax = 9f;
    /// <summary>
    /// Seconds of idle time needed before the next blink, rerolled between BlinkTimeMin and
    /// BlinkTimeMax after each blink.
    /// </summary>
    float _nextBlinkTime;
    float _blinkTimer;

    public float SoundTimeMin = 3f;
    public float SoundTimeMax = 9f;
    /// <summary>
    /// Seconds of silent Base time before the next random Sound play, rerolled after each play.
    /// </summary>
    private float _nextSoundTime;
    private float _soundTimer;

    /// <summary>
    /// Captured from the inspector Health in Awake and used as the cap in ReceiveHealing.
    /// </summary>
    public float MaxHealth { get; private set; }

    public EntityStateId CurrentStateId
    {
        get { return (EntityStateId)StateMachine.CurrentStateId; }
    }

    public bool Grounded { get; set; }

    public GameObject LastAttacker { get; private set; }

    public virtual void Awake()
    {
        MaxHealth = Health;

        Grounded = true;

        var bubbleEffect = GetComponent<SineWaveBubbleEffect>();
        if (bubbleEffect != null)
        {
            // Lets the bubble effect drive this controller's scale through SetScale.
            bubbleEffect.ScaleAction = SetScale;
        }          

        _nextBlinkTime = UnityEngine.Random.Range(BlinkTimeMin, BlinkTimeMax);
        _nextSoundTime = UnityEngine.Random.Range(SoundTimeMin, SoundTimeMax);

        StateMachine = new StateMachine();
        StateMachine.AddState((int)EntityStateId.Base, EnterBase, UpdateBase, ExitBase);
        StateMachine.AddState((int)EntityStateId.Attack, EnterAttack, UpdateAttack);
        // Heal shares UpdateAttack, so like Attack it fires at the animation's ActionTime and
        // returns to Base when the animation finishes.
        StateMachine.AddState((int)EntityStateId.Heal, EnterHeal, UpdateAttack);
        StateMachine.AddState((int)EntityStateId.Death, EnterDeath, UpdateDeath);
        // Sleep registers only an enter callback and Kicked only an update callback.
        StateMachine.AddState((int)EntityStateId.Sleep, EnterSleep);
        StateMachine.AddState((int)EntityStateId.Kicked, null, UpdateKicked);
        StateMachine.AddState((int)EntityStateId.Blink, EnterBlink, UpdateBlink);
        
    }

    public override void Start()
    {
        base.Start();

        // Only enter Base if nothing set a state earlier, so a state such as Sleep chosen before
        // Start is kept; it is entered again now that its animation is loaded.
        if (StateMachine.CurrentState == null)
        {
            StateMachine.ChangeState((int)EntityStateId.Base);
        }
        else
        {
            StateMachine.ChangeState(StateMachine.CurrentStateId);
        }
    }

    public override void Update()
    {
        base.Update();

        StateMachine.UpdateCurrentState();

        // The carried object is snapped to this entity's position and rotation every frame, after
        // the state update has moved the entity.
        if (CarriedObject != null)
        {
            UpdateCarriedObjectTransform(CarriedObject.gameObject);
        }

        // A player with MoveSpeed 0 keeps its current rotation; every other entity turns toward
        // EntityFaceDirection whenever that direction is non-zero.
        if (EntityFaceDirection != Vector3.zero
            && (MoveSpeed > 0
            || !gameObject.CompareTag(Const.Tag.Player)))
        {
            Quaternion quatRot = new Quaternion();
            quatRot.SetLookRotation(EntityFaceDirection);
            transform.rotation = quatRot;
        }
    }

    public virtual void DropCarriedObject()
    {
        if (CarriedObject != null)
        {
            CarriedObject.SetCarried(false, null);
            CarriedObject = null;
        }
    }

    public virtual void CarryObject(GameObject go)
    {
        // Any current object is released first, so at most one object is carried. If go has no
        // CarryableObject, nothing is carried afterwards.
        DropCarriedObject();
        CarriedObject = go.GetComponent<CarryableObject>();
        if (CarriedObject != null)
        {
            CarriedObject.SetCarried(true, this);
        }
    }

    public virtual void UpdateCarriedObjectTransform(GameObject go)
    {
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
    }

    public virtual void TakeDamage(float damage, GameObject attacker)
    {
        LastAttacker = attacker;
        // Example: Health 10 with damage 4 leaves 6 and flashes red for half a second; a further 7
        // leaves -1 and enters Death. Health is not clamped at zero.
        Health -= damage;

        if (Health <= 0f)
        {
            StateMachine.ChangeState((int)EntityStateId.Death);
        }
        else
        {
            // Each non-lethal hit adds another FlashEffect component, which removes itself when it
            // finishes.
            var effect = gameObject.AddComponent<FlashEffect>();
            effect.TargetColor = Color.red;
            effect.MaxTime = 0.5f;
        }
    }

    public void ReceiveHealing(float healingAmount)
    {
        // Healing has no effect once Death is entered. Example: MaxHealth 10, Health 8 and healing
        // 5 give 13, which is clamped to 10.
        if (StateMachine.CurrentStateId != (int)EntityStateId.Death)
        {
            Health += healingAmount;
            if (Health > MaxHealth)
            {
                Health = MaxHealth;
            }
        }
    }

    public virtual void ReceiveKick(Vector3 kickVelocity)
    {
        // An entity without a Rigidbody ignores kicks.
        if (GetComponent<Rigidbody>() != null)
        {
            // The state change comes first because leaving Base runs ExitBase, which zeroes the
            // velocity; setting the kick velocity afterwards keeps it.
            StateMachine.ChangeState((int)EntityStateId.Kicked);
            GetComponent<Rigidbody>().velocity = kickVelocity;
        }
    }

    public virtual void Attack(GameObject target, string[] targetTagList)
    {
        // The target and tags are stored for ProcessAttack, which reads them when the animation
        // reaches its ActionTime.
        AttackTarget = target;
        AttackTargetTagList = targetTagList;
        StateMachine.ChangeState((int)EntityStateId.Attack);
    }

    /// <summary>
    /// The twin of Attack: the Heal state plays the heal animation and, at its ActionTime, heals
    /// instead of hurting.
    /// </summary>
    public virtual void Heal(GameObject target, string[] targetTagList)
    {
        AttackTarget = target;
        AttackTargetTagList = targetTagList;
        StateMachine.ChangeState((int)EntityStateId.Heal);
    }


    // Base state stuff
    protected virtual void EnterBase()
    {
        // Skipping the call when Idle is already active keeps the idle animation from restarting.
        if (ActiveAnimId != AnimId.Idle)
        {
            PlayAnimation(AnimId.Idle);
        }
    }

    protected virtual void UpdateBase()
    {
        // Movement
        if (GetComponent<Rigidbody>() != null
            && !GetComponent<Rigidbody>().isKinematic)
        {
            // A flying entity gets the full velocity, vertical part included. A grounded walker
            // keeps its current vertical velocity, so gravity and falls still apply. A non-flying
            // entity with Grounded false keeps its velocity untouched.
            if (Flying)
            {
                Vector3 targetWalkVelocity = EntityMoveDirection*MoveSpeed;
                GetComponent<Rigidbody>().velocity = targetWalkVelocity;
            }
            else if (Grounded)
            {
                float yVelocity = GetComponent<Rigidbody>().velocity.y;
                Vector3 targetWalkVelocity = EntityMoveDirection*MoveSpeed;
                targetWalkVelocity.y = yVelocity;
                GetComponent<Rigidbody>().velocity = targetWalkVelocity;
            }
        }

        // Play idle/walk animations, and handle blink timer
        if (CurrentStateId == EntityStateId.Base)
        {
            // Random sounds
            if (Sound != null 
                && !Sound.isPlaying
                && !Sound.loop)
            {
                _soundTimer += Time.deltaTime;
                if (_soundTimer >= _nextSoundTime)
                {
                    _soundTimer = 0f;
                    _nextSoundTime = UnityEngine.Random.Range(SoundTimeMin, SoundTimeMax);

                    Sound.Play();
                }
            }

            // Idle or walk animations
            if (EntityMoveDirection != Vector3.zero
                && MoveSpeed > 0)
            {
                if (ActiveAnimId != AnimId.Walk)
                {
                    PlayAnimation(AnimId.Walk);
                }
            }
            else
            {
                if (ActiveAnimId != AnimId.Idle)
                {
                    PlayAnimation(AnimId.Idle);
                }

                // Blink, but only if idle, and if we have a blink animation
                if (HasAnimation(AnimId.Blink))
                {
                    // Example: with _nextBlinkTime at 5, five seconds of idle time in Base enter
                    // Blink. Walking pauses this timer without resetting it.
                    _blinkTimer += Time.deltaTime;
                    if (_blinkTimer >= _nextBlinkTime)
                    {
                        _blinkTimer = 0;
                        _nextBlinkTime = UnityEngine.Random.Range(BlinkTimeMin, BlinkTimeMax);
                        // Leaving Base here runs ExitBase, so the velocity is zeroed for the
                        // blink.
                        StateMachine.ChangeState((int)EntityStateId.Blink);
                    }
                }
            }
        }
    }

    protected virtual void ExitBase()
    {
        if (GetComponent<Rigidbody>() != null
            && !GetComponent<Rigidbody>().isKinematic)
        {
            // Stops the walk velocity from carrying over into the next state. ReceiveKick relies
            // on this step running before it sets its own velocity.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }

    // Attack state stuff
    protected virtual void EnterAttack()
    {
        AttackTimer = 0f;
        PlayAnimation(AnimId.Attack);
    }
    protected virtual void EnterHeal()
    {
        AttackTimer = 0f;
        PlayAnimation(AnimId.Heal);
    }
    protected virtual void UpdateAttack()
    {
        // ProcessAttack fires only on the frame the timer crosses ActionTime. Example: with
        // ActionTime 0.3, a step from 0.28 to 0.31 fires the hit; on the next frame 0.31 is
        // already past, so it does not fire again.
        float prevTime = AttackTimer;
        AttackTimer += Time.deltaTime;
        if (prevTime <= CurrAnimation.ActionTime && AttackTimer > CurrAnimation.ActionTime)
        {
            ProcessAttack();
        }

        // When the animation ends, the state returns to Base whether or not the hit has fired.
        if (CurrAnimation.Finished)
        {
            StateMachine.ChangeState((int)EntityStateId.Base);
        }
    }

    protected virtual void ProcessAttack()
    {
        // With an attack collider, each overlapping collider whose tag is in AttackTargetTagList
        // and that has an EntityController is hit. The sphere center is moved into world space,
        // but the radius is used as stored.
        if (CurrAnimation.Collider != null)
        {
            Collider[] hitColliders = Physics.OverlapSphere(
                transform.TransformPoint(CurrAnimation.Collider.center),
                CurrAnimation.Collider.radius);

            foreach (var c in hitColliders)
            {
                if (AttackTargetTagList.Contains(c.gameObject.tag))
                {
                    var controller = c.gameObject.GetComponent<EntityController>();
                    if (controller != null)
                    {
                        ApplyHit(controller);
                    }
                }
            }
        }
        else
        {
            // Without a collider, the stored AttackTarget is hit directly, with no range or tag
            // check.
            var controller = AttackTarget.gameObject.GetComponent<EntityController>();
            ApplyHit(controller);
        }
    }

    private void ApplyHit(EntityController controller)
    {
        // In Heal, the animation's Damage value is given as healing instead.
        if (CurrentStateId == EntityStateId.Heal)
        {
            controller.ReceiveHealing(CurrAnimation.Damage);
        }
        else
        {
            controller.TakeDamage(CurrAnimation.Damage, this.gameObject);
        }
    }

    // Death state stuff
    protected virtual void EnterDeath()
    {
        // Without a death animation the object is destroyed at once; otherwise UpdateDeath
        // destroys it when the animation finishes.
        if (HasAnimation(AnimId.Death))
        {
            PlayAnimation(AnimId.Death);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    protected virtual void UpdateDeath()
    {
        if (CurrAnimation.Finished)
        {
            Destroy(gameObject);
        }
    }

    public void SetSleeping(bool sleeping)
    {
        if (sleeping)
        {
            StateMachine.ChangeState((int)EntityStateId.Sleep);
        }
        else
        {
            StateMachine.ChangeState((int)EntityStateId.Base);
        }
    }

    // Sleep state section
    protected virtual void EnterSleep()
    {
        // Sleep reuses the death animation as its pose. Without one, the active animation is left
        // as it was.
        if (HasAnimation(AnimId.Death))
        {
            PlayAnimation(AnimId.Death);
        }
    }

    // Kicked section
    protected virtual void UpdateKicked()
    {
        // Return to base state when velocity is zero
        if (GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.1f)
        {
            // A squared speed under 0.1 means a speed under about 0.32 units per second. In this
            // class only ReceiveKick enters Kicked, and it checks for a Rigidbody first.
            StateMachine.ChangeState((int)EntityStateId.Base);
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        // Only contact with the ground sets Grounded; nothing in this class sets it back to false.
        if (collision.gameObject.CompareTag(Const.Tag.Ground))
        {
            Grounded = true;
        }
    }

    private void EnterBlink()
    {
        if (HasAnimation(AnimId.Blink))
        {
            PlayAnimation(AnimId.Blink);

            // The bark plays only when the blink animation exists.
            if (BlinkBarkAudioArray != null)
            {
                BlinkBarkAudioArray.PlayRandomAudio();
            }
        }
    }

    private void UpdateBlink()
    {
        // Returns to Base once the blink finishes. The blink timer, reset before entering Blink,
        // then counts up again.
        if (CurrAnimation.Finished)
        {
            StateMachine.ChangeState((int)EntityStateId.Base);
        }
    }
}
