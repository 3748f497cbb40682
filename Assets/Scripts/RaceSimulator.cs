using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// This class encapsulates all the common functionality required by race simulator
/// like games (ex. SkiJumping, CyclingGame, Marathon, SingleSki etc). It has couple
/// of function which clients can overide to change the behaviour which they want.
/// </summary>
public class RaceSimulator : GameInstance
{
    #region constants
    protected const int EVENT_ID_RESTART = -1;
    protected const int EVENT_ID_GAME = 1;
    protected readonly Vector3 INVALID_POS = new Vector3(int.MaxValue, int.MaxValue, int.MaxValue);
    #endregion

    #region public_member_variables
    public Transform _PlayerMarker;
    public bool _UseRandomTrack;
    public int _NumberOfTrackPiecesForRandomTrack = 10;
    public TrackPiece _StartTrack;
    public ObstacleInfo _ObstacleInfo;
    public Track _Track;
    public GameObject[] _Obstacles;
    public Vector3 _TrackOffset;
    public int _TotalGameTime = 120;
    public float _MaxRacingSpeed = 20f;
    public float _InitRacingSpeed = 10f;
    public float _SpeedPerfectIncrement = 1f;
    #endregion

    #region protected_member_variables
    protected AvAvatar mPlayer;
    protected AvAvatarController mPlayerController;
    protected CaAvatarCam mPlayerCamera;
    protected float mSpeed;
    protected GameObject mHeadBone;
    protected string mCurrentAnim;
    #endregion

    #region private_member_variables
    private static int[] mTrackOrder;

    private Vector3 mTrackOffset;
    private Vector3 mLastTrackOffset;
    private static TrackState mTrackState = TrackState.InitializationRequired;
    protected Queue<TrackPiece> mRunningTrackQueue;
    private Queue<GameObject> mObstaclesQueue;
    protected int mCurrentSpline;
    protected int mLoopOffset;
    protected float mScore;
    protected float mDistance;
    protected GameState mGameState;
    protected bool mIsInitialized;

    // multiplayer support.
    public static bool _EnableMultiPlayersAlias = false;
    public float _MultiPlayerPlacementOffset = 2.5f;
    public float _AliasOpacity = 0.5f;
    public static LinkedList<RaceSimulator> mPeerInstances;
    protected LinkedList<AvAvatar> mAliasList;
    protected bool mObstacleAddCycleCompleted = false;
    private int mLastObstacleAddedTrack = 0;

    // Avatar part for single player
    private bool mAvatarInitialized = false;
    #endregion

    #region game_flow_callbacks
    public override void PreInit()
    {
        // pre-init player
        Transform player = this.transform.FindChild("PfAvatar");
        player.position = _PlayerMarker.position;
        player.rotation = _PlayerMarker.rotation;

        // if portal has provided the info.
        if (PlayerManager.pInstance != null)
        {
            PlayerData playerData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            playerData.InitAvatar(player.gameObject);
            mAvatarInitialized = true;
        }
    }

    public override void Init()
    {
        base.Init();

        if (mTrackState == TrackState.InitializationRequired)
        {
            mTrackState = TrackState.NotInitialized;
        }

        UtDebug.Assert(_PlayerMarker != null, "Player not found");
        UtDebug.Assert(mUi != null, "UiGameInstance not found");

        if (!mGameManager._IsSinglePlayer)
        {
            if (_EnableMultiPlayersAlias)
            {
                SetupOtherAliasInstances();
            }
        }

        SetupTrack();
    }
    #endregion

