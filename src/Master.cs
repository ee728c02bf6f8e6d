using UnityEngine;

[System.Serializable]
public class HeroParam
{
    public string name;
    public int maxhp;
    public int attack;
    public int speed;
    public int capacity;
}

/// <summary>
/// Game data that the scene fills: each hero's params and the curves of the damage tweens.
/// </summary>
public class Master : MonoBehaviour
{
    public static Master master;

    public HeroParam[] heroParams;
    public AnimationCurve animCurve;
    public AnimationCurve animCurve2;

    void Awake()
    {
        master = this;
    }
}
