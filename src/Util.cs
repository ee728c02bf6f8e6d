using UnityEngine;

public enum Direction
{
    up, upRight, right, downRight, down, downLeft, left, upLeft
}

public static class Util
{
    /// <summary>
    /// One of eight 45-degree sectors from v's x (right) and z (up); a zero vector gives down.
    /// </summary>
    public static Direction GetDirection(Vector3 v)
    {
        if (v.x == 0 && v.z == 0) return Direction.down;

        int sector = Mathf.RoundToInt(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg / 45f);
        return (Direction)((sector + 8) % 8);
    }
}