    #region private_methods
    private int[] GetRandomTrackOrder(int iTotalTrackNumber)
    {
        int trackPieces = _NumberOfTrackPiecesForRandomTrack - 1;

        // Create an array with all track piece numbers.
        int[] totalTrackPieceNumbers = new int[iTotalTrackNumber];
        for (int i = 0; i < iTotalTrackNumber; i++)
        {
            totalTrackPieceNumbers[i] = i;
        }

        int[] trackOrder = new int[trackPieces]; // Record down the track number here.

        // Track the last three recently used numbers so they are not picked again too soon.
        ArrayList remainingTrackNumbers = new ArrayList(totalTrackPieceNumbers);
        Queue<int> trackNumPool = new Queue<int>();

        // Random items from the array.
        for (int i = 0; i < trackPieces; i++)
        {
            // Keep the first chosen pieces out of the last picks so the loop stays unique.
            if (i == trackPieces - 3)
            {
                // Put back the opposite value
                trackNumPool.Enqueue(trackOrder[0]);
                RemoveValue(trackOrder[0], remainingTrackNumbers);
            }

            if (i == trackPieces - 2)
            {
                // Put back the opposite value
                trackNumPool.Enqueue(trackOrder[1]);
                RemoveValue(trackOrder[1], remainingTrackNumbers);
            }
            else if (i == trackPieces - 1)
            {
                // Put back the opposite value
                trackNumPool.Enqueue(trackOrder[0]);
                RemoveValue(trackOrder[0], remainingTrackNumbers);
            }

            // Select a random item.
            int randomPickIndex = Random.Range(0, remainingTrackNumbers.Count);

            // Store the item
            int chosenNumber = (int)remainingTrackNumbers[randomPickIndex];
            trackOrder[i] = chosenNumber;

            // Enqueue it to pool
            trackNumPool.Enqueue(chosenNumber);

            // Clear the item from the list
            remainingTrackNumbers.RemoveAt(randomPickIndex);

            if (trackNumPool.Count > 3)
            {
                int rec = trackNumPool.Dequeue();

                // Prevent when one of the items has been used yet!
                if (!trackNumPool.Contains(rec))
                {
                    remainingTrackNumbers.Add(rec); // And free it for being queued.
                }
            }
        }

        return trackOrder;
    }

    private Track CreateRandomTrack(TrackPiece[] iTrackPieces, TrackPiece iFirstTrackPiece)
    {
        // Try to store the track piece info inside RaceSimulator if
        // there is no initialized yet!
        if (mTrackState == TrackState.NotInitialized)
        {
            mTrackState = TrackState.Initialized;
            mTrackOrder = GetRandomTrackOrder(iTrackPieces.Length);
        }

        int trackPieces = _NumberOfTrackPiecesForRandomTrack - 1;

        if (iTrackPieces == null || iTrackPieces.Length == 0)
        {
            return null;
        }

        Track _track = new Track();
        _track._Pieces = new TrackPiece[_NumberOfTrackPiecesForRandomTrack];
        _track._Pieces[0] = iFirstTrackPiece;

        // Concatenate the track track order. Assures all track have been picked up.
        for (int i = 0; i < trackPieces; i++)
        {
            int trackNumIndex = mTrackOrder[i];
            _track._Pieces[i + 1] = iTrackPieces[trackNumIndex];
        }

        return _track;
    }

    private void RemoveValue(int iValue, ArrayList iList)
    {
        for (int i = 0; i < iList.Count; i++)
        {
            if ((int)iList[i] == iValue)
            {
                iList.RemoveAt(i);
            }
        }
    }

    private TrackPiece GetTrackPieceInfo(string iTrackPieceName)
    {
        if (string.IsNullOrEmpty(iTrackPieceName))
        {
            return null;
        }

        TrackPiece[] trackInfo = _ObstacleInfo.GetTrackInfo(GameManager.mDifficulty);
        TrackPiece tPiece;

        // Get the track piece configuration from ObstacleInfo trackInfo
        foreach (TrackPiece _tpiece in trackInfo)
        {
            // Obstacle inside track must not be null
            if (_tpiece._PieceObject == null)
            {
                continue;
            }

            // Find the piece.
            if (_tpiece._PieceObject.name == iTrackPieceName)
            {
                tPiece = _tpiece;
                return tPiece;
            }
        }

        return null;
    }

