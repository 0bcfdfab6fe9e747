/*
 * Holds a world-list row's name label and play button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldItem : MonoBehaviour
{
    public Text Name;
    public Button PlayButton;
}
