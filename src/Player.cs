/// <summary>
/// The player's change events, sent through Player.onChange.
/// </summary>
public enum PlayerEvent {
    Session,
    Score,
    RemoveAds
}

public class Player : BRAVOLIA_PlayerT<Player, PlayerEvent> {
}