    protected virtual void SetupTrack()
    {
        if (_UseRandomTrack)
        {
            // if not initialized
            if (!mIsInitialized)
            {
                TrackPiece[] trackPieces = _ObstacleInfo.GetTrackInfo(GameManager.mDifficulty);
                _Track = CreateRandomTrack(trackPieces, _StartTrack);
            }

            // Position all tracks to be invalid positions automatically.
            for (int index = 1; index < _Track._Pieces.Length; index++)
            {
                if (_Track._Pieces[index]._PieceObject != null)
                {
                    _Track._Pieces[index]._PieceObject.transform.position = INVALID_POS;
                }
            }
        }

        if (_Track == null || _Track._Pieces == null || _Track._Pieces.Length == 0)
        {
            Debug.LogError("Track not setup properly");
            return;
        }

        // callback
        OnTrackMade();

        if (_Track._Pieces.Length > 1)
        {
            mLoopOffset = 1;
        }
        else
        {
            mLoopOffset = 0;
        }

        // Set up config for each of the track.
        foreach (TrackPiece tPiece in _Track._Pieces)
        {
            // track piece must not be null
            if (tPiece._PieceObject != null)
            {
                // look for corresponding config
                TrackPiece trackPieceConfig = GetTrackPieceInfo(tPiece._PieceObject.name);
                if (trackPieceConfig != null)
                {
                    tPiece._Obstacles = trackPieceConfig._Obstacles;
                }
            }
        }

        if (!CheckTrack(_Track, mLoopOffset))
        {
            Debug.LogError("Track not setup properly");
            return;
        }

        mLastTrackOffset = gameObject.transform.position;
        mTrackOffset = _TrackOffset;
        mRunningTrackQueue = new Queue<TrackPiece>();
        mObstaclesQueue = new Queue<GameObject>();

        // Initialize each of the obstacles
        foreach (GameObject obstacle in _Obstacles)
        {
            // Make sure the obstacle is visible.
            obstacle.SetActiveRecursively(true);

            Obstacle obstacleScript = (obstacle.transform.GetComponentInChildren(typeof(Obstacle)) as Obstacle);
            UtDebug.Assert(obstacleScript != null, "Obstalce script not attached with " + obstacle.name + " instance");

            // Parent obstacle with the gameObject
            obstacleScript.pParent = gameObject;

            // Queue the obstacle and hide it until it is needed.
            mObstaclesQueue.Enqueue(obstacle);
            obstacle.SetActiveRecursively(false);
        }

        // Attach each of the track to the spline
        for (int i = 0; i < _Track._Pieces.Length; i++)
        {
            TrackPiece piece = _Track._Pieces[i];
            GameObject track = _Track._Pieces[i]._PieceObject;

            if (mRunningTrackQueue.Count < 2 && i != 0)
            {
                mLastTrackOffset += mTrackOffset;
                if (track != null)
                {
                    track.transform.position = mLastTrackOffset;
                }

                mRunningTrackQueue.Enqueue(piece);

                // Only add in the first piece of obstacle.
                if (i == 1)
                {
                    AddObstacles(i);
                }
            }
        }

        mCurrentSpline = 0;
    }

    public virtual void OnTrackMade()
    {
    }

    protected virtual void SetupPlayer(string iPlayerName)
    {
        string playerGameObjectName = "PfAvatar";
        if (!string.IsNullOrEmpty(iPlayerName))
        {
            playerGameObjectName = iPlayerName;
        }

        GameObject player = null;

        // if portal has provided the info.
        if (PlayerManager.pInstance != null)
        {
            PlayerData playerData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            player = gameObject.transform.FindChild(playerGameObjectName).gameObject;

            // some times the avatar is not initialized.
            if (!mAvatarInitialized)
            {
                playerData.InitAvatar(player);
            }
            SetPlayerName(playerData.GetPlayerName());
        }
        else
        {
            player = gameObject.transform.FindChild(playerGameObjectName).gameObject;
            SetPlayerName("Random " + mControllerNum);
        }

        UtDebug.Assert(player != null, "Player is not instantiated");
        player.name = playerGameObjectName + mControllerNum;

        player.transform.position = _PlayerMarker.position;
        player.transform.rotation = _PlayerMarker.rotation;
        player.transform.parent = gameObject.transform;

        mPlayer = (AvAvatar)player.GetComponent("AvAvatar");
        UtDebug.Assert(mPlayer != null, "AvAvatar script not attached to player");

        mPlayerController = (AvAvatarController)player.GetComponent("AvAvatarController");
        UtDebug.Assert(mPlayerController != null, "AvAvatarController script not attached to player");
        mHeadBone = GetHeadBone(mPlayer.transform);

        Vector3 playerControllerCenter = mPlayerController.pController.center;
        playerControllerCenter.y = 0.85f;
        mPlayerController.pController.center = playerControllerCenter;

        // player camera attached with controller.
        string cameraGameobjectPath = "/" + gameObject.name + "/Camera";
        GameObject caCamObj = GameObject.Find(cameraGameobjectPath);
        UtDebug.Assert(caCamObj != null);
        CaAvatarCam caCam = (CaAvatarCam)caCamObj.GetComponent("CaAvatarCam");
        if (caCam)
        {
            mPlayer.pAvatarCam = caCamObj;
            caCam._Avatar = player;
            caCam.Init();
            caCam._IgnoreCollision = true;
        }
        mPlayerCamera = caCam;

        mPlayerController._AlwaysUpdate = true;
        mPlayerController.enabled = false;
        mPlayerCamera.enabled = false;

        // set player state to be idle (7 is the default idle state in all avatars)
        mPlayer.pState = AvAvatarState.IDLE;


        // init alias
        if (!mGameManager._IsSinglePlayer)
        {
            if (_EnableMultiPlayersAlias)
            {
                SetupMyAliasInstances();
            }
        }
    }

