/// <summary>
/// Single method that builds mindspace text, told whether the behaviour comes from a remote target.
/// </summary>
public interface IBuildMindSpace {
    void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget);
}
