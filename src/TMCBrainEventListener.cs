/// <summary>
/// Each callback first receives the listening BodyComponentNPC, then the bodies involved: the
/// perceived body, the greeted ally, the victorious ally and its victim, or the dead ally and its
/// killer.
/// </summary>
public interface TMCBrainEventListener {
    void OnBodyPerceived(BodyComponentNPC selfBody, BodyComponent perceivedBody);
    void OnAllyGreet(BodyComponentNPC selfBody, BodyComponent freshAlly);
    void OnAllyKilledAnEnemy(BodyComponentNPC selfBody, BodyComponent victoriousAlly, BodyComponent allyVictim);
    void OnAllyDeath(BodyComponentNPC selfBody, BodyComponent deadAlly, BodyComponentNPC allyKiller);
}
