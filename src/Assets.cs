/*
 * Holds sprites, sound clips, prefabs, animator controllers and textures set in the inspector.
 * Awake publishes the instance through a static field, so other scripts read these assets as
 * Assets.assets instead of holding their own references.
 */
using UnityEngine;

public class Assets : MonoBehaviour
{

    /// <summary>
    /// Reads are reliable from Start onward, as in BGM.Start. A read from another script's Awake
    /// depends on the order in which Unity calls Awake.
    /// </summary>
    public static Assets assets;

    public Sprite playButton;
    public Sprite retryButton;
    public Sprite bgmOnButton;
    public Sprite bgmOffButton;
    public Sprite seOnButton;
    public Sprite seOffButton;

    public AudioClip buttonSE;
    public AudioClip damageSE;
    public AudioClip shieldSE;
    public AudioClip explodeSE;
    public AudioClip deadSE;
    public AudioClip powerupSE;
    public AudioClip pickItemSE;
    public AudioClip putItemSE;
    public AudioClip countdownSE;
    public AudioClip meterSE;
    public AudioClip clockSE;
    public AudioClip cureSE;
    public AudioClip footstepSE;
    /// <summary>
    /// BGM.Start assigns this clip to its looping AudioSource.
    /// </summary>
    public AudioClip bgm;

    public GameObject[] enemyPrefabs;
    public GameObject[] enemyBasePrefabs;
    public Material deadParticleMaterial;
    public GameObject deadPatrticlePrefab;
    /// <summary>
    /// Enemy.Damaged and EnemyBase.Damaged place instances of this prefab at the hit position and
    /// destroy each one after one second.
    /// </summary>
    public GameObject explodePrefab;
    public GameObject circlePrefab;
    public GameObject popupTextPrefab;
    public GameObject bombPrefab;
    public GameObject bombRedPrefab;
    public GameObject medipackPrefab;
    public GameObject shieldPrefab;
    public GameObject crossedWrenchesPrefab;
    public GameObject heartPrefab;
    public GameObject starPrefab;
    public GameObject arrowsPrefab;
    public GameObject hourglassPrefab;
    public GameObject magnetPrefab;

    public RuntimeAnimatorController[] heroControllers;
    public Texture[] heroParticleTextures;

    // Use this for initialization
    void Awake()
    {
        assets = this;
    }
}
