// Stand-in for the ads service: only the events that the player's ad callbacks receive. Nothing
// shows ads here.
public class BRAVOLIA_Ads {

    public enum Event {
        NotReady,
        ShowCalled,
        ShowSuccess,
        ShowFailed,
        Click,
        Close,
        Reward
    }
}
