/// <summary>
/// Three choices 0 to 2: velocity only, angular velocity only, or All.
/// </summary>
public enum OnSerializeRigidBody : int {
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}
