/// <summary>
/// Callbacks, each handed an MC_GUIButton_Generic: click, fly-in and fly-out return nothing, while
/// the two highlight callbacks return a bool to the caller.
/// </summary>
public interface MC_GUIGenericButtonListenerInterface {
    void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton);
    void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton);
    void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton);
    bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton);
    bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton);
}
