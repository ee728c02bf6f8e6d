using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene in a folder of its own and catches what Debug.Log writes.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Scene scene;
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Application.persistentDataPath = dir;
        Console.SetOut(log);
        scene = new Scene(1);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        AndroidJavaObject.macAddress = "02:00:00:00:00:00";
        Directory.Delete(dir, true);
    }

    protected static void Frame() => Engine.Frame(Scene.Step);
    protected void Wait(float seconds) => scene.Wait(seconds);
    protected void Tap(string name) => Assert.True(scene.Tap(name), name + " is not there");
    protected int Count(string line) => log.ToString().Split('\n').Count(l => l.StartsWith(line));

    /// <summary>Loads the scene, then play and start, as a player would.</summary>
    protected void Round()
    {
        Frame();
        Tap("Play");
        Tap("Start");
    }

    protected static Item Place(string name, Vector3 at)
    {
        GameObject go = Pool.pool.GetGameObject((GameObject)Scene.ItemField(name).GetValue(Assets.assets));
        go.transform.position = at;
        Item item = go.GetComponent<Item>();
        item.Init();
        return item;
    }

    /// <summary>Picks the item up at the hero and presses its slot.</summary>
    protected void Use(string name)
    {
        Place(name, Hero.hero.transform.position);
        Frame();
        Tap("Slot0");
    }

    /// <summary>Plays at level 20, one enemy a meter, behind a shield, until n enemies are out (10 s at most).</summary>
    protected Enemy[] Enemies(int n)
    {
        Game.game.level = 20;
        Hero.hero.shieldTime = 1000;
        for (int f = 0; f < 300 && UnityEngine.Object.FindObjectsOfType<Enemy>().Length < n; f++) Frame();
        return UnityEngine.Object.FindObjectsOfType<Enemy>();
    }
}
