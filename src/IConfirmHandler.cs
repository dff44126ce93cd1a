/// <summary>
/// Callbacks for the exit and restart confirm dialogs' two choices.
/// </summary>
public interface IConfirmHandler
{
	void OnHomeOfExitConfirmClick();
	void OnContinueOfExitConfirmClick();
	void OnRestartOfRestartConfirmClick();
	void OnContinueOfRestartConfirmClick();
}
