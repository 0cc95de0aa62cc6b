/*
 * Keeps one loaded player of type TPlayer. The first Api read loads player.dat, falls back to a
 * new TPlayer when nothing readable is found, and starts a session, which bumps the session count
 * and saves.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BRAVOLIA_PlayerT<TPlayer, TEvent> : BRAVOLIA_Player where TPlayer : BRAVOLIA_Player,new()
{
    static TPlayer _api;
    
    public static Action<TEvent> onChange;

    public BRAVOLIA_PlayerT()
    {
    }

    public static TPlayer Api
    {
        get { return _api ?? LoadFile(); }
    }     

    static TPlayer LoadFile ()
    {
        if (_api != null) {
            return _api;        
        }
        
        _api = BRAVOLIA_Utils.ReadFromFile<TPlayer>("player.dat"); // load player's data  
        
        if (_api == null)
        {
            _api = new TPlayer ();
        }
 
        _api.OnStartsession();      
        return _api;  
    }

    /// <summary>
    /// Reads _api directly, so Api must have been accessed before this is called.
    /// </summary>
    internal static void TriggerChange(TEvent eventType)
    {
        _api.Save();
        if(onChange!=null)
            onChange (eventType);
    }
}
