/*
 * Builds and keeps a block world made of 16×256×16 chunks, keyed by chunk coordinates, where each
 * cell holds a prefab index or -1 for air. Start seeds a Noise object from the saved world and
 * sets up its layers. calcChunk fills a chunk's cells from the height, soil and grassPeak fields.
 * loadChunk computes a chunk and its four side neighbours, then creates an object for each block
 * that touches air, and unloadChunk destroys those objects. Edits through addBlock and deleteBlock
 * change only the cells, so updateRound must follow them to bring the shown objects up to date.
 */
using System.Collections.Generic;
using UnityEngine;
using SimplexNoise;

public class Map : MonoBehaviour {
    class Chunk {
        /// <summary>
        /// A new chunk has its cells filled but no objects; loadChunk moves it through BlockLoading
        /// to BlockLoaded.
        /// </summary>
        public ChunkStatus status = ChunkStatus.Calced;
        public int[,,] blocks = new int[16, 256, 16];//[x, y, z], -1 is air
        public Dictionary<int, GameObject> shown = new Dictionary<int, GameObject>();
        public bool edited = false;//an edited chunk keeps its blocks when unloaded
    }

    //the terrain's height is their sum, within 0..255
    public static readonly NoiseConfig[] heightConfigs = {
        new NoiseConfig(24f, 56f, 0.01f, 0f, 0f, 0f),
        new NoiseConfig(-8f, 8f, 0.04f, 0f, 0f, 0f),
        new NoiseConfig(-2f, 2f, 0.15f, 0f, 0f, 0f)
    };

    public Data data;
    public Player player;
    public ComputeShader computeShader;
    public GameObject[] blockPrefabs;//0: Stone, 1: Dirt, 2: Grass
    public string worldName;
    public int soilDepth = 4;

    Noise noise;
    /// <summary>
    /// A chunk key missing from here reads as Unload and as solid stone in getBlock.
    /// </summary>
    Dictionary<(int, int), Chunk> chunks = new Dictionary<(int, int), Chunk>();

    void Start() {
        worldName = PlayerPrefs.GetString("WorldName");
        noise = new Noise(data.GetSeed(worldName), computeShader);
        noise.setConfig_height1(heightConfigs[0]);
        noise.setConfig_height2(heightConfigs[1]);
        noise.setConfig_height3(heightConfigs[2]);
        noise.setConfig_precipitation(new NoiseConfig(0f, 1f, 0.005f, 0f, 0f, 0f));
        noise.setConfig_soil(new NoiseConfig(0f, 1f, 0.05f, -0.2f, 0.2f, 0.3f));
        noise.setConfig_grassPeak(new NoiseConfig(-1f, 1f, 0.02f, -0.3f, 0.3f, 0.2f));
        player.initConfig(data.GetPlayerInfo(worldName));
        player.startActive();
    }

    /// <summary>
    /// Gives the sum of k + b over the height layers, clamped to 0..255; the tests use it as the
    /// top of the terrain's range.
    /// </summary>
    public static float maxHeight() {
        float h = 0f;
        foreach (NoiseConfig c in heightConfigs) {
            h += c.k + c.b;
        }
        return Mathf.Clamp(h, 0, 255);
    }

    public ChunkStatus getChunkStatus(int cx, int cz) {
        return chunks.TryGetValue((cx, cz), out Chunk chunk) ? chunk.status : ChunkStatus.Unload;
    }

    List<int[]> getChunks(ChunkStatus status) {
        List<int[]> list = new List<int[]>();
        foreach (var pair in chunks) {
            if (pair.Value.status == status) list.Add(new int[] { pair.Key.Item1, pair.Key.Item2 });
        }
        return list;
    }

    public List<int[]> getLoadedChunks() { return getChunks(ChunkStatus.BlockLoaded); }
    public List<int[]> getOnlyCalcedChunks() { return getChunks(ChunkStatus.Calced); }

    /// <summary>
    /// Does nothing for a chunk already present, so edited cells and a loaded chunk's objects are
    /// never overwritten by fresh noise.
    /// </summary>
    void calcChunk(int cx, int cz) {
        if (chunks.ContainsKey((cx, cz))) return;
        float[,] height = noise.height(cx, cz);
        float[,] soil = noise.soil(cx, cz);
        float[,] grassPeak = noise.grassPeak(cx, cz);
        Chunk chunk = new Chunk();
        for (int z = 0; z < 16; z++) {
            for (int x = 0; x < 16; x++) {
                int h = (int)height[z, x];
                // Example: h = 60, soil 0.5, soilDepth 4 gives dirt = 58, so y 61..255 is air, y
                // 60 is grass when grassPeak > 0 and dirt otherwise, y 59 is dirt and y 0..58 is
                // stone; a negative soil value gives no dirt at all.
                int dirt = h - (int)(soil[z, x] * soilDepth);
                for (int y = 0; y < 256; y++) {
                    chunk.blocks[x, y, z] = y > h ? -1 : y == h && grassPeak[z, x] > 0 ? 2 : y > dirt ? 1 : 0;
                }
            }
        }
        chunks[(cx, cz)] = chunk;
    }

