/*
 * Holds one themed set of tile sprites, a particle prefab and two sounds, all set in the inspector
 * and loaded as a resource by GridSprites. GetPackageSprite maps a SpriteDefinitions.SpriteTypes
 * value to the matching field, and the three getters return the other assets unchanged. Callers
 * get an asset by its kind and never touch the fields directly.
 */
using UnityEngine;

public class GridSpritePackage : MonoBehaviour
{
    /// <summary>
    /// Basic path pieces: the two endpoint sprites, the straight segments, the four corners and the
    /// empty tile.
    /// </summary>
    public Sprite source;
    public Sprite end;
    public Sprite horizontal;
    public Sprite vertical;
    public Sprite bottomRight;
    public Sprite bottomLeft;
    public Sprite topLeft;
    public Sprite topRight;
    public Sprite blankTile;

    /// <summary>
    /// Progress sprites, one for each direction, picked through the ProgressAbove, ProgressBelow,
    /// ProgressLeft and ProgressRight cases.
    /// </summary>
    public Sprite progressAbove;
    public Sprite progressBelow;
    public Sprite progressLeft;
    public Sprite progressRight;

    /// <summary>
    /// Start and end sprites for a single direction each, picked by the matching Start and End
    /// cases.
    /// </summary>
    public Sprite startRight;
    public Sprite startLeft;
    public Sprite startUp;
    public Sprite startDown;

    public Sprite endRight;
    public Sprite endLeft;
    public Sprite endUp;
    public Sprite endDown;

    /// <summary>
    /// End sprites that join two directions, served by the EndRightLeft through EndDownLeft cases.
    /// </summary>
    public Sprite endRightLeft;
    public Sprite endUpDown;
    public Sprite endUpRight;
    public Sprite endUpLeft;
    public Sprite endDownRight;
    public Sprite endDownLeft;

    /// <summary>
    /// Bridge pieces; the horizontal complete piece is stored in the field named
    /// brigeHorizontalComplete.
    /// </summary>
    public Sprite bridgeProgressLeft;
    public Sprite bridgeProgressRight;
    public Sprite brigeHorizontalComplete;

    /// <summary>
    /// Sprite returned for the CollectionItem case.
    /// </summary>
    public Sprite collectionItem;

    /// <summary>
    /// Handed back unchanged by GetParticle; GridSprites forwards it by package id.
    /// </summary>
    public GameObject particle;

    /// <summary>
    /// Both clips are handed back unchanged by GetPathSound and GetAnimalSound.
    /// </summary>
    public AudioClip pathSound;
    public AudioClip animalSound;

    /// <summary>
    /// Returns null for an enum value with no case here, and also when the matching field was left
    /// empty in the inspector, so a caller that gets null cannot tell these two cases apart.
    /// </summary>
    public Sprite GetPackageSprite(SpriteDefinitions.SpriteTypes sprite)
    {
        switch (sprite)
        {
            case SpriteDefinitions.SpriteTypes.Source:
                return source;
            case SpriteDefinitions.SpriteTypes.End:
                return end;
            case SpriteDefinitions.SpriteTypes.Horizontal:
                return horizontal;
            case SpriteDefinitions.SpriteTypes.Vertical:
                return vertical;
            case SpriteDefinitions.SpriteTypes.BottomRight:
                return bottomRight;
            case SpriteDefinitions.SpriteTypes.BottomLeft:
                return bottomLeft;
            case SpriteDefinitions.SpriteTypes.TopLeft:
                return topLeft;
            case SpriteDefinitions.SpriteTypes.TopRight:
                return topRight;
            case SpriteDefinitions.SpriteTypes.BlankTile:
                return blankTile;
            case SpriteDefinitions.SpriteTypes.ProgressAbove:
                return progressAbove;
            case SpriteDefinitions.SpriteTypes.ProgressBelow:
                return progressBelow;
            case SpriteDefinitions.SpriteTypes.ProgressLeft:
                return progressLeft;
            case SpriteDefinitions.SpriteTypes.ProgressRight:
                return progressRight;
            case SpriteDefinitions.SpriteTypes.StartRight:
                return startRight;
            case SpriteDefinitions.SpriteTypes.StartLeft:
                return startLeft;
            case SpriteDefinitions.SpriteTypes.StartUp:
                return startUp;
            case SpriteDefinitions.SpriteTypes.StartDown:
                return startDown;
            case SpriteDefinitions.SpriteTypes.EndRight:
                return endRight;
            case SpriteDefinitions.SpriteTypes.EndLeft:
                return endLeft;
            case SpriteDefinitions.SpriteTypes.EndUp:
                return endUp;
            case SpriteDefinitions.SpriteTypes.EndDown:
                return endDown;
            case SpriteDefinitions.SpriteTypes.EndRightLeft:
                return endRightLeft;
            case SpriteDefinitions.SpriteTypes.EndUpDown:
                return endUpDown;
            case SpriteDefinitions.SpriteTypes.EndUpRight:
                return endUpRight;
            case SpriteDefinitions.SpriteTypes.EndUpLeft:
                return endUpLeft;
            case SpriteDefinitions.SpriteTypes.EndDownRight:
                return endDownRight;
            case SpriteDefinitions.SpriteTypes.EndDownLeft:
                return endDownLeft;
            case SpriteDefinitions.SpriteTypes.CollectionItem:
                return collectionItem;
            case SpriteDefinitions.SpriteTypes.BridgeProgressLeft:
                return bridgeProgressLeft;
            case SpriteDefinitions.SpriteTypes.BridgeProgressRight:
                return bridgeProgressRight;
            // The case is BridgeHorizontalComplete but the field is brigeHorizontalComplete;
            // renaming the serialized field would drop the sprite assigned to it in the inspector.
            case SpriteDefinitions.SpriteTypes.BridgeHorizontalComplete:
                return brigeHorizontalComplete;
            // Unlisted values fall through to null instead of throwing.
            default:
                return null;
        }
    }

    public GameObject GetParticle()
    {
        return particle;
    }

    public AudioClip GetPathSound()
    {
        return pathSound;
    }

    public AudioClip GetAnimalSound()
    {
        return animalSound;
    }
}
