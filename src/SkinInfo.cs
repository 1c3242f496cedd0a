/*
 * Names a skin and holds its sprites. Example.Skin fills every Sprite field by reflection.
 */
using UnityEngine;

[System.Serializable]
public class SkinInfo
{
    public string name;
    public Sprite golova;
    public Sprite telo;
    public Sprite rukaVerh;
    public Sprite rukaNiz;
    public Sprite nogaVerh;
    public Sprite nogaNiz;
}
