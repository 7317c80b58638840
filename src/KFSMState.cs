/*
 * Abstract base for one state of FSMSystem. It holds its ID, counts the frames and time spent
 * since entry, and offers virtual hooks that FSMSystem calls on entry, exit, render and repeated
 * triggers. Step runs the subclass's OnStep only when the OnBeforeStep gate allows it, and
 * advances the counters only then.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[JsonObject(MemberSerialization.OptIn)]
public abstract class KFSMState
{
    protected g_emNpc_StateId stateID;
    public g_emNpc_StateId ID { get { return stateID; } }

    // <触发转换 , 指向状态>
    protected Dictionary<g_emNpc_Transtion, g_emNpc_StateId> map = new Dictionary<g_emNpc_Transtion, g_emNpc_StateId>();

    protected int m_ActiveFrame = 0;    //处于该状态的步长
    protected float m_ActiveTime = 0;   //处于该状态的时间

    public XiaWorld.Npc me
    {
        get { return system.BindObj; }
    }

    //Attention：此系统0位保留给Null状态，所以不要随意改动

    public int ActiveFrame
    {
        get { return m_ActiveFrame; }
    }
    public float ActiveTime
    {
        get { return m_ActiveTime; }
    }
    public void __SetActiveFrame(int count)
    {
        m_ActiveFrame = count;
    }
    public void __SetActiveTime(float t)
    {
        m_ActiveTime = t;
    }

    public KFSMState() { }
    protected KFSMState(g_emNpc_StateId id)
    {
        stateID = id;
    }

    // 设置状态转移关系
    public void AddTransition(FSMSystem sys, g_emNpc_Transtion trans, g_emNpc_StateId id)
    {
        if (trans == g_emNpc_Transtion.Null)
        {
            KLog.Log(KLogLevel.ERROR, "FSMState ERROR: NullTransition is not allowed for a real transition");
            return;
        }

        if (id == g_emNpc_StateId.NullID)
        {
            KLog.Log(KLogLevel.ERROR, "FSMState ERROR: NullStateID is not allowed for a real ID");
            return;
        }
 
        // Array.SetValue takes the value first, so this sets StateRelation[stateID, trans] = id,
        // the same cell PerformTransition reads while this state is current.
        sys.StateRelation.SetValue((int)id, (int)stateID, (int)trans);
    }

    public void DeleteTransition(FSMSystem sys, g_emNpc_Transtion trans)
    {
        // Check for NullTransition
        if (trans == g_emNpc_Transtion.Null)
        {
            KLog.Log(KLogLevel.ERROR, "FSMState ERROR: NullTransition is not allowed");
            return;
        }

        // Writing -1 makes TestTransition and PerformTransition refuse trans while this state is
        // current.
        sys.StateRelation.SetValue(-1, (int)stateID, (int)trans);
    }

    // 根据输入的 trans 获取该 trans 指向的状态
    public g_emNpc_StateId GetOutputState(g_emNpc_Transtion trans)
    {
        if (map.ContainsKey(trans))
        {
            return map[trans];
        }
        return g_emNpc_StateId.NullID;
    }


    //Q:为什么会有[protected]关键词标记，以及为什么要区分Step和OnStep
    //A:因为需要定制状态机运行方式，而不是单一的运行方式，所以此处这样做
    public void Step(float dt)
    {
        // When OnBeforeStep returns false the tick is dropped: OnStep is skipped and neither
        // counter moves. For example, three allowed steps of dt 0.02 give ActiveFrame 3 and
        // ActiveTime 0.06.
        if (OnBeforeStep(dt))
        {
            OnStep(dt);

            __SetActiveFrame(ActiveFrame + 1);          //处于该状态的步长+1
            __SetActiveTime(ActiveTime + dt);           //处于该状态的时间累加该状态成立时的tick
        }
    }

    //[protected]
    public abstract void OnStep(float dt);

    /// <summary>
    /// 进入状态
    /// </summary>
    public virtual void OnBeforeEntering(g_emNpc_StateId eFromState)
    {

    }
    /// <summary>
    /// 离开状态
    /// </summary>
    public virtual void OnBeforeLeaving(g_emNpc_StateId eToState)
    {

    }

    /// <summary>
    /// 渲染帧
    /// </summary>
    public virtual void OnRenderUpdate(float dt)
    {

    }
    /// <summary>
    /// 处于该状态时,若有状态转移触发，则该转移触发是状态重置(SetState时)还是状态无效果(直接返回时)
    /// </summary>
    public virtual bool OnOverlay(params object[] arrObj)
    {
        // Returning true makes PerformTransition treat a trigger that leads back into this same
        // state as handled, with no re-entry.
        return false;
    }
    /// <summary>
    /// Step之前是否允许执行，若返回true，则执行Step流程
    /// </summary>
    public virtual bool OnBeforeStep(float dt)
    {
        return true;
    }

    /// <summary>
    /// FSMSystem sets this after Do runs and clears it after OnBeforeLeaving. FSMSystem.Step skips
    /// the state while it is false.
    /// </summary>
    public bool m_Did = false;

    public FSMSystem system;        //所属状态机

    /// <summary>
    /// FSMSystem calls this on entry with the PerformTransition arguments, before OnBeforeEntering.
    /// AddState calls it with no arguments.
    /// </summary>
    public abstract void Do(params object[] arrObj);
}
