/// <summary>
/// Four elevator states numbered 0 to 3: two resting ends and two directions of motion.
/// </summary>
public enum ElevatorSubState : int {
    AtTop = 0,
    InMotionUp = 1,
    InMotionDown = 2,
    AtBottom = 3,
}
