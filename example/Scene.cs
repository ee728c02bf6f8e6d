// The host's part: builds in code the scene that Unity would load, with blank placeholder art and
// placeholder numbers, and drives the engine stand-in's frame loop and input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Status, Tap, Touch and Release read static singletons such as UI.ui and Hero.hero, so they need
/// the first Engine.Frame, which Program runs straight after construction.
/// </summary>
public class Scene
{
    /// <summary>
    /// One frame lasts a thirtieth of a second; Program runs one such frame before the first
    /// status, and Wait turns seconds into a count of these frames.
    /// </summary>
    public const float Step = 1 / 30f;
    /// <summary>
    /// Each name becomes an inactive item prefab stored in the Assets field that ItemField derives
    /// from it, so a name without a matching field makes ItemField return null and SetValue then
    /// throws.
    /// </summary>
    static readonly string[] itemNames = { "Bomb", "Bomb_Red", "Medipack", "Shield", "CrossedWrenches", "Heart", "Star", "Arrows", "Hourglass", "Magnet" };
    static readonly string[] stockable = { "Bomb", "Bomb_Red", "Medipack", "Shield", "Hourglass", "Magnet" };

    /// <summary>
    /// Filled by AddButton under each button's GameObject name, which is what Tap looks up; a
    /// second button with the same name would replace the first.
    /// </summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    public GraphicCast touchArea;

