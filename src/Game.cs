/*
 * Runs one run of the game: Play resets the counters, UI and tracked objects, and Update then
 * works only while playable is true. Each frame Update moves the camera forward one unit per
 * second, turns elapsed time into meters, raises the level every 30 meters and spawns bases, items
 * and enemies 30 units ahead in lanes from -7 to 7. Explode damages enemies, bases and the hero
 * inside a radius and turns kills into score. Down, Continue and GameOver stop or resume the run.
 * GameOver turns the run into coins, saves new bests and alternates between an interstitial ad and
 * a rate prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Collections;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to this instance. The static methods and fields of this class reach the current
    /// run through it.
    /// </summary>
    public static Game game;

    /// <summary>
    /// When true and mouse button 0 is held, Update steers the hero toward the ground point under
    /// the pointer.
    /// </summary>
    public bool touching;

    /// <summary>
    /// Starts at 1 in Play and rises when meter passes level*30.
    /// </summary>
    public int level;
    /// <summary>
    /// One meter is added per whole second of playable time.
    /// </summary>
    public int meter;
    public int score;
    public int explodedEnemies;
    public int explodedBases;
    public GameObject circle;

    /// <summary>
    /// Gates Update and Explode. Pause, Down and GameOver clear it, while Unpause and Continue set
    /// it. Play leaves it unchanged.
    /// </summary>
    public bool playable;
    public bool continued;

    public bool outside;

    /// <summary>
    /// The y = 0 ground plane. Pointer rays are cast against it to get a world target.
    /// </summary>
    private Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
    /// <summary>
    /// Holds the seconds not yet turned into meters, including the fraction carried over.
    /// </summary>
    private float meterTime;
    /// <summary>
    /// Each step counter counts meters down to the next spawn of its kind. A spawn happens when the
    /// counter drops below zero.
    /// </summary>
    private int itemStep;
    private int enemyStep;
    private int baseStep;

    public LevelText levelText;

    public GameObject hourglassItem;
    public GameObject magnetItem;

    private List<EnemyBase> enemyBases = new List<EnemyBase>();
    private List<Item> items = new List<Item>();
    private List<Enemy> enemies = new List<Enemy>();
    /// <summary>
    /// Fifteen lane x positions. positions is rebuilt from this array only when a base spawns. Each
    /// spawn then removes the lanes it takes, so later spawns in that row avoid them.
    /// </summary>
    private int[] positionArray = new int[]{ -7, -6, -5, -4, -3, -2, -1, 0, 1, 2, 3, 4, 5, 6, 7 };
    private List<int> positions = new List<int>();

    /// <summary>
    /// Counts game overs in a 0, 1 cycle to choose what Interrupt shows. askedRate keeps the rate
    /// dialog to once for the life of this component.
    /// </summary>
    private int interruptCount;
    private bool askedRate;

    private void Awake(){
        game = this;
    }

    public void Play(){
        // Hides objects left from the previous run before the counters and UI are reset.
        Clear();
        Hero.hero.Init( User.user.hero );
        level = 1;
        meter = 0;
        score = 0;
        explodedEnemies = 0;
        explodedBases = 0;
        UI.ui.meterText.text = "0 M";
        UI.ui.scoreText.text = "SCORE  0";
        meterTime = 0;

        itemStep = 0;
        enemyStep = 0;
        baseStep = 0;
        continued = false;
        outside = false;
        levelText.SetLevel( level, false );
        levelText.transform.position = new Vector3( 0.0f, 0, 1.5f );

        hourglassItem = null;
        magnetItem = null;

        // The camera and the target circle go back to z = -20, and spawn distances are measured
        // from the camera.
        circle.transform.position = new Vector3( 0, 0, -20 );
        Camera.main.transform.localPosition = new Vector3( 0, 0, -20 );

        UI.ui.startButton.gameObject.SetActive( true );
        UI.ui.gameBackButton.gameObject.SetActive( true );
        UI.ui.pauseButton.gameObject.SetActive( false );

        UI.ui.startText.GetComponent<BlinkText>().BlinkStart();
    }

    /// <summary>
    /// Hides every tracked item, enemy and base, skipping null entries, then empties the lists so
    /// the next run keeps no stale references.
    /// </summary>
    private void Clear(){
        for( int i=0; i<items.Count; i++ ){
            if( items[i] != null ){
                items[i].Hide();
            }
        }
        items.Clear();

        for( int i=0; i<enemies.Count; i++ ){
            if( enemies[i] != null ){
                enemies[i].Hide();
            }
        }
        enemies.Clear();

        for( int i=0; i<enemyBases.Count; i++ ){
            if( enemyBases[i] != null ){
                enemyBases[i].Hide();
            }
        }
        enemyBases.Clear();
    }

    private void Update(){
        if( !playable ){
            return;
        }
        // The camera moves forward one unit per second, which keeps pace with the one meter per
        // second counted below.
        Camera.main.transform.Translate( Vector3.forward * Time.deltaTime, Space.Self );

        meterTime += Time.deltaTime;
        // Subtracting one instead of resetting keeps the fraction: 1.02 becomes 0.02. At most one
        // meter is added per frame.
        if( meterTime > 1 ){
            meterTime--;
            meter++;
            if( meter > User.user.bestMeter ){
                UI.ui.meterText.text = new StringBuilder().Append( "<color=red>BEST  " ).Append( meter ).Append( " M</color>" ).ToString();
            } else {
                UI.ui.meterText.text = new StringBuilder().Append( meter ).Append( " M" ).ToString();
            }
            // Level 1 ends when meter reaches 31, level 2 at 61. On a level-up meter nothing
            // spawns and no step counter moves. The level text is placed 30 units ahead, at spawn
            // distance.
            if( meter > level*30 ){
                level++;
                if( level > User.user.bestLevel ){
                    levelText.SetLevel( level, true );
                } else {
                    levelText.SetLevel( level, false );
                }
                levelText.transform.position = new Vector3( 0, 0, Camera.main.transform.position.z+30 );
            } else {
                // Adding 2 after going below zero takes the counter from -1 to 1, so a base spawns
                // every second meter.
                baseStep--;
                if( baseStep < 0 ){
                    baseStep+=2;
                    positions = new List<int>( positionArray );
                    // Base prefabs cycle with the level. With 3 prefabs, level 4 uses index
                    // (4-1)%3 = 0 again.
                    int index = (level-1)%Assets.assets.enemyBasePrefabs.Length;
                    GameObject eBase = Pool.pool.GetGameObject( Assets.assets.enemyBasePrefabs[index] );
                    int i = Random.Range( 0, positions.Count );
                    eBase.transform.position = new Vector3( positions[i], 0.0f, Camera.main.transform.position.z+30 );
                    // Removes the base's lane and its neighbours. For example, i = 5 (x = -2)
                    // removes x = -3, -2 and -1, and i = 0 removes only -7 and -6.
                    if( i == 0 ){
                        positions.RemoveRange( 0, 2 );
                    } else if( i == positions.Count-1 ){
                        positions.RemoveRange( i-1, 2 );
                    } else {
                        positions.RemoveRange( i-1, 3 );
                    }
                    EnemyBase enemyBase = eBase.GetComponent< EnemyBase >();
                    enemyBase.Init();
                    // Contains keeps the list free of duplicates if the pool hands back an
                    // instance that is already listed.
                    if( !enemyBases.Contains( enemyBase ) ){
                        enemyBases.Add( enemyBase );
                    }
                }
                itemStep--;
                if( itemStep < 0 ){
                    // Random.Range with ints excludes the maximum, so the next item comes 4, 6 or
                    // 8 meters later.
                    itemStep += Random.Range(2, 5)*2;

                    GameObject prefab = null;
                    // p builds cumulative thresholds over 0 to 99. A bomb takes 0 to 54 (55%).
                    // Each of the next eight prefabs takes 5%, for example bombRed 55 to 59 and
                    // hourglass 90 to 94. Magnet takes the remaining 95 to 99.
                    int type = UnityEngine.Random.Range( 0, 100 );
                    int p = 0;
                    if( type < (p +=55) ){
                        prefab = Assets.assets.bombPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.bombRedPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.medipackPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.shieldPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.crossedWrenchesPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.heartPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.starPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.arrowsPrefab;
                    } else if( type < (p +=5) ){
                        prefab = Assets.assets.hourglassPrefab;
                    } else {
                        prefab = Assets.assets.magnetPrefab;
                    }
                    GameObject item = Pool.pool.GetGameObject( prefab );
                    int i = Random.Range( 0, positions.Count );
                    item.transform.position = new Vector3( positions[i], 0.0f, Camera.main.transform.position.z+30 );
                    // Removing the lane stops the enemy spawned in the same meter from landing on
                    // this item.
                    positions.RemoveAt(i);
                    Item iItem = item.GetComponent< Item >();
                    iItem.Init();
                    if( !items.Contains( iItem ) ){
                        items.Add( iItem );
                    }
                }
                enemyStep--;
                // Each level sets the spawn interval and the prefab index. Adding n takes the
                // counter from -1 to n-1, so an enemy appears every n meters: 4 means every fourth
                // meter and 1 every meter. Where an index array is given, one entry is picked
                // uniformly. Past level 20, index 3 or 4 spawns every meter.
                if( enemyStep < 0 ){
                    GameObject prefab2 = null;
                    if( level == 1 ){
                        enemyStep+=4;
                        prefab2 = Assets.assets.enemyPrefabs[0];
                    } else if( level == 2 ){
                        enemyStep+=3;
                        prefab2 = Assets.assets.enemyPrefabs[0];
                    } else if( level == 3 ){
                        enemyStep+=2;
                        prefab2 = Assets.assets.enemyPrefabs[0];
                    } else if( level == 4 ){
                        enemyStep+=4;
                        prefab2 = Assets.assets.enemyPrefabs[1];
                    } else if( level == 5 ){
                        enemyStep+=2;
                        prefab2 = Assets.assets.enemyPrefabs[0];
                    } else if( level == 6 ){
                        enemyStep+=3;
                        prefab2 = Assets.assets.enemyPrefabs[1];
                    } else if( level == 7 ){
                        enemyStep+=4;
                        prefab2 = Assets.assets.enemyPrefabs[2];
                    } else if( level == 8 ){
                        enemyStep+=1;
                        prefab2 = Assets.assets.enemyPrefabs[0];
                    } else if( level == 9 ){
                        enemyStep+=2;
                        prefab2 = Assets.assets.enemyPrefabs[2];
                    } else if( level == 10 ){
                        enemyStep+=4;
                        prefab2 = Assets.assets.enemyPrefabs[3];
                    } else if( level == 11 ){
                        enemyStep+=2;
                        int[] a = new int[]{0,1};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 12 ){
                        enemyStep+=3;
                        int[] a = new int[]{0,2};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 13 ){
                        enemyStep+=3;
                        int[] a = new int[]{1,2};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 14 ){
                        enemyStep+=3;
                        prefab2 = Assets.assets.enemyPrefabs[3];
                    } else if( level == 15 ){
                        enemyStep+=2;
                        int[] a = new int[]{0,1,2};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 16 ){
                        enemyStep+=2;
                        int[] a = new int[]{0,3};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 17 ){
                        enemyStep+=2;
                        int[] a = new int[]{1,3};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 18 ){
                        enemyStep+=2;
                        int[] a = new int[]{2,3};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else if( level == 19 ){
                        enemyStep+=2;
                        prefab2 = Assets.assets.enemyPrefabs[3];
                    } else if( level == 20 ){
                        enemyStep+=1;
                        int[] a = new int[]{0,1,2,3};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    } else{
                        enemyStep+=1;
                        int[] a = new int[]{3,4};
                        int index = UnityEngine.Random.Range(0, a.Length);
                        prefab2 = Assets.assets.enemyPrefabs[a[index]];
                    }
                    GameObject enemy = Pool.pool.GetGameObject( prefab2 );
                    int i = Random.Range( 0, positions.Count );
                    enemy.transform.position = new Vector3( positions[i], 0.0f, Camera.main.transform.position.z+30 );
                    // Frees nothing back. The lane stays taken until the next base spawn rebuilds
                    // positions.
                    positions.RemoveAt(i);
                    Enemy iEnemy = enemy.GetComponent< Enemy >();
                    iEnemy.Init();
                    if( !enemies.Contains( iEnemy ) ){
                        enemies.Add( iEnemy );
                    }
                }
            }
        }
        if( touching && Input.GetMouseButton(0) ){
            Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
            float distance;
            // Raycast fails when the ray is parallel to the plane or points away from it. In that
            // case the hero's goal and the circle keep their last values.
            if( groundPlane.Raycast( ray, out distance ) ){
                Vector3 v = ray.GetPoint( distance );
                Hero.hero.goal = v;
                circle.transform.position = v;
            }
        }
    }
    public void GetItem( Item item ){
        // The item leaves the list before Get runs, so Clear and later scans no longer touch it.
        items.Remove( item );
        item.Get();
    }

    /// <summary>
    /// Damage uses squared distances, so nothing inside the strict radius needs a square root.
    /// </summary>
    public void Explode( Vector3 position, float radius, int damage ){
        if( !playable ){
            return;
        }
        SE.se.Play( Assets.assets.explodeSE, 1f, 1f );
        int defeated = 0;
        for( int i=0; i<enemies.Count; i++ ){
            // Targets with hp at or below zero are skipped, so a kill is never counted twice.
            if( enemies[i] != null && enemies[i].hp > 0 ){
                if( ( enemies[i].transform.position - position ).sqrMagnitude < radius*radius ){
                    bool dead = enemies[i].Damaged( damage );
                    if( dead ){
                        // Each kill scores the running kill count of this blast. Three enemies in
                        // one blast give 1 + 2 + 3 = 6 points, and base kills carry on the same
                        // count.
                        defeated++;
                            GameObject text = Pool.pool.GetGameObject( Assets.assets.popupTextPrefab );
                        text.GetComponent< PopupText >().Popup( enemies[i].transform.position+Vector3.up*0.5f, defeated.ToString() );
                        score += defeated;
                        if( score > User.user.bestScore ){
                            UI.ui.scoreText.text = new StringBuilder().Append( "<color=red>BEST  " ).Append( score ).Append( "</color>" ).ToString();
                        } else {
                            UI.ui.scoreText.text = new StringBuilder().Append( "SCORE  " ).Append( score ).ToString();
                        }
                        explodedEnemies++;
                    }
                }
            }
        }
        for( int i=0; i<enemyBases.Count; i++ ){
            // Bases culled behind the camera stay listed until reused, so inactive ones are skipped.
            if( enemyBases[i] != null && enemyBases[i].hp > 0 && enemyBases[i].gameObject.activeSelf ){
                if( ( enemyBases[i].transform.position - position ).sqrMagnitude < radius*radius ){
                    bool dead = enemyBases[i].Damaged( damage );
                    if( dead ){
                        defeated++;
                            GameObject text = Pool.pool.GetGameObject( Assets.assets.popupTextPrefab );
                        text.GetComponent< PopupText >().Popup( enemyBases[i].transform.position+Vector3.up*0.5f, defeated.ToString() );
                        score += defeated;
                        if( score > User.user.bestScore ){
                            UI.ui.scoreText.text = new StringBuilder().Append( "<color=red>BEST  " ).Append( score ).Append( "</color>" ).ToString();
                        } else {
                            UI.ui.scoreText.text = new StringBuilder().Append( "SCORE  " ).Append( score ).ToString();
                        }
                        explodedBases++;
                    }
                }
            }
        }
        // The hero takes the same damage when inside the radius, whatever was killed.
        if( ( Hero.hero.transform.position - position ).sqrMagnitude < radius*radius ){
            Hero.hero.Damaged( damage );
        }
    }

    /// <summary>
    /// Changes the animator speed only of enemies listed at the time of the call.
    /// </summary>
    public void EnemySpeedChangee( float speed ){
        for( int i=0; i<enemies.Count; i++ ){
            if( enemies[i] != null ){
                enemies[i].animator.speed = speed;
            }
        }
    }

    public void Pause(){
        playable = false;
        // A time scale of zero makes deltaTime zero, which freezes camera movement and meter
        // counting.
        Time.timeScale = 0;
    }
    public void Unpause(){
        playable = true;
        Time.timeScale = 1;
    }

    public void Down(){
        playable = false;
        
        BGM.bgm.Stop();

        // Scaled time applies, so the prompt is delayed for as long as timeScale is zero.
        StartCoroutine( AskContinue() );
    }
    IEnumerator AskContinue(){
        yield return new WaitForSeconds( 1.0f );
        UI.ui.AskContinue();
    }

    public void Continue(){
        // Play clears this flag again.
        continued = true;

        SE.se.Play( Assets.assets.cureSE, 1f, 1f );

        BGM.bgm.Play();
        
        // Analytics is sent only outside the editor and off test devices.
        if( !Application.isEditor && !TestDevice.testDevice.isTestDevice ){
            Analytics.googleAnalytics.LogEvent( new EventHitBuilder().SetEventCategory("Game").SetEventAction("Continue").SetEventLabel( Master.master.heroParams[User.user.hero].name ).SetEventValue(1).SetCustomMetric(1, meter.ToString()) );
        }
        // The hero is restored before playable lets Update and Explode run again.
        Hero.hero.Continue();
        playable = true;
    }

    public void GameOver(){
        playable = false;
        
        // Example: 95 meters, score 40, 12 enemies and 3 bases give 150 coins.
        int coin = meter+score+explodedEnemies+explodedBases;

        StringBuilder sb = new StringBuilder();
        // The result text compares against the saved bests before they are overwritten below.
        // Reversing that order would mean no red BEST line ever shows.
        if( level > User.user.bestLevel ){
            sb.Append( "<color=red>" ).Append( "LEVEL  " ).Append( level ).Append( "</color>" ).AppendLine();
        } else {
            sb.Append( "LEVEL  " ).Append( level ).AppendLine();
        }
        if( meter > User.user.bestMeter ){
            sb.Append( "<color=red>" ).Append( "BEST DISTANCE  " ).Append( meter ).Append( " M" ).Append( "</color>" ).AppendLine();
        } else {
            sb.Append( "DISTANCE  " ).Append( meter ).Append( " M" ).AppendLine();
        }
        if( score > User.user.bestScore ){
            sb.Append( "<color=red>" ).Append( "BEST SCORE  " ).Append( score ).Append( "</color>" ).AppendLine();
        } else {
            sb.Append( "SCORE  " ).Append( score ).AppendLine();
        }
        sb.Append( "EXPLODED ENEMIES  " ).Append( explodedEnemies ).AppendLine();
        sb.Append( "EXPLODED BASES  " ).Append( explodedBases ).AppendLine();
        sb.Append( "COIN  +" ).Append( coin );

        UI.ui.resultText.text = sb.ToString();

        // Receives the coin totals before and after the award, ahead of the actual addition.
        UI.ui.GameOverCoin( User.user.coin, User.user.coin + coin );
        User.user.coin += coin;
        User.user.totalMeter += meter;

        if( level > User.user.bestLevel ){
            User.user.bestLevel = level;
        }
        if( score > User.user.bestScore ){
            User.user.bestScore = score;
            SocialUtility.ReportScore( score );
        }
        if( meter > User.user.bestMeter ){
            User.user.bestMeter = meter;
            SocialUtility.ReportMeter( meter );
        }
        // Achievements 0 to 3 are reported when the run reached levels 5, 10, 15 and 20, and only
        // if their flags are still unset.
        if( !User.user.achievements[0] && level > 4 ){
            SocialUtility.ReportAchievements(0);
        }
        if( !User.user.achievements[1] && level > 9 ){
            SocialUtility.ReportAchievements(1);
        }
        if( !User.user.achievements[2] && level > 14 ){
            SocialUtility.ReportAchievements(2);
        }
        if( !User.user.achievements[3] && level > 19 ){
            SocialUtility.ReportAchievements(3);
        }

        // Saves only after every User field for this run is updated.
        SaveLoad.Save();

        if( !Application.isEditor && !TestDevice.testDevice.isTestDevice ){
            Analytics.googleAnalytics.LogEvent( new EventHitBuilder().SetEventCategory("Game").SetEventAction("Over").SetEventLabel( Master.master.heroParams[User.user.hero].name ).SetEventValue(1).SetCustomMetric(1, meter.ToString()) );
        }

        StartCoroutine( GameOverDelay() );
    }
    private IEnumerator GameOverDelay(){
        yield return new WaitForSeconds( 0.3f );
        Interrupt();
    }

    /// <summary>
    /// Odd-numbered game overs (first, third and so on) show an interstitial. Even-numbered ones
    /// may show the rate dialog once, if rating is offered and total meters exceed 300.
    /// </summary>
    private void Interrupt(){
        if( interruptCount == 0 ){
            Ad.ad.ShowInterstitial();

            if( !Application.isEditor && !TestDevice.testDevice.isTestDevice ){
                Analytics.googleAnalytics.LogEvent( "Ad", "Interstitial", "Show", 1 );
            }
        } else if( interruptCount == 1 ){
            if( User.user.offerRate && !askedRate && User.user.totalMeter > 300 ){
                askedRate = true;
                RateMyApp.rateMyApp.RateDialog();
            }
        }
        interruptCount ++;
        if( interruptCount == 2 ){
            interruptCount = 0;
        }
    }
}
