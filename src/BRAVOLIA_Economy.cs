using System;

/// <summary>
/// Base of the economy settings. By default the URL equals the resource id, so the settings ship
/// only in the bundled resource.
/// </summary>
[Serializable]
public class BRAVOLIA_Economy {

    public virtual string configURL {
        get { return resourceID; }
    }

    public virtual string resourceID {
        get { return "economy"; }
    }
}
