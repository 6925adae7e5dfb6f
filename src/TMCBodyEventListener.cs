/// <summary>
/// Listener for body events: inspection begin and end, damage with its perpetrator, type and
/// amount, and an attack from one body on another.
/// </summary>
public interface TMCBodyEventListener {
    void OnBodyBeginInspection(BodyComponent bodyThatGotInspected);
    void OnBodyEndInspection(BodyComponent bodyThatGotInspected);
    void OnBodyDamageTaken(BodyComponent bodyThatGotDamaged, BodyComponentNPC perpetrator, DamageType damageType, float damageAmount);
    void OnBodyDoAttack(BodyComponent bodyThatIsAttacking, BodyComponent bodyThatIsBeingAttacked);
}
