/*
 * Scene-wide lookup for themed assets. InitialiseSprites loads one GridSpritePackage per package
 * id from Resources, and the id-based getters forward to that package; the global sprites and the
 * break particle come from the inspector. InitialiseSprites must run first, since it alone creates
 * the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridSprites : MonoBehaviour
{
    private static GridSprites _instance;

    /// <summary>
    /// Searches the scene on first use; if none is found it returns null and searches again on the
    /// next call.
    /// </summary>
    public static GridSprites Instance
    {
        get
        {
            if (_instance != null) return _instance;

            _instance = FindObjectOfType(typeof(GridSprites)) as GridSprites;

            return _instance;
        }
    }

    public Sprite globalBramble;
    public Sprite globalBridge;

    public GameObject pathBreakParticle;

    private Dictionary<int, GridSpritePackage> sprites;

    public void InitialiseSprites(List<int> packages)
    {
        // Each call replaces the whole dictionary, so packages left out of the new list are gone.
        sprites = new Dictionary<int, GridSpritePackage>();

        for (int i = 0; i < packages.Count; i++)
        {
            // Id 3 loads "SpritePackages/SpritePackage_3"; a missing resource is stored as null,
            // and a repeated id is loaded again but only its first entry is kept.
            var package = Resources.Load<GridSpritePackage>("SpritePackages/SpritePackage_" + packages[i]);

            if (sprites.ContainsKey(packages[i])) continue;

            sprites.Add(packages[i], package);
        }
    }

    /// <summary>
    /// An id never passed to InitialiseSprites throws KeyNotFoundException here and in every
    /// id-based getter below.
    /// </summary>
    public Sprite GetSprite(int id, SpriteDefinitions.SpriteTypes sprite)
    {
        return sprites[id].GetPackageSprite(sprite);
    }

    public GameObject GetParticle(int id)
    {
        return sprites[id].GetParticle();
    }

    /// <summary>
    /// Id 0 is the bramble, 1 the bridge, and any other id gives null.
    /// </summary>
    public Sprite GetGlobalSprite(int id)
    {
        switch (id)
        {
            case 0:
                return globalBramble;
            case 1:
                return globalBridge;
            default:
                return null;
        }
    }

    public GameObject GetPathBreakParticle()
    {
        return pathBreakParticle;
    }
    
    public AudioClip GetPathSound(int id)
    {
        return sprites[id].GetPathSound();
    }

    public AudioClip GetAnimalSound(int id)
    {
        return sprites[id].GetAnimalSound();
    }
}
