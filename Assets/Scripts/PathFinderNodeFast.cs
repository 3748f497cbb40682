// mpPath's per-cell search record. Status is compared with the search's current open and closed
// values, so records left from earlier searches need no clearing.
public struct PathFinderNodeFast
{
	public int F;
	public int G;
	public ushort PX;
	public ushort PZ;
	public byte Status;
}
