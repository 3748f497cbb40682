/*
 * Keeps one static walking grid and answers route queries against it. Initialize reads a binary
 * cost map into mGrid and sizes the shared search arrays mCalcGrid and mOpen. FindPath calls
 * GetPath, an A* search over eight neighbours whose open set is a heap of flat cell indices
 * ordered by F values stored in mCalcGrid. It then passes the result through SmoothPath, which
 * uses RemoveUnneededNodes to drop nodes that a straight walk can skip. StampMap and UnStampMap
 * block and restore a 3x3 patch of cells, and Draw shows the grid as gizmos. All state is static,
 * so Initialize must run before any other call and searches cannot run at the same time.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class mpPath
{
    /// <summary>
    /// Orders flat cell indices by the F value that mMatrix currently holds for them, so the heap
    /// reads F through the shared array at compare time instead of storing it.
    /// </summary>
    internal class mpComparePFNodeMatrix : IComparer<int>
    {
        PathFinderNodeFast[] mMatrix;

        public mpComparePFNodeMatrix(PathFinderNodeFast[] matrix)
        {
            mMatrix = matrix;
        }

        public int Compare(int a, int b)
        {
            if (mMatrix[a].F > mMatrix[b].F)
                return 1;
            else if (mMatrix[a].F < mMatrix[b].F)
                return -1;
            return 0;
        }
    }

    /// <summary>
    /// Binary min-heap kept in InnerList: the children of slot p sit at 2p+1 and 2p+2, and its
    /// parent sits at (p-1)/2.
    /// </summary>
    internal class PriorityQueueB<T>
    {
        #region Constructors

        protected IComparer<T> mComparer;
        protected List<T> InnerList = new List<T>();

        /// <summary>
        /// Initializes a new instance of the PriorityQueue class.
        /// </summary> 
        public PriorityQueueB()
        {
            InnerList = new List<T>();
            mComparer = Comparer<T>.Default;
        }

        /// <summary>
        /// Initializes a new instance of the PriorityQueue class.  
        /// </summary>
        /// <param name="comparer">The IComparer to use for comparing PathFinderNodes.</param>
        public PriorityQueueB(IComparer<T> comparer)
        {
            // InnerList already exists from its field initializer, so this constructor only needs
            // to set the comparer.
            this.mComparer = comparer;
        }

        /// <summary>
        /// Initializes a new instance of the PriorityQueue class.
        /// </summary>
        /// <param name="comparer">The IComparer to use for comparing PathFinderNodes.</param>
        /// <param name="capacity">The initial capacity to allocate for this PriorityQueue.</param> 
        public PriorityQueueB(IComparer<T> comparer, int capacity)
        {
            this.mComparer = comparer;
            InnerList.Capacity = capacity;
        }

        #endregion

        #region Methods
        protected void SwitchElements(int i, int j)
        {
            T h = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = h;
        }

        /// <summary>
        /// Compares the PathFinderNodeFasts at index i and j to determine which PathFinderNodeFast has higher priority.
        /// </summary>
        /// <param name="i">The index of the first PathFinderNodeFast.</param>
        /// <param name="j">The index of the second PathFinderNodeFast.</param>
        /// <returns>Less than 0 if i is of higher priority than j, 0 if equal, greater than 0 if i is of lesser priority than j.</returns>
        protected virtual int OnCompare(int i, int j)
        {
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }
        /// <summary>
        /// Appends the item and sifts it up while it compares smaller than its parent, then returns
        /// the slot where it stopped; for example, pushing into a heap of 3 items starts at slot 3
        /// and compares it with slot 1.
        /// </summary>
        public int Push(T item)
        {
            int p = InnerList.Count, p2;
            InnerList.Add(item); // E[p] = O
            do
            {
                if (p == 0)
                    break;
                p2 = (p - 1) / 2;
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                else
                    break;
            } while (true);
            return p;
        }

        /// <summary>
        /// Removes the head of the queue (node with minimum cost).
        /// </summary> 
        public T Pop()
        {
            T result = InnerList[0];
            int p = 0, p1, p2, pn;
            InnerList[0] = InnerList[InnerList.Count - 1];
            InnerList.RemoveAt(InnerList.Count - 1);
            do
            {
                pn = p;
                p1 = 2 * p + 1;
                p2 = 2 * p + 2;
                // The second test compares against p, which may already have moved to the left
                // child, so the smaller of the two children is chosen for the swap.
                if (InnerList.Count > p1 && OnCompare(p, p1) > 0) // links h mindriger?
                    p = p1;
                if (InnerList.Count > p2 && OnCompare(p, p2) > 0) // rechts h mindriger?
                    p = p2;

                if (p == pn)
                    break;
                SwitchElements(p, pn);
            } while (true);
            return result;
        }

        /// <summary>
        /// Returns but does not remove the head of the queue (node with minimum cost).
        /// </summary>
        public T Peek()
        {
            if (InnerList.Count > 0)
                return InnerList[0];
            return default(T);
        }

        /// <summary>
        /// Removes every node in the queue.
        /// </summary>
        public void Clear()
        {
            InnerList.Clear();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of nodes in the PriorityQueue.
        /// </summary>
        public int Count
        {
            get { return InnerList.Count; }
        }
        #endregion


        /// <summary>
        /// Linear scan that removes the last entry for which the comparer returns zero; with
        /// mpComparePFNodeMatrix that is any index whose F equals the item's F.
        /// </summary>
        public void RemoveLocation(T item)
        {
            int found = -1;
            for (int i = 0; i < InnerList.Count; i++)
            {
                if (mComparer.Compare(InnerList[i], item) == 0)
                    found = i;
            }

            if (found != -1)
                InnerList.RemoveAt(found);
        }
    }

    public static float mMinX;
    public static float mMinZ;
    public static float mMaxX;
    public static float mMaxZ;
    /// <summary>
    /// Cost per cell, indexed [x, z]; 0 means blocked and any other value is passable, with higher
    /// values costing more to enter.
    /// </summary>
    public static byte[,] mGrid = null;
    public static ushort mGridX = 0;
    public static ushort mGridZ = 0;

    private static List<PathFinderNode> _pathList = null;

    /// <summary>
    /// Per-cell search record indexed z * mGridX + x; it is reused across searches and never
    /// cleared, which the Status values below make possible.
    /// </summary>
    private static PathFinderNodeFast[] mCalcGrid = null;
    /// <summary>
    /// Also the list that GetPath returns, so a returned path is overwritten by the next search.
    /// </summary>
    private static List<PathFinderNode> mClose = new List<PathFinderNode>();
    private static PriorityQueueB<int> mOpen = null;

    // Flag for stopping processing
    private static bool mStop = false;
    /// <summary>
    /// Multiplier on the distance estimate, also used as the start cell's F.
    /// </summary>
    private static int mHEstimate = 2;
    private static bool mTieBreaker = true;
    
    /// <summary>
    /// GetPath gives up and returns null once more than this many cells have been closed in one
    /// search.
    /// </summary>
    private static int mSearchLimit = 10000;
    private static float mGridSize = 0;
    private static float mInvGridSize = 0;
    private static float mHalfGridSize = 0;
    private static float mCrawlDistance = 0;

    // Node values
    private static byte mOpenNodeValue = 1;
    /// <summary>
    /// Both values go up by 2 at the start of every search, so Status marks left in mCalcGrid by
    /// earlier searches no longer match either one.
    /// </summary>
    private static byte mCloseNodeValue = 2;

    //Open and close nodes values
    private static int mH = 0;
    private static int mLocation = 0;
    private static int mNewLocation = 0;

    // Location
    private static ushort mLocationX = 0;
    private static ushort mLocationZ = 0;
    private static ushort mNewLocationX = 0;
    private static ushort mNewLocationZ = 0;
    private static ushort mEndLocationX = 0;
    private static ushort mEndLocationZ = 0;

    private static int mCloseNodeCounter = 0;

    // Path reversing
    private static bool mFound = false;

    // Directions
    private static sbyte[,] mDirection = new sbyte[8, 2] { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 }, { 1, -1 }, { 1, 1 }, { -1, 1 }, { -1, -1 } };

    private static int mEndLocation = 0;
    private static int mNewG = 0;

    /// <summary>
    /// Cell coordinates set as a side effect of GetWorldToGridPosition and read by GetPath right
    /// after its call for the start.
    /// </summary>
    private static int mMx = 0;
    private static int mMz = 0;

    private static Vector2 mNode1 = new Vector2();
    private static Vector2 mNode2 = new Vector2();

    /// <summary>
    /// Blocks the passable cells among the 3x3 patch around the position's cell and returns a token
    /// for UnStampMap. The position must be at least one cell inside every edge of the grid, or the
    /// neighbour indices fall outside mGrid.
    /// </summary>
    public static int StampMap(Vector3 _position)
    {
        int[] OFFSET = new int[] { -1, 0, 1 };
        int stamp = 0;

        int stampX = 0;
        int stampZ = 0;
        int X = (int)((_position.x - mMinX) / mGridSize);
        int Z = (int)((_position.z - mMinZ) / mGridSize);

        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                stampX = X + OFFSET[j];
                stampZ = Z + OFFSET[i];

                // Only cells that were passable are blocked and recorded, so UnStampMap reopens
                // just those and leaves cells that were already walls blocked.
                if(mGrid[stampX, stampZ] != 0)
                {
                    mGrid[stampX, stampZ] = 0;

                    // Bit i*3+j stands for z offset OFFSET[i] and x offset OFFSET[j]: the lower-left
                    // neighbour is bit 0 and the centre cell is bit 4 (value 16).
                    stamp |= ((1 << (((i * 3) + j) & 31)));
                }
            }
        }

        // X takes bits 9 to 19 and Z takes bits 20 upward, so both must stay below 2048. Example:
        // cell (5, 7) with all nine cells passable gives 0x1FF | 5<<9 | 7<<20.
        stamp |= (Z << 20);
        stamp |= (X << 9);

        return stamp;
    }

    /// <summary>
    /// Returns true when the cell under the position is passable and false when it is blocked.
    /// </summary>
    public static bool GetMapStamp(Vector3 _position)
    {
        int Location = GetWorldToGridPosition(_position);
        if (mMx < 0 || mMx >= mGridX || mMz < 0 || mMz >= mGridZ) return false;

        ushort LocationX = (ushort)(Location % mGridX);
        ushort LocationZ = (ushort)(Location / mGridX);

        if (LocationX < 0 || LocationX >= mGridX || LocationZ < 0 || LocationZ >= mGridZ)
        {
            return false;
        }

        return mGrid[LocationX, LocationZ] != 0 ? true : false;
    }

    /// <summary>
    /// Reverses StampMap: it reads X and Z back from the token and sets every flagged cell to 0xff,
    /// whatever cost it held before it was stamped.
    /// </summary>
    public static void UnStampMap(int flags)
    {
        int[] OFFSET = new int[] { -1, 0, 1 };

        int X = ((flags & (0x7FF << 9)) >> 9);
        int Z = ((flags & (0x7FF << 20)) >> 20);

        int value = 0;

        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                value = flags & (1 << ((i * 3) + j));
                if (value != 0)
                {
                    mGrid[X + OFFSET[j], Z + OFFSET[i]] = 0xff;
                }
            }
        }
    }

    /// <summary>
    /// True from Initialize until Uninitialize sets the cell size back to zero.
    /// </summary>
    public static bool pIsMapValid
    {
        get { return mGridSize == 0 ? false : true; }
    }

    public mpPath()
    {
    }

    /// <summary>
    /// Uses Gizmos, so it must be called from a Unity gizmo drawing callback. Each cell appears as
    /// a flat wire square, black if blocked and white if passable.
    /// </summary>
    public static void Draw()
    {
        for (int z = 0; z < mGridZ; z++)
        {
            for (int x = 0; x < mGridX; x++)
            {
                Vector3 pos = new Vector3();
                pos.x = (x * mGridSize) + mMinX;
                pos.z = (z * mGridSize) + mMinZ;

                if (mGrid[x, z] == 0)
                    Gizmos.color = Color.black;
                else
                    Gizmos.color = Color.white;

                Gizmos.DrawWireCube(pos, new Vector3(mGridSize, 0, mGridSize));
            }
        }
    }

    /// <summary>
    /// Clears only the cell size, which makes pIsMapValid false; the grid arrays stay allocated.
    /// </summary>
    public static void Uninitialize()
    {
        mGridSize = 0;
    }

    public static bool Initialize(string filename, float xoffset, float zoffset)
    {
        if (!File.Exists(filename))
        {
            Debug.Log("No File" + filename);
            return false;
        }

        Debug.Log("Heightmap file found, loading: " + filename);

        using (FileStream fs = File.Open(filename, FileMode.Open))
        {
            return Initialize(fs, xoffset, zoffset);
        }
    }

    /// <summary>
    /// Reads little-endian data with BinaryReader: four floats for the bounds (shifted by the
    /// offsets), the cell size, two ushort cell counts, then mGridZ rows of mGridX cost bytes each,
    /// where each row is one z.
    /// </summary>
    public static bool Initialize(Stream stream, float xoffset, float zoffset)
    {
        BinaryReader binread = new BinaryReader(stream);

        // set up params
        mMinX = binread.ReadSingle() + xoffset;
        mMinZ = binread.ReadSingle() + zoffset;
        mMaxX = binread.ReadSingle() + xoffset;
        mMaxZ = binread.ReadSingle() + zoffset;

        mGridSize = binread.ReadSingle();
        mGridX = binread.ReadUInt16();
        mGridZ = binread.ReadUInt16();

        // set up map for nav points
        mGrid = new byte[mGridX, mGridZ];
        byte[] inData = new byte[mGridX];

        // some cached math for speed
        mInvGridSize = 1 / mGridSize;
        mHalfGridSize = mGridSize / 2f;
        mCrawlDistance = mGridSize;

        // run through and populate nav data
        for (int z = 0; z < mGridZ; z++)
        {
            inData = binread.ReadBytes(mGridX);
            for (int x = 0; x < mGridX; x++)
            {
                mGrid[x, z] = inData[x];
            }
        }

        // The search array is rebuilt only when the cell count changes; otherwise old records are
        // kept and made stale by the Status counters.
        if (mCalcGrid == null || mCalcGrid.Length != mGridX * mGridZ)
        {
            mCalcGrid = new PathFinderNodeFast[mGridX * mGridZ];
        }

        // The heap's comparer keeps a reference to mCalcGrid, so it must be recreated after the
        // array is replaced, which is why this line comes after the allocation above.
        mOpen = new PriorityQueueB<int>(new mpComparePFNodeMatrix(mCalcGrid));

        return true;
    }

    /// <summary>
    /// Returns world points: the exact start, then the centre of each inner path cell, then end.
    /// GetPath may move end to an open cell's centre through its ref argument, and every point
    /// keeps start's y.
    /// </summary>
    public static List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        List<Vector3> fvl = new List<Vector3>();

        if (_pathList != null)
            _pathList.Clear();

        _pathList = GetPath(ref start, ref end);

        if (_pathList == null)
        {
            Debug.Log("Path not found for points: " + start.ToString() + ", " + end.ToString());
            return null;
        }

        // The large first value forces at least one smoothing pass; passes repeat until one
        // removes no nodes, because removing a node can let a later line skip further.
        int listCount = 100000;
        while (_pathList.Count > 2 && listCount != _pathList.Count)
        {
            listCount = _pathList.Count;
            _pathList = SmoothPath(_pathList);
        }

        Vector3 v = start;
        fvl.Add(v);
        for (int i = 1; i < _pathList.Count - 1; i++)
        {
            PathFinderNode pn = _pathList[i];
            v.x = (pn.X * mGridSize) + mHalfGridSize + mMinX;
            v.z = (_pathList[i].Z * mGridSize) + mHalfGridSize + mMinZ;
            fvl.Add(v);
        }
        v.x = end.x;
        v.z = end.z;
        fvl.Add(v);
        return fvl;
    }

    /// <summary>
    /// Truncates to cell coordinates and flattens them. Example: mMinX 0, cell size 2, x 5.3 and z
    /// 3.9 give cell (2, 1), and with mGridX 10 the index is 12.
    /// </summary>
    private static int GetWorldToGridPosition(Vector3 pos)
    {
        mMx = (int)((pos.x - mMinX) / mGridSize);
        mMz = (int)((pos.z - mMinZ) / mGridSize);

        return (mMz * mGridX) + mMx;
    }

    private static List<PathFinderNode> GetPath(ref Vector3 start, ref Vector3 end)
    {
        // Sanity check to see if the grids have been initalized
        if (mGridX == 0) return null;

        mFound = false;
        mStop = false;
        mCloseNodeCounter = 0;
        if (mCloseNodeValue >= 254)
        {
            System.Array.Clear(mCalcGrid, 0, mCalcGrid.Length);
            mOpenNodeValue = 1;
            mCloseNodeValue = 2;
        }
        mOpenNodeValue += 2;
        mCloseNodeValue += 2;
        if (mOpen != null) mOpen.Clear();
        mClose.Clear();

        // The end is converted first and the start second so that mMx and mMz hold the start cell
        // when the start record is filled in below.
        mEndLocation = GetWorldToGridPosition(end);
        if (mMx < 0 || mMx >= mGridX || mMz < 0 || mMz >= mGridZ) return null;
        mLocation = GetWorldToGridPosition(start);
        if (mMx < 0 || mMx >= mGridX || mMz < 0 || mMz >= mGridZ) return null;
        mEndLocationX = (ushort)(mEndLocation % mGridX);
        mEndLocationZ = (ushort)(mEndLocation / mGridX);

        // outside map
        if (mEndLocationX < 0 || mEndLocationX >= mGridX || mEndLocationZ < 0 || mEndLocationZ >= mGridZ)
        {
            return null;
        }

        // if blocked, try to find open location to finish
        if (mGrid[mEndLocationX, mEndLocationZ] == 0)
        {
            // bresenham to last open spot
            ushort x = (ushort)((start.x - mMinX) / mGridSize);
            ushort z = (ushort)((start.z - mMinZ) / mGridSize);

            if (GetFirstOpenGrid(x, z, ref mEndLocationX, ref mEndLocationZ))
            {
                mEndLocation = (mEndLocationZ * mGridX) + mEndLocationX;
                end.x = (mEndLocationX * mGridSize) + mMinX + mHalfGridSize;
                end.z = (mEndLocationZ * mGridSize) + mMinZ + mHalfGridSize;
            }
            else return null;
        }

        mCalcGrid[mLocation].G = 0;
        mCalcGrid[mLocation].F = mHEstimate;
        // The start cell is made its own parent, which is how the path walk-back below knows where
        // to stop.
        mCalcGrid[mLocation].PX = (ushort)mMx;
        mCalcGrid[mLocation].PZ = (ushort)mMz;
        mCalcGrid[mLocation].Status = mOpenNodeValue;

        mOpen.Push(mLocation);
        while (mOpen.Count > 0 && !mStop)
        {
            mLocation = mOpen.Pop();

            //Is it in closed list? means this node was already processed
            if (mCalcGrid[mLocation].Status == mCloseNodeValue)
                continue;

            mLocationX = (ushort)(mLocation % mGridX);
            mLocationZ = (ushort)(mLocation / mGridX);

            // The end location should be open (if not it is a wall)
            if (mLocation == mEndLocation)
            {
                mCalcGrid[mLocation].Status = mCloseNodeValue;
                mFound = true;
                break;
            }

            // Lets calculate each successors
            if (mCloseNodeCounter > mSearchLimit)
            {
                return null;
            }

            for (int i = 0; i < 8; i++)
            {
                // The ushort cast turns -1 into 65535, so the single >= test below rejects steps
                // past both the low and the high edges.
                mNewLocationX = (ushort)(mLocationX + mDirection[i, 0]);
                mNewLocationZ = (ushort)(mLocationZ + mDirection[i, 1]);
                mNewLocation = (mNewLocationZ * mGridX) + mNewLocationX;

                if (mNewLocationX >= (int)mGridX || mNewLocationZ >= (int)mGridZ)
                    continue;

                // Unbreakable?
                if (mGrid[mNewLocationX, mNewLocationZ] == 0)
                    continue;

                // The entry cost is the target cell's byte times 2.41, truncated; for example, a
                // cost of 1 adds 2 and a cost of 10 adds 24.
                mNewG = mCalcGrid[mLocation].G + (int)(mGrid[mNewLocationX, mNewLocationZ] * 2.41);

                // Is it open or closed?
                if ((mCalcGrid[mNewLocation].Status == mOpenNodeValue ||
                    mCalcGrid[mNewLocation].Status == mCloseNodeValue) &&
                     mCalcGrid[mNewLocation].G <= mNewG)
                {
                    // The current node has less code than the previous? then skip this node
                    continue;
                }

                mCalcGrid[mNewLocation].PX = mLocationX;
                mCalcGrid[mNewLocation].PZ = mLocationZ;
                mCalcGrid[mNewLocation].G = mNewG;

                // The two-argument Vector3 sets x to |dx| and y to |dz|. straightSteps is |dx - dz|
                // and diagonalSteps is the smaller of the two, so for dx 3 and dz 1 the estimate is 2
                // * (1 + 2 + 4) = 14.
                Vector3 diff = new Vector3(Mathf.Abs(mEndLocationX - mNewLocationX), Mathf.Abs(mEndLocationZ - mNewLocationZ));
                int straightSteps = (int)Mathf.Abs(diff.x - diff.y);
                int diagonalSteps = (int)Mathf.Abs((diff.x + diff.y - straightSteps) / 2.0f);
                mH = (int)(mHEstimate * (diagonalSteps + straightSteps + (diff.x + diff.y)));

                // Broken tie Breaker
                if (mTieBreaker)
                {
                    int dx1 = mLocationX - mEndLocationX;
                    int dz1 = mLocationZ - mEndLocationZ;
                    int dx2 = (int)(start.x - mEndLocationX);
                    int dz2 = (int)(start.y - mEndLocationZ);
                    int cross;
                    try
                    {
                        cross = Mathf.Abs(dx1 * dz2 - dx2 * dz1);
                    }
                    catch (System.Exception err)
                    {
                        Debug.Log(err.ToString());
                        cross = 0;
                    }
                    // The cross term is scaled by 0.001 and the sum is truncated, so a cross value
                    // below 1000 leaves mH unchanged.
                    mH = (int)(mH + cross * 0.001);
                }

                mCalcGrid[mNewLocation].F = mNewG + mH;
                mOpen.Push(mNewLocation);
                mCalcGrid[mNewLocation].Status = mOpenNodeValue;
            }

            mCloseNodeCounter++;
            mCalcGrid[mLocation].Status = mCloseNodeValue;

        }

        if (mFound)
        {
            mClose.Clear();

            int fNodeX = mEndLocationX;
            int fNodeZ = mEndLocationZ;

            PathFinderNodeFast tmp = mCalcGrid[(fNodeZ * mGridX) + fNodeX];

            PathFinderNode fNode = new PathFinderNode();
            fNode.F = tmp.F;
            fNode.G = tmp.G;
            fNode.H = 0;
            fNode.PX = tmp.PX;
            fNode.PZ = tmp.PZ;
            fNode.X = mEndLocationX;
            fNode.Z = mEndLocationZ;

            // Follows the parent links from the end back to the self-parented start, then reverses
            // them so the list runs from start to end.
            while (fNode.X != fNode.PX || fNode.Z != fNode.PZ)
            {
                mClose.Add(fNode);
                fNodeX = fNode.PX;
                fNodeZ = fNode.PZ;
                tmp = mCalcGrid[(fNodeZ * mGridX) + fNodeX];
                fNode.F = tmp.F;
                fNode.G = tmp.G;
                fNode.H = 0;
                fNode.PX = tmp.PX;
                fNode.PZ = tmp.PZ;
                fNode.X = fNodeX;
                fNode.Z = fNodeZ;
            }
            mClose.Add(fNode);
            mClose.Reverse();
            return mClose;
        }
        return null;
    }

    /// <summary>
    /// Measures the straight distance in world units between the centres of two cells.
    /// </summary>
    private static float GetDistanceBetweenNodes(PathFinderNode n1, PathFinderNode n2)
    {
        mNode1.x = (n1.X * mGridSize) + mHalfGridSize + mMinX;
        mNode1.y = (n1.Z * mGridSize) + mHalfGridSize + mMinZ;

        mNode2.x = (n2.X * mGridSize) + mHalfGridSize + mMinX;
        mNode2.y = (n2.Z * mGridSize) + mHalfGridSize + mMinZ;

        return Vector2.Distance(mNode1, mNode2);
    }

    /// <summary>
    /// For each node i, it repeatedly tests the line to the node two positions ahead and deletes
    /// the node between them while that line stays on passable cells. After each deletion k points
    /// to the next node, so one i can absorb a long straight run.
    /// </summary>
    private static List<PathFinderNode> SmoothPath(List<PathFinderNode> pathNodes)
    {
        bool collinear;

        for (int i = 0; i < pathNodes.Count - 1; i++)
        {
            int k = i + 2;

            collinear = true;
            while (collinear && k < pathNodes.Count)
            {
                collinear = RemoveUnneededNodes(pathNodes[i], pathNodes[k]);

                if (collinear)
                {
                    pathNodes.RemoveAt(k - 1);
                }
            }
        }
        return pathNodes;
    }

    /// <summary>
    /// Walks from the end cell toward the start cell in steps of one cell and leaves eMx and eMz at
    /// the first passable cell it meets, or at the start cell if it gets there first.
    /// </summary>
    private static bool GetFirstOpenGrid(ushort sMx, ushort sMz, ref ushort eMx, ref ushort eMz)
    {
        bool steep = false;

        mNode1.x = (eMx * mGridSize) + mMinX + mHalfGridSize;
        mNode1.y = (eMz * mGridSize) + mMinZ + mHalfGridSize;
        mNode2.x = (sMx * mGridSize) + mMinX + mHalfGridSize;
        mNode2.y = (sMz * mGridSize) + mMinZ + mHalfGridSize;

        // The number of steps is the distance between the two cells in cells, rounded; for
        // example, cells 3 apart on a diagonal give round(4.24) = 4.
        int pathLength2 = (int)Mathf.Round(Vector2.Distance(mNode1, mNode2) / mGridSize);

        float m;
        float dx;
        float c;

        // A vertical line gets a huge slope so the steep branch steps along z, and x = (y - c) / m
        // then stays almost equal to the starting x.
        if ((eMx - sMx) == 0)
        {
            steep = true;
            m = 10000000000.0f;
        }
        else
        {
            m = (mNode1.y - mNode2.y) / (mNode1.x - mNode2.x);

            // Lines with |slope| <= 1 step along x and others along z, so each step moves at most
            // one cell on the other axis.
            if (!(m >= -1 && m <= 1))
                steep = true;
        }

        if (steep == false)
        {
            dx = (mNode1.x - mNode2.x);
        }
        else
        {
            dx = (mNode1.y - mNode2.y);
        }

        float x = mNode1.x;
        float y = mNode1.y;

        c = y - (m * x);

        // Makes the step point from node 1 toward node 2: a negative difference means node 2 lies
        // ahead, so the step is positive.
        if (dx < 0)
        {
            dx = mCrawlDistance;
        }
        else
        {
            dx = -mCrawlDistance;
        }

        for (int i = 0; i < pathLength2; i++)
        {
            if (steep == false)
            {
                x += dx;
                y = (m * x) + c;
            }
            else
            {
                y += dx;

                x = (y - c) / m;
            }

            eMx = (ushort)((x - mMinX) * mInvGridSize);
            eMz = (ushort)((y - mMinZ) * mInvGridSize);

            // reached end & start is open
            if (eMx == sMx && eMz == sMz)
            {
                // sucess
                break;
            }

            // found open spot?
            if (mGrid[eMx, eMz] != 0)
            {
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the same line walk as GetFirstOpenGrid, starting at n1 and heading toward n2. It
    /// returns false as soon as a sampled cell is blocked, and returns true when it reaches n2's
    /// cell or runs out of steps.
    /// </summary>
    private static bool RemoveUnneededNodes(PathFinderNode n1, PathFinderNode n2)
    {
        bool steep = false;

        mNode1.x = (n1.X * mGridSize) + mMinX + mHalfGridSize;
        mNode1.y = (n1.Z * mGridSize) + mMinZ + mHalfGridSize;
        mNode2.x = (n2.X * mGridSize) + mMinX + mHalfGridSize;
        mNode2.y = (n2.Z * mGridSize) + mMinZ + mHalfGridSize;

        int pathLength2 = (int)Mathf.Round(Vector2.Distance(mNode1, mNode2) / mGridSize);

        float m;
        float dx;
        float c;

        if ((n1.X - n2.X) == 0)
        {
            steep = true;
            m = 10000000000.0f;
        }
        else
        {
            m = (mNode1.y - mNode2.y) / (mNode1.x - mNode2.x);

            if (!(m >= -1 && m <= 1))
                steep = true;
        }

        if (steep == false)
        {
            dx = (mNode1.x - mNode2.x);
        }
        else
        {
            dx = (mNode1.y - mNode2.y);
        }

        float x = mNode1.x;
        float y = mNode1.y;

        c = y - (m * x);

        if (dx < 0)
        {
            dx = mCrawlDistance;
        }
        else
        {
            dx = -mCrawlDistance;
        }

        int _x = 0;
        int _y = 0;

        for (int i = 0; i < pathLength2; i++)
        {
            if (steep == false)
            {
                x += dx;
                y = (m * x) + c;
            }
            else
            {
                y += dx;

                x = (y - c) / m;
            }

            // Sample points are converted back to cells by truncation, using the cached inverse of
            // the cell size.
            _x = (int)((x - mMinX) * mInvGridSize);
            _y = (int)((y - mMinZ) * mInvGridSize);

            // reached end
            if (_x == n2.X && _y == n2.Z)
            {
                break;
            }

            // cant pass, return false to indicate not collinear
            if (mGrid[_x, _y] == 0)
            {
                return false;
            }
        }

        return true;
    }
}
