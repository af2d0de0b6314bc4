using UnityEngine;

/// <summary>
/// Script to dedicate changes to borders for the grid - only loaded as needed
/// </summary>
public class GridFrameModifier : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer[] _frames;
    [SerializeField]
    private Sprite[] _frameStyles;

    public static GridFrameModifier Instance
    {
        get
        {
            if(_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<GridFrameModifier>();

            return _instance;
        }
    }

    public enum FrameType
    {
        Standard,
        Roadblock
    }

    private static GridFrameModifier _instance;

    /// <summary>
    /// Changes the visual frame style for the grid
    /// </summary>
    /// <param name="newType">The new type to change the borders to</param>
    public void ChangeStyle(FrameType newType)
    {
        var index = Mathf.Clamp((int)newType, 0, _frameStyles.Length - 1);

        for (int i = 0; i < _frames.Length; i++)
        {
            var frame = _frames[i];
            frame.sprite = _frameStyles[index];
        }
    }
}
