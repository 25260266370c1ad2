/*
 * Keeps a square window of chunk instances, chunkGridMargin*2+1 cells per side, indexed [x][z],
 * with the middle cell at the current world chunk coordinates. When the goat crosses a chunk edge
 * (UpdateToGoatPos) or the root slides a full chunk (Move), cells shift by one, the cell pushed
 * off the far edge is recycled, and the vacated row or column is nulled and marked pending. Update
 * then fills one empty cell per frame. New chunks are chosen by altitude-weighted random pick and
 * are drawn from per-prefab pools. Awake must run before ResetLevel, which needs the grid and the
 * chunk root.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Central management class for all gameplay level logic. Manages a tile grid of chunk prefabs centered
/// about the Goat character. Coordinates loading and unloading of chunks as the Goat travels around, and
/// honors the vertical and horizontal level ranges as set by the GameController.
/// </summary>
public class Level : MonoBehaviour
{
    /// <summary>
    /// Number of instances made per prefab when the pools are filled.
    /// </summary>
    private const int INITIAL_CHUNK_POOL_SIZE = 2;

    public ChunkDifficulty chunkDifficultyDataPrefab;
    /// <summary>
    /// Cells on each side of the centre; a margin of 1 gives a 3x3 grid.
    /// </summary>
    public int chunkGridMargin = 1;
    public Chunk[] chunkPrefabs;

    /// <summary>
    /// Chunks currently placed in the level, as opposed to those parked in pools.
    /// </summary>
    List<Chunk> chunks = new List<Chunk>();
    /// <summary>
    /// Maps each source prefab to the stack of its recycled instances, keyed by the prefabRef each
    /// instance keeps.
    /// </summary>
    Dictionary<Chunk, Stack<Chunk>> chunkPoolDict = new Dictionary<Chunk, Stack<Chunk>> ();

    ChunkDifficulty chunkDifficultyData;
    Transform chunkRoot;
    Transform poolRoot;

    /// <summary>
    /// The outer list is x and each array is z; the shifting and lookup code handles only square
    /// grids.
    /// </summary>
    List<Chunk[]> chunkGrid;

	/// <summary>
	/// Chunk coordinates of the centre cell. World tile x and z divide into these by
	/// Chunk.sizeRight and Chunk.sizeLeft.
	/// </summary>
	int _worldChunkX, _worldChunkY, _worldChunkZ;
    public int worldChunkX { get { return _worldChunkX; } }
    public int worldChunkY { get { return _worldChunkY; } }
    public int worldChunkZ { get { return _worldChunkZ; } }

    GameCamera gameCamera;

    /// <summary>
    /// Set while empty cells remain; Update consumes it by adding one chunk per frame.
    /// </summary>
    bool chunksPending = false;

    #region Main API

    /// <summary>
    /// Returns every placed chunk to its pool, empties the grid and re-centres on chunk (0,0,0),
    /// then fills the whole grid at once. With clearPools, pooled chunks and the TileSpawnsPickup2
    /// pools are destroyed first. Pools are refilled in that case and also the first time, when the
    /// dictionary is empty.
    /// </summary>
    public void ResetLevel(bool clearPools=false)
    {
        chunkRoot.transform.localPosition = Vector3.zero;

        for (int i = 0; i < chunks.Count; ++i)
		{
			RecycleChunk (chunks[i]);
		}
		chunks.Clear ();

		for (int x = 0; x < chunkGrid.Count; ++x)
		{
			// The inner bound uses the outer count, which relies on the grid being square.
			for (int y = 0; y < chunkGrid.Count; ++y)
			{
				chunkGrid[x][y] = null;
			}
		}

		_worldChunkX = 0;
		_worldChunkY = 0;
		_worldChunkZ = 0;

        if (clearPools)
        {
            TileSpawnsPickup2.ClearPools();
            // Cleanup any chunks in recylce pools
            foreach (KeyValuePair<Chunk, Stack<Chunk>> keyPair in chunkPoolDict)
            {
                Stack<Chunk> chunkPool = keyPair.Value;
                while (chunkPool.Count > 0)
                {
                    Chunk child = chunkPool.Pop();
                    child.transform.SetParent(null);
                    GameObject.Destroy(child.gameObject);
                }
            }
            GC.Collect();
        }

        if (clearPools || chunkPoolDict.Count == 0)
        {
            Debug.Log("clearPools = " + clearPools + ", chunkPoolDict.Count = " + chunkPoolDict.Count);
            FillChunkPools();
        }

		// Add initial chunks
		AddChunksIfNeeded(false);
    }

    /// <summary>
    /// As a child of the chunk root, the camera follows the root; Move also offsets it when it
    /// rebases the chunks.
    /// </summary>
    public void SetCamera(GameCamera cam)
    {
        gameCamera = cam;
        cam.transform.SetParent(chunkRoot);
    }

    /// <summary>
    /// Converts world tile coordinates to a cell relative to the centre, then to a tile inside that
    /// chunk. It returns null for cells outside the window or not yet filled. Negative coordinates
    /// are rejected first because integer division and % truncate toward zero, so worldX -1 would
    /// land in chunk 0. Example: with sizeRight 8, margin 1 and _worldChunkX 2, worldX 19 gives
    /// gridX 2, indexX 1 (the centre) and tileX 3.
    /// </summary>
    public TileLogic GetTileAt(int worldX, int worldZ)
    {
        if(worldX < 0 || worldZ < 0)
        {
            return null;
        }

        int gridX = worldX / Chunk.sizeRight;
        int gridZ = worldZ / Chunk.sizeLeft;

        int halfIdx = chunkGrid.Count >> 1;
        int indexX = gridX - _worldChunkX + halfIdx;
        int indexZ = gridZ - _worldChunkZ + halfIdx;

		if (indexX >= 0 && indexX < chunkGrid.Count &&
			indexZ >= 0 && indexZ < chunkGrid.Count)
		{
            Chunk c = chunkGrid[indexX][indexZ];
			if (c == null)
			{
				return null;
			}

            int tileX = worldX % Chunk.sizeRight;
            int tileZ = worldZ % Chunk.sizeLeft;

            return c.tileGrid [tileX][tileZ];
		}

		return null;

    }

    /// <summary>
    /// Adds gridX*Chunk.sizeRight and gridZ*Chunk.sizeLeft to the tile's own y. For example, with
    /// both sizes 8, chunk (1,2) and tile y 3 give 8+16+3=27. The value -999 means no tile is
    /// loaded there.
    /// </summary>
    public int GetAltitudeAt(int worldX, int worldZ)
    {
        TileLogic t = GetTileAt(worldX, worldZ);
        if (t != null)
        {
            int gridX = worldX / Chunk.sizeRight;
            int gridZ = worldZ / Chunk.sizeLeft;

            int altitude = (gridX * Chunk.sizeRight + gridZ * Chunk.sizeLeft) + t.y;
            return altitude;
        }
        // Safe goat height...?
        return -999;
    }

    #endregion

    #region Grid Management

    /// <summary>
    /// Fills at most one empty cell per frame while work is pending.
    /// </summary>
    void Update()
    {
        if(chunksPending)
        {
            AddChunksIfNeeded();
        }
    }

    /// <summary>
    /// Update the chunk grid to bring it in line with the Goat's position.
    /// </summary>
    public void UpdateToGoatPos()
    {
        Character goat = GameController.singleton.goat;

		// The centre moves at most one chunk per axis per call, so a goat several chunks away
		// takes several calls to catch up.
		int offsetX = 0;
		int offsetZ = 0;

		// Account for ranges
		if (goat.worldX >= (_worldChunkX + 1) * Chunk.sizeRight)
		{
			// Crossing into the next chunk in +x moves contents toward lower indices (offset -1),
			// leaving the top column empty for the new far chunks.
			offsetX = -1;
			_worldChunkX++;
		}
		else if (goat.worldX < _worldChunkX * Chunk.sizeRight)
		{
			offsetX = 1;
			_worldChunkX--;
		}

		if (goat.worldZ >= (_worldChunkZ + 1) * Chunk.sizeLeft)
		{
            offsetZ = -1;
			_worldChunkZ++;
		}
		else if (goat.worldZ < _worldChunkZ * Chunk.sizeLeft)
		{
			offsetZ = 1;
			_worldChunkZ--;
		}

		// Bail if we aren't changing. Nothing to do!
		if (offsetX == 0 && offsetZ == 0) 
		{
			return;
		}

		int gridSize = chunkGrid.Count; //Assume we are starting square
		if (offsetX != 0) 
		{
			for (int z = 0; z < gridSize; ++z) 
			{

				// Offset 1 recycles the column at the top index and moves each column up one
				// index, leaving index 0 empty; offset -1 mirrors this from the other end.
				if (offsetX == 1) 
				{
					int x = gridSize - 1;

					CleanupChunk (chunkGrid [x] [z]);

					for (; x >= 1; --x)
					{
						chunkGrid [x] [z] = chunkGrid [x - 1] [z];
					}
					//Last As Null
					chunkGrid [0] [z] = null;
				} 
				else 
				{
					int x = 0;

					CleanupChunk (chunkGrid [x] [z]);

					for (; x <= (gridSize - 2); ++x) 
					{
						chunkGrid [x] [z] = chunkGrid [x + 1] [z];
					}
					//Last As Null
					chunkGrid [(gridSize - 1)] [z] = null;
				}
			}
		}

		if (offsetZ != 0) 
		{
			for (int x = 0; x < gridSize; ++x) 
			{

				// Same shift as the x block, applied along z within each column.
				if (offsetZ == 1) 
				{
					int z = gridSize - 1;

					CleanupChunk (chunkGrid [x] [z]);

					for (; z >= 1; --z)
					{
						chunkGrid [x] [z] = chunkGrid [x] [z - 1];
					}
					chunkGrid [x] [0] = null;
				} 
				else 
				{

					int z = 0;
					CleanupChunk (chunkGrid [x] [z]);

					for (; z <= (gridSize - 2); ++z) 
					{
						chunkGrid [x] [z] = chunkGrid [x] [z + 1];
					}

					chunkGrid [x] [(gridSize - 1)] = null;
				}
			}
		}


        // Vacated cells are filled later by Update, not here.
        chunksPending = true;
    }

    /// <summary>
    /// Alters the chunk grid and also repositions all chunks and camera. Used in Tile Hell mode, which does not
    /// need to ever change the underlying values of world chunk coordinates.
    /// </summary>
    public void Move(Vector3 mov)
    {
        // Keeps the root within one chunk of the origin. Once the root's offset reaches a full
        // chunk on an axis, the root is pulled back by that chunk while every chunk and the camera
        // are pushed forward by the same amount. On-screen positions therefore stay put, and the
        // world chunk counters record the shift.
        Vector3 pos = chunkRoot.localPosition;

		pos += mov;

        Vector3 positionChange = Vector3.zero;

		int modX = 0;
		int modZ = 0;

		// Account for ranges
		if (pos.x >= Chunk.sizeRight)
		{
			positionChange.x = Chunk.sizeRight;

			_worldChunkX--;
			modX = 1;
		}
		else if (pos.x <= -Chunk.sizeRight)
		{
			positionChange.x = -Chunk.sizeRight;

			_worldChunkX++;
			modX = -1;
		}
		
		// Y rebasing changes only the positions and _worldChunkY; the grid has no y axis to shift.
		if (pos.y >= Chunk.height)
		{
			positionChange.y = Chunk.height;
			_worldChunkY--;	
		}
		else if (pos.y <= -Chunk.height)
		{
			positionChange.y = -Chunk.height;
			_worldChunkY++;	
		}
		
		if (pos.z >= Chunk.sizeLeft)
		{
			positionChange.z = Chunk.sizeLeft;

			_worldChunkZ--;	
            modZ = 1;
		}
		else if (pos.z <= -Chunk.sizeLeft)
		{
			positionChange.z = -Chunk.sizeLeft;

			_worldChunkZ++;	
            modZ = -1;
		}

		if (positionChange != Vector3.zero)
		{

			// Example: with sizeRight 8, root x 7.5 and a move of 1, pos becomes 8.5 and rebases
			// to 0.5, and every chunk and the camera gain 8 in x.
			pos -= positionChange;

			//Offset Chunk References
			for (int i = 0; i < chunks.Count; ++i)
			{
				Vector3 chunkChangePos = chunks[i].transform.localPosition;

				chunkChangePos += positionChange;

				chunks[i].transform.localPosition = chunkChangePos;
			}

			//Offset Camera
			Vector3 camPosition = gameCamera.transform.localPosition;
			camPosition += positionChange;
			gameCamera.transform.localPosition = camPosition;

		// Grid shifting mirrors UpdateToGoatPos, with modX and modZ playing the part of the
		// offsets.
		int gridSize = chunkGrid.Count; //Assume we are starting square
		if (modX != 0) 
		{
			for (int z = 0; z < gridSize; ++z) 
			{

				if (modX == 1) 
				{
					int x = gridSize - 1;

					CleanupChunk (chunkGrid [x] [z]);

					for (; x >= 1; --x)
					{
						chunkGrid [x] [z] = chunkGrid [x - 1] [z];
					}
					//Last As Null
					chunkGrid [0] [z] = null;
				} 
				else 
				{
					int x = 0;

					CleanupChunk (chunkGrid [x] [z]);

					for (; x <= (gridSize - 2); ++x) 
					{
						chunkGrid [x] [z] = chunkGrid [x + 1] [z];
					}
					//Last As Null
					chunkGrid [(gridSize - 1)] [z] = null;
				}
			}
		}

		if (modZ != 0) 
		{
			for (int x = 0; x < gridSize; ++x) 
			{

				if (modZ == 1) 
				{
					int z = gridSize - 1;

					CleanupChunk (chunkGrid [x] [z]);

					for (; z >= 1; --z)
					{
						chunkGrid [x] [z] = chunkGrid [x] [z - 1];
					}
					chunkGrid [x] [0] = null;
				} 
				else 
				{

					int z = 0;
					CleanupChunk (chunkGrid [x] [z]);

					for (; z <= (gridSize - 2); ++z) 
					{
						chunkGrid [x] [z] = chunkGrid [x] [z + 1];
					}

					chunkGrid [x] [(gridSize - 1)] = null;
				}
			}
		}

			chunksPending = true;
		}

        // Applied in every case, so moves smaller than a chunk just slide the root.
        chunkRoot.localPosition = pos;

    }

    #endregion

    /// <summary>
    /// Drops the chunk from the placed list before pooling it; empty cells are skipped.
    /// </summary>
    void CleanupChunk(Chunk c)
	{
		if (c == null) 
		{
			return;	
		}

		chunks.Remove(c);

		RecycleChunk(c);
	}

    /// <summary>
    ///  Searches for missing chunks in the grid and adds new chunks to replace them if possible
    /// </summary>
    /// <param name="addLazy">If <c>true</c>, exit as soon as the first chunk is added to put remaining work into the background.</param>
    void AddChunksIfNeeded(bool addLazy=true)
    {
        // Cleared first, so a full pass, or a lazy pass that finds nothing to add, leaves nothing
        // pending.
        chunksPending = false;

        if(chunkGrid == null)
        {
            Critter.LeaveBreadcrumb("Level::AddChunksIfNeeded() chunkGrid == null");
        }
        if(GameController.singleton == null)
        {
            Critter.LeaveBreadcrumb("Level::AddChunksIfNeeded() GameController.singleton == null");
        }
        if(GameController.singleton.deathInfo == null)
        {
            Critter.LeaveBreadcrumb("Level::AddChunksIfNeeded() GameController.singleton.deathInfo == null");
        }

		int gridSize = chunkGrid.Count;

        // Centre index; gridSize 3 gives midIdx 1.
        int midIdx = gridSize >> 1;

		for (int x = 0; x < gridSize; ++x)
		{
			for (int z = 0; z < gridSize; ++z)
			{
				if (chunkGrid[x][z] == null)
				{
					// Example: cell (0,2) with centre (4,5) and midIdx 1 maps to chunk (3,6).
					int gridX = (x - midIdx + _worldChunkX);
					int gridZ = (z - midIdx + _worldChunkZ);

					// Chunks at negative coordinates are never created, so cells past the level's
					// start edge stay null.
					if (!(gridX < 0 || gridZ < 0))
					{
						int chunkRealPosX = gridX * Chunk.sizeRight;
						// Each chunk step in x or z raises the chunk by Chunk.height, so chunk
						// (1,1) sits two heights up.
						int chunkRealPosY = (gridX + gridZ) * Chunk.height;
						int chunkRealPosZ = gridZ * Chunk.sizeLeft;

						chunkGrid [x] [z] = AddChunkAt (chunkRealPosX, chunkRealPosY, chunkRealPosZ);

                        // In lazy mode, the first added chunk ends the pass and leaves the rest
                        // pending for the next Update.
                        if(addLazy)
                        {
                            chunksPending = true;
							return;
						}
					}
				}
			}
		}

        // Records the centre chunk for death reporting; this runs only when the pass completes
        // without a lazy return.
        Chunk currChunk = chunkGrid[midIdx][midIdx];
        GameController.singleton.deathInfo.lastChunkName = (currChunk != null) ? currChunk.name : "unknown";
        GameController.singleton.deathInfo.lastChunkDifficulty = (currChunk != null) ? currChunk.difficultyId : "unknown";
    }

    /// <summary>
    /// Places a pooled or new instance of a randomly chosen prefab under the chunk root, records
    /// its world coordinates and updates its tile positions.
    /// </summary>
    Chunk AddChunkAt(int worldX, int worldY, int worldZ)
    {
        Chunk source = RandomChunkPrefabForPos(worldX, worldY, worldZ);
		Chunk spawn = InstantiateChunkFromPrefab (source);
		spawn.transform.SetParent (chunkRoot);
		chunks.Add (spawn);

		float localX = worldX;
		float localY = worldY;
		float localZ = worldZ;

		// Unless global space is on, the position is made relative to the centre chunk; for
		// example, worldX 24 with _worldChunkX 2 and sizeRight 8 gives local x 8.
		if (!FeatureFlags.GAMEPLAY_GLOBAL_SPACE)
		{
			localX -= _worldChunkX * Chunk.sizeRight;
			localY -= _worldChunkY * Chunk.height;
			localZ -= _worldChunkZ * Chunk.sizeLeft;
		}
		
		spawn.transform.localPosition = new Vector3(localX, localY, localZ);

		spawn.worldX = worldX;
		spawn.worldZ = worldZ;
        spawn.worldY = worldY;

		spawn.UpdateTileWorldPositions();

        return spawn;
    }

    /// <summary>
    /// Weighted random choice: each prefab's weight is its difficulty's incidence at this altitude.
    /// Only prefabs whose canBeFirstChunk matches whether this is chunk (0,0) take part.
    /// </summary>
    Chunk RandomChunkPrefabForPos(int worldX, int worldY, int worldZ)
    {
        if(chunkPrefabs.Length == 0)
        {
            Debug.LogError("Chunk prefab array is empty");
            return null;
        }

        int altitude = worldY;

        bool isFirstChunk = (worldX == 0 && worldZ == 0);

        int chunkPrefabsLen = chunkPrefabs.Length;
        // Weights are cached and recomputed only when the altitude or the prefab count changes.
        if(work_chunkIncidences == null || work_chunkIncidences.Length != chunkPrefabsLen)
        {
            work_chunkIncidences = new float[chunkPrefabsLen];
            
            // Force recompute
            work_lastAltitudeForIncidence = -1;
        }

        if(work_lastAltitudeForIncidence != altitude)
        {
            work_lastAltitudeForIncidence = altitude;
            for(int i=0; i<chunkPrefabsLen; ++i)
            {
                string diffId = chunkPrefabs[i].difficultyId;
                ChunkDifficulty.DifficultyData diff = chunkDifficultyData.GetDifficultyDataForId(diffId);
                if(diff != null)
                {
                    work_chunkIncidences[i] = diff.ComputeIncidenceForAltitude(altitude);
                }
                else
                {
                    // When no data is found, that slot keeps whatever weight it held before, zero
                    // for a new array.
                    Debug.LogError("Did not find chunk difficulty data for id = "+diffId);
                }
            }

            // Compute total incidence for any chunks that can appear as first chunk
            work_totalIncidence = 0;
            for(int i=0; i<chunkPrefabsLen; ++i)
            {
                if(isFirstChunk != chunkPrefabs[i].canBeFirstChunk) continue;

                work_totalIncidence += work_chunkIncidences[i];
            }
        }

        // Check case where we couldn't find chunks for the given difficulty and just return the first one
        if(work_totalIncidence <= 0)
        {
            Debug.LogWarning("There are no available chunks to satisfy the difficulty at altitude " + altitude + ". Returning " + chunkPrefabs[0] + " instead");
            return chunkPrefabs[0];
        }

        // Roll the dice to find an available chunk at random
        float rndValue = UnityEngine.Random.Range(0.0f, work_totalIncidence);

        Critter.LeaveBreadcrumb("Level::RandomChunkPrefabForPos("+worldX+","+worldY+","+worldZ+") work_totalIncidence = "+work_totalIncidence + ", rndValue = "+rndValue);


        // Walks the eligible prefabs, subtracting weights until the roll falls inside one. For
        // example, with weights 2, 3, 5 and a roll of 4.1, the first is passed (leaving 2.1) and
        // the second is chosen since 2.1 < 3.
        for(int i=0; i<chunkPrefabsLen; ++i)
        {
            if(isFirstChunk != chunkPrefabs[i].canBeFirstChunk) continue;

            if(rndValue < work_chunkIncidences[i])
            {
                // This is the one
                return chunkPrefabs[i];
            }
            else
            {
                rndValue -= work_chunkIncidences[i];
            }
        }

        // Should never get here
        Debug.LogError("Failed to elect chunk prefab at (" + worldX + "," + worldY + "," + worldZ + ")");
        return null;
    }

    #region Chunk Pooling

	/// <summary>
	/// Creates INITIAL_CHUNK_POOL_SIZE instances of each prefab and recycles them into their pools.
	/// All of a prefab's instances are taken before any is recycled, so each take builds a fresh
	/// instance instead of popping the one just returned.
	/// </summary>
	void FillChunkPools()
	{
        List<Chunk> chunks = new List<Chunk>(INITIAL_CHUNK_POOL_SIZE);
        Chunk instance;

        for (int prefabIndex = 0; prefabIndex < chunkPrefabs.Length; ++prefabIndex)
        {
            for (int i = 0; i < INITIAL_CHUNK_POOL_SIZE; ++i)
            {

                instance = InstantiateChunkFromPrefab(chunkPrefabs[prefabIndex]);
                chunks.Add(instance);
            }

            for (int i = 0; i < INITIAL_CHUNK_POOL_SIZE; ++i)
            {
                instance = chunks[i];
                RecycleChunk(instance);
            }

            chunks.Clear();
        }
	}

	/// <summary>
	/// Pushes the chunk onto its prefab's stack, parks it 1000 units below the origin and calls
	/// DoRecycle. A chunk without prefabRef is destroyed instead, and one already in its stack is
	/// not pushed a second time.
	/// </summary>
	void RecycleChunk(Chunk c)
	{
		if (c.prefabRef == null) 
		{
            Debug.LogError("Cannot recycle " + c + " because it does not retain a reference to it's source prefab. It will be destroyed instead.", c.gameObject);
            GameObject.Destroy(c.gameObject);
            return;
		}

		Stack<Chunk> pool = GetPoolForPrefab(c.prefabRef); 
		if (pool.Contains(c)) {
			Debug.LogError("Cannot recycle " + c + " properly because it is already in the pool. Double pooling should be investigated.", c.gameObject);
		} else {
			pool.Push(c);	
		}

		Transform t = c.transform;
		t.position = Vector3.down * 1000.0f;

		c.DoRecycle();
	}
		
    /// <summary>
    /// Pops a pooled instance when one exists, otherwise instantiates the prefab; either way the
    /// chunk is activated and DoReuse is called.
    /// </summary>
    Chunk InstantiateChunkFromPrefab(Chunk prefab)
	{
		Stack<Chunk> pool = GetPoolForPrefab(prefab); 
		Chunk chunk = null;
		if (pool.Count > 0) {
			chunk = pool.Pop();
		} else {
			chunk = GameObject.Instantiate(prefab) as Chunk;

			//If we don't have a ref, when it is recycled we won't know which of the pools to put it in, which excludes the major goal of pooling
			chunk.prefabRef = prefab;
		}
		chunk.gameObject.SetActive (true);
		chunk.DoReuse ();
		return chunk;
	}

	/// <summary>
	/// Registers an empty stack the first time a prefab is seen, so callers always receive a stack.
	/// </summary>
	Stack<Chunk> GetPoolForPrefab(Chunk prefab)
	{
		if (!chunkPoolDict.ContainsKey (prefab)) {

			Stack<Chunk> newPool = new Stack<Chunk> ();
			chunkPoolDict.Add (prefab, newPool);
			return newPool;
		}
		return chunkPoolDict [prefab];
	}

	#endregion

	/// <summary>
	/// Logs one line per z index from highest to lowest, with 1 for a filled cell and 0 for an
	/// empty one.
	/// </summary>
	private void DebugPrintGrid()
	{
		string print = string.Empty;
		//JUST A REMINDER - We are printing out in assuming grid so invert as normal
		for (int y = (chunkGrid.Count - 1); y >= 0; --y) 
		{
			print += "\n";
			for (int x = 0; x < chunkGrid.Count; ++x) 
			{
				print += (chunkGrid [x] [y] == null) ? "0" : "1";
			}
		}
		Debug.Log(print);
	}

	/// <summary>
	/// Builds the chunk and pool roots, copies the difficulty data and sizes the grid; ResetLevel,
	/// SetCamera and chunk selection rely on these.
	/// </summary>
	void Awake()
	{
        GameObject chunkRootGO = new GameObject("Chunk Root");
        chunkRoot = chunkRootGO.transform;
        chunkRoot.SetParent(transform);

        GameObject poolRootGO = new GameObject("Pool Root");
        poolRoot = poolRootGO.transform;
        poolRoot.SetParent(transform);

        chunkDifficultyData = GameObject.Instantiate(chunkDifficultyDataPrefab) as ChunkDifficulty;

        InitChunkGrid();
    }

    void InitChunkGrid()
	{
        // A margin of 2 gives a 5x5 grid whose centre is index 2.
        int gridSize = chunkGridMargin * 2 + 1;

        chunkGrid = new List<Chunk[]>(gridSize);
		for (int x = 0; x < gridSize; ++x)
		{
			Chunk[] newColumn = new Chunk[gridSize];
			for (int z = 0; z < gridSize; ++z)
			{
				newColumn[z] = null;
			}
			chunkGrid.Add(newColumn);
		}
	}

    //CACHES
	int work_lastAltitudeForIncidence = -1;
    /// <summary>
    /// Weights parallel to chunkPrefabs, valid for work_lastAltitudeForIncidence.
    /// </summary>
    float[] work_chunkIncidences;
    /// <summary>
    /// Sum of the weights of prefabs whose first-chunk flag matched the position that triggered the
    /// last recompute.
    /// </summary>
    float work_totalIncidence;
}
