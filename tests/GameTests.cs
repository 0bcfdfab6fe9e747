using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the game as the host runs it, on a fresh data folder each test
public class GameTests
{
    readonly Data data = new GameObject("Data").AddComponent<Data>();

    public GameTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "blockworld-tests", Guid.NewGuid().ToString());
        Host.Start();
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Command(command);
    }

    static T Find<T>() => Engine.FindAll<T>().FirstOrDefault();
    static Map map => Find<Map>();
    static Player player => Find<Player>();

    static void Enter(string name, string seed = "seed")
    {
        Run("click ToNewWorld", "type NewName " + name, "type NewSeed " + seed, "click Generate");
    }

    static int Top(int x, int z) => Enumerable.Range(0, 256).Last(y => map.getBlock(x, y, z) >= 0);

    static HashSet<(int, int, int)> Shown() => Engine.FindAll<BoxCollider>()
        .Select(b => ((int)b.transform.position.x, (int)b.transform.position.y, (int)b.transform.position.z)).ToHashSet();

    [Fact]
    public void TerrainFollowsTheSeedWithinRange()
    {
        int[][] heights = new[] { "a", "b", "c" }.Select((name, i) =>
        {
            Host.Start();
            Enter(name, i < 2 ? "same" : "other");
            return Enumerable.Range(0, 256).Select(c => Top(c % 16, c / 16)).ToArray();
        }).ToArray();
        Assert.Equal(heights[0], heights[1]);
        Assert.NotEqual(heights[0], heights[2]);
        Assert.All(heights.SelectMany(h => h), h => Assert.InRange(h, 0, Map.maxHeight()));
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
                    bool exposed = map.getBlock(x, y, z) >= 0 && new[] { (1, 0, 0), (-1, 0, 0), (0, 1, 0), (0, -1, 0), (0, 0, 1), (0, 0, -1) }
                        .Any(d => map.getBlock(x + d.Item1, y + d.Item2, z + d.Item3) < 0);
                    Assert.Equal(exposed, shown.Contains((x, y, z)));
                }
        map.unloadChunk(0, 0);
        Assert.Equal(ChunkStatus.Unload, map.getChunkStatus(0, 0));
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
        bool quit = false;
        Application.quitting += () => quit = true;
        Run("click Exit");
        Assert.True(quit);
    }

    [Fact]
    public void GenerateNeedsAnUnusedNameThenSavesAndOpensTheWorld()
    {
        data.NewWorld("used", "", 0f);
        Run("click ToNewWorld", "click Generate");
        Assert.Contains("ErrorTip: The name is required!", Host.Report());
        Run("type NewName used", "click Generate");
        Assert.Contains("ErrorTip: This name is already in use!", Host.Report());
        Assert.Equal(new[] { "used" }, data.GetWorldsList());
        Run("type NewName fresh", "click Generate");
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
        Run("play 2");
        Assert.Equal("second", map.worldName);
    }

    [Fact]
    public void EnteringAWorldLoadsTheChunksAroundTheSavedPlace()
    {
        data.NewWorld("w", "", 0f);
        data.SavePlayerInfo("w", new Data.PlayerInfo(new Vector3(40f, 200f, -20f), Vector3.zero, Vector3.zero, true));
        Host.Start();
        Run("click ToWorldList", "play 1");
        Assert.Equal(new Vector3(40f, 200f, -20f), player.transform.position);
        for (int cx = 1; cx <= 3; cx++)
            for (int cz = -3; cz <= -1; cz++)
                Assert.Equal(ChunkStatus.BlockLoaded, map.getChunkStatus(cx, cz));
    }
}
