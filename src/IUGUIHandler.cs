/// <summary>
/// Callbacks for the on-screen home, settings, pause and move buttons.
/// </summary>
public interface IUGUIHandler
{
	void OnHomeClick();
	void OnSettingsClick();
	void OnPauseClick();
	void OnMoveEnableClick();
	void OnMoveLeftClick();
	void OnMoveRightClick();
	void OnMoveDownClick();
	void OnRotateClick();
}
