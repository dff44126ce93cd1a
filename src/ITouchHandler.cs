/// <summary>
/// Touch callbacks for moving, dropping or rotating the single current shape.
/// </summary>
public interface ITouchHandler 
{
	void OnMoveLeftTouch(int offset);
	void OnMoveRightTouch(int offset);
	void OnMoveDownTouch();
	void OnRotateTouch();
}
