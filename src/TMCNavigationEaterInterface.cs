/// <summary>
/// Focus and unfocus callbacks, plus a boolean check for navigation input.
/// </summary>
public interface TMCNavigationEaterInterface {
    void OnNavEaterFocus();
    void OnNavEaterUnFocus();
    bool CheckForNavigationInput();
}
