/*
 * Holds one bow's name, sprite and colorTeteva. SkinsManager hands out bows by this name.
 */
using UnityEngine;

[System.Serializable]
public class BowInfo
{
    public string name;
    public Sprite bow;
    public Color colorTeteva;
}
