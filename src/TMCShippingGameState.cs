/*
 * Finite-state machine for the shipping game, whose states all hold a reference to the game that
 * owns them. InitAndStartGameFSM gives every state in the list that game reference before it hands
 * the list to the base machine and starts it. The machine accepts every state-change request
 * itself, so any refusal has to come from the states' CanBeInterrupted or CanEnterState. Each
 * state is identified by its runtime type, which is the same type its nested Request class passes
 * to the base request.
 */
using System.Collections.Generic;

public class TMCShippingGameFSM : DeferredFSM
{
    public TMCShippingGameFSM(FSMStateRequest intialState) : base(intialState) {}

    public void InitAndStartGameFSM(TMCFinalShippingGame owningGame,
        List<IFSMStateInterface> gameStateVector)
    {
        // Every entry must be a TMCShippingGameState, because the foreach casts each item and
        // throws InvalidCastException otherwise.
        foreach (TMCShippingGameState state in gameStateVector)
        {
            state.InitializeGameState(owningGame);
        }

        InitFSM(gameStateVector);
        BeginFSM();
    }

    public TMCShippingGameState GetCurrentGameState()
    {
        // Returns null when there is no current state or it is not a game state, and
        // DoGameFSMDebugInfo checks for that case.
        return m_pCurrentState as TMCShippingGameState;
    }

    protected override bool IsStateChangeAllowed(FSMStateRequest incomingStateRequest)
    {
        return true;
    }

    public string DoGameFSMDebugInfo()
    {
        var debugText = string.Empty;
        var gameState = GetCurrentGameState();
        if (gameState != null)
        {
            debugText = "--- GAME STATE " + gameState.GetType().Name + " ---\n";
            debugText += gameState.GetGameStateDebugInfo();
        }
        return debugText;
    }
}

public abstract class TMCShippingGameState : IFSMStateInterface
{
    protected TMCShippingGameState() {}

    protected TMCFinalShippingGame m_owningGame;

    protected virtual void InitializeGameStateDerived() {}

    public void InitializeGameState(TMCFinalShippingGame owningGame)
    {
        m_owningGame = owningGame;
        this.InitializeGameStateDerived();
    }

    public abstract void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState);
    public abstract void TickState(float fDeltaSeconds);
    public abstract void OnExitState(FSMStateRequest pendingStateRequest);

    public virtual FSMUniqueStateID GetUniqueStateID()
    {
        // The concrete type serves as the ID, matching the typeof each subclass's nested Request
        // passes to its base.
        return this.GetType();
    }

    public virtual bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        // A request for the state that is already running cannot interrupt it; a request for any
        // other ID can.
        return stateRequest.GetRequestID() != GetUniqueStateID();
    }

    public virtual bool CanEnterState(FSMStateRequest stateRequest)
    {
        return true;
    }

    public virtual bool IsStateFinished()
    {
        return false;
    }

    public virtual string GetGameStateDebugInfo()
    {
        return string.Empty;
    }
}
