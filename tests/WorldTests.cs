/*
 * Tests for a tile world driven through the engine. Each test builds its objects inside a
 * Scenes.Load callback, advances frames with Host.Step or Host.Run, and then inspects the
 * resulting components. It ends by checking that Host.Exceptions is empty, so an error thrown
 * during any frame fails the test even when every other assert passes. The helpers Map, TopCamera
 * and AssertStreams build a filled map and a downward camera, and check the window of tiles
 * streamed around that camera. Later tests reuse the same map setup to drive pathfinding, then
 * cover animations, spawning, water and sinking on their own.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests
{
    /// <summary>A width x depth map of prefab from tile (0, 0); tiles of 1 unit.</summary>
    private static TileMap Map(int width, int depth, Transform prefab)
    {
        var map = new GameObject("Map").AddComponent<TileMap>();
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < depth; z++)
            {
                // Every tile gets the same prefab and 0 as the fourth argument, which the first
                // test shows becomes the tile's turn. A 10 x 10 call therefore stores 100 tiles.
                map.SetTile(x, z, prefab, 0, false);
            }
        }
        return map;
    }

    /// <summary>The main camera, high above (x, 0, z) looking straight down with a narrow view.</summary>
    private static Camera TopCamera(float x, float z)
    {
        // The main-camera tag lets scene code look this camera up by tag. A 1 degree field of view
        // keeps the visible area to roughly the point below the camera.
        var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
        camera.tag = Const.Tag.MainCamera;
        camera.fieldOfView = 1f;
        camera.transform.position = new Vector3(x, 10f, z);
        // A 90 degree turn about x points the camera's forward axis straight down the negative y
        // axis.
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        return camera;
    }

    /// <summary>The streamed tiles are active and are exactly those of the 2r x 2r window from (cx - r, cz - r).</summary>
    private static void AssertStreams(TileMap map, int cx, int cz, int r)
    {
        // A 2r x 2r window holds 4r² tiles, so r = 3 gives 36 entries and no extras.
        Assert.Equal(4 * r * r, map.VizDictionary.Count);
        foreach (var pair in map.VizDictionary)
        {
            Vector3 p = pair.Value.transform.localPosition;
            Assert.True(pair.Value.activeSelf);
            // InRange is inclusive, so with cx = 5 and r = 3 the allowed columns are 2..7, six in
            // total.
            Assert.InRange(p.x, cx - r, cx + r - 1);
            Assert.InRange(p.z, cz - r, cz + r - 1);
            // Each entry's key must be the hash of the tile it actually shows, so a pooled object
            // moved to a new tile must also be re-keyed.
            Assert.Equal(map.GetHash(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.z)), pair.Key);
        }
    }

    [Fact]
    public void SetTileKeepsHashesAndTilesAlignedAndBoundsPadded()
    {
        Scenes.Load(() => new GameObject("Map").AddComponent<TileMap>());
        var map = Object.FindObjectOfType<TileMap>();
        Transform grass = Host.Prefab("Grass").transform;
        Transform sand = Host.Prefab("Sand").transform;

        map.SetTile(0, 0, grass, 1, false);
        map.SetTile(3, -2, grass, 2, false);
        for (int x = -6; x < 0; x++)
        {
            map.SetTile(x, 0, sand, -1, false);
        }
        // Eight SetTile calls use only two prefabs, so a repeated prefab reuses its settings
        // entry, and entries are kept in order of first use.
        Assert.Equal(new[] { grass, sand }, map.TileSettingsList.Select(s => s.Prefab));
        // Skip(2) drops the grass tiles, which were given fixed turns 1 and 2. This leaves the six
        // sand tiles that were set with -1.
        var turns = map.TileList.Skip(2).Select(t => t.RotationDirection).ToList();
        Assert.All(turns, turn => Assert.InRange(turn, 0, 3));
        // With -1 the six turns are not all equal, so that value yields varied turns within 0..3.
        Assert.True(turns.Distinct().Count() > 1);

        Assert.Equal(49985003, map.GetHash(3, -2));
        // (3, -2) was the second tile added, so it sits at index 1. GetPosition reverses that
        // index to x and z with y at 0.
        Assert.Equal(1, map.GetIndex(3, -2));
        Assert.Equal(new Vector3(3, 0, -2), map.GetPosition(1));
        int tx, tz;
        map.GetPosition(1, out tx, out tz);
        Assert.Equal(new[] { 3, -2 }, new[] { tx, tz });

        // Replacing a tile keeps the count at 8 and the index at 1. It rewrites the prefab index
        // to sand's entry 1 and sets the turn to 0.
        map.SetTile(3, -2, sand, 0, false);
        Assert.Equal(8, map.TileList.Count);
        Assert.Equal(1, map.GetIndex(3, -2));
        Assert.Equal(1, map.TileList[1].PrefabIdx);
        Assert.Equal(0, map.TileList[1].RotationDirection);

        // A null prefab removes the tile, dropping the hash count from 8 to 7.
        map.SetTile(3, -2, null, 0, false);
        Assert.Equal(-1, map.GetIndex(3, -2));
        Assert.Equal(7, map.TileHashes.Count);
        // After the removal, TileHashes[i] must still match TileList[i], so removal keeps both
        // lists in step.
        for (int i = 0; i < map.TileList.Count; i++)
        {
            Assert.Equal(map.GetHash(map.TileList[i].TilePosX, map.TileList[i].TilePosZ), map.TileHashes[i]);
        }

        // Tiles (-6..0, 0), the first at the origin: each padded by half a tile on every side.
        Assert.Equal(new Rect(-6.5f, -0.5f, 7f, 1f), map.Bounds);
        // This check closes every test, catching errors raised inside engine callbacks during the
        // steps.
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void StreamingSpawnsTilesAroundTheCameraFromThePool()
    {
        TileMap map = null;
        Camera camera = null;
        Scenes.Load(() =>
        {
            // With the camera over (5, 5) and radius 3, the expected window covers columns and
            // rows 2..7.
            camera = TopCamera(5, 5);
            map = Map(10, 10, Host.Prefab("Ground", typeof(MeshRenderer)).transform);
            map.GameVisualizeTileRadius = 3;
            // Turning on the offscreen activator is what creates the "Gravity Activator" box found
            // below.
            map.UseOffscreenActivator = true;
        });
        var activator = GameObject.Find("Gravity Activator").GetComponent<BoxCollider>();
        // Streaming happens during a frame, so nothing is placed until this step.
        Host.Step();
        AssertStreams(map, 5, 5, 3);
        // The 36 children match the 36 streamed tiles, so the map holds no other children yet.
        Assert.Equal(36, map.transform.childCount);
        // The activator box is centred on the ground point under the camera and moves with it.
        Assert.Equal(new Vector3(5, 0, 5), activator.center);
        Assert.Equal(new Vector3(2, 100, 2), activator.size);

        // Moving one column right shifts the window to columns 3..8.
        camera.transform.position = new Vector3(6, 10, 5);
        Host.Step();
        AssertStreams(map, 6, 5, 3);
        // 42 = 36 active tiles + the 6 objects of column 2, which are kept as children rather than
        // destroyed.
        Assert.Equal(42, map.transform.childCount);
        Assert.Equal(new Vector3(6, 0, 5), activator.center);

        // The column left behind went back to the pool; the next new column comes out of it.
        camera.transform.position = new Vector3(7, 10, 5);
        Host.Step();
        AssertStreams(map, 7, 5, 3);
        // The window is now columns 4..9. Column 9 takes column 2's six pooled objects, so the
        // total stays at 42.
        Assert.Equal(42, map.transform.childCount);
        // The six inactive children are column 3, which has just left the window.
        Assert.Equal(6, map.transform.Cast<Transform>().Count(t => !t.gameObject.activeSelf));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WrappedMapRepeatsPastItsEdge()
    {
        TileMap map = null;
        Scenes.Load(() =>
        {
            // With the camera over (5, 2) and radius 2, the window covers columns 3..6 and rows
            // 0..3, which is 16 tiles.
            TopCamera(5, 2);
            map = Map(5, 5, Host.Prefab("Ground").transform);
            map.GameVisualizeTileRadius = 2;
            map.WrapInGame = true;
        });
        Host.Step();

        // Tiles 0..4 wrap by their 5 columns: world columns 5 and 6 show tiles 0 and 1.
        Assert.Equal(16, map.VizDictionary.Count);
        for (int z = 0; z < 4; z++)
        {
            // Unlike AssertStreams, keys here are the hash of the source tile, not of the world
            // position. Tile 0 is keyed by (0, z) yet placed at column 5.
            Assert.Equal(new Vector3(5, 0, z), map.VizDictionary[map.GetHash(0, z)].transform.localPosition);
            Assert.Equal(new Vector3(6, 0, z), map.VizDictionary[map.GetHash(1, z)].transform.localPosition);
            // Tile 4 lies inside the map and keeps its own column.
            Assert.Equal(new Vector3(4, 0, z), map.VizDictionary[map.GetHash(4, z)].transform.localPosition);
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EnablingBuildsPersistentTilesAndTakesLegacyPrefabs()
    {
        TileMap map = null;
        Transform legacy = null;
        Scenes.Load(() =>
        {
            TopCamera(1, 1);
            map = Map(4, 4, Host.Prefab("Ground").transform);
            map.SetTile(1, 1, Host.Prefab("Tree").transform, 0, false);
            // Tree is the second prefab used, so its settings sit at index 1. Marking it
            // persistent keeps it out of streaming.
            map.TileSettingsList[1].Persistent = true;
            map.GameVisualizeTileRadius = 2;
            // This stray child and the legacy prefab list entry are what enabling the map must
            // clean up or convert.
            new GameObject("Stale").transform.parent = map.transform;
            legacy = Host.Prefab("Old").transform;
            map.PrefabList.Add(legacy);
        });

        // Right after loading, only the persistent tree is a child: the stale object is gone, and
        // ground tiles wait for the first step.
        Assert.Equal(1, map.transform.childCount);
        Transform tree = map.transform.GetChild(0);
        Assert.Equal("Tree(Clone)", tree.name);
        Assert.Equal(new Vector3(1, 0, 1), tree.localPosition);
        // The legacy prefab is moved out of PrefabList and appended as settings entry 2.
        Assert.Empty(map.PrefabList);
        Assert.Same(legacy, map.TileSettingsList[2].Prefab);

        Host.Step();
        // The window around (1, 1) with radius 2 spans -1..2, which holds 9 map tiles. Leaving out
        // the persistent tree at (1, 1) gives 8.
        Assert.Equal(8, map.VizDictionary.Count);
        Assert.False(map.VizDictionary.ContainsKey(map.GetHash(1, 1)));
        Assert.True(tree.gameObject.activeSelf);
        // The persistent tree stays active and stays parented to the map even though it is never
        // streamed.
        Assert.Same(map.transform, tree.parent);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OffscreenActivatorGivesGravityInsideOnly()
    {
        Rigidbody body = null;
        Scenes.Load(() =>
        {
            var box = new GameObject("Gravity Activator", typeof(BoxCollider), typeof(OffscreenActivator));
            box.GetComponent<BoxCollider>().isTrigger = true;
            // The trigger box is centred at the origin with half extents of 5 on x and z, so x =
            // 20 is outside it.
            box.GetComponent<BoxCollider>().size = new Vector3(10, 100, 10);
            body = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody)).GetComponent<Rigidbody>();
            body.useGravity = false;
            body.transform.position = new Vector3(20, 0, 0);
        });
        Host.Step();
        Assert.False(body.useGravity);

        body.transform.position = Vector3.zero;
        Host.Step();
        // Being inside the trigger turns gravity on.
        Assert.True(body.useGravity);

        // Leaving the box both turns gravity off and zeroes the body's velocity.
        body.velocity = new Vector3(3, 0, 0);
        body.transform.position = new Vector3(20, 0, 0);
        Host.Step();
        Assert.False(body.useGravity);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void GridPathGoesRoundObstaclesDiagonally()
    {
        TileMap map = null;
        Scenes.Load(() =>
        {
            // Play mode is entered before building the map, which the pathfinding components are
            // set up under.
            Scenes.Play();
            Transform ground = Host.Prefab("Ground").transform;
            var rock = Host.Prefab("Rock");
            // Rocks tagged as obstacles block column 2 at rows 0 and 1, leaving (2, 2) as the only
            // way across the 5 x 3 map.
            rock.tag = Const.Tag.Obst;
            map = Map(5, 3, ground);
            map.SetTile(2, 0, rock.transform, 0, false);
            map.SetTile(2, 1, rock.transform, 0, false);
            // Tile (8, 0) is cut off from the rest by the empty columns 5..7.
            map.SetTile(8, 0, ground, 0, false);
            var room = new GameObject("Room").AddComponent<Room>();
            room.GroundTileMap = map;
            // The pathfinder reaches the map through the game manager's SceneRoom and that room's
            // GroundTileMap.
            Object.FindObjectOfType<GameManager>().SceneRoom = room;
            new GameObject("Pathfinder").AddComponent<Pathfinder>();
        });
        // The step lets the pathfinder build its grid before any path is asked for.
        Host.Step();
        var bug = new GameObject("Bug").AddComponent<Pathfinding>();

        // (0.2, 0, 0) snaps to node (0, 0) and (4, 0, 0.1) snaps to (4, 0). The path leaves out
        // the start node and uses diagonal steps through the gap at (2, 2).
        bug.FindPath(new Vector3(0.2f, 0, 0), new Vector3(4, 0, 0.1f));
        Assert.Equal(new[] { new Vector3(1, 0, 1), new Vector3(2, 0, 2), new Vector3(3, 0, 1), new Vector3(4, 0, 0) }, bug.Path);

        // An unreachable goal gives an empty path rather than a partial one.
        bug.FindPath(Vector3.zero, new Vector3(8, 0, 0));
        Assert.Empty(bug.Path);

        // Twenty random picks must each land exactly on a stored tile position, and that tile must
        // always be Ground, never Rock.
        for (int i = 0; i < 20; i++)
        {
            Vector3 p = Pathfinder.Instance.GetRandomValidNodePosition();
            int index = map.GetIndex(p.x, p.z);
            Assert.True(index >= 0 && p == map.GetPosition(index));
            Assert.Equal("Ground", map.TileSettingsList[map.TileList[index].PrefabIdx].Prefab.name);
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WaypointPathFollowsConnections()
    {
        PathTile a = null, c = null, lone = null;
        Func<float, float, PathTile> waypoint = (x, z) =>
        {
            var tile = new GameObject("Waypoint").AddComponent<PathTile>();
            tile.transform.position = new Vector3(x, 0, z);
            return tile;
        };
        Scenes.Load(() =>
        {
            new GameObject("Pathfinder").AddComponent<Pathfinder>().PathfinderType = PathfinderType.WaypointBased;
            a = waypoint(0, 0);
            var b = waypoint(10, 0);
            c = waypoint(0, 3);
            lone = waypoint(-10, 0);
            a.connections.Add(b);
            // Only a and c list b. A path from a through b to c therefore needs the link from c to
            // be followed in reverse, so links count both ways.
            c.connections.Add(b);
        });
        var bug = new GameObject("Bug").AddComponent<Pathfinding>();

        bug.FindPath(a.transform.position, c.transform.position);
        // The path leaves out the start waypoint a.
        Assert.Equal(new[] { new Vector3(10, 0, 0), new Vector3(0, 0, 3) }, bug.Path);
        bug.FindPath(a.transform.position, lone.transform.position);
        Assert.Empty(bug.Path);

        // In a fresh scene with no waypoints at all, a random valid position falls back to the
        // zero vector.
        Scenes.Load(() => new GameObject("Pathfinder").AddComponent<Pathfinder>().PathfinderType = PathfinderType.WaypointBased);
        Assert.Equal(Vector3.zero, Pathfinder.Instance.GetRandomValidNodePosition());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnimationsShowOneFrameAtTheirRate()
    {
        VoxelAnimController anim = null;
        AudioSource hit = null;
        Scenes.Load(() =>
        {
            var frame = Host.Prefab("Frame", typeof(MeshRenderer));
            for (int i = 0; i < 4; i++)
            {
                Host.AddResource("Idle/Frame" + i, frame);
            }
            for (int i = 0; i < 3; i++)
            {
                Host.AddResource("Attack/Frame" + i, frame);
            }
            hit = Scenes.Track("Hit", 1f);
            anim = new GameObject("Bug").AddComponent<VoxelAnimController>();
            anim.VoxelAnimInfo = new[]
            {
                new VoxelAnimInfo { AnimId = AnimId.Idle, AnimFolder = "Idle", AnimFps = 8, Looping = true },
                new VoxelAnimInfo { AnimId = AnimId.Attack, AnimFolder = "Attack", AnimFps = 8, Sound = hit, SoundPlayDelay = 0.25f },
                new VoxelAnimInfo { AnimId = AnimId.Walk, AnimFolder = "Empty" },
            };
        });
        // Console output is captured to catch the missing-folder message. The finally block
        // restores the console even if the step throws.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Host.Step(0.125f);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("no Anim Frames found in folder:Empty", log.ToString());

        var frames = anim.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        Func<int> shown = () => Array.FindIndex(frames, f => f.activeSelf);
        // The 7 frames are 4 Idle frames at children 0..3 and 3 Attack frames at children 4..6.
        // The empty Walk folder adds none.
        Assert.Equal(7, frames.Length);
        Assert.Single(frames, f => f.activeSelf);
        Assert.Equal(AnimId.Idle, anim.ActiveAnimId);
        // Idle starts on its own, on any of its four frames.
        Assert.InRange(shown(), 0, 3);

        // A start time of 0.375 s at 8 fps is 3 frames in, so frame 3 shows.
        anim.PlayAnimation(AnimId.Idle, 0.375f);
        Assert.Equal(3, shown());
        // One step of 0.125 s advances a single frame at 8 fps. The looping Idle wraps from frame
        // 3 back to 0.
        Host.Step(0.125f);
        Assert.Equal(0, shown());

        anim.PlayAnimation(AnimId.Attack);
        Assert.Equal(4, shown());
        // Two steps bring Attack to 0.25 s, its last frame at child 6. The sound has not started
        // yet, despite its 0.25 s delay.
        Host.Step(0.125f);
        Host.Step(0.125f);
        Assert.Equal(6, shown());
        Assert.Equal(0f, hit.time);
        // A third step leaves the non-looping Attack on its last frame, marks it finished and
        // starts the sound.
        Host.Step(0.125f);
        Assert.Single(frames, f => f.activeSelf);
        Assert.Equal(6, shown());
        Assert.True(anim.CurrAnimation.Finished);
        Assert.True(hit.time > 0f);

        anim.SetMaterialColor(Color.red);
        anim.SetScale(new Vector3(2, 2, 2));
        Assert.Equal(Color.red, anim.GetMaterialColor());
        var materials = frames.Select(f => f.GetComponent<Renderer>().sharedMaterial).ToArray();
        Assert.All(materials, m => Assert.Equal(Color.red, m.GetColor("_Color")));
        // Seven distinct materials show that each frame has its own material, so colouring one
        // frame does not share that colour through a common asset.
        Assert.Equal(7, materials.Distinct().Count());
        Assert.All(frames, f => Assert.Equal(new Vector3(2, 2, 2), f.transform.localScale));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CreatureManagerSpawnsOnTheGroundAwayFromTheOrigin()
    {
        CreatureManager manager = null;
        Scenes.Load(() =>
        {
            var ground = new GameObject("Ground");
            ground.tag = Const.Tag.Ground;
            // The ground is scaled 30 x 20, and the spawn positions below are expected within x
            // -30..30 and z -20..20.
            ground.transform.localScale = new Vector3(30, 1, 20);
            var bug = Host.Prefab("Bug");
            bug.transform.position = new Vector3(0, 2, 0);
            var weapons = new[] { Host.Prefab("Spit"), Host.Prefab("Slime") };
            manager = new GameObject("CreatureManager").AddComponent<CreatureManager>();
            manager.CreatureInfo = new[]
            {
                new CreatureInfo { Prefab = bug, SpawnCount = 6 },
                new CreatureInfo { Prefab = Host.Prefab("Deer"), SpawnCount = 3 },
            };
            manager.GlobPrefab = Host.Prefab("Glob");
            manager.GlobWeaponPrefabs = weapons;
            manager.StartingGlobWeapons = weapons;
        });
        Host.Step();

        var spawned = manager.transform.Cast<Transform>().ToList();
        Assert.Equal(6, spawned.Count(t => t.name == "Bug(Clone)"));
        Assert.Equal(3, spawned.Count(t => t.name == "Deer(Clone)"));
        foreach (Transform creature in spawned.Where(t => t.name != "Glob(Clone)"))
        {
            Vector3 p = creature.position;
            // Creatures must be at least 15 units from the origin on the ground plane. The 14.999
            // allows for float error.
            Assert.True(new Vector2(p.x, p.z).magnitude >= 14.999f);
            Assert.InRange(p.x, -30f, 30f);
            Assert.InRange(p.z, -20f, 20f);
            // The Bug prefab starts at height 2 and keeps that height when spawned, while Deer
            // stays at 0.
            Assert.Equal(creature.name == "Bug(Clone)" ? 2f : 0f, p.y);
        }
        var globs = spawned.Where(t => t.name == "Glob(Clone)").ToList();
        Assert.Equal(2, globs.Count);
        // The two globs spawn near the origin, within 2.5 units on both x and z.
        Assert.All(globs, g => Assert.True(Mathf.Abs(g.position.x) <= 2.5f && Mathf.Abs(g.position.z) <= 2.5f));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WaterSlowsPropsAndThePlayer()
    {
        GameObject prop = null;
        PlayerController player = null;
        Scenes.Load(() =>
        {
            var water = new GameObject("Water", typeof(BoxCollider), typeof(WaterComponent));
            water.GetComponent<BoxCollider>().isTrigger = true;
            // The water trigger has half extents of 3 on x and z, so z = ±1.5 is inside and x =
            // ±10 is outside.
            water.GetComponent<BoxCollider>().size = new Vector3(6, 2, 6);
            prop = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
            prop.tag = Const.Tag.Prop;
            prop.GetComponent<Rigidbody>().useGravity = false;
            prop.transform.position = new Vector3(-10, 0, 0);
            player = Scenes.Player(new Vector3(10, 0, 0));
        });
        // A first step lets everything settle outside the water before the objects move in.
        Host.Step();
        var body = prop.GetComponent<Rigidbody>();

        prop.transform.position = new Vector3(0, 0, -1.5f);
        player.transform.position = new Vector3(0, 0, 1.5f);
        Host.Step();
        Assert.True(prop.GetComponent<Collider>().isTrigger);
        // Inside the water the prop's collider becomes a trigger with drag 0.5, and the player's
        // speed halves from 5 to 2.5.
        Assert.Equal(0.5f, body.drag);
        Assert.Equal(2.5f, player.MoveSpeed);

        prop.transform.position = new Vector3(-10, 0, 0);
        player.transform.position = new Vector3(10, 0, 0);
        Host.Step();
        // Leaving the water restores the solid collider, zero drag and full speed.
        Assert.False(prop.GetComponent<Collider>().isTrigger);
        Assert.Equal(0f, body.drag);
        Assert.Equal(5f, player.MoveSpeed);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SinkingMovesBySinkVelocityEachSecond()
    {
        Scenes.Load(() => new GameObject("Rock", typeof(SinkingComponent)).transform.position = new Vector3(0, 5, 0));
        var rock = Object.FindObjectOfType<SinkingComponent>();
        rock.SinkVelocity = new Vector3(1, -2, 0);
        // Over 1 s, a velocity of (1, -2, 0) moves the rock from (0, 5, 0) to (1, 3, 0).
        Host.Run(1f);
        // Vector3's == operator allows for small float error, unlike the exact comparison
        // Assert.Equal would make.
        Assert.True(rock.transform.position == new Vector3(1, 3, 0));
        Assert.Empty(Host.Exceptions);
    }
}
