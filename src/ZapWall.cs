/*
 * A damage volume that disruptor objects can switch off. Each disruptor registers through
 * DisableZapWall. Once EnableZapWall removes the last one, the wall waits a random cooldown in
 * EnablePending, then turns back on. UpdateZapWall advances that cooldown, so re-enabling depends
 * on WorldManager ticking the wall that Start registered. Turning on or off swaps the renderer,
 * layer, light and effect, and asks WorldManager for a trap check.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZapWall : DamageVolume {

    public Light zapLight;
    public GameObject IdleFX;
    public GameObject PowerDownFX;
    public GameObject PowerUpFX;
    public Transform m_lightingPosition;

    [System.NonSerialized] private float m_cooldownTimer = 0f;
    private GameObject curFX;
    /// <summary>
    /// Disruptors currently holding the wall off; adding one that is already listed does nothing.
    /// </summary>
    private List<GameObject> m_currentDisruptors = new List<GameObject>(8);

    /// <summary>
    /// Shared by all walls and looked up lazily; 0 means the layer has not been fetched yet.
    /// </summary>
    private static int s_layerWhenDisabled  = 0;
    private static int s_layerWhenEnabled   = 0;

    /// <summary>
    /// Starts as Enabled, the enum's zero value, which matches m_volumeActive defaulting to true.
    /// </summary>
    private ZapWallState m_zapWallState;
    private enum ZapWallState
    {
        Enabled         = 0,
        Disabled        = 1,
        EnablePending   = 2,
    };

    // Use this for initialization
    void Start () 
    {
        GlobalManagers.GetInstance().m_WorldManager.RegisterZapWall( this );
        // The idle effect starts at once because the wall begins enabled, and its handle is kept
        // in curFX so later state changes can stop it.
        curFX = FXManager.PlayEffect(gameObject, IdleFX);

        if( !m_lightingPosition )
        {
            m_lightingPosition = transform;
        }
	}   

    public void DisableZapWall(GameObject disruptor)
    {
        if (!(m_currentDisruptors.Contains(disruptor)))
        {
            m_currentDisruptors.Add(disruptor);
        }
        switch( m_zapWallState )
	    {
	        case ZapWallState.Enabled:
                DeActivateZapWall();
	            break;
	        case ZapWallState.Disabled:
                break;
	        case ZapWallState.EnablePending:
                // A disruptor arriving during the cooldown cancels the pending re-enable; the wall
                // is already deactivated, so nothing else needs to change.
                m_zapWallState = ZapWallState.Disabled;
	            break;
	    }   
    }

    public void EnableZapWall(GameObject disruptor)
    {
        // The wall stays off while any other disruptor is still registered.
        m_currentDisruptors.Remove(disruptor);
        if (m_currentDisruptors.Count > 0)
        {
            return;
        }
        
        switch (m_zapWallState)
        {
            case ZapWallState.Enabled:
                break;
            case ZapWallState.Disabled:
		        // A fresh random delay is rolled each time the wall leaves Disabled, and
		        // UpdateZapWall counts it down.
		        m_cooldownTimer			= GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_fuzzyZapWallCooldown.GetRandomValue();
                m_zapWallState = ZapWallState.EnablePending;
                break;
            case ZapWallState.EnablePending:
                break;
        }   

    }
    private void ActivateZapWall()
    {
        renderer.enabled = true;
        m_volumeActive = true;

        if( s_layerWhenEnabled == 0 )
        {
            s_layerWhenEnabled = LayerMask.NameToLayer( "ZapWall" );
        }
        // Restores the ZapWall layer after DeActivateZapWall moved the object to the
        // ignore-raycast layer.
        gameObject.layer = s_layerWhenEnabled;
            
        if( null != zapLight )
        {
            zapLight.enabled = true;
        }
        //stop effect id an effect was running
        FXManager.StopEffect(curFX);
        curFX = FXManager.PlayEffect(gameObject, IdleFX);
            
        GlobalManagers.GetInstance().m_WorldManager.InduceTrapDeactivationCheck();

        m_zapWallState = ZapWallState.Enabled;

    }
    private void DeActivateZapWall()
    {
        renderer.enabled = false;

        if( s_layerWhenDisabled == 0 )
        {
            s_layerWhenDisabled = (int)WorldManager.s_ignoreRaycastLayer;
        }
        gameObject.layer = s_layerWhenDisabled;

        m_volumeActive = false;
            
        if( null != zapLight )
        {
            zapLight.enabled = false;
        }
        //stop effect id an effect was running
        FXManager.StopEffect( curFX );

        curFX = FXManager.PlayEffect( gameObject, PowerDownFX );

        GlobalManagers.GetInstance().m_WorldManager.InduceTrapActivationCheck();

        m_zapWallState = ZapWallState.Disabled;

    }

    public void UpdateZapWall( float deltaSeconds ) // Call from WorldManager FixedUpdate
    {
        switch( m_zapWallState )
        {
            case ZapWallState.Enabled:
                break;
            case ZapWallState.Disabled:
                break;
            case ZapWallState.EnablePending:
                m_cooldownTimer -= deltaSeconds; 
                // The check is strictly below zero, so a timer that lands on exactly 0 waits one
                // more tick.
                if (m_cooldownTimer < 0)
                {
                    ActivateZapWall();
                }
                break;
        }
    }        
}
