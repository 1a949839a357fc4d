/// <summary>
/// A board piece's sides, as its connectors and its neighbours are indexed: 0 up, 1 right, 2 down, 3 left.
/// </summary>
public enum PieceConnection
{
    Top, Right, Bottom, Left
}