    protected void UpdateTrackLoop()
    {
        if (mPlayerController.mSpline == null)
        {
            DisposeObstacles(_Track._Pieces[mCurrentSpline]);

            // increment tracker
            if (++mCurrentSpline == _Track._Pieces.Length)
            {
                mCurrentSpline = mLoopOffset;
            }

            if (mRunningTrackQueue.Count > 0)
            {
                AttachPlayerToSpline(mRunningTrackQueue.Dequeue());
            }

            UpdateRunningTrackQueue();

            OnTrackPieceAttached();
        }
    }

    private void UpdateRunningTrackQueue()
    {
        if (mRunningTrackQueue.Count == 1)
        {
            // First update
            int from = mCurrentSpline + 2; //Start from two track pieces forward.
            int to = from + 1;

            // Beyond the limit
            if (to > _Track._Pieces.Length)
            {
                to = _Track._Pieces.Length;
            }

            // Generate one buffered track towards the end to ensure continuity of the track
            if (to > from)
            {
                TrackPiece trackpiece = _Track._Pieces[from];
                LoopTrackPiece(trackpiece);
            }

            // Another update
            from = mLoopOffset + (2 - (_Track._Pieces.Length - mCurrentSpline));
            to = from + (2 - mRunningTrackQueue.Count);

            // Beyond the current spline
            if (to > mCurrentSpline)
            {
                to = mCurrentSpline;
            }

            // Generate buffered track from the beginning of the track to ensure continuity of the track
            for (int i = from; i < to; ++i)
            {
                TrackPiece trackpiece = _Track._Pieces[i];
                LoopTrackPiece(trackpiece);
            }
        }
    }

    protected virtual void LateUpdate()
    {
        // update invincibility
        mPlayerController.UpdateInvincibility();

        // update spline
        mPlayerController.UpdateSpline();

        // handles multiplayer updates
        if (mGameManager != null && !mGameManager._IsSinglePlayer && _EnableMultiPlayersAlias)
        {
            MultiplayerUpdate();
        }

        // manual update player after the controller position is updated
        if (mPlayerCamera.enabled == false)
        {
            mPlayerCamera.LateUpdate();
        }
    }

    private void LoopTrackPiece(TrackPiece piece)
    {
        mRunningTrackQueue.Enqueue(piece);
        GameObject track = piece._PieceObject;
        mLastTrackOffset += mTrackOffset;
        track.transform.position = mLastTrackOffset;
    }

    public virtual void StartPlay()
    {
        mSpeed = _InitRacingSpeed;
    }

    public virtual void InitiateCountdown()
    {
        mSpeed = 0;
        AttachPlayerToSpline(_Track._Pieces[0]);

        // offset for multiplayer
        if (!mGameManager._IsSinglePlayer && _EnableMultiPlayersAlias)
        {
            mPlayerController._Offset = GetPlacementOffset();
        }

        // get the controller to do some logic!
        StartCountdown();
        mGameState = GameState.COUNTDOWN;
    }

    private void AttachPlayerToSpline(TrackPiece piece)
    {
        if (mPlayer.pAvatarCam)
        {
            CaAvatarCam caCam = (CaAvatarCam)mPlayer.pAvatarCam.GetComponent("CaAvatarCam");
            caCam._IgnoreCollision = true;
        }

        GameObject track = piece._PieceObject;
        mPlayerController.SplineObject = track.transform.Find("Spline");
        mPlayerController.ResetSpline();
        mPlayerController.mSpline.mAlignTangent = true;
        mPlayerController.SmoothMovement = true;
        SetControllerSpeed(mSpeed);

        mPlayerController.mSpline.mNodes[0].mPoint = mPlayerController.transform.position - (mPlayerController.transform.right * mPlayerController._Offset.x + mPlayerController.transform.up * mPlayerController._Offset.y + mPlayerController.transform.forward * mPlayerController._Offset.z);
        mPlayerController.mSpline.mNodes[0].mQuat = mPlayerController.transform.rotation;
        mPlayerController.mSpline.mNodes[1].mPoint.x = mPlayerController.mSpline.mNodes[0].mPoint.x;
        mPlayerController.mSpline.RecalculateSpline();
        mPlayerController.MoveOnSpline(Time.deltaTime);
        mPlayerController.mEndReached = false;

        // add obstacles for the next track piece
        // don't add if currentSpline is less than mLoopOffset
        if (mCurrentSpline >= mLoopOffset)
        {
            int trackIndex = (mCurrentSpline + 1) >= _Track._Pieces.Length ? mLoopOffset : mCurrentSpline + 1;
            AddObstacles(trackIndex);
        }
    }

