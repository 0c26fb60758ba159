using UnityEngine;
using System.Linq;

/// <summary>
/// Rolls the body a quarter turn over its leading bottom edge toward the next path point on each
/// beat, after one beat spent spinning up SpinningGameObject. It moves the transform itself, not
/// through the controller.
/// </summary>
public class RollToBeatBehavior : AiBehavior
{
    private enum State
    {
        Invalid = -1,

        Base,
        SpinUp,
        RotateMove
    }

    public Vector3 TargetPosition = Vector3.zero;

    private Pathfinding         _pathfinding;
    private StateMachine        _stateMachine;

    public GameObject           SpinningGameObject;
    public AudioSource          SpinSound;

    private int                 _lastBeatCount              = 0;
    /// <summary>
    /// Half the body's length along the roll. Each completed roll advances the body by twice this
    /// value, so the 0.5 default gives 1 unit per roll.
    /// </summary>
    private float               _boxExtentHalf              = 0.5f;

    private Quaternion          _startRotation;
    private Quaternion          _endRotation;

    private Vector3             _pivotPosition;
    private Vector3             _startPivotOffset;
    private Vector3             _endPivotOffset;

    private float               _spinUpTime;
    private float               _acceleration;

    private bool                _firstSpin                  = true;

    private void Start()
    {
        _pathfinding = GetComponent<Pathfinding>();
        if (_pathfinding != null)
        {
            // The path is computed only once, here. IsApplicable depends on it, so a body without
            // Pathfinding, or with no path found, never runs this behaviour.
            _pathfinding.FindPath(this.transform.position, TargetPosition);
        }

        // Setup state machine
        _stateMachine = new StateMachine();
        _stateMachine.AddState((int)State.Base, 
            null,
            UpdateBase, 
            null);
        _stateMachine.AddState((int)State.SpinUp, 
            EnterSpinUp,
            UpdateSpinUp, 
            null);
        _stateMachine.AddState((int)State.RotateMove, 
            EnterRotateMove,
            UpdateRotateMove, 
            ExitRotateMove);
        _stateMachine.ChangeState((int)State.Base);

        // Calc box half extents
        if(AiController != null &&
           AiController.BodyCollider != null)
        {
            _boxExtentHalf = AiController.BodyCollider.bounds.extents.z;
        }
    }
    private void UpdateBase()
    {
        // Test movement (assume we're moving forward)
        if(Singleton<MusicManager>.Instance.SceneTrackIsPlaying() == true)
        {
            if(Singleton<MusicManager>.Instance.BeatCount > _lastBeatCount)
            {
                Vector3 moveDir = CalcMoveDirection();
                Vector3 origin = transform.position;
                // The ray reaches exactly one roll ahead (2 × half extent). The body's own
                // collider can be among the hits, so it is filtered out below.
                RaycastHit[] hits = Physics.RaycastAll(origin, moveDir, _boxExtentHalf * 2);

                if(hits.Any(h => h.transform != this.transform) == false)
                {
                    // The first spin starts on a random beat with a one-in-three chance. After
                    // that the body spins up on every beat where the way is clear.
                    if(_firstSpin == false ||
                       Random.value < 0.3333f)
                    {
                        _stateMachine.ChangeState((int)State.SpinUp);
                        _firstSpin = false;
                    }
                }

                // This runs even when the way is blocked, so the clearance test happens once per
                // beat.
                _lastBeatCount = Singleton<MusicManager>.Instance.BeatCount;
            }
        }
    }

    /// <summary>
    /// Returns a flattened unit direction toward the next waypoint, or toward TargetPosition when
    /// the path is empty. It returns zero when the body is already there.
    /// </summary>
    private Vector3 CalcMoveDirection()
    {
        Vector3 targetPosition = TargetPosition;
        if (_pathfinding != null &&
            _pathfinding.Path.Count > 0)
        {
            targetPosition = _pathfinding.Path[0];
        }

        Vector3 moveDir = targetPosition - this.transform.position;
        moveDir.y = 0;
        moveDir.Normalize();
        return moveDir;
    }

