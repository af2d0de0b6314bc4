/// <summary>
/// Stores curve points as Vector3Serializable values plus an int array named modeIndexs.
/// </summary>
public struct BezierSerializable
{
    public Vector3Serializable[] points;
    public int[] modeIndexs;
}
