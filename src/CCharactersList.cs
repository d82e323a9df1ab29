/*
 * Character roster asset: each CCharacterData bundles one character's sprites, sound, animators,
 * outline and palette textures, category and id, and CCharactersList keeps them together with an
 * int order array.
 */
using UnityEngine;

[System.Serializable]
public class CCharacterData
{
    public string name;
    public Sprite portrait;
    public Sprite hitPortrait;
    public Sprite card;
    public AudioClip tauntSound;
    public RuntimeAnimatorController controller;
    public RuntimeAnimatorController controllerUI;
    public Texture2D outlineSpriteSheet;
    public Sprite[] outline = new Sprite[0];
    public Texture2D[] palettes = new Texture2D[0];
    public Texture2D originalPalette;
    public Category category;
    public int id;
    public GameObject face3d;

    public enum Category
    {
        MAGIC,
        PSYCHIC,
        ELECTRIC,
    }

    /// <summary>
    /// Only an index inside palettes returns an entry, so -1, palettes.Length or any index into the
    /// empty default array falls back to originalPalette.
    /// </summary>
    public Texture2D GetPalette(int aInd)
    {
        if (aInd >= 0 && aInd < palettes.Length)
        {
            return palettes[aInd];
        }
        else
        {
            return originalPalette;
        }
    }
}

public class CCharactersList : ScriptableObject
{
    public CCharacterData[] characters;
    public int[] order;
}
