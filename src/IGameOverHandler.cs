/// <summary>
/// Callbacks for the game-over panel's home, replay and share buttons.
/// </summary>
public interface IGameOverHandler
{
    void OnGameOverHomeClick();
    void OnReplayClick();
	void OnShareClick ();
}
