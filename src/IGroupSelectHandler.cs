/// <summary>
/// Callbacks for enabling group selection and stepping left or right.
/// </summary>
public interface IGroupSelectHandler
{
	void OnGroupSelectEnableClick();
	void OnLeftGroupSelect();
	void OnRightGroupSelect();
}
