/*
 * Runs one NPC's finite state machine. A 6×6 StateRelation table, read from a tab file or copied
 * from an array, maps each pair of current state ID and transition trigger to a target state ID,
 * or to -1 when the trigger is not allowed. The first state passed to AddState must be Idle; it
 * becomes current and runs Do at once, while later states are only stored. PerformTransition looks
 * up the target, finds it among the added states and runs the leave and enter hooks. Step and
 * RenderUpdate pass the tick on to the current state.
 */
using System.Collections.Generic;

public class FSMSystem
{
    private List<KFSMState> states;
    /// <summary>
    /// The row is a state ID, the column a transition trigger and the cell the target state ID,
    /// with -1 for a forbidden trigger. KFSMState.AddTransition and DeleteTransition write here,
    /// and both IDs and triggers must lie in 0..5.
    /// </summary>
    public int[,] StateRelation;

    private g_emNpc_StateId currentStateID;
    public g_emNpc_StateId CurrentStateID { get { return currentStateID; } }
    private KFSMState currentState;
    public KFSMState CurrentState { get { return currentState; } }
    public XiaWorld.Npc BindObj { get; private set; }

    //构造函数
    public FSMSystem(XiaWorld.Npc _obj, string statefile)
    {
        BindObj = _obj;
        states = new List<KFSMState>();
        StateRelation = new int[6, 6];
        // Table cell (i+2, j+3) fills StateRelation[i, j], so the file's data starts at row 2 and
        // column 3. The assert checks only that there are at least six columns.
        KTabObject tab = KTabReader.Open(statefile);
        GException.G_Assert(tab.ColumnCount >= 6);
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                StateRelation[i, j] = tab.GetValue<int>(i + 2, j + 3);
            }
        }
    }

    //构造函数
    public FSMSystem(XiaWorld.Npc _obj, int[,] stateseting)
    {
        BindObj = _obj;
        states = new List<KFSMState>();
        StateRelation = new int[6, 6];
        GException.G_Assert(stateseting != null);
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                // The table is copied cell by cell, so later AddTransition calls leave the
                // caller's array unchanged. The source must be at least 6×6.
                StateRelation[i, j] = stateseting[i, j];
            }
        }
    }

    //*为某个状态机添加状态
    public void AddState(KFSMState s)
    {
        if (s == null)
        {
            KLog.Log(KLogLevel.ERROR, "FSM ERROR: Null reference is not allowed");
            return;
        }
        s.system = this;

        // 添加第一个状态
        if (states.Count == 0)
        {
            // currentState stays null until this first state is added, so TestTransition,
            // PerformTransition, Step and RenderUpdate all need a prior AddState.
            GException.G_Assert(s.ID == g_emNpc_StateId.Idle);
            states.Add(s);
            currentState = s;
            currentStateID = s.ID;
            currentState.Do();
            currentState.m_Did = true;
            return;
        }

        // 不能重复添加
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i].ID == s.ID)
            {
                KLog.Log(KLogLevel.ERROR, "FSM ERROR: Impossible to add state " + s.ID.ToString() +
                               " because state has already been added");
                return;
            }
        }
        states.Add(s);
    }

    //不修改状态转移关系，只清掉状态
    public void DeleteState(g_emNpc_StateId id)
    {
        // Check for NullState
        if (id == g_emNpc_StateId.NullID)
        {
            KLog.Log(KLogLevel.ERROR, "FSM ERROR: NullStateID is not allowed for a real state");
            return;
        }

        // Search the List and delete state if it's inside it
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i].ID == id)
            {
                // StateRelation is not changed, so triggers that point at this ID still pass
                // TestTransition, but PerformTransition returns false for them.
                states.Remove(states[i]);
                return;
            }
        }
        KLog.Log(KLogLevel.ERROR, "FSM ERROR: Impossible to delete state " + id.ToString() +
                       ". It was not on the list of states");
    }

    // 输入一个转移触发,来进行状态转移(转移不成功时:无效输入/状态不存在)
    public bool TestTransition(g_emNpc_Transtion trans)
    {
        if (trans == g_emNpc_Transtion.Null)
        	return false;

        //获取操作指向的状态ID
        int ret = (int)StateRelation.GetValue((int)currentState.ID, (int)trans);
        if (ret == -1)
        {
            return false;
        }
        return true;
    }
    // 输入一个转移触发,来进行状态转移(转移不成功时:无效输入/状态不存在)
    public bool PerformTransition(g_emNpc_Transtion trans, params object[] list)
    {
        // Check for NullTransition
        if (trans == g_emNpc_Transtion.Null)
        {
            KLog.Log(KLogLevel.ERROR, "FSM ERROR: NullTransition is not allowed for a real transition");
            return false;
        }

        //获取操作指向的状态ID
        int ret = (int)StateRelation.GetValue((int)currentState.ID, (int)trans);
        if (ret == -1)
        {
            return false;
        }
        g_emNpc_StateId prevStateID = currentStateID;
        for (int i = 0; i < states.Count; i++)
        {
            KFSMState s = states[i];
            // If the trigger points at the state that is already running, OnOverlay may absorb it
            // and return true with no leave or enter. If it returns false, the loop goes on and
            // the same state is entered again from scratch.
            if (currentStateID == (g_emNpc_StateId)ret)
            {
                if (currentState.OnOverlay(list))
                {
                    return true;
                }
            }
            if (s.ID == (g_emNpc_StateId)ret)
            {
                // currentStateID is updated before OnBeforeLeaving, so the outgoing state receives
                // the destination ID. prevStateID keeps the old ID for OnBeforeEntering.
                currentStateID = (g_emNpc_StateId)ret;
                if (currentState.m_Did)
                {
                    currentState.OnBeforeLeaving(currentStateID);
                    currentState.m_Did = false;
                }
                currentState = s;
                // Both counters restart at zero on every entry, including re-entry into the same
                // state.
                currentState.__SetActiveFrame(0);
                currentState.__SetActiveTime(0);
                currentState.Do(list);
                currentState.m_Did = true;
                currentState.OnBeforeEntering(prevStateID);

                return true;
            }
        }
        // Reached when the table names a state that was never added; the current state stays as it
        // was.
        return false;
    }

    //状态步进
    public void Step(float dt)
    {
        if (currentState.m_Did == false)
        {
            return;
        }

        currentState.Step(dt);
    }

    public void RenderUpdate(float dt)
    {
        currentState.OnRenderUpdate(dt);
    }
}