    private void EnterSpinUp()
    {
        if(SpinSound != null)
        {
            // Assume one beat to spin up -calc acceleration
            _spinUpTime = 1.0f / Singleton<MusicManager>.Instance.BeatsPerSecond;
            // Pitch rises linearly, so the clip time played is a·t²/2. Setting that equal to the
            // clip length makes the clip end exactly on the beat. Example: 2 beats per second
            // gives t = 0.5 s; a 1 s clip gives a = 8, and pitch reaches 4 at the beat.
            _acceleration = (2.0f * SpinSound.clip.length) / (_spinUpTime * _spinUpTime);

            // Play spin sound
            SpinSound.Play();
            // Pitch is zeroed after Play so the ramp in UpdateSpinUp starts from stillness.
            SpinSound.pitch = 0.0f;
        }
    }
    private void UpdateSpinUp()
    {
        if(SpinningGameObject != null)
        {
            // Fraction of the current beat, from 0 to just under 1.
            float timeFrac = Singleton<MusicManager>.Instance.TimeInBeats % 1.0f;

            // Increase pitch
            if(SpinSound != null && SpinSound.time < SpinSound.clip.length)
            {
                // Pitch stops rising once playback reaches the end of the clip.
                SpinSound.pitch += _acceleration * Time.deltaTime;
            }

            Vector3 moveDir = CalcMoveDirection();
            // The axis is the negation of the roll axis in EnterRotateMove. A positive angle about
            // it turns the same way as the roll's −90°.
            Vector3 moveRight = Vector3.Cross(moveDir, -Vector3.up);

            // Rotation around move right
            float frameSpinAngle = 0.0f;
            if(timeFrac < 1.0f)
            {
                // Spin rate is (1/(1−f²) − 1) × 720 degrees per second, so it surges near the
                // beat: f = 0.5 gives 240°/s, f = 0.9 gives about 3070°/s. The guard keeps the
                // denominator nonzero.
                frameSpinAngle = (Time.deltaTime * ((1.0f / (1.0f - (timeFrac * timeFrac))) - 1.0f)) * 720.0f;
            }
            Quaternion singleFrameRot = Quaternion.AngleAxis(frameSpinAngle, moveRight);
            Quaternion spinningObjectTargetRot = SpinningGameObject.transform.rotation;
            spinningObjectTargetRot = singleFrameRot * spinningObjectTargetRot;
            SpinningGameObject.transform.rotation = spinningObjectTargetRot;
        }

        // Go to roll state after one beat
        if (Singleton<MusicManager>.Instance.BeatCount > _lastBeatCount)
        {
            // The beat is recorded after the state change, so the roll lasts a full beat.
            _stateMachine.ChangeState((int)State.RotateMove);
            _lastBeatCount = Singleton<MusicManager>.Instance.BeatCount;

            // Stop spinning
            if(SpinningGameObject != null)
            {
                // The visual spin is cleared so the roll starts from the body's own orientation.
                SpinningGameObject.transform.localRotation = Quaternion.identity;
            }
        }
    }

    private void EnterRotateMove()
    {
        _startRotation = this.transform.localRotation;

        Vector3 moveDir = CalcMoveDirection();
        Vector3 moveRight = Vector3.Cross(moveDir, Vector3.up);
        Quaternion rollRotation = Quaternion.AngleAxis(-90.0f, moveRight);
        _endRotation = rollRotation * _startRotation;

        _pivotPosition = this.transform.position;
        // The pivot is the leading bottom edge: half extent forward and half extent down.
        _pivotPosition += CalcMoveDirection() * _boxExtentHalf;
        _pivotPosition += -Vector3.up * _boxExtentHalf;

        _startPivotOffset = this.transform.position - _pivotPosition;
        // Example with moveDir +z and half extent h: the start offset is (0, h, −h) and the end
        // offset is (0, h, h). The body ends 2h further along at the same height.
        _endPivotOffset = Vector3.Cross(_startPivotOffset, moveRight);
    }
    private void UpdateRotateMove()
    {
        // Continue rolling until cross rotation ends
        if (Singleton<MusicManager>.Instance.BeatCount > _lastBeatCount)
        {
            // Snapping to the exact end pose on the beat stops per-frame error from building up
            // across rolls.
            this.transform.position = _pivotPosition + _endPivotOffset;
            this.transform.localRotation = _endRotation;
            _stateMachine.ChangeState((int)State.Base);
            _lastBeatCount = Singleton<MusicManager>.Instance.BeatCount;
        }
        else
        {
            float timeFrac = Singleton<MusicManager>.Instance.TimeInBeats % 1.0f;

            // The offsets are equal in length and 90° apart, so turning by π/2 × fraction reaches
            // the end offset as the beat completes. A zero magnitude delta keeps the radius fixed.
            Vector3 pivotOffset = Vector3.RotateTowards(_startPivotOffset, _endPivotOffset, (Mathf.PI * 0.5f) * timeFrac, 0.0f);
            this.transform.position = _pivotPosition + pivotOffset;
            this.transform.localRotation = Quaternion.Lerp(_startRotation, _endRotation, timeFrac);
        }
    }
    private void ExitRotateMove()
    {
        // A waypoint is dropped within 0.5 units, measured with the body's height set to zero.
        // Emptying the path makes IsApplicable false.
        if (_pathfinding.Path.Count > 0)
        {
            Vector3 ourPos = this.transform.position;
            ourPos.y = 0.0f;
            if (Vector3.Distance(ourPos, _pathfinding.Path[0]) <= 0.5f)
            {
                _pathfinding.Path.RemoveAt(0);
            }
        }
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Update SM
        if(_stateMachine != null)
        {
            _stateMachine.UpdateCurrentState();
        }

        // Update AI Controller
        if(AiController != null)
        {
            // The transform is moved directly, so the controller is given no direction.
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;
        }
    }

    //--------------------IAiBehavior--------------------
    public override bool IsApplicable()
    {
        if (_pathfinding != null)
        {
            return _pathfinding.Path != null &&
                   _pathfinding.Path.Count > 0;
        }

        return false;
    }
}
