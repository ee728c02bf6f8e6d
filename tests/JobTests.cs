using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of shared/DESIGN.md, in its order.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Start_loads_the_records_and_shows_the_title()
    {
        // The record goes to disk under this test's own persistentDataPath and the user is then
        // cleared. The asserts below pass only if the first Frame reads the record back.
        User.user = new User { bestMeter = 42, coin = 7 };
        SaveLoad.Save();
        User.user = null;
        Frame();
        Assert.Equal(42, User.user.bestMeter);
        Assert.Equal(7, User.user.coin);
        Assert.Contains(Game.game, Object.FindObjectsOfType<Game>());
        Assert.True(UI.ui.titlePanel.activeSelf);
        Assert.False(UI.ui.gamePanel.activeSelf);
    }

    [Fact]
    public void Play_sets_up_a_new_round()
    {
        Frame();
        Tap("Play");
        Assert.False(UI.ui.titlePanel.activeSelf);
        Assert.Equal((100, 100, 10, 3f, 3), (Hero.hero.hp, Hero.hero.maxhp, Hero.hero.attack, Hero.hero.speed, Hero.hero.capacity));
        Assert.Equal(("0 M", "SCORE  0", "LEVEL 1"), (UI.ui.meterText.text, UI.ui.scoreText.text, Game.game.levelText.text.text));
        Assert.True(UI.ui.startButton.gameObject.activeSelf && UI.ui.gameBackButton.gameObject.activeSelf);
        Assert.False(UI.ui.pauseButton.gameObject.activeSelf);
        Assert.Equal(3, UI.ui.itemSlots.Count(s => s.gameObject.activeSelf));
        // At 0.4 s the start text is partway through a fade, neither fully shown nor hidden. Play
        // has not begun, because Start is not yet pressed.
        Wait(0.4f);
        Assert.InRange(UI.ui.startText.color.a, 0.2f, 0.9f);
        Assert.False(Game.game.playable);
    }

    [Fact]
    public void Start_button_begins_running()
    {
        Round();
        Assert.False(UI.ui.startButton.gameObject.activeSelf || UI.ui.gameBackButton.gameObject.activeSelf);
        Assert.True(UI.ui.pauseButton.gameObject.activeSelf);
        Assert.True(Game.game.playable);
        Assert.True(BGM.bgm.GetComponent<AudioSource>().isPlaying);
        Wait(0.6f);
        Assert.False(UI.ui.startText.gameObject.activeSelf);
    }

    [Fact]
    public void Touching_steers_the_hero()
    {
        Round();
        // The touch goes through Camera.ScreenPointToRay onto the ground. One second at speed 3,
        // as checked in the Play test, covers about 3 units, hence x between 2.5 and 3.5.
        scene.Touch(1080, 960);
        Wait(1);
        Hero hero = Hero.hero;
        Assert.InRange(hero.transform.position.x, 2.5f, 3.5f);
        Assert.Equal("walk_r", hero.animator.state);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip == Assets.assets.footstepSE);
        // Exact Vector3 equality works because the struct's default Equals compares the three
        // floats as they are.
        Assert.Equal(hero.transform.position + Vector3.up * 1.5f, UI.ui.hpSlider.transform.position);
        // The goal must stay where it was after release, so a lifted finger sets no new target.
        scene.Release();
        Vector3 goal = hero.goal;
        Wait(1);
        Assert.Equal(goal, hero.goal);
    }

    [Theory]
    [InlineData(0, "<color=red>BEST  31 M</color>", "<color=red>LEVEL 2</color>")]
    [InlineData(100, "31 M", "LEVEL 2")]
    public void Distance_raises_the_level(int best, string meterText, string levelText)
    {
        // Best 0 makes 31 m and level 2 new records, which are shown in red; best 100 leaves both
        // plain. The shield keeps enemies from ending the 31.5 s walk.
        Round();
        User.user.bestMeter = User.user.bestLevel = best;
        Hero.hero.shieldTime = 1000;
        scene.Touch(540, 900);
        Wait(31.5f);
        Assert.Equal((31, 2), (Game.game.meter, Game.game.level));
        Assert.Equal(meterText, UI.ui.meterText.text);
        Assert.Equal(levelText, Game.game.levelText.text.text);
    }

    [Fact]
    public void First_meter_spawns_a_base_an_item_and_an_enemy()
    {
        Round();
        Wait(1.1f);
        // Bases come first, then items, then enemies. The two Enemy names therefore appear base
        // before enemy, and the name filter drops the item whatever it is.
        Component[] spawned = Object.FindObjectsOfType<EnemyBase>().Concat<Component>(Object.FindObjectsOfType<Item>()).Concat(Object.FindObjectsOfType<Enemy>()).ToArray();
        Assert.Equal(new[] { "EnemyBase0(Clone)", "Enemy0(Clone)" }, spawned.Select(c => c.name).Where(n => n.StartsWith("Enemy")));
        Assert.Equal(3, spawned.Length);
        // Three x positions and one z put the three spawns side by side on one row.
        Assert.Equal(3, spawned.Select(c => c.transform.position.x).Distinct().Count());
        Assert.Single(spawned.Select(c => c.transform.position.z).Distinct());
    }

    [Fact]
    public void Enemy_fades_in_walks_to_the_hero_and_hits_once_on_contact()
    {
        Round();
        Wait(1.1f);
        Enemy enemy = Object.FindObjectsOfType<Enemy>().Single();
        // A new enemy is inactive at half alpha. Moved 2 units ahead of the hero, it turns active
        // and opaque within a second.
        Assert.Equal((false, 0.5f), (enemy.active, enemy.modelSprite.color.a));
        enemy.transform.position = Hero.hero.transform.position + new Vector3(0, 0, 2);
        Wait(1);
        Assert.Equal((true, 1f), (enemy.active, enemy.modelSprite.color.a));
        Wait(0.6f);
        // 0.6 s later it has struck exactly once. It is then inactive again with full hp.
        Assert.Equal(100 - enemy.attack, Hero.hero.hp);
        Assert.False(enemy.active);
        Assert.Equal(enemy.maxhp, enemy.hp);
    }

    [Fact]
    public void Stockable_item_goes_into_the_first_free_slot()
    {
        Round();
        // Placed at the hero, the bomb is taken on the next frame: slot 0 shows its sprite, its
        // collider is off, and its object stays active.
        Item bomb = Place("Bomb", Hero.hero.transform.position);
        Frame();
        Assert.Equal("Bomb", UI.ui.slotImages[0].sprite.name);
        Assert.True(UI.ui.slotImages[0].color.a > 0);
        Assert.False(bomb.collider.enabled);
        Assert.True(bomb.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("Bomb", 2.5f, 90)]
    [InlineData("Bomb_Red", 5, 60)]
    public void Bomb_from_a_slot_explodes_after_its_fuse(string bomb, float fuse, int hp)
    {
        Round();
        Use(bomb);
        // The wait stops 0.2 s short of the fuse and then adds 0.4 s, so the blast falls between
        // the two checks. A Bomb takes 10 hp and a Bomb_Red takes 40, and the used slot's image
        // goes transparent.
        Wait(fuse - 0.2f);
        Assert.Equal(100, Hero.hero.hp);
        Wait(0.4f);
        Assert.Equal(hp, Hero.hero.hp);
        Assert.Equal(0, UI.ui.slotImages[0].color.a);
    }

    [Fact]
    public void Kills_of_one_blast_score_1_2_3()
    {
        Round();
        // Enemies(3) plays until three are out. They are then set at x 0, 1 and 2 on z 40, each
        // within 1 unit of the blast centre.
        Enemy[] enemies = Enemies(3);
        for (int i = 0; i < 3; i++) enemies[i].transform.position = new Vector3(i, 0, 40);
        Game.game.Explode(new Vector3(1, 0, 40), 4, 1000);
        // The first, second and third kill of one blast score 1, 2 and 3, which makes 6, with one
        // popup for each kill.
        Assert.Equal(6, Game.game.score);
        Assert.Equal("<color=red>BEST  6</color>", UI.ui.scoreText.text);
        Assert.Equal(new[] { "1", "2", "3" }, Object.FindObjectsOfType<PopupText>().Select(p => p.text.text).OrderBy(t => t));
    }

    [Fact]
    public void Hero_goes_down_and_is_asked_to_continue()
    {
        Round();
        Hero.hero.Damaged(30);
        Assert.Equal((70, 69f), (Hero.hero.hp, UI.ui.hpSlider.value));
        Hero.hero.Damaged(70);
        // The hit of 70 takes the last 70 hp, so the hero is hidden and play stops. The music has
        // stopped by 0.9 s, and the continue panel appears between 0.9 and 1.1 s.
        Assert.False(Hero.hero.gameObject.activeSelf || Game.game.playable);
        Wait(0.9f);
        Assert.False(BGM.bgm.GetComponent<AudioSource>().isPlaying);
        Assert.False(UI.ui.continuePanel.activeSelf);
        Wait(0.2f);
        Assert.True(UI.ui.continuePanel.activeSelf);
    }

    [Fact]
    public void Continue_is_offered_once_a_round()
    {
        Round();
        Hero.hero.Damaged(100);
        Wait(1.1f);
        Tap("Continue");
        // Continuing restores full hp with a 7 s shield and logs once. The shield is then cleared
        // so the next 100 damage lands, and that second fall goes straight to the result panel.
        Assert.Equal((100, 7f), (Hero.hero.hp, Hero.hero.shieldTime));
        Assert.True(Hero.hero.gameObject.activeSelf && Game.game.playable && BGM.bgm.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, Count("Analytics event: Game/Continue/Hero/1 metric1=0"));
        Hero.hero.shieldTime = 0;
        Hero.hero.Damaged(100);
        Wait(1.1f);
        Assert.False(UI.ui.continuePanel.activeSelf);
        Assert.True(UI.ui.resultPanel.activeSelf);
    }

    [Fact]
    public void Game_over_counts_coins_saves_and_reports()
    {
        Round();
        // 3.1 s of running gives 3 m, and the coins earned here are 3 too.
        Wait(3.1f);
        Hero.hero.Damaged(100);
        Wait(1.1f);
        Tap("GiveUp");
        Assert.True(UI.ui.resultPanel.activeSelf);
        Assert.Contains("<color=red>BEST DISTANCE  3 M</color>", UI.ui.resultText.text);
        Assert.EndsWith("COIN  +3", UI.ui.resultText.text);
        // The leaderboard and analytics each report once. The ad follows within 0.4 s, and the
        // coin count shows 3 within 0.7 s more.
        Assert.Equal(1, Count("Leaderboard leaderboard_meter: 3"));
        Assert.Equal(1, Count("Analytics event: Game/Over/Hero/1 metric1=3"));
        Wait(0.4f);
        Assert.Equal(1, Count("Ad shown"));
        Wait(0.7f);
        Assert.Equal("3", UI.ui.coinText.text);
        SaveLoad.Load();
        Assert.Equal((3, 3, 3), (User.user.coin, User.user.bestMeter, User.user.totalMeter));
    }

    [Fact]
    public void Pause_stops_play_until_resumed_and_back_returns_to_the_title()
    {
        Round();
        // At 1.5 s the meter reads 1. Three paused seconds add nothing, and one resumed second
        // brings it to 2.
        Wait(1.5f);
        Tap("Pause");
        Assert.True(UI.ui.pausePanel.activeSelf);
        Wait(3);
        Assert.Equal(1, Game.game.meter);
        Tap("Resume");
        Wait(1);
        Assert.Equal(2, Game.game.meter);

        // Title leads from the result to the title screen, and Back on a new round's start screen
        // does the same.
        Game.game.GameOver();
        Tap("Title");
        Assert.True(UI.ui.titlePanel.activeSelf);
        Assert.False(UI.ui.gamePanel.activeSelf || UI.ui.resultPanel.activeSelf);
        Wait(1);
        Tap("Play");
        Tap("Back");
        Assert.True(UI.ui.titlePanel.activeSelf);
        Assert.False(UI.ui.gamePanel.activeSelf);
    }

    [Fact]
    public void Sound_toggles_show_their_sprite_and_are_saved()
    {
        Frame();
        // One tap each turns both sounds off, and a reload shows them saved. In a round after that
        // no source plays, footsteps included.
        Tap("BGM");
        Tap("SE");
        Assert.Same(Assets.assets.bgmOffButton, UI.ui.bgmImage.sprite);
        Assert.Same(Assets.assets.seOffButton, UI.ui.seImage.sprite);
        SaveLoad.Load();
        Assert.False(User.user.bgm || User.user.se);
        Tap("Play");
        Tap("Start");
        scene.Touch(1080, 960);
        Wait(0.5f);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void Interstitial_shows_only_when_loaded_and_is_requested_again_after_closing()
    {
        Frame();
        // Two shows in a row give one "Ad shown", since the second finds no ad loaded. A new ad
        // loads between 1.9 and 2.1 s later, and a third show then succeeds.
        Assert.Equal(1, Count("Ad loaded"));
        Ad.ad.ShowInterstitial();
        Ad.ad.ShowInterstitial();
        Assert.Equal(1, Count("Ad shown"));
        Wait(1.9f);
        Assert.Equal(1, Count("Ad loaded"));
        Wait(0.2f);
        Assert.Equal(2, Count("Ad loaded"));
        Ad.ad.ShowInterstitial();
        Assert.Equal(2, Count("Ad shown"));
    }

    [Fact]
    public void Test_device_skips_analytics()
    {
        // The address is set before Round's first Frame, and Dispose puts the default back for the
        // next test. The ad still shows, but no Analytics line is logged.
        AndroidJavaObject.macAddress = "00:11:22:33:44:55";
        Round();
        Assert.True(TestDevice.testDevice.isTestDevice);
        Game.game.GameOver();
        Wait(0.4f);
        Assert.Equal(1, Count("Ad shown"));
        Assert.Equal(0, Count("Analytics"));
    }

    [Fact]
    public void Button_takes_no_new_press_until_its_punch_ends()
    {
        Frame();
        // The tap toggles bgm off and starts a punch of the button's scale. A press during the
        // punch is refused, so scene.Tap is called directly instead of Tap, which would fail the
        // test. After 0.9 s in all the scale is back to one and a press toggles bgm on again.
        Tap("BGM");
        Wait(0.2f);
        Assert.NotEqual(Vector3.one, scene.buttons["BGM"].transform.localScale);
        Assert.False(scene.Tap("BGM"));
        Assert.False(User.user.bgm);
        Wait(0.7f);
        Assert.Equal(Vector3.one, scene.buttons["BGM"].transform.localScale);
        Tap("BGM");
        Assert.True(User.user.bgm);
    }

    [Theory]
    [InlineData("Rate", false, 1)]
    [InlineData("Later", true, 0)]
    [InlineData("Never", false, 0)]
    public void Rating_dialog_answers(string answer, bool askAgain, int opened)
    {
        Frame();
        // Rate opens the store URL once and stops further asks. Later keeps asking and opens
        // nothing, Never does neither, and each answer closes the dialog and is saved.
        RateMyApp.rateMyApp.RateDialog();
        Tap(answer);
        Assert.False(RateMyApp.rateMyApp.dialog.activeSelf);
        Assert.Equal(opened, Count("Open URL: market://"));
        SaveLoad.Load();
        Assert.Equal(askAgain, User.user.offerRate);
    }

    [Fact]
    public void Touch_area_catches_touches_and_draws_nothing()
    {
        Frame();
        // Before Play the touch is ignored; after Play the area tracks press and release.
        scene.Touch(540, 900);
        Assert.False(Game.game.touching);
        Tap("Play");
        scene.Touch(540, 900);
        Assert.True(Game.game.touching);
        scene.Release();
        Assert.False(Game.game.touching);
        // The stub's Graphic draws a four-corner quad, so zero vertices here means the area
        // catches touches while drawing nothing.
        scene.touchArea.Rebuild();
        Assert.Equal(0, scene.touchArea.mesh.currentVertCount);
    }
}
