using UnityEngine;
using DG.Tweening;

public class BGM : MonoBehaviour
{

    public static BGM bgm;

    AudioSource source;
    Tweener tweener;

    // Use this for initialization
    void Awake()
    {
        bgm = this;
    }

    void Start()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.loop = true;
        source.volume = 0.5f;
        source.clip = Assets.assets.bgm;
    }

    public void Play()
    {
        if (!User.user.bgm) return;

        // Kills a running fade so that its OnComplete does not stop the track that was just
        // restarted.
        if (tweener != null) tweener.Kill(false);

        // Restores the volume set in Start, which a Stop fade lowered to zero.
        source.volume = 0.5f;
        source.Play();
    }

    public void Stop()
    {
        tweener = source.DOFade(0, 0.5f).OnComplete(() => {
            source.Stop();
        });
    }
}