    /// <summary>Builds a new scene; the first Frame loads it.</summary>
    public Scene(int seed)
    {
        Engine.Reset();
        // Seeded before anything else runs, so one --seed value starts the same random sequence
        // each time.
        UnityEngine.Random.InitState(seed);
        Add<Camera>("Main Camera");

        Assets assets = Add<Assets>("Assets");
        // Gives every public instance field of Assets whose type is a Unity Object, other than
        // GameObject, a new blank of that type named after the field; array fields are not
        // Objects, so they are skipped and set below, and the GameObject fields get the prefabs
        // built further down.
        foreach (var field in typeof(Assets).GetFields().Where(f => !f.IsStatic && f.FieldType != typeof(GameObject) && typeof(Object).IsAssignableFrom(f.FieldType)))
            field.SetValue(assets, Blank(field.FieldType, field.Name));
        // A single controller and particle texture at index 0, to match the one hero param and a
        // new player's hero 0.
        assets.heroControllers = new[] { new RuntimeAnimatorController { name = "hero0" } };
        assets.heroParticleTextures = new[] { new Texture { name = "hero0" } };
        assets.enemyPrefabs = Enumerable.Range(0, 5).Select(EnemyPrefab).ToArray();
        assets.enemyBasePrefabs = Enumerable.Range(0, 3).Select(i =>
        {
            EnemyBase b = Prefab("EnemyBase" + i).AddComponent<EnemyBase>();
            (b.modelSprite, b.shadowSprite) = Sprites(b.gameObject);
            b.maxhp = 20 + 10 * i;
            return b.gameObject;
        }).ToArray();
        foreach (string name in itemNames)
        {
            Item item = Prefab(name).AddComponent<Item>();
            (item.modelSprite, item.shadowSprite) = Sprites(item.gameObject);
            // The sprite carries the item's name, which Status prints for a filled slot.
            item.modelSprite.sprite = new Sprite { name = name };
            item.collider = item.gameObject.AddComponent<SphereCollider>();
            item.stockable = stockable.Contains(name);
            ItemField(name).SetValue(assets, item.gameObject);
        }
        assets.explodePrefab = Prefab("Explode");
        assets.deadPatrticlePrefab = Prefab("DeadParticle");
        assets.circlePrefab = Prefab("Circle");
        assets.circlePrefab.AddComponent<SpriteRenderer>();
        GameObject popup = Prefab("PopupText");
        popup.AddComponent<PopupText>().text = popup.AddComponent<Text>();
        assets.popupTextPrefab = popup;

        // The hero of Hero's comments: 100 HP, speed 30.
        Master master = Add<Master>("Master");
        // Capacity 3 is also how many of the ten slots built below Status lists.
        master.heroParams = new[] { new HeroParam { name = "Hero", maxhp = 100, attack = 10, speed = 30, capacity = 3 } };
        // Both curves go from 0 to 1 and back to 0, peaking at 0.5 and at 0.3 of the time, so a
        // tween eased with one ends back at its start value.
        master.animCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        master.animCurve2 = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1), new Keyframe(1, 0));

        Game game = Add<Game>("Game");
        game.circle = Add<SpriteRenderer>("Circle").gameObject;
        game.levelText = Add<LevelText>("LevelText");
        game.levelText.text = game.levelText.gameObject.AddComponent<Text>();

        Hero hero = new GameObject("Hero").AddComponent<Hero>();
        (hero.modelSprite, hero.shadowSprite) = Sprites(hero.gameObject);
        hero.animator = hero.gameObject.AddComponent<Animator>();
        hero.shieldSprite = Add<SpriteRenderer>("Shield", hero.transform);
        hero.gameObject.AddComponent<SphereCollider>();

        // Of the panels under the canvas only the title starts active, so the first status shows
        // screen=Title.
        UI ui = Add<UI>("Canvas");
        ui.titlePanel = Panel("Title", ui, true);
        ui.gamePanel = Panel("Game", ui, false);
        ui.pausePanel = Panel("Pause", ui, false);
        ui.continuePanel = Panel("ContinueDialog", ui, false);
        ui.resultPanel = Panel("Result", ui, false);

        ui.bgmImage = AddButton("BGM", ui.titlePanel, ui.ToggleBGM).gameObject.AddComponent<Image>();
        ui.seImage = AddButton("SE", ui.titlePanel, ui.ToggleSE).gameObject.AddComponent<Image>();
        AddButton("Play", ui.titlePanel, ui.Play);

        touchArea = Add<GraphicCast>("TouchArea", ui.gamePanel.transform);
        ui.meterText = Add<Text>("Meter", ui.gamePanel.transform);
        ui.scoreText = Add<Text>("Score", ui.gamePanel.transform);
        ui.startText = Add<Text>("StartText", ui.gamePanel.transform);
        ui.startText.gameObject.AddComponent<BlinkText>().text = ui.startText;
        ui.startButton = AddButton("Start", ui.gamePanel, ui.StartGame);
        ui.gameBackButton = AddButton("Back", ui.gamePanel, ui.Back);
        ui.pauseButton = AddButton("Pause", ui.gamePanel, ui.Pause);
        ui.hpSlider = new GameObject("HpSlider", typeof(RectTransform)).AddComponent<Slider>();
        ui.hpSlider.transform.parent = ui.gamePanel.transform;
        ui.hpSlider.fillRect = (RectTransform)new GameObject("Fill", typeof(RectTransform)).transform;
        ui.hpSlider.fillRect.parent = ui.hpSlider.transform;
        ui.itemSlots = new Button[10];
        ui.slotImages = new Image[10];
        for (int i = 0; i < 10; i++)
        {
            // A copy per pass: the lambda captures index, while the loop variable i is shared by
            // all passes and would be 10 when any slot is pressed, calling UseItem(10) for every
            // slot.
            int index = i;
            // Hero.hero is read when the slot is pressed, not while building; the slots are the
            // only buttons built streamable.
            ui.itemSlots[i] = AddButton("Slot" + i, ui.gamePanel, () => Hero.hero.UseItem(index), true);
            ui.slotImages[i] = Add<Image>("Icon", ui.itemSlots[i].transform);
        }

        AddButton("Resume", ui.pausePanel, ui.Resume);
        AddButton("Continue", ui.continuePanel, ui.Continue);
        AddButton("GiveUp", ui.continuePanel, ui.GiveUp);
        ui.resultText = Add<Text>("ResultText", ui.resultPanel.transform);
        ui.coinText = Add<Text>("Coin", ui.resultPanel.transform);
        AddButton("Retry", ui.resultPanel, ui.Retry);
        AddButton("Title", ui.resultPanel, ui.Back);

        RateMyApp rate = Add<RateMyApp>("RateMyApp");
        rate.dialog = Panel("RateDialog", ui, false);
        rate.storeUrl = "market://details?id=com.example.placeholder";
        AddButton("Rate", rate.dialog, rate.Rate);
        AddButton("Later", rate.dialog, rate.Later);
        AddButton("Never", rate.dialog, rate.Never);

        Add<Ad>("Ad").Android_Interstitial = "interstitial-placeholder";
        Add<Analytics>("Analytics").gameObject.AddComponent<GoogleAnalyticsV4>();
        Add<TestDevice>("TestDevice").testMacAdresses = new[] { "00:11:22:33:44:55" };
        Add<BGM>("BGM");
        Add<SE>("SE");
        Add<Pool>("Pool");
        Add<SaveLoad>("SaveLoad");
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }

    /// <summary>The Assets field of an item prefab: Bomb_Red is bombRedPrefab.</summary>
    public static FieldInfo ItemField(string name)
    {
        // For example CrossedWrenches gives c, then rossedWrenches, then Prefab, that is
        // crossedWrenchesPrefab; a name with no such field gives null.
        return typeof(Assets).GetField(char.ToLower(name[0]) + name.Substring(1).Replace("_", "") + "Prefab");
    }

    static Object Blank(Type type, string name)
    {
        // Needs a public parameterless constructor on type, or CreateInstance throws.
        var blank = (Object)Activator.CreateInstance(type);
        blank.name = name;
        return blank;
    }

    // Prefabs stay inactive, so that only their copies take part.
    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static (SpriteRenderer, SpriteRenderer) Sprites(GameObject go)
    {
        return (Add<SpriteRenderer>("Model", go.transform), Add<SpriteRenderer>("Shadow", go.transform));
    }

    static GameObject EnemyPrefab(int i)
    {
        Enemy enemy = Prefab("Enemy" + i).AddComponent<Enemy>();
        (enemy.modelSprite, enemy.shadowSprite) = Sprites(enemy.gameObject);
        enemy.animator = enemy.gameObject.AddComponent<Animator>();
        enemy.gameObject.AddComponent<SphereCollider>();
        // Enemy i has 10 + 10i HP and 10 + 5i attack: index 0 gives 10 and 10, index 4 gives 50
        // and 30; all move at speed 20.
        enemy.maxhp = 10 + 10 * i;
        enemy.attack = 10 + 5 * i;
        enemy.speed = 20;
        return enemy.gameObject;
    }

    static GameObject Panel(string name, UI ui, bool active)
    {
        var go = new GameObject(name);
        go.transform.parent = ui.transform;
        go.SetActive(active);
        return go;
    }

    // As the scene wires them: the press runs PushButton.Push, then the handler.
    Button AddButton(string name, GameObject panel, UnityAction handler, bool streamable = false)
    {
        Button button = Add<Button>(name, panel.transform);
        PushButton push = button.gameObject.AddComponent<PushButton>();
        push.streamable = streamable;
        button.onClick.AddListener(push.Push);
        button.onClick.AddListener(handler);
        buttons[name] = button;
        return button;
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds / Step rounded to the nearest whole number, ties to even: 1
        // second is 30 frames, 0.1 is 3, and 0.01 rounds to 0, so no frame runs.
        for (int i = 0; i < Math.Round(seconds / Step); i++) Engine.Frame(Step);
    }

    /// <summary>False when no active, enabled button has that name.</summary>
    public bool Tap(string name)
    {
        return buttons.TryGetValue(name, out Button button) && button.Press();
    }

    // A finger down at a screen pixel reaches the touch area while it is shown.
    public void Touch(float x, float y)
    {
        // The pointer is set even when the touch area is hidden, so Input reflects the finger, but
        // Game's touching flag changes only while the game panel shows the area.
        Input.mousePosition = new Vector3(x, y, 0);
        Input.mouseButtonHeld = true;
        if (touchArea.gameObject.activeInHierarchy) UI.ui.TouchDown();
    }

    public void Release()
    {
        // Release clears touching whether or not the area is shown, so a finger lifted after
        // leaving the game screen still ends the touch.
        Input.mouseButtonHeld = false;
        UI.ui.TouchUp();
    }

    public string Status()
    {
        UI ui = UI.ui;
        Hero hero = Hero.hero;
        User user = User.user;
        // A panel is listed when its own active flag is set, so pausing shows screen=Game,Pause;
        // the rate dialog sits among the screens.
        var panels = new[] { ui.titlePanel, ui.gamePanel, ui.pausePanel, ui.continuePanel, ui.resultPanel, RateMyApp.rateMyApp.dialog };
        // Lists the first hero.capacity slots: a slot whose icon has alpha above 0 shows its
        // sprite's name, otherwise a dash, so three empty slots give -,-,-.
        var slots = Enumerable.Range(0, hero.capacity).Select(i => ui.slotImages[i].color.a > 0 ? ui.slotImages[i].sprite.name : "-");
        // Invariant formatting keeps a dot as the decimal mark whatever the culture; the hero's
        // place is printed as x and z to one decimal, in the form hero=(1.5,-2.0).
        return FormattableString.Invariant($"screen={string.Join(",", panels.Where(p => p.activeSelf).Select(p => p.name))} playable={Game.game.playable} ")
            + FormattableString.Invariant($"meter=\"{ui.meterText.text}\" score=\"{ui.scoreText.text}\" level=\"{Game.game.levelText.text.text}\" ")
            + FormattableString.Invariant($"hero=({hero.transform.position.x:0.0},{hero.transform.position.z:0.0}) hp={hero.hp}/{hero.maxhp} shield={hero.shieldTime:0.0} ")
            + FormattableString.Invariant($"attack={hero.attack} speed={hero.speed:0.0} capacity={hero.capacity} slots={string.Join(",", slots)} ")
            + FormattableString.Invariant($"enemies={Object.FindObjectsOfType<Enemy>().Length} bases={Object.FindObjectsOfType<EnemyBase>().Length} items={Object.FindObjectsOfType<Item>().Length} ")
            + FormattableString.Invariant($"coin={user.coin} bestMeter={user.bestMeter} bestScore={user.bestScore} bestLevel={user.bestLevel}");
    }
}