    private void ResetPlayer()
    {
        mPlayerController.ClearSpline();
        mPlayer.transform.position = _PlayerMarker.position + (_PlayerMarker.right * mPlayerController._Offset.x + _PlayerMarker.up * mPlayerController._Offset.y + _PlayerMarker.forward * mPlayerController._Offset.z);
        mPlayer.transform.rotation = _PlayerMarker.rotation;
        if (mPlayer.pAvatarCam)
        {
            CaAvatarCam caCam = (CaAvatarCam)mPlayer.pAvatarCam.GetComponent("CaAvatarCam");
            caCam.ResetCamera();
        }
    }

    public virtual void EndGame()
    {
        mGameState = GameState.ENDED;
        mSpeed = 0;
        SetControllerSpeed(mSpeed);
    }

    protected virtual void SetControllerSpeed(float speed)
    {
        mPlayerController.Speed = speed;
    }

    protected virtual void AddObstacles(int iTrackIndex)
    {
        mObstacleAddCycleCompleted = false;
        if (mLastObstacleAddedTrack > iTrackIndex)
        {
            mObstacleAddCycleCompleted = true;
        }
        mLastObstacleAddedTrack = iTrackIndex;

        TrackPiece trackPiece = _Track._Pieces[iTrackIndex];
        GameObject track = trackPiece._PieceObject;

        // add obstacles as required
        for (int index = 0; index < trackPiece._Obstacles.Length; index++)
        {
            TrackObstacle trackObstacle = trackPiece._Obstacles[index];

            if (mObstaclesQueue.Count == 0)
            {
                UtDebug.LogError("No more obstacle instances left in queue");
                return;
            }

            // Obtain the next pooled instance and make it visible.
            GameObject obstacle = mObstaclesQueue.Dequeue();
            obstacle.SetActiveRecursively(true);

            // setup the obstacle
            obstacle.transform.rotation = Quaternion.Euler(trackObstacle._Rotation);
            obstacle.transform.position = track.transform.position + trackObstacle._Position;

            // add config in track to obstacle for future access.
            trackObstacle._Obstacle = obstacle;

            OnObstacleAdded(iTrackIndex, index);

            Rigidbody rigidBody = (obstacle.transform.GetComponentInChildren(typeof(Rigidbody)) as Rigidbody);

            // set up rigidbodies
            if (rigidBody != null)
            {
                // Check if the rigid body originally had a parent
                if (obstacle.transform.childCount > 0)
                {
                    // ... and reset its transform so its identical to the parent.
                    rigidBody.transform.localRotation = Quaternion.identity;
                    rigidBody.transform.localPosition = Vector3.zero;
                }
                rigidBody.freezeRotation = false;
                rigidBody.useGravity = true;
                rigidBody.isKinematic = false;
            }
        }
    }

    protected virtual void OnObstacleAdded(int iTrackIndex, int iObstacleIndex)
    {
    }

    protected virtual void DisposeObstacles(TrackPiece piece)
    {
        foreach (TrackObstacle trackObstacle in piece._Obstacles)
        {
            OnDisposeObstacle(trackObstacle);

            // re-register obstacle back to the queue
            mObstaclesQueue.Enqueue(trackObstacle._Obstacle);
            trackObstacle._Obstacle.SetActiveRecursively(false);
        }
    }

    protected virtual void OnDisposeObstacle(TrackObstacle iTrackObstacle)
    {
    }

    public virtual void SnapToGround(float len)
    {
        RaycastHit hit;
        float distToGround = len;
        Vector3 pos = mPlayer.transform.position;

        // bottom snap to ground
        pos.y = mPlayerController.collider.bounds.min.y;

        // shoot a ray from the player's feet down
        int mask = 1 << LayerMask.NameToLayer("Ground");
        if (Physics.Raycast(pos, -Vector3.up, out hit, distToGround, mask))
        {
            if (hit.collider != null && hit.collider.gameObject != null)
            {
                // move the player up / down depending on the ground.
                float moveUp = hit.point.y - mPlayerController.transform.position.y;
                mPlayerController.pController.Move(mPlayerController.transform.up * moveUp);
            }
        }
    }

