/*
 * Xunit tests built on GameTest drive the running game through helpers such as Round, Frame, Wait,
 * Place, Use, Tap and Count. They assert on the shared singletons Game.game, Hero.hero, User.user,
 * UI.ui and Pool.pool. Each test first sets fields on those singletons directly, then advances
 * frames or calls a game method, then checks the resulting state. Because the singletons are
 * shared, the values a test sets stay in place for the calls that follow within it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// The cases pin the sector edges. (0.4, 1) lies about 21.8 degrees off the z axis and must
    /// still read as up. The zero vector is expected to fall back to down.
    /// </summary>
    [Theory]
    [InlineData(0, 1, Direction.up)]
    [InlineData(0.4f, 1, Direction.up)]
    [InlineData(1, 1, Direction.upRight)]
    [InlineData(1, 0, Direction.right)]
    [InlineData(1, -1, Direction.downRight)]
    [InlineData(0, -1, Direction.down)]
    [InlineData(-1, -1, Direction.downLeft)]
    [InlineData(-1, 0, Direction.left)]
    [InlineData(-1, 1, Direction.upLeft)]
    [InlineData(0, 0, Direction.down)]
    public void Direction_comes_from_x_and_z_in_eight_sectors(float x, float z, Direction expected)
    {
        // y is fixed at 5 in every case, so the result must depend on x and z alone.
        Assert.Equal(expected, Util.GetDirection(new Vector3(x, 5, z)));
    }

    [Fact]
    public void Spawns_never_share_a_lane_and_leave_a_base_s_neighbours_free()
    {
        Round();
        // A high level and a long shield let the run last 40 meters with many spawns and no damage
        // to the hero.
        Game.game.level = 20;
        Hero.hero.shieldTime = 1000;
        scene.Touch(540, 900);
        for (int meter = 1; meter <= 40; meter++)
        {
            // Up to 40 frames are allowed for the game's meter counter to reach each meter before
            // that row is checked.
            for (int f = 0; f < 40 && Game.game.meter < meter; f++) Frame();
            // Freshly spawned objects sit exactly 30 units ahead of the camera, so an exact z
            // match picks out the current row.
            float z = Camera.main.transform.position.z + 30;
            Component[] fresh = Object.FindObjectsOfType<Item>().Concat<Component>(Object.FindObjectsOfType<Enemy>()).Where(c => c.transform.position.z == z).ToArray();
            EnemyBase eBase = Object.FindObjectsOfType<EnemyBase>().SingleOrDefault(b => b.transform.position.z == z);
            // A base is expected on odd meters only, for example meter 1 has one and meter 2 has
            // none.
            Assert.Equal(meter % 2 == 1, eBase != null);
            // Equal counts before and after Distinct mean no two spawns in the row share an x
            // lane.
            Assert.Equal(fresh.Length, fresh.Select(c => c.transform.position.x).Distinct().Count());
            Assert.All(fresh, c => Assert.InRange(c.transform.position.x, -7, 7));
            // Every spawn must keep at least 2 units of x distance from the row's base.
            if (eBase != null) Assert.All(fresh, c => Assert.True(Math.Abs(c.transform.position.x - eBase.transform.position.x) >= 2));
        }
    }

    [Fact]
    public void Pool_reuses_an_inactive_copy()
    {
        Frame();
        GameObject a = Pool.pool.GetGameObject(Assets.assets.starPrefab);
        // A copy that is still active must not be handed out again.
        Assert.NotSame(a, Pool.pool.GetGameObject(Assets.assets.starPrefab));
        Assert.Equal("Star(Clone)", a.name);
        a.SetActive(false);
        // Once deactivated, the same object is returned and comes back active.
        Assert.Same(a, Pool.pool.GetGameObject(Assets.assets.starPrefab));
        Assert.True(a.activeSelf);
    }

    [Fact]
    public void Bases_and_uncollected_items_behind_the_camera_go()
    {
        Round();
        // Waiting 1.1 seconds lets the base spawn that Single expects.
        Wait(1.1f);
        float behind = Camera.main.transform.position.z - 0.5f;
        EnemyBase eBase = Object.FindObjectsOfType<EnemyBase>().Single();
        eBase.transform.position = new Vector3(0, 0, behind);
        Item lying = Place("Star", new Vector3(5, 0, behind));
        Item taken = Place("Bomb", new Vector3(6, 0, behind));
        // A disabled collider marks the bomb as already picked up, so the cleanup must leave it
        // alone.
        taken.collider.enabled = false;
        Frame();
        Assert.False(eBase.gameObject.activeSelf || lying.gameObject.activeSelf);
        Assert.True(taken.gameObject.activeSelf);
        // A base already removed behind the camera must not be counted by a later blast.
        Game.game.Explode(eBase.transform.position, 1, 1000);
        Assert.Equal(0, Game.game.explodedBases);
    }

    [Fact]
    public void Explode_counts_enemies_then_bases_in_its_radius_and_skips_the_dead()
    {
        Round();
        Enemy[] enemies = Enemies(4);
        EnemyBase eBase = Object.FindObjectsOfType<EnemyBase>().First();
        // With radius 4 around (0,0,40), enemy0 at distance 0 and enemy1 at 3 are hit. Enemy2 at 1
        // already has hp 0, enemy3 at 4.5 is outside, and the base at 2 is inside. That gives 2
        // enemies and 1 base.
        enemies[0].transform.position = new Vector3(0, 0, 40);
        enemies[1].transform.position = new Vector3(3, 0, 40);
        enemies[2].transform.position = new Vector3(1, 0, 40);
        enemies[2].hp = 0;
        enemies[3].transform.position = new Vector3(4.5f, 0, 40);
        eBase.transform.position = new Vector3(-2, 0, 40);
        Game.game.Explode(new Vector3(0, 0, 40), 4, 1000);
        Assert.Equal((6, 2, 1), (Game.game.score, Game.game.explodedEnemies, Game.game.explodedBases));
        Assert.True(enemies[2].gameObject.activeSelf && enemies[3].gameObject.activeSelf);
        // The enemy outside the radius keeps full hp.
        Assert.Equal(enemies[3].maxhp, enemies[3].hp);
        Assert.Equal(100, Hero.hero.hp);

        Hero.hero.shieldTime = 0;
        // At 3.9 units the unshielded hero is just inside radius 4 and loses the full 25.
        Game.game.Explode(Hero.hero.transform.position + new Vector3(3.9f, 0, 0), 4, 25);
        Assert.Equal(75, Hero.hero.hp);
        Game.game.Pause();
        // While paused, a blast on the hero's own position does no damage.
        Game.game.Explode(Hero.hero.transform.position, 4, 25);
        Assert.Equal(75, Hero.hero.hp);
    }

    [Fact]
    public void Enemy_and_base_reused_from_the_pool_take_a_blast_once()
    {
        Round();
        Game.game.level = 8;
        Hero.hero.shieldTime = 1000;
        Wait(1.1f);
        Enemy enemy = Object.FindObjectsOfType<Enemy>().Single();
        EnemyBase eBase = Object.FindObjectsOfType<EnemyBase>().Single();
        // Damage of 1000 removes both objects, and the 2-second wait lets spawning bring the same
        // pooled objects back.
        Game.game.Explode(enemy.transform.position, 0.5f, 1000);
        Game.game.Explode(eBase.transform.position, 0.5f, 1000);
        Wait(2);
        Assert.True(enemy.gameObject.activeSelf && eBase.gameObject.activeSelf);
        Game.game.Explode(enemy.transform.position, 0.5f, 1);
        Game.game.Explode(eBase.transform.position, 0.5f, 1);
        // A single 1-damage blast must leave maxhp - 1, which shows hp was reset on reuse and the
        // blast counted once.
        Assert.Equal((enemy.maxhp - 1, eBase.maxhp - 1), (enemy.hp, eBase.hp));
    }

    /// <summary>
    /// Each row changes one stat from the baseline of capacity 3, maxhp 100, attack 10 and speed 3.
    /// </summary>
    [Theory]
    [InlineData("CrossedWrenches", "ITEM SLOT", 4, 100, 10, 3f)]
    [InlineData("Heart", "MAX HP UP", 3, 110, 10, 3f)]
    [InlineData("Star", "ATTACK UP", 3, 100, 15, 3f)]
    [InlineData("Arrows", "SPEED UP", 3, 100, 10, 3.5f)]
    public void Instant_items_act_on_pickup(string name, string popup, int capacity, int maxhp, int attack, float speed)
    {
        Round();
        Place(name, Hero.hero.transform.position);
        Frame();
        Hero hero = Hero.hero;
        Assert.Equal((capacity, maxhp, attack, speed), (hero.capacity, hero.maxhp, hero.attack, hero.speed));
        Assert.Equal(capacity, UI.ui.itemSlots.Count(s => s.gameObject.activeSelf));
        // The hp slider's maximum is expected one below maxhp.
        Assert.Equal(maxhp - 1, UI.ui.hpSlider.maxValue);
        Assert.Contains(Object.FindObjectsOfType<PopupText>(), p => p.text.text == popup);
    }

    [Fact]
    public void Empty_slot_does_nothing_and_full_slots_leave_an_item_lying()
    {
        Round();
        // Tapping the first slot while it is empty must not fail or change anything.
        Tap("Slot0");
        Item[] bombs = Enumerable.Range(0, 4).Select(i => Place("Bomb", Hero.hero.transform.position)).ToArray();
        Frame();
        Assert.All(UI.ui.slotImages.Take(3), image => Assert.Equal("Bomb", image.sprite.name));
        // Three bombs fill the three slots; the fourth keeps its collider and stays on the ground.
        Assert.Single(bombs, b => b.collider.enabled);
    }

    [Fact]
    public void Medipack_cures_30_up_to_max_hp()
    {
        Round();
        Hero.hero.hp = 50;
        Use("Medipack");
        // 50 plus 30 gives 80; a second use from 90 is capped at the max of 100.
        Assert.Equal(80, Hero.hero.hp);
        Hero.hero.hp = 90;
        Use("Medipack");
        Assert.Equal(100, Hero.hero.hp);
    }

    [Fact]
    public void Shield_absorbs_hits_for_7_seconds_but_not_the_camera_edge()
    {
        Round();
        Use("Shield");
        Hero.hero.Damaged(30);
        Assert.Equal(100, Hero.hero.hp);
        // 7.1 seconds is just past the 7-second shield.
        Wait(7.1f);
        Assert.False(Hero.hero.shieldSprite.gameObject.activeSelf);
        Hero.hero.Damaged(30);
        Assert.Equal(70, Hero.hero.hp);

        Hero.hero.shieldTime = 5;
        // Four units ahead of the camera counts as outside, and that ends the hero even with 5
        // seconds of shield left.
        Hero.hero.goal = Hero.hero.transform.position = Camera.main.transform.position + new Vector3(0, 0, 4);
        Frame();
        Assert.True(Game.game.outside);
        Assert.False(Hero.hero.gameObject.activeSelf);
    }

    [Fact]
    public void Hourglass_slows_enemies_for_its_time()
    {
        Round();
        Enemy enemy = Enemies(1)[0];
        Wait(1.1f);
        Use("Hourglass");
        Assert.Equal(0.2f, enemy.animator.speed);
        Vector3 from = enemy.transform.position;
        Wait(0.5f);
        // At speed 0.2, half a second should move the enemy only 0.1 to 0.3 units.
        Assert.InRange((enemy.transform.position - from).magnitude, 0.1f, 0.3f);
        Wait(5.6f);
        Assert.Null(Game.game.hourglassItem);
        Assert.Equal(1, enemy.animator.speed);
    }

    [Fact]
    public void Magnet_draws_enemies_to_itself()
    {
        Round();
        Enemy enemy = Enemies(1)[0];
        Use("Magnet");
        Vector3 magnet = Game.game.magnetItem.transform.position;
        // The hero is moved 5 units away so the enemy's goal can be told apart from the hero.
        Hero.hero.goal = Hero.hero.transform.position = magnet + new Vector3(5, 0, 0);
        Wait(1.1f);
        Assert.Equal(magnet, enemy.goal);
    }

    [Fact]
    public void Game_over_adds_coins_and_marks_only_new_records_red()
    {
        Round();
        User user = User.user;
        (user.bestLevel, user.bestMeter, user.bestScore, user.coin) = (5, 200, 10, 50);
        Game game = Game.game;
        (game.level, game.meter, game.score, game.explodedEnemies, game.explodedBases) = (5, 120, 15, 6, 2);
        game.GameOver();
        // Score 15 beats the best of 10 and is shown red. Distance 120 is under the best of 200
        // and stays plain.
        Assert.Equal(new[] { "LEVEL  5", "DISTANCE  120 M", "<color=red>BEST SCORE  15</color>", "EXPLODED ENEMIES  6", "EXPLODED BASES  2", "COIN  +143" },
            UI.ui.resultText.text.Split(Environment.NewLine));
        // Coins go from 50 to 193 with the 143 award. totalMeter gains the 120 meters run.
        Assert.Equal((193, 15, 200, 120), (user.coin, user.bestScore, user.bestMeter, user.totalMeter));
        Assert.Equal(1, Count("Leaderboard leaderboard_score: 15"));
        // No new meter record, so no meter leaderboard report.
        Assert.Equal(0, Count("Leaderboard leaderboard_meter"));
        Wait(1.1f);
        Assert.Equal("193", UI.ui.coinText.text);
    }

    [Theory]
    [InlineData(4, 0)]
    [InlineData(5, 1)]
    [InlineData(20, 4)]
    public void Achievements_unlock_past_levels_4_9_14_19_and_are_reported_once(int level, int unlocked)
    {
        Round();
        Game.game.level = level;
        Game.game.GameOver();
        Assert.Equal(unlocked, User.user.achievements.Count(a => a));
        // A second game over must not report the same achievements again.
        Game.game.GameOver();
        Assert.Equal(unlocked, Count("Achievement"));
    }

    [Fact]
    public void Game_overs_alternate_ad_and_a_rating_prompt_asked_once_a_session()
    {
        Round();
        // 301 is just over the 300-meter threshold for the rating prompt.
        User.user.totalMeter = 301;
        GameObject dialog = RateMyApp.rateMyApp.dialog;
        Game.game.GameOver();
        Wait(2.5f);
        // The first game over shows an ad and no dialog; the second shows the dialog.
        Assert.Equal(1, Count("Ad shown"));
        Assert.False(dialog.activeSelf);
        Game.game.GameOver();
        Wait(0.4f);
        Assert.True(dialog.activeSelf);
        Tap("Later");
        Game.game.GameOver();
        Wait(0.4f);
        Assert.Equal(2, Count("Ad shown"));
        Game.game.GameOver();
        Wait(0.4f);
        // After Later, the fourth game over does not ask again this session.
        Assert.False(dialog.activeSelf);
    }

    [Theory]
    [InlineData(false, 301)]
    [InlineData(true, 300)]
    public void No_rating_prompt_once_refused_or_before_300_m(bool offerRate, int totalMeter)
    {
        Round();
        (User.user.offerRate, User.user.totalMeter) = (offerRate, totalMeter);
        Game.game.GameOver();
        Game.game.GameOver();
        Wait(0.4f);
        Assert.False(RateMyApp.rateMyApp.dialog.activeSelf);
    }

    [Fact]
    public void Bgm_restarted_during_its_fade_keeps_playing()
    {
        Round();
        BGM.bgm.Stop();
        Wait(0.2f);
        // Play is called partway into the stop fade; it must cancel the fade and end at volume 0.5
        // and still playing.
        BGM.bgm.Play();
        Wait(0.5f);
        AudioSource source = BGM.bgm.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal(0.5f, source.volume);
    }

    [Fact]
    public void No_save_gives_a_new_player()
    {
        Frame();
        User user = User.user;
        // Without a save, the defaults are the first hero, sound on, the rating offer on, and zero
        // coins and best meter.
        Assert.Equal((0, true, true, true, 0, 0), (user.hero, user.bgm, user.se, user.offerRate, user.coin, user.bestMeter));
        // All four achievements start locked.
        Assert.Equal(new bool[4], user.achievements);
    }
}
