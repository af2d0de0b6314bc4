/*
 * Singleton component that spawns visual feedback on the puzzle grid: tile effect prefabs loaded
 * from Resources, particle bursts destroyed after two seconds, and alpha fade-ins on sprites.
 * GridInput calls PlayTrailEffect as each tile joins a line, PlayBreakEffect while a line is cut
 * back, and HaltEffect when a path breaks. haltEffect is a public flag held true for two frames
 * after HaltEffect. lowerParticleDepth is a one-shot flag consumed by the next trail effect.
 */
using UnityEngine;
using System.Collections;

public class GridEffects : MonoBehaviour
{
    private static GridEffects _instance;

    /// <summary>
    /// Lazily finds the scene instance on first access and caches it; returns null if none exists.
    /// </summary>
    public static GridEffects Instance
    {
        get
        {
            if (_instance != null) return _instance;
            _instance = FindObjectOfType(typeof(GridEffects)) as GridEffects;
            return _instance;
        }
    }

    public Transform parentObject;
    public bool haltEffect;
    public bool lowerParticleDepth;

    #region Tile Effects

    /// <summary>
    /// Instantiates the EffectTile prefab at the origin, parents it under parentObject and passes
    /// the sprites and transform to its GridTileEffect for setup.
    /// </summary>
    public void SpawnTileEffect(Sprite targetSprite, Transform newTrans, SpriteRenderer sourceSprite)
    {
        GameObject newTile = (GameObject)Instantiate(Resources.Load<GameObject>("EffectTile"), Vector3.zero, Quaternion.identity);
        newTile.transform.parent = parentObject;
        GridTileEffect newTileEffect = newTile.GetComponent<GridTileEffect>();
        newTileEffect.Init(targetSprite, newTrans, sourceSprite);
    }

    /// <summary>
    /// Works like the overload above, but also passes the empty element to Init.
    /// </summary>
    public void SpawnTileEffect(Sprite targetSprite, Transform newTrans, SpriteRenderer sourceSprite, GridEmptyElement emptyElement)
    {
        GameObject newTile = (GameObject)Instantiate(Resources.Load<GameObject>("EffectTile"), Vector3.zero, Quaternion.identity);
        newTile.transform.parent = parentObject;
        GridTileEffect newTileEffect = newTile.GetComponent<GridTileEffect>();
        newTileEffect.Init(targetSprite, newTrans, sourceSprite, emptyElement);
    }

    #endregion

    #region Particle Effects

    public void PlayTrailEffect(GridElement element, int id)
    {
        // Fades the tile's sprite in from transparent alongside the particle when the node allows
        // it.
        if (element.node.AllowAlphaFade()) StartCoroutine(FadeElementAlpha(element));

        // The particle sits in front of the tile by 1.2 units on z, or by 0.5 when
        // lowerParticleDepth is set; e.g. a tile at z 0 gets a particle at z -1.2.
        float offsetZ = 1.2f;
        if (lowerParticleDepth) offsetZ = 0.5f;

        GameObject newParticle = (GameObject)Instantiate(GridSprites.Instance.GetParticle(id),
            new Vector3(element.transform.position.x, element.transform.position.y, element.transform.position.z - offsetZ), Quaternion.Euler(270, 0, 0));

        if (newParticle != null) StartCoroutine(HandleParticle(newParticle));

        // The lowered depth applies to only one trail effect and then resets.
        lowerParticleDepth = false;
    }

    public void PlayBreakEffect(GridElement element)
    {
        // Break particles sit one unit in front of the tile.
        GameObject newParticle = (GameObject)Instantiate(GridSprites.Instance.GetPathBreakParticle(),
            new Vector3(element.transform.position.x, element.transform.position.y, element.transform.position.z - 1), Quaternion.Euler(270, 0, 0));

        if (newParticle != null) StartCoroutine(HandleParticle(newParticle));
    }

    #endregion

    #region Alpha Overlay

    public void FadeAlphaForTile(SpriteRenderer renderer)
    {
        StartCoroutine(FadeElementAlpha(renderer));
    }

    /// <summary>
    /// Sets alpha to zero and ramps it back to one over about 0.3 seconds; RGB is forced to white,
    /// so any earlier tint on the renderer is replaced.
    /// </summary>
    private IEnumerator FadeElementAlpha(SpriteRenderer renderer)
    {
        Color startColor = renderer.color;
        renderer.color = new Color(startColor.r, startColor.g, startColor.b, 0);

        float timestamp = 0;

        while (timestamp < 1)
        {
            Color newColor = new Color(1, 1, 1, Mathf.Lerp(0, 1, timestamp));
            renderer.color = newColor;

            yield return null;
            // Dividing the frame time by 0.3 makes timestamp reach 1 after 0.3 s; e.g. at 60 fps
            // each step adds about 0.056, so roughly 18 frames.
            timestamp = timestamp + Time.deltaTime / 0.3f;
        }

        // The loop exits before alpha reaches exactly 1, so full opaque white is set explicitly.
        renderer.color = new Color(1, 1, 1, 1);
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Applies the same 0.3-second fade to the element's node sprite.
    /// </summary>
    private IEnumerator FadeElementAlpha(GridElement element)
    {
        Color startColor = element.node.Sprite.color;
        element.node.Sprite.color = new Color(startColor.r, startColor.g, startColor.b, 0);

        float timestamp = 0;

        while (timestamp < 1)
        {
            Color newColor = new Color(1, 1, 1, Mathf.Lerp(0, 1, timestamp));
            element.node.Sprite.color = newColor;

            yield return null;
            timestamp = timestamp + Time.deltaTime / 0.3f;
        }

        element.node.Sprite.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Destroys the spawned particle after a fixed two seconds, whatever the particle's own
    /// duration.
    /// </summary>
    private IEnumerator HandleParticle(GameObject newParticle)
    {
        yield return new WaitForSeconds(2);
        Destroy(newParticle.gameObject);
    }

    /// <summary>
    /// Waiting two frames keeps haltEffect true through the current and next frame before clearing
    /// it.
    /// </summary>
    private IEnumerator HaltEffectCoroutine()
    {
        yield return null;
        yield return null;
        haltEffect = false;
    }

    #endregion

    #region Param Methods

    /// <summary>
    /// Each call starts its own reset coroutine, so with overlapping calls the flag clears when the
    /// earliest one finishes.
    /// </summary>
    public void HaltEffect()
    {
        haltEffect = true;
        StartCoroutine(HaltEffectCoroutine());
    }

    #endregion
}