    public virtual void OnTrackPieceAttached()
    {
    }

    #endregion

    #region game_input_events
    public override void OnCountdownEnded()
    {
        StartPlay();
        StartTimer(_TotalGameTime);
    }

    public override void OnRestartGame()
    {
        Dispose();

        mDistance = 0;
        SetupTrack();
        ResetPlayer();
        InitiateCountdown();

        // call calories effect.
        mGameCalories.ResetCalories();
    }

    public override void OnTimerEnded()
    {
        mTrackState = TrackState.InitializationRequired;
        EndGame();
    }
    #endregion

    #region track_functions
    private bool CheckTrack(Track track, int offset)
    {
        TrackPiece[] pieces = track._Pieces;
        if (pieces.Length < 3)
        {
            Debug.LogError("Track must have greater than or equal to 3 track pieces");
            return false;
        }

        for (int i = offset; i < pieces.Length; i++)
        {
            int indexFwd = i + 1 == pieces.Length ? offset : i + 1;
            int index_Fwd_Fwd = indexFwd + 1 == pieces.Length ? offset : indexFwd + 1;
            GameObject item01 = pieces[i]._PieceObject;
            GameObject item02 = pieces[indexFwd]._PieceObject;
            GameObject item03 = pieces[index_Fwd_Fwd]._PieceObject;

            if (item01 == item02 || item02 == item03 || item03 == item01)
            {
                Debug.LogError(item01.name + ", " + item02.name + ", " + item03.name + "  Have one or more non unique pair. Please insert a unique pair");
                return false;
            }
        }

        return true;
    }
    #endregion

    #region animation_functions
    protected virtual void PlayAnimation(string anim, WrapMode mode)
    {
        if (mCurrentAnim != anim)
        {
            mCurrentAnim = anim;
            PlayAnimation(mPlayer, anim, mode);

            if (mGameManager != null && !mGameManager._IsSinglePlayer && _EnableMultiPlayersAlias)
            {
                PlayAliasAnimation(anim, mode);
            }
        }
    }

    protected void PlayAnimation(AvAvatar targetAvatar, string anim, WrapMode mode)
    {
        targetAvatar.PlayAnim(anim, mode);
    }

    protected void RegisterAnimEvent(AvAvatar initiator, string bonePart, string animName, int eventId, float normTime)
    {
        //register callback
        GameObject obj = initiator.transform.FindChild(bonePart).gameObject;

        AvAvatarAnim anim = (AvAvatarAnim)obj.GetComponent("AvAvatarAnim");

        AnimData animData = new AnimData();
        animData._ID = eventId;
        animData._Time = obj.animation[animName].length * normTime;

        // update event if exists
        foreach (AvAvatarAnimEvent avAnim in anim._Events)
        {
            if (avAnim._Animation == animName)
            {
                System.Array.Resize(ref avAnim._Times, avAnim._Times.Length + 1);
                avAnim._Times[avAnim._Times.Length - 1] = animData;
                return;
            }
        }

        // add new event if does not exist
        AvAvatarAnimEvent ani = new AvAvatarAnimEvent();
        ani._Parent = initiator.gameObject;
        ani._Animation = animName;
        ani._Function = "OnAnimEvent";
        ani._Target = gameObject;
        ani._Times = new AnimData[1];
        ani._Times[0] = animData;
        System.Array.Resize(ref anim._Events, anim._Events.Length + 1);
        anim._Events[anim._Events.Length - 1] = ani;
    }
    #endregion

    #region utility_functions
    private GameObject GetHeadBone(Transform obj)
    {
        return obj.Find("Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con/Head").gameObject;
    }

    public GameObject GetPlayer()
    {
        if (mPlayer == null)
        {
            return null;
        }

        return mPlayer.gameObject;
    }

    public bool IsInitialized()
    {
        return mIsInitialized;
    }
    #endregion

    #region disposable functions
    private void Dispose()
    {
        if (mRunningTrackQueue != null)
        {
            mRunningTrackQueue.Clear();
            mRunningTrackQueue = null;
        }
    }

    public virtual void OnDisable()
    {
        mTrackState = TrackState.InitializationRequired;
        mTrackOrder = null;

        // Resets multiple player flags
        _EnableMultiPlayersAlias = false;
        if (mPeerInstances != null)
        {
            mPeerInstances.Clear();
            mPeerInstances = null;
            _EnableMultiPlayersAlias = false;
        }
    }
    #endregion

