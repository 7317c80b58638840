/*
 * Steers a 2D object around Owner and toward Target through a state table run from FixedUpdate.
 * Each step function in StateActs takes the frame delta and returns whether FixedUpdate should
 * then apply the shared motion, which turns toward TargetAng at RotSpeed and advances along the
 * local up axis at MoveSpeed. WaitAtk aims and counts down waitcd, and Atk closes in. On contact
 * both objects call BeHit on each other, which puts each into KnockBack until it nears knocktarget
 * and then returns it to WaitAtk.
 */
using UnityEngine;
using System.Collections.Generic;

public class FaBao : MonoBehaviour {
    public GameObject Owner;
    public FaBao Target;
    /// <summary>
    /// Filled in Start, so FixedUpdate relies on Start having run first; looking up a state that
    /// was never registered throws.
    /// </summary>
    Dictionary<emFaBaoState, System.Func<float, bool>> StateActs = new Dictionary<emFaBaoState, System.Func<float, bool>>();
    public emFaBaoState State;

    public float MoveSpeed = 10f;
    public float RotSpeed = 360f;

    /// <summary>
    /// Z angle in degrees, set by the step functions and read by the shared motion in FixedUpdate.
    /// </summary>
    private float TargetAng;
    private Vector3 knocktarget;
    private float knockrot;
    /// <summary>
    /// Seconds left before WaitAtk may switch to Atk; BeHit draws it from 2 to 5.
    /// </summary>
    private float waitcd;

    // Use this for initialization
    void Start () {
        StateActs.Add(emFaBaoState.Idle, IdleStep);
        StateActs.Add(emFaBaoState.WaitAtk, WaitAtkStep);
        StateActs.Add(emFaBaoState.Atk, AtkStep);
        StateActs.Add(emFaBaoState.KnockBack, KnockBackStep);
        StateActs.Add(emFaBaoState.None, null);
    }


    private bool IdleStep(float dt)
    {
        // Atan2 minus 90 turns a direction into a Z rotation that points local up along it,
        // because movement goes along rotation * up. For example, dir (1,0) gives 0 - 90 = -90,
        // which turns up to face right.
        Vector3 dir = (Owner.transform.position - this.transform.position).normalized;
        float dis = (this.transform.position - Owner.transform.position).sqrMagnitude;
        // sqrMagnitude is compared with squared distances, so 100 means within 10 units. Inside
        // that range the object steers itself and returns false; farther out it only aims and lets
        // FixedUpdate move it.
        if (dis < 100f)
        {
            //向主人移动
            TargetAng = TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.Euler(0, 0, TargetAng), 2f * dt);
            this.transform.position += this.transform.rotation * Vector2.up * MoveSpeed * dt;
            return false;
        }
        else
        {
            TargetAng = TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            return true;
        }
    }

    /// <summary>
    /// Called on both objects at contact. It faces pos with up to 30 degrees of random spread,
    /// picks a point 10 units along that facing and starts a spin of 2000 degrees per second.
    /// </summary>
    private void BeHit(Vector3 pos)
    {
        waitcd = Random.Range(2f, 5f);
        var dir = (pos - this.transform.position).normalized;
        float ang = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        ang += Random.Range(-30f, 30f);
        this.transform.rotation = Quaternion.Euler(0, 0, ang);
        knocktarget = this.transform.position + this.transform.rotation * Vector2.up * 10;
        knockrot = 2000;
        State = emFaBaoState.KnockBack;
    }

    /// <summary>
    /// Eases position toward knocktarget and spin toward zero with 0.1 s smoothing; the velocity
    /// refs are locals, so no velocity carries between calls.
    /// </summary>
    private bool KnockBackStep(float dt)
    {
        Vector3 velopos = Vector3.one;
        transform.position = Vector3.SmoothDamp(transform.position, knocktarget, ref velopos, 0.1f);
        float velorot = 0;
        knockrot = Mathf.SmoothDamp(knockrot, 0, ref velorot, 0.1f);
        transform.Rotate(0, 0, knockrot * dt);
        // Within about 3.16 units (squared 10) the knockback ends. Returning false keeps
        // FixedUpdate from adding its own motion.
        if ((transform.position - knocktarget).sqrMagnitude <= 10)
        {
            State = emFaBaoState.WaitAtk;
        }
        return false;
    }

    private bool WaitAtkStep(float dt)
    {
        var dis = (transform.position - Target.transform.position).sqrMagnitude;
        // This is the distance covered while turning 180 degrees at RotSpeed; the defaults give
        // 180 / 360 * 10 = 5 units, compared squared below.
        float disatk = (180f / RotSpeed * MoveSpeed);
        // Counts down on every call, even while too close. waitcd starts at zero, so a first
        // WaitAtk outside the radius goes to Atk at once.
        waitcd -= dt;
        if (dis >= disatk * disatk)
        {
            if (waitcd <= 0f)
            {
                State = emFaBaoState.Atk;
            }
            else
            {
                var dir = (Target.transform.position - transform.position).normalized;
                TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            }
        }
        else
        {
            // Too close: the heading wobbles by up to 5 degrees while the shared motion keeps
            // moving the object forward.
            TargetAng += Random.Range(-5f, 5f);
        }
        return true;
    }

    private bool AtkStep(float dt)
    {
        var dir = (Target.transform.position - transform.position).normalized;
        TargetAng = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        Vector3 euler = transform.eulerAngles;
        euler.z += Random.Range(-1f, 1f);
        transform.eulerAngles = euler;

        // Contact within 1 unit: each object runs BeHit with the other's position, so both enter
        // KnockBack.
        if ((transform.position - Target.transform.position).sqrMagnitude <= 1)
        {
            BeHit(Target.transform.position);
            Target.BeHit(transform.position);
        }
        return true;
    }

    /// <summary>
    /// Time.deltaTime here is the fixed step. need_move starts true, so a state with a null action,
    /// such as None, still gets the shared motion.
    /// </summary>
    void FixedUpdate () {
        bool need_move = true;
        if (State != emFaBaoState.KnockBack)
        {
            var dis = (transform.position - Owner.transform.position).sqrMagnitude;
            // Beyond 50 units (squared 2500) from Owner, the Idle step runs in place of the
            // current one without changing State. KnockBack is exempt.
            if (dis > 2500)
            {
                need_move = StateActs[emFaBaoState.Idle](Time.deltaTime);
            }
            else
            {
                var act = StateActs[State];
                if (act != null)
                {
                    need_move = act(Time.deltaTime);
                }                
            }
        }
        else
        {
            var act = StateActs[State];
            if (act != null)
            {
                need_move = act(Time.deltaTime);
            }
        }
       
        if (need_move)
        {
            this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, Quaternion.Euler(0, 0, TargetAng), RotSpeed * Time.deltaTime);
            this.transform.position += this.transform.rotation * Vector2.up * MoveSpeed * Time.deltaTime;
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
