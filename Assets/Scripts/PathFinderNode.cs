// One cell of a path found by mpPath: its grid cell (X, Z), the cell it was reached from (PX, PZ)
// and its A* costs (F = G + H).
public struct PathFinderNode
{
	public int F;
	public int G;
	public int H;
	public int X;
	public int Z;
	public int PX;
	public int PZ;
}
