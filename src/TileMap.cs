/*
 * Stores a sparse grid of tiles and streams their visual objects around a moving center. Each tile
 * sits at the same index in the parallel TileHashes and TileList lists, where the hash packs
 * integer x,z coordinates and each TileList entry points into TileSettingsList for its prefab and
 * persistence. SetTile edits those lists and the matching visual. In play mode Update raycasts
 * from the camera to the map plane and passes the hit to UpdateWorldStreaming, which spawns
 * non-persistent tiles inside a square window, repositions or wraps them, and recycles the rest.
 * VizDictionary, keyed by hash, records which visuals exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public enum TilePaintType
{
    SingleTile,
    TileGroup,
}


[ExecuteInEditMode]
public class TileMap : MonoBehaviour
{
    /// <summary>
    /// Row stride of the coordinate hash; with the +5000 offset in GetHash, an x in -5000..4999
    /// decodes back exactly in GetPosition.
    /// </summary>
    public const int MaxColumns = 10000;
    /// <summary>
    /// This and MaxIndices serve only as initial list capacities, not as enforced limits.
    /// </summary>
    public const int MaxUniquePrefabs = 1000;
    public const int MaxIndices = 100000;
    public Transform TilePrefab;
    public TilePaintType TilePaintType;
    public int TileInfoGroupIdx;

    public bool UseOffscreenActivator;
    /// <summary>
    /// When set in play mode, streaming repeats the map along each axis using the extent captured
    /// in _intBounds.
    /// </summary>
    public bool WrapInGame;

    private Rect _bounds;
    private OffscreenActivator _offscreenActivator;
    /// <summary>
    /// Integer tile extent, computed once in Awake; its width+1 and height+1 are the wrap periods
    /// used by UpdateWorldStreaming.
    /// </summary>
    private Rect _intBounds;
    [HideInInspector] public PlayerController Target;
    /// <summary>
    /// Local-space rect of all tiles with half-tile margins, where the rect's y holds local z;
    /// rebuilt by CalculateBounds whenever _boundsDirty is set.
    /// </summary>
    public Rect Bounds
    {
        get
        {
            if (_boundsDirty)
            {
                _bounds = CalculateBounds();
            }
            return _bounds;
        }
    }
    /// <summary>
    /// Refreshed from the transform on each UpdateWorldStreaming call before the center point is
    /// converted.
    /// </summary>
    public Matrix4x4 WorldToLocal;


    public float TileSize = 1;
    public bool Visualize = true;
    public int EditorVisualizeTileRadius = 8;
    public int GameVisualizeTileRadius = 13;

    #region DontUseMeAnymore
    /// <summary>
    /// Legacy prefab list; OnEnable moves any entries into TileSettingsList and then clears it.
    /// </summary>
    [HideInInspector]
    public List<Transform> PrefabList = new List<Transform>(MaxUniquePrefabs);
    #endregion

    public List<TileSettings> TileSettingsList = new List<TileSettings>(MaxUniquePrefabs);
    /// <summary>
    /// TileHashes[i] and TileList[i] describe the same tile, so every add and removal must touch
    /// both lists at the same index; GetPosition reads the hash while callers read tile data at
    /// that index.
    /// </summary>
    public List<int> TileHashes = new List<int>(MaxIndices);
    public List<Tile> TileList = new List<Tile>(MaxIndices);

    /// <summary>
    /// Hash of the tile at the last streaming center; GetHash gives -1 for no coordinate at or
    /// above -5000, so -1 forces the next update to rebuild its window.
    /// </summary>
    public int LastCenterHash = -1;
    /// <summary>
    /// Persistent tiles' objects are never added here, so they are never streamed out.
    /// </summary>
    public Dictionary<int, GameObject> VizDictionary = new Dictionary<int, GameObject>(); //info about viz objects

    #region Unity Methods

    /// <summary>
    /// Set by SetTile and OnEnable so the Bounds getter recomputes.
    /// </summary>
    private bool _boundsDirty = true;

    private void OnEnable()
    {
        // One-time migration: each legacy prefab becomes a TileSettings entry, then the list is
        // cleared so later enables skip this step.
        if (PrefabList.Any())
        {
            foreach (var pref in PrefabList)
            {
                TileSettingsList.Add(new TileSettings {Prefab = pref});
            }
            
            PrefabList.Clear();
        }
     
        if (TileList.Any())
        {
            // Clears every child and visual, recreates persistent objects, and forces the next
            // streaming pass to rebuild the window.
            RefreshWorldStreaming(true);
        } 
        _boundsDirty = true;
    }

    void Awake()
    {
        // Only non-persistent prefabs get CreatePool, which matches the Spawn and Recycle calls
        // streaming makes for them in play mode.
        foreach (var tileInfo in TileSettingsList)
        {
            if (!tileInfo.Persistent)
            {
                tileInfo.Prefab.CreatePool();
            }
        }

        // The activator exists only at runtime and is left unparented; UpdateWorldStreaming
        // resizes its trigger box on every call.
        if (UseOffscreenActivator && Application.isPlaying)
        {            
            var go = new GameObject("Gravity Activator");
            var boxCollider = go.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            _offscreenActivator = go.AddComponent<OffscreenActivator>();                
        }

        // Captured once here, so tiles added later don't change the wrap periods.
        _intBounds = CalculateBoundsInt();
    }

    void Start()
    {
        if (Application.isPlaying)
        {
            // Target stays null when no object carries the player tag.
            var player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
            if (player != null)
            {
                Target = player.GetComponent<PlayerController>();
            }            
        }
    }

    void Update()
    {                    
        if (Application.isPlaying)
        {
            var plane = new Plane(transform.up, transform.position);
            var cam = Camera.main;
            // Casts a ray through the horizontal center of the screen, near the top at 95% of its
            // pixel height.
            Ray ray = cam.ScreenPointToRay(new Vector3(cam.pixelWidth * 0.5f, cam.pixelHeight * 0.95f));
            float dist;
            // Plane.Raycast returns false when the ray is parallel to the map plane or points away
            // from it; no streaming happens that frame.
            if (!plane.Raycast(ray, out dist))
            {
                return;
            }

            var point = ray.GetPoint(dist);
            UpdateWorldStreaming(point, GameVisualizeTileRadius);
        }
    }
    #endregion
   
    #region Public API
    /// <summary>
    /// Adds or replaces the tile at integer x,z, or removes it when prefab is null; a negative
    /// direction picks a random quarter turn from 0 to 3.
    /// </summary>
    public void SetTile(int x, int z, Transform prefab, int direction, bool visualize)
    {
        int hash = GetHash(x, z);
        int existingIdx = TileHashes.IndexOf(hash);

        if (prefab != null)
        {
            if (direction < 0)
            {
                direction = UnityEngine.Random.Range(0, 4);
            }

            // Prefabs are matched by reference; an unseen prefab is appended, so existing
            // PrefabIdx values stay valid.
            int prefabIdx = TileSettingsList.FindIndex(ts => ts.Prefab == prefab);

            if (prefabIdx == -1)
            {
                var tileSettings = new TileSettings {Prefab = prefab};
                TileSettingsList.Add(tileSettings);
                prefabIdx = TileSettingsList.IndexOf(tileSettings);
            }

            if (existingIdx >= 0)
            {
                TileList[existingIdx].PrefabIdx = prefabIdx;
                TileList[existingIdx].RotationDirection = direction;
            }
            else
            {
                TileHashes.Add(hash);
                // The hash was absent before, so this finds it last, at TileHashes.Count - 1,
                // which matches the TileList entry added next.
                existingIdx = TileHashes.IndexOf(hash);
                TileList.Add(new Tile
                {
                    TilePosX = x,
                    TilePosZ = z,
                    PrefabIdx = prefabIdx,
                    RotationDirection = direction
                });
            }
        }
        else if(existingIdx >= 0)
        {
            // Removing at the same index from both lists keeps them aligned; existingIdx then
            // points at the removed slot, which the code below only uses to destroy the visual
            // because prefab is null.
            TileHashes.RemoveAt(existingIdx);
            TileList.RemoveAt(existingIdx);
        }

        if (existingIdx >= 0)
        {
            var destroyedViz = false;
            //destroy visualization
            GameObject viz;
            if (VizDictionary.TryGetValue(hash, out viz))
            {
                DestroyImmediate(viz);
                VizDictionary.Remove(hash);
                destroyedViz = true;
            }

            // A visual is rebuilt when requested or when one was just destroyed, so replacing a
            // tile never leaves its old object in place.
            if (visualize || destroyedViz)
            {                
                if (prefab != null)
                {
                    var tile = TileList[existingIdx];
                    //add new tileviz 
                    var obj = (GameObject)Instantiate(prefab.gameObject);
                    obj.transform.parent = transform;
                    obj.transform.localPosition = GetPosition(existingIdx);
                    // RotationDirection counts quarter turns about Y: 3 gives 270 degrees.
                    obj.transform.localRotation = Quaternion.Euler(0, tile.RotationDirection * 90, 0);                   
                    VizDictionary.Add(hash, obj);                    
                }
            }
        }
        _boundsDirty = true;
    }

    public int GetHash(int x, int z)
    {
        // Example: x=2, z=-3 gives 5002 + 4997*10000 = 49,975,002; GetPosition splits it back with
        // % and / MaxColumns into 2 and -3.
        return x + 5000 + (z + 5000) * MaxColumns;
    }

    public int GetIndex(int x, int z)
    {
        int hash = GetHash(x, z);
        // Linear search through TileHashes; returns -1 when no tile is stored at those
        // coordinates.
        return TileHashes.IndexOf(hash);
    }

    public int GetIndex(float x, float z)
    {
        // Converts local units to tile coordinates by rounding: with TileSize 2, x=5.2 becomes 2.6
        // and rounds to 3.
        return GetIndex(Mathf.RoundToInt(x / TileSize), Mathf.RoundToInt(z / TileSize));
    }

    public Vector3 GetPosition(int index)
    {
        // The argument is a list position, not a hash; the result is the local tile center with y
        // = 0.
        index = TileHashes[index];
        return new Vector3((index % MaxColumns - 5000) * TileSize, 0, (index / MaxColumns - 5000) * TileSize);
    }

    public void GetPosition(int index, out int x, out int z)
    {
        index = TileHashes[index];
        x = index % MaxColumns - 5000;
        z = index / MaxColumns - 5000;
    }
    #endregion

    #region Helpers

    private Rect CalculateBounds()
    {
        // Starting from a zero rect at the origin means the result always contains local (0,0),
        // even when every tile lies elsewhere.
        var rect = new Rect();

        for (var i = 0; i < TileHashes.Count(); i++)
        {
            var p = GetPosition(i);
            // Each tile adds half a tile on each side: a tile at x=3 with TileSize 1 spans 2.5 to
            // 3.5.
            if (p.x - TileSize * 0.5f < rect.xMin)
            {
                rect.xMin = p.x - TileSize * 0.5f;
            }
            if (p.x + TileSize * 0.5f > rect.xMax)
            {
                rect.xMax = p.x + TileSize * 0.5f;
            }

            if (p.z - TileSize * 0.5f < rect.yMin)
            {
                rect.yMin = p.z - TileSize * 0.5f;
            }
            if (p.z + TileSize * 0.5f > rect.yMax)
            {
                rect.yMax = p.z + TileSize * 0.5f;
            }
        }

        return rect;
    }

    private Rect CalculateBoundsInt()
    {
        // Same origin-anchored start as CalculateBounds but in whole tile coordinates without
        // margins, so tiles at x 0..9 give width 9 and a period of width+1 = 10.
        var rect = new Rect();

        for (int i = 0; i < TileHashes.Count(); i++)
        {
            int x, z;
            GetPosition(i, out x, out z);
            if (x > rect.xMax)
                rect.xMax = x;
            if (x < rect.xMin)
                rect.xMin = x;
            if (z > rect.yMax)
                rect.yMax = z;
            if (z < rect.yMin)
                rect.yMin = z;
        }

        return rect;
    }

    public void RefreshWorldStreaming(bool clearPrevious = false)
    {
        if (clearPrevious)
        {
            // Keys are copied first because removing from a Dictionary while enumerating it
            // throws.
            var hashes = new List<int>();
            foreach (var pair in VizDictionary)
            {
                hashes.Add(pair.Key);
            }

            foreach (var hash in hashes)
            {
                GameObject viz;
                VizDictionary.TryGetValue(hash, out viz);
                DestroyImmediate(viz);
                VizDictionary.Remove(hash);
            }

            // Destroys every child, which also removes objects the dictionary doesn't track, such
            // as persistent tiles, before they are recreated.
            while (transform.childCount > 0)
            {
                DestroyImmediate(transform.GetChild(0).gameObject);
            }

            CreatePersistentObjects();
        }
      
        // Runs even without clearing, so the next UpdateWorldStreaming always rebuilds its window.
        LastCenterHash = -1;
    }

    private void CreatePersistentObjects()
    {
        foreach (var t in TileList)
        {
            var tileInfo = TileSettingsList[t.PrefabIdx];

            if (tileInfo.Persistent)
            {
                // The index is looked up again from coordinates because foreach yields the tile,
                // not its position in the parallel lists.
                var idx = GetIndex(t.TilePosX, t.TilePosZ);
                var prefab = tileInfo.Prefab;
                // These objects are not added to VizDictionary, so streaming never recycles them.
                var obj = (GameObject)Instantiate(prefab.gameObject);
                obj.transform.parent = transform;
                obj.transform.localPosition = GetPosition(idx);
                obj.transform.localRotation = Quaternion.Euler(0, t.RotationDirection*90, 0);
            }
        }
    }

    /// <summary>
    /// Keeps the remainder in 0..m-1 for negative x: WrapMod(-3, 10) is -3 + 10 = 7.
    /// </summary>
    static int WrapMod(int x, int m)
    {
        var retVal = x%m;
        return retVal < 0 ? retVal + m : retVal;
    }

    /// <summary>
    /// Rebuilds the visible window only when the rounded center tile changes; a repeated center
    /// leaves every streamed object in place.
    /// </summary>
    public void UpdateWorldStreaming(Vector3 centerPos, int tileCountRadius)
    {
        if (TileList.Any())
        {
            // A radius of 0 gives an empty loop, so a rebuild then recycles every streamed visual.
            if (tileCountRadius < 0)
                tileCountRadius = 0;

            WorldToLocal = transform.worldToLocalMatrix;
            //main offset from the origin that is set in inspector
            var localPos = WorldToLocal.MultiplyPoint(centerPos);

            var sampleX = Mathf.RoundToInt(localPos.x / TileSize);
            var sampleZ = Mathf.RoundToInt(localPos.z / TileSize);

            if (_offscreenActivator != null && Application.isPlaying)
            {
                _offscreenActivator.BoxCollider.center = new Vector3(sampleX * TileSize, 0, sampleZ * TileSize);
                // The trigger is two tiles smaller than the streamed window on each side: radius
                // 13 with TileSize 1 gives 22 units against a 26-unit window; its height is fixed
                // at 100.
                _offscreenActivator.BoxCollider.size =
                    new Vector3((tileCountRadius - 2) * TileSize * 2, 100, (tileCountRadius - 2) * TileSize * 2);
            }

            int centerHash = GetHash(sampleX, sampleZ);
            var mapOffset = Vector3.zero;

            //if our center tile is different than the old center tile, we need to recalculate which bits we're using
            if (centerHash != LastCenterHash)
            {
                LastCenterHash = centerHash;

                var curActiveHashes = new List<int>(); //keeps track of which bits are active

                // The window spans 2r columns from sample-r up to sample+r-1, one more on the
                // negative side: radius 13 around 0 covers -13..12.
                for (int x = sampleX - tileCountRadius; x < sampleX + tileCountRadius; x++)
                {
                    var finalX = x;
                    if (Application.isPlaying && WrapInGame && !Mathf.Approximately(_intBounds.width, 0))
                    {
                        mapOffset.x = 0;
                        // Shifts the coordinate by the column count until it falls within xMin..xMax.
                        // mapOffset moves the visual by the same distance in world units, so the
                        // tile appears where the camera sees it.
                        while (finalX < _intBounds.xMin)
                        {
                            // Example with columns 0..9 (width 9): x=-1 becomes 9 and mapOffset.x
                            // drops by 10 tiles, so tile 9 is drawn at -1.
                            finalX = finalX + (int) _intBounds.width + 1;
                            mapOffset.x -= (_intBounds.width + 1)*TileSize;
                        }
                        while (finalX > _intBounds.xMax)
                        {
                            finalX = finalX - (int)_intBounds.width - 1;
                            mapOffset.x += (_intBounds.width + 1) * TileSize;
                        }
                    }
                    

                    for (int z = sampleZ - tileCountRadius; z < sampleZ + tileCountRadius; z++)
                    {
                        var finalZ = z;
                        // The z axis wraps the same way using height; mapOffset.z is reset for
                        // each cell while mapOffset.x carries over from the column.
                        if (Application.isPlaying && WrapInGame && !Mathf.Approximately(_intBounds.height, 0))
                        {
                            mapOffset.z = 0;
                            while (finalZ < _intBounds.yMin)
                            {
                                finalZ = finalZ + (int) _intBounds.height + 1;
                                mapOffset.z -= (_intBounds.height + 1)*TileSize;
                            }
                            while (finalZ > _intBounds.yMax)
                            {
                                finalZ = finalZ - (int)_intBounds.height - 1;
                                mapOffset.z += (_intBounds.height + 1) * TileSize;
                            }
                        }

                        // Wrapped coordinates are looked up, but the visual is placed at the
                        // unwrapped cell through mapOffset.
                        var index = GetIndex(finalX, finalZ);

                        if (index != -1)
                        {
                            //is there a tile so we can retrieve it's data
                            var tile = TileList[index];
                            var tileInfo = TileSettingsList[tile.PrefabIdx];
                            if (!tileInfo.Persistent) //persistents controlled via editor and always on
                            {
                                // The stored hash of the wrapped tile keys the visual, so a cell
                                // reached through wrapping uses that tile's dictionary entry.
                                var hashCode = TileHashes[index];
                                curActiveHashes.Add(hashCode);
                                if (!VizDictionary.ContainsKey(hashCode))
                                {
                                    var prefab = tileInfo.Prefab;

                                    GameObject spawnedObject;
                                    if (Application.isPlaying)
                                    {
                                        // Play mode uses the Spawn extension, paired with Recycle
                                        // below; the editor path instantiates and parents the
                                        // object itself.
                                        spawnedObject =
                                            prefab.gameObject.Spawn(transform, GetPosition(index) + mapOffset, 
                                                Quaternion.Euler(0, tile.RotationDirection*90, 0));
                                        
                                    }
                                    else
                                    {
                                        spawnedObject = (GameObject) Instantiate(prefab.gameObject);
                                        spawnedObject.transform.parent = transform;
                                        spawnedObject.transform.localPosition = GetPosition(index) + mapOffset;
                                        spawnedObject.transform.localRotation = Quaternion.Euler(0, tile.RotationDirection*90, 0);                                        
                                    }

                                    VizDictionary.Add(hashCode, spawnedObject);
                                }                                
                                else
                                {                                                                  
                                    GameObject obj;
                                    if (VizDictionary.TryGetValue(hashCode, out obj))
                                    {
                                        // Already-spawned visuals are moved on each rebuild,
                                        // because a wrapped tile may need a different mapOffset
                                        // than last time.
                                        obj.transform.localPosition = GetPosition(index) + mapOffset;
                                    } 
                                }
                            }
                        }
                    }
                }

                var killThem = new List<int>(); //mark visualizations that are not in use

                foreach (var pair in VizDictionary)
                {
                    // curActiveHashes holds every non-persistent hash in the new window, so any
                    // other entry in VizDictionary lies outside it.
                    if (!curActiveHashes.Contains(pair.Key))
                    {
                        killThem.Add(pair.Key);
                    }
                }

                foreach (var hash in killThem)
                {
                    GameObject viz;
                    VizDictionary.TryGetValue(hash, out viz);
                    // Play mode returns objects with Recycle to match Spawn; the editor destroys
                    // them immediately.
                    if (Application.isPlaying)
                    {
                        viz.Recycle();
                    }
                    else
                    {
                        DestroyImmediate(viz);
                    }
                    VizDictionary.Remove(hash);                  
                }                
            }
        }
    }
    #endregion    
}
