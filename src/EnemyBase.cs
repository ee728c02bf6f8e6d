/*
 * Target with hit points and no movement. It deactivates once behind the main camera on z. A
 * lethal hit spawns an explosion and deactivates it.
 */
using UnityEngine;

public class EnemyBase : MonoBehaviour {

    public SpriteRenderer modelSprite;
    public SpriteRenderer shadowSprite;
    public int maxhp;
    public int hp;

    public void Init()
    {
        hp = maxhp;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Compares only z. When the object's z falls below the camera's, it is hidden.
        if (transform.position.z - Camera.main.transform.position.z < 0) gameObject.SetActive(false);
    }

    public bool Damaged(int damage)
    {
        hp -= damage;
        if (hp < 1)
        {
            GameObject explode = Instantiate(Assets.assets.explodePrefab);
            explode.transform.position = transform.position;
            Destroy(explode, 1f);

            gameObject.SetActive(false);
            return true; // dead
        }
        // Unlike Enemy.Damaged, a hit that does not kill spawns no explosion.
        return false;
    }

}
