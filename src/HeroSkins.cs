/*
 * Dresses a character's sprite renderers from the skin and bow tables held by
 * SkinsManager.instance. On Start it either takes random names from the manager or reads saved
 * names from PlayerPrefs, with skin1 and bow1 as defaults. Each Change method finds a name's array
 * index by linear search, then copies sprites or colours and saves the name only when asked and
 * only after a match. Body, head and bow are looked up separately, so one character can mix parts
 * from different skins.
 */
using UnityEngine;

public class HeroSkins : MonoBehaviour
{
    /// <summary>
    /// When true, Start picks random names and saves nothing; when false it restores the saved
    /// choices.
    /// </summary>
    public bool needRandomSkin;

    public SpriteRenderer golova;
    public SpriteRenderer telo;
    /// <summary>
    /// Limb renderers: the left and right renderer of each pair get the same upper or lower sprite
    /// from a skin.
    /// </summary>
    public SpriteRenderer rukaRT;
    public SpriteRenderer rukaRB;
    public SpriteRenderer rukaLT;
    public SpriteRenderer rukaLB;
    public SpriteRenderer nogaRT;
    public SpriteRenderer nogaRB;
    public SpriteRenderer nogaLT;
    public SpriteRenderer nogaLB;
    /// <summary>
    /// Optional renderers; ChangeBow skips any that are unassigned.
    /// </summary>
    public SpriteRenderer bow;
    public SpriteRenderer bowString1;
    public SpriteRenderer bowString2;


	void Start ()
    {
        if (needRandomSkin)
        {
            GenerateRandomForEnemy();
        }
        else
        {
            string skinBody = PlayerPrefs.GetString("skinBody", "skin1");
            string skinHead = PlayerPrefs.GetString("skinHead", "skin1");
            string skinBow = PlayerPrefs.GetString("skinBow", "bow1");

            Debug.Log("skinBody = " + skinBody);
            Debug.Log("skinHead = " + skinHead);
            Debug.Log("skinBow  = " + skinBow);

            ChangeBody(skinBody, false);
            ChangeHead(skinHead, false);
            ChangeBow(skinBow, false);
        }
    }

    /// <summary>
    /// Applies every body part of the skin at index in one pass; an out-of-range index or a missing
    /// manager leaves the sprites untouched.
    /// </summary>
    private void InitSkin(int index)
    {
        if (SkinsManager.instance && (index >= 0) && (index < SkinsManager.instance.skins.Length))
        {
            golova.sprite = SkinsManager.instance.skins[index].golova;
            telo.sprite = SkinsManager.instance.skins[index].telo;
            rukaRT.sprite = SkinsManager.instance.skins[index].rukaVerh;
            rukaRB.sprite = SkinsManager.instance.skins[index].rukaNiz;
            rukaLT.sprite = SkinsManager.instance.skins[index].rukaVerh;
            rukaLB.sprite = SkinsManager.instance.skins[index].rukaNiz;
            nogaRT.sprite = SkinsManager.instance.skins[index].nogaVerh;
            nogaRB.sprite = SkinsManager.instance.skins[index].nogaNiz;
            nogaLT.sprite = SkinsManager.instance.skins[index].nogaVerh;
            nogaLB.sprite = SkinsManager.instance.skins[index].nogaNiz;
        }
    }

    /// <summary>
    /// Changes the torso and limbs but not golova, so a head from another skin is kept. An unknown
    /// name gives index -1, which fails the range test, so nothing changes and nothing is saved.
    /// </summary>
    public void ChangeBody (string name, bool needSave)
    {
        int index = GetIndexForNameSkin(name);
        if (SkinsManager.instance && (index >= 0) && (index < SkinsManager.instance.skins.Length))
        {
            telo.sprite = SkinsManager.instance.skins[index].telo;
            rukaRT.sprite = SkinsManager.instance.skins[index].rukaVerh;
            rukaRB.sprite = SkinsManager.instance.skins[index].rukaNiz;
            rukaLT.sprite = SkinsManager.instance.skins[index].rukaVerh;
            rukaLB.sprite = SkinsManager.instance.skins[index].rukaNiz;
            nogaRT.sprite = SkinsManager.instance.skins[index].nogaVerh;
            nogaRB.sprite = SkinsManager.instance.skins[index].nogaNiz;
            nogaLT.sprite = SkinsManager.instance.skins[index].nogaVerh;
            nogaLB.sprite = SkinsManager.instance.skins[index].nogaNiz;

            if (needSave)
            {
                PlayerPrefs.SetString("skinBody", name);
                Debug.Log("set skinBody = " + name);
            }
        }
    }

    /// <summary>
    /// Only golova changes, and the name is saved under skinHead only if it was found.
    /// </summary>
    public void ChangeHead(string name, bool needSave)
    {
        int index = GetIndexForNameSkin(name);
        if (SkinsManager.instance && (index >= 0) && (index < SkinsManager.instance.skins.Length))
        {
            golova.sprite = SkinsManager.instance.skins[index].golova;

            if (needSave)
            {
                PlayerPrefs.SetString("skinHead", name);
                Debug.Log("set skinHead = " + name);
            }
        }
    }

    /// <summary>
    /// Bow names are searched in the separate bows table; the sprite and both string colours come
    /// from the same entry, and colorTeteva is shared by the two strings.
    /// </summary>
    public void ChangeBow(string name, bool needSave)
    {
        int index = GetIndexForNameSkinBow(name);

        if (SkinsManager.instance && (index >= 0) && (index < SkinsManager.instance.bows.Length))
        {

            if (bow)
            {
                bow.sprite = SkinsManager.instance.bows[index].bow;
            }

            if (bowString1)
            {
                bowString1.color = SkinsManager.instance.bows[index].colorTeteva;
            }

            if (bowString2)
            {
                bowString2.color = SkinsManager.instance.bows[index].colorTeteva;
            }

            if (needSave)
            {
                PlayerPrefs.SetString("skinBow", name);
                Debug.Log("set skinBow = " + name);
            }
        }
    }

    public void ChangeArrow(string name)
    {

    }


    /// <summary>
    /// Returns the position of the first skin whose name matches, so with duplicate names the
    /// earlier entry wins; returns -1 when there is no manager or no match. Example: names skin1,
    /// skin2, skin3 and input skin2 give 1.
    /// </summary>
    private int GetIndexForNameSkin(string name)
    {
        int index = 0;
        if (SkinsManager.instance)
        {
            foreach (SkinInfo skin in SkinsManager.instance.skins)
            {
                if (skin.name == name)
                {
                    return index;
                }
                index += 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search over the bows table, with the same first-match and -1 rules.
    /// </summary>
    private int GetIndexForNameSkinBow(string name)
    {
        int index = 0;
        if (SkinsManager.instance)
        {
            foreach (BowInfo bow in SkinsManager.instance.bows)
            {
                if (bow.name == name)
                {
                    return index;
                }
                index += 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Random names are passed with needSave false, so an enemy's look never overwrites the
    /// player's saved choices.
    /// </summary>
    private void GenerateRandomForEnemy()
    {
        if (SkinsManager.instance)
        {
            ChangeBody(SkinsManager.instance.GetRandomBodySkinName(), false);
            ChangeHead(SkinsManager.instance.GetRandomHeadSkinName(), false);
            ChangeBow(SkinsManager.instance.GetRandomBowSkinName(), false);
        }
    }
}