    #region ### The class concerns about other peers in multiple game instance ###

    /// <summary>
    /// A callback which the main player will update alias.
    /// </summary>
    public virtual void MultiplayerUpdate()
    {
        if (mAliasList == null)
        {
            return;
        }

        SnapToGround(10);

        foreach (AvAvatar peer in mAliasList)
        {
            peer.transform.localPosition = mPlayer.transform.localPosition;
            peer.transform.localRotation = mPlayer.transform.localRotation;
        }
    }

    public virtual void PlayAliasAnimation(string anim, WrapMode mode)
    {
        if (mAliasList == null)
        {
            return;
        }

        foreach (AvAvatar peer in mAliasList)
        {
            PlayAnimation(peer, anim, mode);
        }
    }

    public virtual void AddAlias(AvAvatar peer)
    {
        if (mAliasList == null)
        {
            mAliasList = new LinkedList<AvAvatar>();
        }

        // Add to list
        mAliasList.AddLast(peer);

        // Customize avatar
        if (PlayerManager.pInstance != null)
        {
            PlayerData playerData = PlayerManager.pInstance.pPlayers[(int)mControllerNum];
            playerData.pProfileData.pAvatarParts.Init(peer.gameObject);
        }

        // play animation
        GameObject body = mPlayer.transform.FindChild("Legs").gameObject;
        AnimationState currentState = body.gameObject.animation[mCurrentAnim];
        if (currentState != null)
        {
            WrapMode currentWrapMode = currentState.wrapMode;
            PlayAnimation(peer, mCurrentAnim, currentWrapMode);
        }
    }

    /// <summary>
    /// Resembles an alias partner in local rendering.
    /// </summary>
    /// <param name="other">Other.</param>
    public virtual void SetupAlias(RaceSimulator other)
    {
        // Incorporate alias
        GameObject otherPlayer = other.GetPlayer();
        if (otherPlayer == null)
        {
            UtDebug.LogError("Error!!! No object exists");
            return;
        }

        // Instantiate an alias
        GameObject otherInstantiated = (GameObject)Instantiate(otherPlayer);
        otherInstantiated.name = otherPlayer.name + "Alias";
        otherInstantiated.transform.localPosition = otherPlayer.transform.localPosition;
        otherInstantiated.transform.localRotation = otherPlayer.transform.localRotation;
        otherInstantiated.transform.parent = gameObject.transform;
        AvAvatarController controller = otherInstantiated.GetComponent(typeof(AvAvatarController)) as AvAvatarController;
        CharacterController cc = otherInstantiated.GetComponent(typeof(CharacterController)) as CharacterController;

        // Destroy unrelevant components
        Destroy(controller);
        Destroy(cc);

        // Update opacity to make a different.
        AvAvatar avatar = otherInstantiated.GetComponent(typeof(AvAvatar)) as AvAvatar;
        AvAvatarProperties props = otherInstantiated.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties;
        props._UseOpacity = true;
        props._Opacity = _AliasOpacity;

        // Inform other to carry one too.
        other.AddAlias(avatar);
    }

    protected virtual void OnPeerConnected(RaceSimulator other)
    {
        // Informs the other about this alias.
        SetupAlias(other);
    }

    protected virtual void SetupMyAliasInstances()
    {
        if (mPeerInstances != null)
        {
            foreach (RaceSimulator peer in mPeerInstances)
            {
                // Skip itself.
                if (peer == this)
                {
                    continue;
                }

                // Updates with the others, if has other peers.
                peer.OnPeerConnected(this);
            }
        }
    }

    protected virtual void SetupOtherAliasInstances()
    {
        // Adds this assuming we would have more character.
        if (mPeerInstances != null)
        {
            // Add the peer to m self peers.
            foreach (RaceSimulator other in mPeerInstances)
            {
                OnPeerConnected(other);
            }
        }
        else
        {
            // Need to initialize it.
            // may need to initialize when multiple peers are involved.
            mPeerInstances = new LinkedList<RaceSimulator>();
        }

        mPeerInstances.AddLast(this);
    }

    /// <summary>
    /// Allows the player to determine what has to be done in the game instance.
    /// </summary>
    public virtual void OnMultipleGameInstanceReady()
    {
    }

