/*
 * xUnit tests that play the game through Host commands, each starting on a new data folder, with
 * parallel runs turned off because Host, Engine, Input and Time hold static state. A test either
 * types a new world into the menu (Enter) or saves a world and player state and then picks it from
 * the world list (EnterAt). It then checks Map cells, the block objects on screen (through their
 * BoxColliders) and the Player's HUD texts. Top and Shown read the world back: the highest solid
 * cell of a column and the integer positions of the shown blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the game as the host runs it, on a fresh data folder each test
public class GameTests : IDisposable
{
    /// <summary>
    /// A separate Data instance that the tests use to create worlds and to check what the game
    /// saved.
    /// </summary>
    readonly Data data = new Data();

    public GameTests()
    {
        // A GUID folder keeps each test's worlds apart; it is set before Host.Start builds the
        // menu scene and its Data.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "blockworld-tests", Guid.NewGuid().ToString());
        Host.Start();
    }

    public void Dispose()
    {
        // Deletes the folder recursively, and only if the test wrote to it.
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Command(command);
    }

    /// <summary>
    /// Gives null when the current scene has no such component.
    /// </summary>
    static T Find<T>() => Engine.FindAll<T>().FirstOrDefault();
    /// <summary>
    /// Looked up again on each access, because each scene load clears the objects and builds new
    /// ones.
    /// </summary>
    static Map map => Find<Map>();
    static Player player => Find<Player>();

    static void Enter(string name, string seed = "seed")
    {
        Run("click ToNewWorld", "type NewName " + name, "type NewSeed " + seed, "click Generate");
    }

    /// <summary>
    /// Last throws for a column that is all air; a column in a chunk not yet computed reads as
    /// stone everywhere and gives 255.
    /// </summary>
    static int Top(int x, int z) => Enumerable.Range(0, 256).Last(y => map.getBlock(x, y, z) >= 0);

    /// <summary>
    /// BoxCollider is added only to the block prefabs and copied by Instantiate, so each one marks
    /// a shown block placed at integer coordinates.
    /// </summary>
    static HashSet<(int, int, int)> Shown() => Engine.FindAll<BoxCollider>()
        .Select(b => ((int)b.transform.position.x, (int)b.transform.position.y, (int)b.transform.position.z)).ToHashSet();

    [Fact]
    public void TerrainFollowsTheSeedWithinRange()
    {
        // Worlds a and b share the seed "same" and c uses "other"; Host.Start goes back to a new
        // menu each time. Each array holds the 256 column tops of chunk (0, 0), with x = c % 16
        // and z = c / 16.
        int[][] heights = new[] { "a", "b", "c" }.Select((name, i) =>
        {
            Host.Start();
            Enter(name, i < 2 ? "same" : "other");
            return Enumerable.Range(0, 256).Select(c => Top(c % 16, c / 16)).ToArray();
        }).ToArray();
        Assert.Equal(heights[0], heights[1]);
        Assert.NotEqual(heights[0], heights[2]);
        // Each top lies between the sum of b - k over the layers and Map.maxHeight.
        Assert.All(heights.SelectMany(h => h), h => Assert.InRange(h, Map.heightConfigs.Sum(c => c.b - c.k), Map.maxHeight()));
    }

    [Fact]
    public void LoadChunkShowsExactlyTheExposedBlocksAndUnloadRemovesThem()
    {
        Enter("w");
        Assert.Equal(ChunkStatus.BlockLoaded, map.getChunkStatus(0, 0));
        HashSet<(int, int, int)> shown = Shown();
        for (int x = 0; x < 16; x++)
            for (int z = 0; z < 16; z++)
                for (int y = 0; y < 256; y++)
                {
                    // Works out exposure apart from showBlock; neighbours at x or z = -1 or 16 lie
                    // in the side chunks that loadChunk computed.
                    bool exposed = map.getBlock(x, y, z) >= 0 && new[] { (1, 0, 0), (-1, 0, 0), (0, 1, 0), (0, -1, 0), (0, 0, 1), (0, 0, -1) }
                        .Any(d => map.getBlock(x + d.Item1, y + d.Item2, z + d.Item3) < 0);
                    Assert.Equal(exposed, shown.Contains((x, y, z)));
                }
        map.unloadChunk(0, 0);
        Assert.Equal(ChunkStatus.Unload, map.getChunkStatus(0, 0));
        // Only columns of chunk (0, 0) are checked, since objects of other loaded chunks stay.
        Assert.DoesNotContain(Shown(), b => b.Item1 is >= 0 and < 16 && b.Item3 is >= 0 and < 16);
    }

    [Fact]
    public void DeletingABlockShowsTheBlockBeneath()
    {
        Enter("w");
        int x = 1, z = 1;
        while (new[] { Top(x + 1, z), Top(x - 1, z), Top(x, z + 1), Top(x, z - 1) }.Min() < Top(x, z)) x++;
        int y = Top(x, z);
        Assert.DoesNotContain((x, y - 1, z), Shown());
        map.deleteBlock(x, y, z);
        // deleteBlock changes only the cell; updateRound creates the object for the newly exposed
        // block below.
        map.updateRound(x, y, z);
        Assert.DoesNotContain((x, y, z), Shown());
        Assert.Contains((x, y - 1, z), Shown());
    }

    [Fact]
    public void SavedPlayerInfoReadsBack()
    {
        data.NewWorld("w", "text", 0.25f);
        data.SavePlayerInfo("w", new Data.PlayerInfo(new Vector3(1f, 2f, 3f), new Vector3(10f, 20f, 0f), new Vector3(0f, -4f, 0f), true));
        Data.PlayerInfo info = data.GetPlayerInfo("w");
        Assert.Equal((new Vector3(1f, 2f, 3f), new Vector3(10f, 20f, 0f), new Vector3(0f, -4f, 0f), true), (info.position, info.rotation, info.velocity, info.isFlying));
        // The seed given to NewWorld as a float reads back unchanged.
        Assert.Equal(0.25f, data.GetSeed("w"));
    }

    [Fact]
    public void MenuButtonsSwitchScreensAndExitQuits()
    {
        Assert.StartsWith("--\nHome:", Host.Report());
        Run("click ToWorldList");
        Assert.StartsWith("--\nWorlds:", Host.Report());
        Run("click ToNewWorld");
        Assert.StartsWith("--\nNewWorld:", Host.Report());
        Run("click ToHome");
        Assert.StartsWith("--\nHome:", Host.Report());
        // Exit must raise Application.quitting, which is what the Host loop watches.
        bool quit = false;
        Application.quitting += () => quit = true;
        Run("click Exit");
        Assert.True(quit);
    }

    [Fact]
    public void GenerateNeedsAnUnusedNameThenSavesAndOpensTheWorld()
    {
        data.NewWorld("used", "", 0f);
        // An empty name gets the required-name tip.
        Run("click ToNewWorld", "click Generate");
        Assert.Contains("ErrorTip: The name is required!", Host.Report());
        Run("type NewName used", "click Generate");
        Assert.Contains("ErrorTip: This name is already in use!", Host.Report());
        Assert.Equal(new[] { "used" }, data.GetWorldsList());
        Run("type NewName fresh", "click Generate");
        // The new world is saved next to the existing one, and the game scene opens with it.
        Assert.Equal(new[] { "fresh", "used" }, data.GetWorldsList());
        Assert.Equal("fresh", map.worldName);
    }

    [Fact]
    public void WorldListPlaysTheChosenWorld()
    {
        data.NewWorld("first", "", 0f);
        data.NewWorld("second", "", 0f);
        Host.Start();
        Run("click ToWorldList");
        Assert.Contains("World: first\nWorld: second\n", Host.Report());
        // play counts from 1, so this presses the second WorldItem's button.
        Run("play 2");
        Assert.Equal("second", map.worldName);
    }

    [Fact]
    public void EnteringAWorldLoadsTheChunksAroundTheSavedPlaceAndDropsThemFarAway()
    {
        // (40, 200, -20) lies in chunk (2, -2), since 40 >> 4 = 2 and -20 >> 4 = -2, so the chunks
        // within one of it, cx 1..3 and cz -3..-1, must be loaded.
        EnterAt(new Vector3(40f, 200f, -20f), true);
        Assert.Equal(new Vector3(40f, 200f, -20f), player.transform.position);
        for (int cx = 1; cx <= 3; cx++)
            for (int cz = -3; cz <= -1; cz++)
                Assert.Equal(ChunkStatus.BlockLoaded, map.getChunkStatus(cx, cz));
        int y = Top(40, -20);
        // The edit marks chunk (2, -2) as edited, so its cells are kept after it unloads.
        map.deleteBlock(40, y, -20);
        // 140 >> 4 = 8, so the player is now six chunks east; ten frames let the far chunks unload
        // and the new ones load.
        player.transform.position = new Vector3(140f, 200f, -20f);
        Run("wait 10");
        Assert.Equal(ChunkStatus.Unload, map.getChunkStatus(2, -2));
        Assert.Equal(ChunkStatus.BlockLoaded, map.getChunkStatus(8, -2));
        player.transform.position = new Vector3(40f, 200f, -20f);
        Run("wait 10");
        // After coming back, the deleted block is still missing, and reloading shows the block
        // beneath it.
        Assert.Equal(y - 1, Top(40, -20));
        Assert.Contains((40, y - 1, -20), Shown());
    }

    [Fact]
    public void PlayerFallsOntoTheGroundAndStops()
    {
        Enter("w");
        // 180 frames at 1/60 s are three seconds of falling.
        Run("wait 180");
        Assert.Equal(Top(8, 8) + 1.5f, player.transform.position.y, 3);
        Assert.Equal("collisionFlags: Below", player.collisionText.text);
    }

    [Fact]
    public void KeysWalkAndSprint()
    {
        EnterAt(new Vector3(8f, 200f, 8f), false);
        Run("hold W 30");
        // 30 frames are half a second, so walking moves 1.5 from z = 8 (3 a second), and with
        // LeftControl held 2.5 toward -x (5 a second).
        Assert.Equal(9.5f, player.transform.position.z, 3);
        Run("hold A+LeftControl 30");
        Assert.Equal(5.5f, player.transform.position.x, 3);
    }

    [Fact]
    public void MouseTurnsAndPitchIsClamped()
    {
        EnterAt(new Vector3(8f, 200f, 8f), true);
        Run("look 10 100");
        // The expected yaw of 30 from a mouse X of 10 means 3 degrees per unit; the pitch from 100
        // goes past -89 and is held there.
        Assert.Equal("rotation: (-89, 30, 0)", player.rotationText.text);
    }

    [Fact]
    public void SpaceJumpsAndTwiceTogglesFlightWhereSpaceRisesAndShiftSinks()
    {
        Enter("w");
        Run("wait 180", "hold Space 1");
        // One frame of Space on the ground gives an upward speed of 4.
        Assert.Equal("velocity: (0, 4, 0)", player.velocityText.text);
        // A second press, one frame after the first, turns on flight.
        Run("wait 1", "hold Space 1");
        Assert.Equal("fly: True", player.flyText.text);
        float y = player.transform.position.y;
        Run("hold Space 60");
        // One second of Space rises 5 and half a second of LeftShift sinks 2.5, so both go 5 a
        // second.
        Assert.Equal(y + 5f, player.transform.position.y, 3);
        Run("hold LeftShift 30");
        Assert.Equal(y + 2.5f, player.transform.position.y, 3);
    }

    // flies up two blocks above the ground, looking down
    static int HoverAboveTheGround()
    {
        Enter("w");
        // Lands, double-taps Space to fly, rises for 24 frames (0.4 s at 5 a second, two blocks)
        // and then looks down.
        Run("wait 180", "hold Space 1", "wait 1", "hold Space 1", "hold Space 24", "look 0 -40", "wait 30");
        return Top(8, 8);
    }

    [Fact]
    public void MouseBreaksTheBlockAimedAtAndPlacesStoneButNotIntoThePlayer()
    {
        Enter("w");
        // From the ground, looking down, a right click would put stone into the player's own cell,
        // so nothing is placed and operateText stays empty.
        Run("wait 180", "look 0 -40", "wait 30", "mouse 1");
        int y = Top(8, 8);
        Assert.Equal("", player.operateText.text);
        Run("mouse 0");
        Assert.Equal(y - 1, Top(8, 8));
        Assert.Contains((8, y - 1, 8), Shown());
        y = HoverAboveTheGround();
        Run("mouse 1");
        // 0 is the stone type that the right click places.
        Assert.Equal(0, map.getBlock(8, y + 1, 8));
        Assert.Contains((8, y + 1, 8), Shown());
    }

    [Fact]
    public void TouchJoystickMovesAndRightDragTurns()
    {
        EnterAt(new Vector3(8f, 200f, 8f), true);
        // The canvas is made smaller than the 800×600 screen, while touches are given in screen
        // pixels.
        GameObject.Find("Canvas").GetComponent<RectTransform>().rect = new Rect { width = 400f, height = 300f };
        Vector3 start = player.transform.position;
        Run("touch 0 Began 100 100", "wait 10");
        Assert.Equal(start, player.transform.position);
        Run("touch 0 Moved 340 100", "wait 30", "touch 0 Ended 340 100");
        // Half a second of joystick to the right moves the player between 5 and 5.5 along x and
        // not at all along z.
        Assert.InRange(player.transform.position.x - start.x, 5f, 5.5f);
        Assert.Equal(start.z, player.transform.position.z);
        Run("touch 1 Began 600 300", "touch 1 Moved 700 300");
        // A drag of 100 pixels on the right turns the yaw by 50.
        Assert.Equal("rotation: (0, 50, 0)", player.rotationText.text);
    }

    [Fact]
    public void TouchTapPlacesLongPressBreaksCancelStopsAndCornerJumps()
    {
        int y = HoverAboveTheGround();
        // A cancelled touch neither breaks nor places a block, even after 70 more frames.
        Run("touch 1 Began 400 300", "touch 1 Canceled 400 300", "wait 70");
        Assert.Equal(y, Top(8, 8));
        // A quick tap places a block on the top of the column.
        Run("touch 1 Began 400 300", "touch 1 Ended 400 300");
        Assert.Equal(y + 1, Top(8, 8));
        // Holding for 70 frames, more than a second, breaks the block again.
        Run("touch 1 Began 400 300", "wait 70", "touch 1 Ended 400 300");
        Assert.Equal(y, Top(8, 8));
        float height = player.transform.position.y;
        // The bottom-right touch held for about a second lifts the flying player 5.
        Run("touch 2 Began 700 100", "wait 59", "touch 2 Ended 700 100");
        Assert.Equal(height + 5f, player.transform.position.y, 3);
        // Flight is turned off, two seconds let the player land, and the same touch then jumps
        // with speed 4.
        Run("hold Space 1", "wait 1", "hold Space 1", "wait 120", "touch 2 Began 700 100");
        Assert.Equal("velocity: (0, 4, 0)", player.velocityText.text);
    }

    [Fact]
    public void PlayerStateIsSavedAndRestored()
    {
        EnterAt(new Vector3(8f, 200f, 8f), true);
        Run("look 10 0", "hold D 60", "wait 70");
        Vector3 saved = player.transform.position;
        // Restarts from the menu, so the world is rebuilt from the saved player state.
        Host.Start();
        Run("click ToWorldList", "play 1");
        Assert.Equal(saved, player.transform.position);
        Assert.Equal("rotation: (0, 30, 0)", player.rotationText.text);
        Run("wait 60");
        // The saved state keeps flight on, so a second of waiting does not lower the player.
        Assert.Equal(200f, player.transform.position.y);
    }

    /// <summary>
    /// Saves world "w" with seed 0 and the given player state, then restarts the menu so the world
    /// list shows it before playing it.
    /// </summary>
    void EnterAt(Vector3 position, bool flying)
    {
        data.NewWorld("w", "", 0f);
        data.SavePlayerInfo("w", new Data.PlayerInfo(position, Vector3.zero, Vector3.zero, flying));
        Host.Start();
        Run("click ToWorldList", "play 1");
    }
}
