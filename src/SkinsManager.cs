/*
 * Keeps the skin and bow lists and hands out random names from them through the static instance
 * that Awake sets.
 */
using UnityEngine;

public class SkinsManager : MonoBehaviour
{
    public static SkinsManager instance;
    public SkinInfo[] skins;
    public BowInfo[] bows;

    private void Awake()
    {
        instance = this;
    }

    public string GetRandomBodySkinName()
    {
        // The int Range excludes the top, so two skins give index 0 or 1. An empty array fails on
        // indexing.
        return skins[Random.Range(0, skins.Length)].name;
    }

    public string GetRandomHeadSkinName()
    {
        return skins[Random.Range(0, skins.Length)].name;
    }

    public string GetRandomBowSkinName()
    {
        return bows[Random.Range(0, bows.Length)].name;
    }
}
