using UnityEngine;

/// <summary>
/// Singleton of an asset database: Api loads the resource named after T.
/// </summary>
public class BRAVOLIA_AssetDB<T> : ScriptableObject where T : ScriptableObject {

    static T _api;

    public static T Api {
        get {
            if (_api == null) {
                _api = Resources.Load<T>(typeof(T).Name);
            }
            return _api;
        }
    }
}
