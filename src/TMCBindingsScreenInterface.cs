/// <summary>
/// Internal callback contract that receives the TMCBoundUIBinding that was clicked.
/// </summary>
internal interface TMCBindingsScreenInterface {
    void OnBindingClick(TMCBoundUIBinding clickedBinding);
}
