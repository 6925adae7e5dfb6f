// Stand-in for PlayMaker: PlayMakerFSM, the component that runs its Fsm (start state on Start, OnUpdate each frame).
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] private Fsm fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            fsm.Owner = this;
            return fsm;
        }
    }

    public FsmState[] FsmStates
    {
        get { return Fsm.States; }
    }

    public FsmVariables FsmVariables
    {
        get { return Fsm.Variables; }
    }

    public string ActiveStateName
    {
        get { return Fsm.ActiveStateName; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    public void ChangeState(FsmEvent fsmEvent)
    {
        Fsm.Event(fsmEvent);
    }

    private void Start()
    {
        Fsm.Start();
    }

    private void Update()
    {
        Fsm.Update();
    }
}
