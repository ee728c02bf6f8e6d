/*
 * Moves an enemy toward the hero, or toward the magnet item while one exists, and re-aims once per
 * second while the game is playable. Init restores hp and leaves the enemy half transparent and
 * still. The first one-second tick makes it opaque and starts its movement. An hourglass item cuts
 * movement to a fifth and, if present at Init, sets animation speed to 0.2. Damaged spawns an
 * explosion on every hit and deactivates the enemy once hp drops below 1.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
 
    public Animator animator;
    public SpriteRenderer modelSprite;
    public SpriteRenderer shadowSprite;

    public Vector3 goal;

    /// <summary>
    /// Seconds gathered since the last re-aim.
    /// </summary>
    float mytime;
    public bool active;
    public int maxhp;
    public int hp;
    public int attack;
    public float speed;

    public void Init()
    {
        hp = maxhp;
        goal = Hero.hero.transform.position;

        // A magnet item replaces the hero as the target.
        if (Game.game.magnetItem != null) goal = Game.game.magnetItem.transform.position;

        DecideDirection();
        // The enemy does not move until Update's first one-second tick, so each spawn waits about
        // a second.
        active = false;

        Color color = modelSprite.color;
        color.a = 0.5f;
        modelSprite.color = color;

        mytime = 0;
        animator.speed = 1;

        // Animation speed is set only here, so an hourglass that appears after Init leaves this
        // enemy animating at speed 1.
        if (Game.game.hourglassItem != null) animator.speed = 0.2f;
    }

	// Update is called once per frame
	void Update ()
    {
        if (!Game.game.playable) return;

        mytime += Time.deltaTime;
        // Subtracting 1 keeps the leftover time. For example, mytime 0.98 plus a 0.05 frame gives
        // 1.03, which re-aims and leaves 0.03.
        if (mytime > 1)
        {
            mytime--;
            goal = Hero.hero.transform.position;

            if(Game.game.magnetItem != null) goal = Game.game.magnetItem.transform.position;

            DecideDirection();

            if (!active)
            {
                active = true;
                Color color = modelSprite.color;
                color.a = 1;
                modelSprite.color = color;
            }
        }

        if (active)
        {
            // 0.01 is a squared distance, so the enemy stops within 0.1 units of the goal.
            if ((goal - transform.position).sqrMagnitude > 0.01f)
            {
                // The step is speed × 0.1 units per second, or × 0.02 with an hourglass. For
                // example, speed 10 moves 1 unit/s, or 0.2 unit/s.
                if (Game.game.hourglassItem == null)
                    transform.Translate((goal - transform.position).normalized * Time.deltaTime * speed * 0.1f);
                else
                    transform.Translate((goal - transform.position).normalized * Time.deltaTime * speed * 0.02f);
            }
        }
	}

    /// <summary>
    /// Left-facing directions reuse the right-facing clips with both sprites flipped on X. Every
    /// other value, down included, plays walk_d.
    /// </summary>
    void DecideDirection()
    {
        Direction d = Util.GetDirection(goal - transform.position);

        switch(d)
        {
            case Direction.up:
                animator.Play("walk_u");
                modelSprite.flipX = false;
                shadowSprite.flipX = false;
                break;
            case Direction.upRight:
                animator.Play("walk_ur");
                modelSprite.flipX = false;
                shadowSprite.flipX = false;
                break;
            case Direction.upLeft:
                animator.Play("walk_ur");
                modelSprite.flipX = true;
                shadowSprite.flipX = true;
                break;
            case Direction.right:
                animator.Play("walk_r");
                modelSprite.flipX = false;
                shadowSprite.flipX = false;
                break;
            case Direction.left:
                animator.Play("walk_r");
                modelSprite.flipX = true;
                shadowSprite.flipX = true;
                break;
            case Direction.downRight:
                animator.Play("walk_dr");
                modelSprite.flipX = false;
                shadowSprite.flipX = false;
                break;
            case Direction.downLeft:
                animator.Play("walk_dr");
                modelSprite.flipX = true;
                shadowSprite.flipX = true;
                break;
            default:
                animator.Play("walk_d");
                modelSprite.flipX = false;
                shadowSprite.flipX = false;
                break;
        }
    }

    /// <summary>
    /// Returns true when the hit kills. For example, hp 3 and damage 3 leave 0, which is below 1,
    /// so the enemy dies.
    /// </summary>
    public bool Damaged(int damage)
    {
        hp -= damage;
        if(hp < 1)
        {
            GameObject explode = Instantiate(Assets.assets.explodePrefab);
            explode.transform.position = transform.position;
            Destroy(explode, 1f);

            gameObject.SetActive(false);
            return true; // dead
        }
        else
        {
            GameObject explode = Instantiate(Assets.assets.explodePrefab);
            explode.transform.position = transform.position;
            Destroy(explode, 1f);
            return false;
        }
    }

    /// <summary>
    /// Deactivates without an explosion.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
