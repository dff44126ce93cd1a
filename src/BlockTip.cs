/// <summary>
/// A cell of the drop tip (ShapeTip); placed like a Block by row, col and group.
/// </summary>
public class BlockTip : Block {
}
