/*
 * Stores each world as a folder under the persistent data path, holding world.json with the seed
 * and player.json with the player's state, both written and read through JsonUtility. NewWorld has
 * to run before GetSeed or GetPlayerInfo for a name, because those read the files it creates and
 * File.ReadAllText throws when a file is missing. GetWorldsList finds worlds only from the folders
 * that exist there.
 */
using System.IO;
using UnityEngine;

//one folder a world under Application.persistentDataPath
public class Data : MonoBehaviour {
    [System.Serializable]
    public class PlayerInfo {
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 velocity;
        public bool isFlying;
        public PlayerInfo(Vector3 position, Vector3 rotation, Vector3 velocity, bool isFlying) {
            this.position = position;
            this.rotation = rotation;
            this.velocity = velocity;
            this.isFlying = isFlying;
        }
    }

    [System.Serializable]
    public class WorldInfo {
        public string seedText;
        public float seed;
    }

    string path(string worldName, string file) {
        return Path.Combine(Application.persistentDataPath, worldName, file);
    }

    public string[] GetWorldsList() {
        // With no data folder yet, an empty array is returned rather than letting GetDirectories
        // throw.
        if (!Directory.Exists(Application.persistentDataPath)) return new string[0];
        string[] list = Directory.GetDirectories(Application.persistentDataPath);
        for (int i = 0; i < list.Length; i++) {
            list[i] = Path.GetFileName(list[i]);
        }
        // Full paths are cut to folder names above, then sorted in string order, since
        // Directory.GetDirectories does not promise any order.
        System.Array.Sort(list);
        return list;
    }

    public void NewWorld(string name, string seedText, float seed) {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, name));
        WorldInfo world = new WorldInfo();
        world.seedText = seedText;
        world.seed = seed;
        File.WriteAllText(path(name, "world.json"), JsonUtility.ToJson(world));
        //above the highest terrain
        SavePlayerInfo(name, new PlayerInfo(new Vector3(8f, Map.maxHeight() + 2f, 8f), Vector3.zero, Vector3.zero, false));
    }

    public void SavePlayerInfo(string worldName, PlayerInfo info) {
        File.WriteAllText(path(worldName, "player.json"), JsonUtility.ToJson(info));
    }

    public float GetSeed(string worldName) {
        // Only the numeric seed is returned; seedText is stored but not read back by this class.
        return JsonUtility.FromJson<WorldInfo>(File.ReadAllText(path(worldName, "world.json"))).seed;
    }

    public PlayerInfo GetPlayerInfo(string worldName) {
        return JsonUtility.FromJson<PlayerInfo>(File.ReadAllText(path(worldName, "player.json")));
    }
}
