/// <summary>
/// Touch callbacks for moving or rotating the shape of a given group.
/// </summary>
public interface IGroupedTouchHandler 
{
	void OnMoveLeftTouch(int group, int offset);
	void OnMoveRightTouch(int group, int offset);
	void OnMoveDownTouch(int group);
	void OnRotateTouch(int group);
}
