// Stand-in for the PlayMaker state machines the game runs on: an FSM enters a state by running its
// actions' OnEnter in order; when every action has finished, FINISHED takes the state's transition.
using System;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public string Name { get; set; } = "FSM";

        public FsmState[] States { get; set; } = [];

        public PlayMakerFSM Owner { get; internal set; }

        public GameObject GameObject => Owner ? Owner.gameObject : null;

        public FsmState ActiveState { get; private set; }

        public FsmVariables Variables { get; } = new();

        public FsmState GetState(string name) => States.FirstOrDefault(s => s.Name == name);

        /// <summary>
        /// The new state is entered at once, and the old state's actions get no OnExit call, which
        /// PlayMaker makes when it leaves a state.
        /// </summary>
        public void SetState(string name)
        {
            var state = GetState(name);
            if (state == null) return;
            ActiveState = state;
            state.Fsm = this;
            state.Enter();
        }

        public void Event(string eventName)
        {
            // Only the active state's own transitions are searched, so PlayMaker's global
            // transitions, which fire from any state, never fire here.
            var transition = ActiveState?.Transitions.FirstOrDefault(t => t.EventName == eventName);
            if (transition != null) SetState(transition.ToState);
        }
    }

    public class FsmState
    {
        public FsmState(Fsm fsm)
        {
            Fsm = fsm;
        }

        public string Name { get; set; }

        public Fsm Fsm { get; internal set; }

        public FsmStateAction[] Actions { get; set; } = [];

        public FsmTransition[] Transitions { get; set; } = [];

        internal void Enter()
        {
            foreach (var action in Actions.ToList())
            {
                action.Init(this);
                action.Finished = false;
                if (action.Enabled) action.OnEnter();
                if (Fsm.ActiveState != this) return;
            }
            if (Actions.All(a => a.Finished || !a.Enabled))
                Fsm.Event("FINISHED");
        }

        internal void ActionFinished()
        {
            if (Fsm.ActiveState == this && Actions.All(a => a.Finished || !a.Enabled))
                Fsm.Event("FINISHED");
        }
    }

    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }

        public string EventName => FsmEvent?.Name;

        public string ToState { get; set; }
    }

    public class FsmEvent
    {
        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static FsmEvent Finished { get; } = new("FINISHED");

        public static FsmEvent GetFsmEvent(string name) => name == "FINISHED" ? Finished : new FsmEvent(name);
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; private set; }

        public FsmState State { get; private set; }

        public GameObject Owner => Fsm?.GameObject;

        public bool Enabled { get; set; } = true;

        public bool Finished { get; internal set; }

        public virtual void Init(FsmState state)
        {
            State = state;
            Fsm = state.Fsm;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public void Finish()
        {
            Finished = true;
            State?.ActionFinished();
        }
    }

    public class NamedVariable
    {
        public string Name { get; set; }
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }

        public static implicit operator FsmInt(int value) => new() { Value = value };
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }

        public static implicit operator FsmFloat(float value) => new() { Value = value };
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }

        public static implicit operator FsmBool(bool value) => new() { Value = value };
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; }

        public static implicit operator FsmString(string value) => new() { Value = value };
    }

    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value { get; set; }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
    }

    public class FsmEnum : NamedVariable
    {
        public Enum Value { get; set; }
    }

    public class FsmOwnerDefault
    {
        public FsmGameObject GameObject { get; set; }
    }

    public class FsmVariables
    {
        public FsmInt[] IntVariables { get; set; } = [];

        public FsmFloat[] FloatVariables { get; set; } = [];

        public FsmBool[] BoolVariables { get; set; } = [];

        public FsmString[] StringVariables { get; set; } = [];

        public FsmGameObject[] GameObjectVariables { get; set; } = [];

        public FsmInt GetFsmInt(string name) => IntVariables.FirstOrDefault(v => v.Name == name);

        public FsmFloat GetFsmFloat(string name) => FloatVariables.FirstOrDefault(v => v.Name == name);

        public FsmBool GetFsmBool(string name) => BoolVariables.FirstOrDefault(v => v.Name == name);

        public FsmString GetFsmString(string name) => StringVariables.FirstOrDefault(v => v.Name == name);

        public FsmGameObject GetFsmGameObject(string name) => GameObjectVariables.FirstOrDefault(v => v.Name == name);

        public FsmEnum[] EnumVariables { get; set; } = [];

        public FsmEnum FindFsmEnum(string name) => EnumVariables.FirstOrDefault(v => v.Name == name);
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    private HutongGames.PlayMaker.Fsm _fsm = new();

    public HutongGames.PlayMaker.Fsm Fsm
    {
        get
        {
            _fsm.Owner = this;
            return _fsm;
        }
        set => _fsm = value;
    }

    public string FsmName
    {
        get => Fsm.Name;
        set => Fsm.Name = value;
    }

    public HutongGames.PlayMaker.FsmState[] FsmStates => Fsm.States;

    public HutongGames.PlayMaker.FsmVariables FsmVariables => Fsm.Variables;

    public string ActiveStateName => Fsm.ActiveState?.Name ?? "";

    public void SetState(string stateName) => Fsm.SetState(stateName);

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    /// <summary>The active state's running actions are updated every frame.</summary>
    private void Update()
    {
        var state = Fsm.ActiveState;
        foreach (var action in state?.Actions.ToList() ?? [])
            if (Fsm.ActiveState == state && action.Enabled && !action.Finished)
                action.OnUpdate();
    }
}

public static class FSMUtility
{
    public static PlayMakerFSM LocateMyFSM(GameObject go, string fsmName) =>
        go ? go.GetComponents<PlayMakerFSM>().FirstOrDefault(f => f.FsmName == fsmName) : null;
}

public static class PlayMakerExtensions
{
    public static PlayMakerFSM LocateMyFSM(this GameObject go, string fsmName) => FSMUtility.LocateMyFSM(go, fsmName);
}

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>Finishes once its time has passed.</summary>
    public class Wait : FsmStateAction
    {
        public FsmFloat time = 1f;
        private float _startTime;

        public override void OnEnter()
        {
            _startTime = Time.time;
            // Only scaled game time is counted and no finish event is sent, while PlayMaker's Wait
            // also offers a real-time option and a finishEvent.
            if (time.Value <= 0) Finish();
        }

        public override void OnUpdate()
        {
            if (Time.time - _startTime >= time.Value) Finish();
        }
    }

    /// <summary>Runs a sub state machine from its first state on the same owner.</summary>
    public class RunFSM : FsmStateAction
    {
        public Fsm runFsm = new();

        public override void OnEnter()
        {
            runFsm.Owner = Fsm.Owner;
            if (runFsm.States.Length > 0) runFsm.SetState(runFsm.States[0].Name);
            Finish();
        }
    }

    public class BeginSceneTransition : FsmStateAction
    {
        public FsmString sceneName;
        public FsmString entryGateName;

        public override void OnEnter()
        {
            GameManager.instance.BeginSceneTransition(new GameManager.SceneLoadInfo { SceneName = sceneName.Value, EntryGateName = entryGateName.Value });
            Finish();
        }
    }
}
