// Stand-in for PlayMaker: the SetProperty action (only its target property is looked at by the game).
namespace HutongGames.PlayMaker.Actions
{
    public class SetProperty : FsmStateAction
    {
        public FsmProperty targetProperty = new FsmProperty();
    }
}
