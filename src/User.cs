/// <summary>
/// The player's saved data, set by SaveLoad.Load at start. A new player has hero 0, both sounds on
/// and may still be asked to rate.
/// </summary>
[System.Serializable]
public class User
{
    public static User user;

    public int hero;
    public bool bgm = true;
    public bool se = true;
    public int bestMeter;
    public int bestLevel;
    public int bestScore;
    public int coin;
    public int totalMeter;
    // Levels 5, 10, 15 and 20 reached, as reported to the platform.
    public bool[] achievements = new bool[4];
    public bool offerRate = true;
}
