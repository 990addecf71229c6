/*
 * Per-enemy controller that ties together health, targeting, movement and the AI_Base modules on
 * the same object. Each FixedUpdate runs only if the global _AIEnabled flag, ACTIV and a live,
 * active supervisor allow it. Every module then gets ProcessAIUpdate and the active ones get
 * AILateUpdate. ProcessMovement then applies and clears the targetForce and targetRelativeForce
 * that the modules built up, for example through AIMovement. After that the target is maintained:
 * a scan every 61 steps, dropping invalid targets, measuring direction and line of sight, and
 * moving _Priority between Idle, Searching and Attacking by distance.
 */
using System.Collections.Generic;
using Sollevik.Core.Math;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class EnemyAI : MonoBehaviour, IOwnable
{
    /// <summary>
    /// Static, so clearing it halts every EnemyAI at once: Update and FixedUpdate return early, and
    /// LateUpdate zeroes velocities.
    /// </summary>
    public static bool _AIEnabled = true;
    [Header("AI Settings")]
    public UniqueId ID = new UniqueId();
    public bool ActivateOnAttack = true;
    public AI_Priority _Priority = AI_Priority.Idle;
    public AI_HPState _HealthStatus = AI_HPState.FullLife;
    public Rigidbody2D _Rigidbody2D;
    public Rigidbody _Rigidbody;
    public GameobjectData _GameobjectData;

    public EnemyAI _Supervisor;

    public bool KeepTarget = false;
    public bool ACTIV = true;
    public bool Unique = false;
    public bool IgnoreHPOnDisable = false;
    [ReadOnly]
    public bool TargetUnObstructed;
    public GameObject TargetObstruction;
    public bool NearWall;
    public bool UsePhysics3D;
    public bool UseWallAvoidance = true;

    public GameobjectData Owner { get; set; }

    public float DetectionRange = 100;
    public float ReleaseRange_Multiplier = 1.5f;
    public float FireRange = 50;
    public float FightRange_Multiplier = 1.5f;
    public float Speed = 100;
    public float TurnSpeed = 0.1f;
    /// <summary>
    /// avoid_x is the wall-probe reach along local right and left, and avoid_y along local up and
    /// down.
    /// </summary>
    public float avoid_x = 14;
    public float avoid_y = 7;
    public Vector2 WallResolveForce = new Vector2(0, 0);
    public GameobjectData _Target;
    public LayerMask TargetFilter;
    public bool IgnoreOwnLayer;
    float diagonalavoid = 0;
    /// <summary>
    /// Step counter shared by target scanning (when it is 0) and wall probing (when it is a
    /// multiple of 6); see FixedUpdate.
    /// </summary>
    int counter = 2;

    public Vector2 currentspeed;

    /// <summary>
    /// Force accumulators filled during a step, targetForce in world space and targetRelativeForce
    /// in the body's local frame. ProcessMovement consumes both and resets them to zero.
    /// </summary>
    public Vector3 targetForce;
    public Vector3 targetRelativeForce;

    public UnityEvent OnDeathEvent;

    [HideInInspector] public float angleToTarget;
    [HideInInspector] public Vector3 StartPosition;
    [HideInInspector] public Vector2 distancetotarget;
    private float ReleaseRange;
    private float FightRange;
    public LayerMask WallAvoidanceMask;
    private List<AI_Base> AIModules;

    private void Awake()
    {
        // _GameobjectData is searched on this object and then its parents. The damage handler is
        // attached in Awake, so it is in place before Start runs.
        if (_Rigidbody == null) _Rigidbody = GetComponent<Rigidbody>();
        if (_Rigidbody2D == null) _Rigidbody2D = GetComponent<Rigidbody2D>();
        if (_GameobjectData == null) _GameobjectData = GetComponentInParent<GameobjectData>();
        _GameobjectData.OnDamaged += _GameobjectData_OnDamaged;
    }

    private void Start()
    {
        StartPosition = transform.position;
        // The multipliers are applied once, here. DetectionRange 100 with 1.5 gives a ReleaseRange
        // of 150, and FireRange 50 gives a FightRange of 75. Later edits to the ranges do not
        // change these.
        ReleaseRange = DetectionRange * ReleaseRange_Multiplier;
        FightRange = FireRange * FightRange_Multiplier;
        // The diagonal probe length is the length of the corner offset. Because right and up are
        // perpendicular unit vectors, 14 and 7 give sqrt(196+49), about 15.65.
        diagonalavoid = (transform.right * avoid_x + transform.up * avoid_y).magnitude;
        // Searching from the parent skips this object's own EnemyAI, so the supervisor is the
        // nearest EnemyAI above it.
        if(!_Supervisor && transform.parent!=null)
        _Supervisor = transform.parent.GetComponentInParent<EnemyAI>();
        // Modules are collected once, so AI_Base components added later are not run.
        AIModules = new List<AI_Base>(GetComponents<AI_Base>());
    }

    /// <summary>
    /// The attacker becomes the target only when nothing is targeted yet, so later hits don't
    /// switch targets. Searching makes the next FixedUpdates run the line-of-sight check.
    /// </summary>
    private void _GameobjectData_OnDamaged(DamageCalculationEventArgs obj)
    {
        if (obj.Origin && ActivateOnAttack && _Target == null)
        {
            _Target = obj.Origin;
            _Priority = AI_Priority.Searching;
        }
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, DetectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, FireRange);


        Debug.DrawRay(transform.position, transform.up * avoid_y, Color.yellow);
        Debug.DrawRay(transform.position, -transform.up * avoid_y, Color.yellow);
        Debug.DrawRay(transform.position, -transform.right * avoid_x, Color.yellow);
        Debug.DrawRay(transform.position, transform.right * avoid_x, Color.yellow);

        Debug.DrawRay(transform.position, transform.right * avoid_x + transform.up * avoid_y, Color.yellow);

        Debug.DrawRay(transform.position, transform.right * avoid_x + -transform.up * avoid_y, Color.yellow);
        Debug.DrawRay(transform.position, -transform.right * avoid_x + -transform.up * avoid_y, Color.yellow);
        Debug.DrawRay(transform.position, -transform.right * avoid_x + transform.up * avoid_y, Color.yellow);
    }

    #region DetectEnemy Function
    /// <summary>
    /// Returns on the first qualifying hit. In 3D, the collider must belong to a ShipController, be
    /// on another layer when IgnoreOwnLayer is set, and not be Owner. In 2D, any collider on
    /// TargetFilter counts, and true is returned even if it has no GameobjectData; FixedUpdate then
    /// clears that null target and goes Idle.
    /// </summary>
    private bool detectEnemy()
    {
        if (UsePhysics3D)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, DetectionRange, TargetFilter);
            foreach (Collider c in cols)
            {
                ShipController ship = c.GetComponentInParent<ShipController>();
                if (ship)
                {
                    GameobjectData gd = ship.GetComponentInParent<GameobjectData>();
                    if (!IgnoreOwnLayer || gd.gameObject.layer != this.gameObject.layer)
                    {
                        if (!Owner || !(gd == Owner))
                        {
                            _Target = gd;
                            if (_Target) return true;
                        }
                    }
                }
            }
        }
        else
        {
            //Perform circle overlap query
            Collider2D touch = Physics2D.OverlapCircle(transform.position, DetectionRange, TargetFilter);
            if (touch != null)
            {
                //Assign FoundEnemy to the object detected (can return null)
                _Target = touch.GetComponent<GameobjectData>();
                return true;
            }
        }
        return false;
    }
    #endregion

    private void Update()
    {
        if (!_AIEnabled)
            return;
        if (!_GameobjectData.Alive) return;
        // Bands use strict greater-than on the health fraction: 0.8 is FullLife, 0.6 HalfLife, 0.3
        // LowLife, and exactly 0.25 is already NearDeath.
        float hp = _GameobjectData.Health / _GameobjectData.MaxHealth;
        if (hp > 0.75f)
            _HealthStatus = AI_HPState.FullLife;
        else if (hp > 0.5f)
            _HealthStatus = AI_HPState.HalfLife;
        else if (hp > 0.25f)
            _HealthStatus = AI_HPState.LowLife;
        else
            _HealthStatus = AI_HPState.NearDeath;
    }
    private void FixedUpdate()
    {
        //When AI is not enabled. cancel everything.
        if (!_AIEnabled)
            return;
        //When this AI is not active, cancel everything.
        if (!ACTIV)
            return;

        if (!_GameobjectData.Alive) return;

        //When ManagerAI is not active, cancel everything.
        if (_Supervisor)
        {
            if (!_Supervisor.ACTIV) return;
            

            if (_Supervisor._GameobjectData)
            {
                if (!_Supervisor._GameobjectData.Alive) return;
            }
        }



        // Every module updates before any late update, so AILateUpdate sees all of this step's
        // ProcessAIUpdate work. Inactive modules still get ProcessAIUpdate.
        for (int i = 0; i < AIModules.Count; i++)
        {
            AIModules[i].ProcessAIUpdate();
        }
        for (int i = 0; i < AIModules.Count; i++)
        {
            if (!AIModules[i].IsActive) continue;
            AIModules[i].AILateUpdate();
        }

        // Movement runs before target handling, so it applies the forces queued by the modules in
        // this step, while WallResolveForce still comes from the previous step's WallAvoidance.
        ProcessMovement();
        //Service the enemy only when needed. otherwise, take a break.
        counter--; if (counter < 0) counter = 60;
        if (_Target == null)
        {
            if(counter!=0)return;
            if (!detectEnemy())
            {
                _Priority = AI_Priority.Idle;
                return;
            }
        }
        
        // Catches a null target from detection as well as a destroyed or disabled one.
        if (!_Target || !_Target.isActiveAndEnabled)
        {
            _Target = null;
            _Priority = AI_Priority.Idle;
            return;
        }
        if (UseWallAvoidance)
            WallAvoidance();
        // z is cleared so that distance and angle are measured in the x-y plane.
        Vector3 deltaPos = _Target.transform.position - transform.position;
        deltaPos.z = 0;
        distancetotarget = deltaPos;
        angleToTarget = Mathf.Atan2(distancetotarget.y, distancetotarget.x) * Mathf.Rad2Deg;
        // Atan2 gives (-180, 180], and this maps it to (0, 360]. A target straight below gives
        // 270, and one straight to the right gives 360, not 0.
        if (angleToTarget <= 0) angleToTarget += 360;
        

        if (_Priority != AI_Priority.Idle)
        {
            if (UsePhysics3D)
            {
                RaycastHit hit;
                Vector3 w_Pos = transform.position;
                w_Pos.z = 0;
                // The sight ray uses WallAvoidanceMask, so the target counts as visible only if
                // its own collider is on that mask and is the first hit. No hit within 1000 units
                // counts as obstructed.
                if (Physics.Raycast(w_Pos, distancetotarget, out hit, 1000, WallAvoidanceMask))
                {
                    Debug.DrawLine(w_Pos, w_Pos + (Vector3)distancetotarget, Color.blue);
                    GameobjectData gd = hit.collider.GetComponentInParent<GameobjectData>();
                    if (gd != null && gd == _Target)
                    {
                        TargetUnObstructed = true;
                        
                    }
                    else
                    {
                        TargetUnObstructed = false;
                        TargetObstruction = hit.collider.gameObject;
                    }
                }
                else
                {
                    TargetUnObstructed = false;
                }
            }
            else
            {
                RaycastHit2D rayHit = Physics2D.Raycast(transform.position, distancetotarget, 1000, WallAvoidanceMask);
                Debug.DrawLine(transform.position, transform.position + (Vector3)distancetotarget, Color.white);
                // In 2D the hit is matched to the target by object name, not by reference.
                if (rayHit && rayHit.collider.gameObject.name == _Target.name)
                {
                    TargetUnObstructed = true;
                }
                else
                {
                    TargetUnObstructed = false;
                }
            }
        }
        else
        {
            TargetUnObstructed = false;
        }



        //goto AI_Priority.Attacking when enter fire range.
        if (MathUtilities.IsInRange(transform.position, _Target.transform.position, FireRange))
        {
            // The checks run nearest range first. Between FireRange and FightRange an Attacking AI
            // returns and stays Attacking, so it doesn't flip at the fire boundary. Between
            // DetectionRange and ReleaseRange nothing changes. Beyond ReleaseRange the target is
            // dropped unless KeepTarget is set.
            _Priority = AI_Priority.Attacking;
        }
        else if (_Priority == AI_Priority.Attacking && MathUtilities.IsInRange(transform.position, _Target.transform.position, FightRange))
        {
            return;
        }
        else if (MathUtilities.IsInRange(transform.position, _Target.transform.position, DetectionRange))
        {
            _Priority = AI_Priority.Searching;
        }
        else if (!KeepTarget && !MathUtilities.IsInRange(transform.position, _Target.transform.position, ReleaseRange))
        {
            //go idle again when target is not in detection range anymore.
            _Target = null;
        }
    }
    /// <summary>
    /// Acts only while AI is globally off, zeroing velocity every frame to hold bodies still;
    /// kinematic bodies are left alone.
    /// </summary>
    private void LateUpdate()
    {
        if (!_AIEnabled)
        {
            if (_Rigidbody && !_Rigidbody.isKinematic)
            {
                _Rigidbody.velocity = Vector3.zero;
            }
            if (_Rigidbody2D && !_Rigidbody2D.isKinematic)
            {
                _Rigidbody2D.velocity = Vector3.zero;
            }
            return;
        }
    }

    #region Wallavoid Function
    /// <summary>
    /// Probes run only when counter is a multiple of 6 (60, 54 … 0), but WallResolveForce is reset
    /// on every call. As a result, ProcessMovement applies the push only in the step right after a
    /// probe, while NearWall keeps the last probe's result in between. Each hit pushes opposite to
    /// its probe, in x-y components.
    /// </summary>
    private void WallAvoidance()
    {
       
        WallResolveForce = new Vector2(0, 0);
        if (counter % 6 == 0)
        {
            NearWall = false;
            if (UsePhysics3D)
            {
                RaycastHit hit;
                if (Physics.Raycast(transform.position, transform.up, out hit, avoid_y, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / avoid_y; // the nearer the wall, the stronger the push
                    WallResolveForce += new Vector2(0.0f, -orientation);
                    NearWall = true;
                }
                // Strength falls linearly with distance: with avoid_y at 7, a hit at 3.5 gives 0.5
                // and a hit at 0 gives 1.
                if (Physics.Raycast(transform.position, -transform.up, out hit, avoid_y, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / avoid_y;
                    WallResolveForce += new Vector2(0.0f, orientation);
                    NearWall = true;
                }
                if (Physics.Raycast(transform.position, transform.right, out hit, avoid_x, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / avoid_x;
                    WallResolveForce += new Vector2(-orientation, 0.0f);
                    NearWall = true;
                }
                if (Physics.Raycast(transform.position, -transform.right, out hit, avoid_x, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / avoid_x;
                    WallResolveForce += new Vector2(orientation, 0.0f);
                    NearWall = true;
                }
                // A diagonal probe pushes on both axes, so its push can reach a length of about
                // 1.41.
                if (Physics.Raycast(transform.position, transform.right + transform.up, out hit, diagonalavoid, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / diagonalavoid;
                    WallResolveForce += new Vector2(-1.0f, -1.0f) * orientation;
                    NearWall = true;
                }
                if (Physics.Raycast(transform.position, -transform.right + -transform.up, out hit, diagonalavoid, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / diagonalavoid;
                    WallResolveForce += new Vector2(1.0f, 1.0f) * orientation;
                    NearWall = true;
                }
                if (Physics.Raycast(transform.position, transform.right + -transform.up, out hit, diagonalavoid, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / diagonalavoid;
                    WallResolveForce += new Vector2(-1.0f, 1.0f) * orientation;
                    NearWall = true;
                }
                if (Physics.Raycast(transform.position, -transform.right + transform.up, out hit, diagonalavoid, WallAvoidanceMask))
                {
                    float orientation = 1 - hit.distance / diagonalavoid;
                    WallResolveForce += new Vector2(1.0f, -1.0f) * orientation;
                    NearWall = true;
                    return;
                }
            }
            else
            {
                // The 2D probes push at full strength whatever the distance.
                if (Physics2D.Raycast(transform.position, transform.up, avoid_y, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(0.0f, -1.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, -transform.up, avoid_y, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(0.0f, 1.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, transform.right, avoid_x, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(-1.0f, 0.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, -transform.right, avoid_x, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(1.0f, 0.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, transform.right + transform.up, diagonalavoid, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(-1.0f, -1.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, -transform.right + -transform.up, diagonalavoid, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(1.0f, 1.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, transform.right + -transform.up, diagonalavoid, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(-1.0f, 1.0f);
                    NearWall = true;
                }
                if (Physics2D.Raycast(transform.position, -transform.right + transform.up, diagonalavoid, WallAvoidanceMask))
                {
                    WallResolveForce += new Vector2(1.0f, -1.0f);
                    NearWall = true;
                }
            }
        }
    }
    #endregion
    #region Movement Process
    private void ProcessMovement()
    {
        // Near a wall, the push replaces the world-space forces and is added to the local-frame
        // force. For example, (0,-0.5) at Speed 100 adds (0,-2000).
        if (NearWall)
        {
            targetRelativeForce += (Vector3)WallResolveForce * Speed *40;
            targetForce = Vector3.zero;
        }
        if (UsePhysics3D)
        {
            if (!_Rigidbody)return;
            _Rigidbody.AddRelativeForce(targetRelativeForce);
            _Rigidbody.AddForce(targetForce);

            // Velocity is capped at Speed after the forces are added, so Speed acts as a top
            // speed.
            if (!_Rigidbody.isKinematic)
            {
                _Rigidbody.velocity = Vector3.ClampMagnitude(_Rigidbody.velocity, Speed);
              
            }
            else
            {
                // Forces don't move a kinematic body, so the clamped world force moves the
                // transform directly: (100,0,0) at Speed 100 moves 0.1 units per step.
                // targetRelativeForce plays no part here.
                targetForce = Vector3.ClampMagnitude(targetForce, Speed);
                _Rigidbody.transform.position += targetForce * 0.001f;
            }
            currentspeed = _Rigidbody.velocity;
        }
        else
        {
            // In 2D only the velocity cap is applied here; the accumulated forces are cleared
            // below without being added to _Rigidbody2D.
            if (!_Rigidbody2D) return;
            _Rigidbody2D.velocity = Vector2.ClampMagnitude(_Rigidbody2D.velocity, Speed);
            currentspeed = _Rigidbody2D.velocity;
        }

        // Each step starts from zero, so helpers must add their forces again on every step.
        targetRelativeForce = Vector3.zero;
        targetForce = Vector3.zero;
    }
    #endregion
    public void StopMoving()
    {
        // The 2D body is zeroed even when kinematic; the 3D body only when it is not kinematic.
        if (_Rigidbody2D) _Rigidbody2D.velocity = new Vector2(0, 0);
        if (_Rigidbody && !_Rigidbody.isKinematic) _Rigidbody.velocity = new Vector3(0, 0);
    }
    private void OnDisable()
    {
        // Falls back to this object only, not its parents. OnDeathEvent fires on any disable while
        // Health is 0 or less, or on every disable when IgnoreHPOnDisable is set.
        if (!_GameobjectData) _GameobjectData = GetComponent<GameobjectData>();
        if (_GameobjectData == null) return;
        if (_GameobjectData.Health<=0 || IgnoreHPOnDisable) OnDeathEvent.Invoke();
    }
    public void AIActive(bool state)
    {
        ACTIV = state;
    }
}
