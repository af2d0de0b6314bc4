/// <summary>
/// Holds four Euler angle triples for one animal; PathObject reads indices 0, 1, 2 as x, y, z when
/// turning.
/// </summary>
public class PathRotation
{
    public float[] RightRotation;
    public float[] LeftRotation;
    public float[] UpRotation;
    public float[] DownRotation;

    public PathRotation(float[] right, float[] left, float[] up, float[] down)
    {
        RightRotation = right;
        LeftRotation = left;
        UpRotation = up;
        DownRotation = down;
    }
}
