/*
 * Loads one shared instance of the config type T by overwriting a fresh T with JSON text. Api and
 * isReady both call LoadFile on first access. When configURL equals resourceID, LoadFile parses
 * the bundled Resources text asset directly; otherwise it goes through LoadRemoteConfig. That path
 * parses a copy cached in the temporary cache folder if there is one, else the bundled asset, and
 * then starts a web download. The downloaded text is only written to the cache, so its values take
 * effect on a later load.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BRAVOLIA_EconomyT<T> : BRAVOLIA_Economy where T : BRAVOLIA_Economy, new()
{
    private static T _api;
    
    /// <summary>
    /// Set by Parse, so it stays false until some JSON has been applied to _api.
    /// </summary>
    private static bool _isReady;

    static public Action OnReady;

    private static Action<string> ep;
    
    public static T Api 
    {
        get {
            return _api ?? LoadFile();    
        }
    }

    public static bool isReady 
    {
        get { 
            if (_api == null)
                LoadFile();
            return _isReady;
        }  
    }
    
    static internal T LoadFile ()
    {
        if (_api != null) {
            Debug.LogWarning("API existed! Don't call LoadFile() again!");
            return _api;  
        }
        
        _api = new T();
        
        string url = _api.configURL;
        string resourceId = _api.resourceID;
        if (url == resourceId)
        {
            Parse(Resources.Load<TextAsset>(resourceId).text);
            return _api;
        }
                
        LoadRemoteConfig(url, resourceId);
        return _api;  
    }
    
    static bool LoadLocalConfig (string resourceId)
    {
         string path = Application.temporaryCachePath + "/" + resourceId; 
         bool exists = System.IO.File.Exists(path);
      
         if (exists) {

            var data = System.IO.File.ReadAllText(path);
            Parse(data);
            return true;
         }
         return false;
    }
    
    static void WriteToCache(string text, string resourceId)
    { 
        string path = Application.temporaryCachePath + "/" + resourceId; 
        System.IO.File.WriteAllText(path, text);
    }
    
    static void LoadRemoteConfig (string url, string resourceId)
    {
        if (!LoadLocalConfig (resourceId))
        {
            Parse(Resources.Load<TextAsset>(resourceId).text);
        }
        
        var asset = BRAVOLIA_Loader.Load_Web<string>(url)
            .Set_OnComplete(data =>
            { 
                WriteToCache(data, resourceId);
            }) 
            .Set_OnError(e => 
            {
                Debug.Log("Economy.LoadRemoteConfig Error: " + e); 
            });
            
        asset.preferLocalContent = true;
        asset.priority = 100;
    }
    
    /// <summary>
    /// FromJsonOverwrite replaces only the fields present in the JSON, so values set by T's
    /// constructor survive when a key is missing.
    /// </summary>
    static void Parse(string content)
    {
        JsonUtility.FromJsonOverwrite(content, _api);
        _isReady = true;  
    }
}
