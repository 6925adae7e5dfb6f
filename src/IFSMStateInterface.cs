/// <summary>
/// State contract: the entry and interruption checks take the request, OnEnterState also receives
/// the previous state, TickState gets elapsed seconds, and IsStateFinished reports completion.
/// </summary>
public interface IFSMStateInterface {
    FSMUniqueStateID GetUniqueStateID();
    bool CanBeInterrupted(FSMStateRequest stateRequest);
    bool CanEnterState(FSMStateRequest stateRequest);
    void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState);
    void TickState(float fDeltaSeconds);
    void OnExitState(FSMStateRequest pendingStateRequest);
    bool IsStateFinished();
}
