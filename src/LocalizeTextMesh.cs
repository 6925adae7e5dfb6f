/*
 * Shows the localized string for m_localiseString on a TextMesh. The text is set once at Start and
 * set again every time the events manager reports a localization change. The delegate is
 * unregistered on destroy, unless the game is shutting down.
 */
using UnityEngine;

public class LocalizeTextMesh : MonoBehaviour
{
    public TextMesh m_textMesh;
    public string m_localiseString;
	void Start () 
	{
        m_textMesh.text = UtilityMethods.GetLocalizedString(m_localiseString);

        GlobalManagers l_managers = GlobalManagers.GetInstance();
        l_managers.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);         
	}

    void OnDestroy()
    {
        // The events manager is not reached during shutdown, as it may already be destroyed.
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        GlobalManagers.GetInstance().m_eventsManager.UnregisterDelegateLocalizationChanged(SetLocalizedText);
    }

    /// <summary>
    /// The same delegate instance that was registered at Start has to be passed to unregister,
    /// which is why this is a named method and not a lambda.
    /// </summary>
    private void SetLocalizedText()
    {
        m_textMesh.text = UtilityMethods.GetLocalizedString(m_localiseString);
    }
}
