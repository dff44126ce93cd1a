/// <summary>
/// A background cell of a board; placed like a Block by row, col and group.
/// </summary>
public class Blockbg : Block {
}