    /// <summary>
    /// Computes an placement index offset.
    /// </summary>
    /// <returns>The placement offset.</returns>
    public Vector3 GetPlacementOffset()
    {
        if (mPeerInstances == null || mPeerInstances.Count == 0)
        {
            return INVALID_POS;
        }
        Vector3 offset = Vector3.zero;
        offset.x = -_MultiPlayerPlacementOffset;
        foreach (RaceSimulator peer in mPeerInstances)
        {
            if (peer == this)
            {
                break;
            }
            offset.x += 2 * _MultiPlayerPlacementOffset;
        }

        return offset;
    }
    #endregion

    #region public_classes
    public class RestartEvent : InputEvent
    {
        public override int pEventID
        {
            get { return EVENT_ID_RESTART; }
        }
    }
    #endregion

    #region public_enum
    public enum TrackState
    {
        Initialized,
        NotInitialized,
        InitializationRequired,
    }

    public enum GameState
    {
        COUNTDOWN,
        RACING,
        HIT,
        STUMBLE,
        ENDED,
    }
    #endregion

    /// <summary>
    /// TrackObstacle holds each obstacle position and rotation.
    /// Also it holds the gameObject object reference which represents this object.
    /// There are two properties except what have been mentioned above such that
    /// it allows you to record down if this obstacle has collided against the player,
    /// and if it has passed beyound the player's presence.
    /// </summary>
    [System.Serializable]
    public class TrackObstacle
    {
        private bool mCollided = false;
        private bool mPassed = false;
        public GameObject _Obstacle;
        public Vector3 _Position;
        public Vector3 _Rotation;
        private Obstacle mObstacleScript;

        #region properties
        public bool pCollided
        {
            get { return mCollided; }
            set { mCollided = value; }
        }

        public bool pPassed
        {
            get { return mPassed; }
            set { mPassed = value; }
        }
        #endregion
    }

    /// <summary>
    /// This class defines a list of track piece which will be used by at some point of time for a random track.
    /// Each invidicial piece is required to provide the configuration for the obstacles inside a track.
    /// </summary>
    [System.Serializable]
    public class ObstacleInfo
    {
        /// <summary>
        /// Array for EASY track.
        /// </summary>
        public TrackPiece[] _Easy;
        /// <summary>
        /// Array for MEDIUM track.
        /// </summary>
        public TrackPiece[] _Medium;
        /// <summary>
        /// Array for HARD track.
        /// </summary>
        public TrackPiece[] _Hard;

        /// <summary>
        /// Gets the track info.
        /// Function to return TrackPiece[] in respective of the current arcade difficulty.
        /// </summary>
        /// <returns>The track info in regard to the argrument.</returns>
        /// <param name="iDifficulty">Argument accepts GameManager.Difficulty</param>
        public TrackPiece[] GetTrackInfo(GameManager.Difficulty iDifficulty)
        {
            switch (iDifficulty)
            {
                case GameManager.Difficulty.EASY:
                    return _Easy;
                case GameManager.Difficulty.MEDIUM:
                    return _Medium;
                case GameManager.Difficulty.HARD:
                    return _Hard;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// This class defines a normal track piece. It allows to maintain a list of obstacles with its position and rotation.
    /// </summary>
    [System.Serializable]
    public class TrackPiece
    {
        /// <summary>
        /// The gameObject represents a piece of track.
        /// </summary>
        public GameObject _PieceObject; // this is the actual click of track.

        /// <summary>
        /// This is an array if TrackObstacle to record the configuration concerning a list of 
        /// obstacles in a track.
        /// </summary>
        public TrackObstacle[] _Obstacles;

        /// <summary>
        /// Gets the track obstacle. This accessor allows you to get the current instance of an obstacle
        /// in ObstacleInfo.obstacleInfo using static means.
        /// </summary>
        /// <returns>The track obstacle instance in trackObstacles properties.</returns>
        /// <param name="iGOName">The Gameobject name to search for.</param>
        /// <param name="iTrackObstacles">Track obstacles in direction where addition can be made etc.</param>
        public static TrackObstacle GetTrackObstacle(string iGOName, TrackObstacle[] iTrackObstacles)
        {
            // look up the obstacle by name
            foreach (TrackObstacle trackObstacle in iTrackObstacles)
            {
                // Obtain the gameobject name.
                if (trackObstacle._Obstacle.name == iGOName)
                {
                    return trackObstacle;
                }
            }

            // not found.
            return null;
        }
    }

    /// <summary>
    /// Track defines a series of track pieces.
    /// </summary>
    [System.Serializable]
    public class Track
    {
        /// <summary>
        /// An array to define track pieces.
        /// </summary>
        public TrackPiece[] _Pieces;
    }
}
