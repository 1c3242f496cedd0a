/*
 * Holds the isSound switch, reached through the static instance that Awake sets.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public bool isSound = true;

    private void Awake()
    {
        instance = this;
    }
}