    public void loadChunk(int cx, int cz) {
        // The neighbours are computed so that showBlock sees real cells across the chunk edge; a
        // missing chunk reads as solid and would hide exposed edge blocks. The neighbours stay
        // Calced and get no objects.
        calcChunk(cx, cz);
        calcChunk(cx - 1, cz);
        calcChunk(cx + 1, cz);
        calcChunk(cx, cz - 1);
        calcChunk(cx, cz + 1);
        Chunk chunk = chunks[(cx, cz)];
        // While objects are being created, the status is neither Unload nor BlockLoaded, so
        // updateRound leaves this chunk alone.
        chunk.status = ChunkStatus.BlockLoading;
        for (int x = 0; x < 16; x++) {
            for (int z = 0; z < 16; z++) {
                for (int y = 0; y < 256; y++) {
                    if (chunk.blocks[x, y, z] >= 0) showBlock(cx * 16 + x, y, cz * 16 + z);
                }
            }
        }
        chunk.status = ChunkStatus.BlockLoaded;
    }

    /// <summary>
    /// The chunk must already exist, or the indexer throws; neighbours computed by loadChunk stay
    /// in the dictionary.
    /// </summary>
    public void unloadChunk(int cx, int cz) {
        Chunk chunk = chunks[(cx, cz)];
        foreach (GameObject block in chunk.shown.Values) {
            Destroy(block);
        }
        chunk.shown.Clear();
        chunk.status = ChunkStatus.Unload;
        // An edited chunk stays with status Unload, and the next loadChunk skips recomputing it,
        // so the edits survive.
        if (!chunk.edited) chunks.Remove((cx, cz));
    }

    //-1 is air; below the world and in chunks not computed count as solid
    public int getBlock(int x, int y, int z) {
        if (y > 255) return -1;
        // The shift rounds down for negative coordinates too: x = -1 gives chunk -1 and local x
        // 15.
        if (y < 0 || !chunks.TryGetValue((x >> 4, z >> 4), out Chunk chunk)) return 0;
        return chunk.blocks[x & 15, y, z & 15];
    }

    void setBlock(int type, int x, int y, int z) {
        // A y outside 0..255 or a chunk not yet computed leaves the edit out without any error.
        if (y >= 0 && y < 256 && chunks.TryGetValue((x >> 4, z >> 4), out Chunk chunk)) {
            chunk.blocks[x & 15, y, z & 15] = type;
            chunk.edited = true;
        }
    }

    public void addBlock(int type, int x, int y, int z) { setBlock(type, x, y, z); }
    public void deleteBlock(int x, int y, int z) { setBlock(-1, x, y, z); }

    //the cell shows its block exactly when the block has an air neighbour
    void showBlock(int x, int y, int z) {
        Chunk chunk = chunks[(x >> 4, z >> 4)];
        // Gives each local cell its own key in 0..65535; for example, local (1, 10, 2) gives (256
        // + 10) * 16 + 2 = 4258.
        int key = ((x & 15) * 256 + y) * 16 + (z & 15);
        int type = getBlock(x, y, z);
        bool exposed = type >= 0 && (getBlock(x + 1, y, z) < 0 || getBlock(x - 1, y, z) < 0 || getBlock(x, y + 1, z) < 0
            || getBlock(x, y - 1, z) < 0 || getBlock(x, y, z + 1) < 0 || getBlock(x, y, z - 1) < 0);
        chunk.shown.TryGetValue(key, out GameObject block);
        if (exposed && block == null) {
            // The block type is used as the prefab index, so a type with no matching blockPrefabs
            // entry throws here.
            chunk.shown[key] = Instantiate(blockPrefabs[type], new Vector3(x, y, z), Quaternion.identity);
        }
        else if (!exposed && block != null) {
            Destroy(block);
            chunk.shown.Remove(key);
        }
    }

    public void updateRound(int x, int y, int z) {
        // The cell itself and its six face neighbours, which are the only cells whose exposure
        // changes when this cell changes.
        int[,] round = { { 0, 0, 0 }, { 1, 0, 0 }, { -1, 0, 0 }, { 0, 1, 0 }, { 0, -1, 0 }, { 0, 0, 1 }, { 0, 0, -1 } };
        for (int i = 0; i < 7; i++) {
            int rx = x + round[i, 0], ry = y + round[i, 1], rz = z + round[i, 2];
            // Cells of chunks that are not fully loaded are skipped, because loadChunk works out
            // their exposure when it runs.
            if (ry >= 0 && ry < 256 && getChunkStatus(rx >> 4, rz >> 4) == ChunkStatus.BlockLoaded) showBlock(rx, ry, rz);
        }
    }
}
