/*
 * Runs the world-selection menu. It switches between the home, world-list and new-world panels,
 * and fills the list with one row per saved world from data. It then loads the "Game" scene for a
 * chosen or newly created world. Both paths store the world name under the "WorldName" PlayerPrefs
 * key before the scene loads. A new world's name is checked for being empty or already used, and
 * its seed text is hashed into a float by mash and alea before data.NewWorld is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EventSystem : MonoBehaviour
{
    public Data data;
    public GameObject Home;
    public GameObject Worlds;
    public GameObject ListContent;
    public GameObject ItemPrefab;
    public GameObject NewWorld;
    public Text NewName;
    public Text NewSeed;
    public GameObject ErrorTip;

    // Start is called before the first frame update
    void Start()
    {
        // The home panel is shown first, and the list is built once at start-up, so the list panel
        // is already filled when it is opened.
        ToHome();
        LoadList();
    }

    public void LoadList()
    {
        print("[LoadList]");
        string[] list = data.GetWorldsList();
        for(int i = 0; i < list.Length; i++)
        {
            GameObject item = Instantiate(ItemPrefab, Vector3.zero, Quaternion.identity, ListContent.transform);
            // Copied into a local declared inside the loop, so each button's listener captures its
            // own name rather than one shared loop variable.
            string name = list[i];
            print(name);
            item.GetComponent<WorldItem>().Name.text = name;
            item.GetComponent<WorldItem>().PlayButton.onClick.AddListener(delegate ()
            {
                PlayerPrefs.SetString("WorldName", name);
                SceneManager.LoadScene("Game");
            });
        }
    }

    public void ToHome() {
        print("[ToHome]");
        Home.SetActive(true);
        Worlds.SetActive(false);
        NewWorld.SetActive(false);
    }

    public void ToWorldList() {
        print("[ToWorldList]");
        Home.SetActive(false);
        Worlds.SetActive(true);
        NewWorld.SetActive(false);
    }

    public void ToNewWorld() {
        print("[ToNewWorld]");
        Home.SetActive(false);
        Worlds.SetActive(false);
        NewWorld.SetActive(true);
        ErrorTip.SetActive(false);
    }

    /// <summary>
    /// Each character's code is added to n, then a scaled value is split into integer and fraction
    /// parts and recombined into n. The result is n scaled by 2^-32. An empty string skips the loop
    /// and returns the starting value scaled.
    /// </summary>
    double mash(string data)
    {
        long n = 0xefc8249d;
        for (int i = 0; i < data.Length; i++)
        {
            n += System.Convert.ToInt32(data[i]);
            double h = 0.02519603282416938 * n;
            n = (long)h;
            h -= n;
            h *= n;
            n = (long)h;
            h -= n;
            n += (long)(h * 0x100000000); // 2^32
        }
        return n * 2.3283064365386963e-10; // 2^-32
    }

    float alea(string arg)
    {
        double s0 = 0;
        double s1 = 0;
        double s2 = 0;
        double c = 1;

        s0 = mash(" ");
        s1 = mash(" ");
        s2 = mash(" ");

        // The argument's hash is subtracted from the fixed hash, and 1 is added when the result is
        // negative. This keeps each state within [0, 1) as long as both hashes lie in [0, 1).
        s0 -= mash(arg);
        if (s0 < 0)
        {
            s0 += 1;
        }
        s1 -= mash(arg);
        if (s1 < 0)
        {
            s1 += 1;
        }
        s2 -= mash(arg);
        if (s2 < 0)
        {
            s2 += 1;
        }

        double t = 2091639 * s0 + c * 2.3283064365386963e-10; // 2^-32
        s0 = s1;
        s1 = s2;

        // (int) truncates toward zero, so only the fractional part of t is returned. The same seed
        // text always yields the same float.
        return (float)(t - (int)t);
    }

    public void Generate() {
        // The name must be non-empty and must differ from every listed world. Either failure sets
        // the ErrorTip text, shows it, and returns without creating a world.
        if (NewName.text == "")
        {
            ErrorTip.GetComponent<Text>().text = "The name is required!";
            ErrorTip.SetActive(true);
            return;
        }else
        {
            foreach (string name in data.GetWorldsList())
            {
                if (name == NewName.text)
                {
                    ErrorTip.GetComponent<Text>().text = "This name is already in use!";
                    ErrorTip.SetActive(true);
                    return;
                }
            }
        }
        float seed = alea(NewSeed.text);
        print("[Generate]" + NewName.text + "\nseedText: " + NewSeed.text + "\nseed: " + seed.ToString());
        data.NewWorld(NewName.text, NewSeed.text, seed);
        PlayerPrefs.SetString("WorldName", NewName.text);
        SceneManager.LoadScene("Game");
    }

    public void Exit() {
        Application.Quit();
    }
}
