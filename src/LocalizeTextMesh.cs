using UnityEngine;

/// <summary>
/// Sets a 3D text mesh from a localization key and updates it whenever the language changes.
/// </summary>
public class LocalizeTextMesh : MonoBehaviour
{
    public TextMesh m_textMesh;
    public string m_localiseString;
	void Start () 
	{
        m_textMesh.text = UtilityMethods.GetLocalizedString(m_localiseString);

        GlobalManagers l_managers = GlobalManagers.GetInstance();
        // No unregister is shown, so the delegate stays held by the events manager after this
        // object is gone.
        l_managers.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);         
	}

    private void SetLocalizedText()
    {
        m_textMesh.text = UtilityMethods.GetLocalizedString(m_localiseString);
    }
}
