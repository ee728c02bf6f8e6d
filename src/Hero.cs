/*
 * Drives the single player character. Init loads per-index stats from Master and Assets, resets
 * the HP slider, shield and item slots, and then activates the object. Each frame, Update counts
 * down the shield, walks toward goal and applies heavy damage when the hero gets too close to the
 * camera. Collisions either stock or use items, or take damage from active enemies through
 * Damaged, which can end the run via Game.Down.
 */
using DG.Tweening;
using UnityEngine;

public class Hero : MonoBehaviour
{
	// ゲーム画面内にひとつしかないので、staticでもおｋ
	public static Hero hero;

	public Animator animator;
	public SpriteRenderer modelSprite;
	public SpriteRenderer shadowSprite;
	public SpriteRenderer shieldSprite;

	// ゲームや進行状況で変化しうるステータスなのでpublic
	public int maxhp;
	public int hp;
	public int attack;
	public float speed;
	public int capacity;

	public float shieldTime;

	// setterを設定しているので、goalが変更されるとDecideDirectionが実行される
	// （移動方向に合わせてアニメーション切り替え）
	private Vector3 _goal;
	public Vector3 goal
	{
		get { return _goal; }
		set
		{
			_goal = value;
			DecideDirection();
		}
	}

	private Item[] items = new Item[10];

	void Awake()
	{
		hero = this;
	}

	public void Init(int index)
	{
		animator.runtimeAnimatorController = Assets.assets.heroControllers[index];

		Assets.assets.deadParticleMaterial.mainTexture = Assets.assets.heroParticleTextures[index];

		maxhp = Master.master.heroParams[index].maxhp;
		attack = Master.master.heroParams[index].attack;
		// The master speed is scaled down by ten, so a value of 30 moves 3 units per second in
		// Update's Translate.
		speed = Master.master.heroParams[index].speed * 0.1f;
		capacity = Master.master.heroParams[index].capacity;

		transform.position = new Vector3(0, 0, -4f);
		// Setting goal to the current position leaves the distance check in Update below its
		// threshold, so the hero starts standing. The Play that follows forces the down-facing
		// clip whatever DecideDirection picked.
		goal = transform.position;
		animator.Play("walk_d");

		modelSprite.flipX = false;
		shadowSprite.flipX = false;

		animator.speed = 1f;

		hp = maxhp;
		// 最大HPに合わせてHP用スライダーの長さ・目盛を設定
		UI.ui.hpSlider.GetComponent<RectTransform>().sizeDelta = new Vector2(maxhp, 25f);
		// Slider values are offset by one. With maxhp 10 the maximum is 9 and full HP shows 9, and
		// every later hp change keeps this hp - 1 mapping.
		UI.ui.hpSlider.maxValue = maxhp - 1;
		UI.ui.hpSlider.value = hp - 1;
		UI.ui.hpSlider.fillRect.gameObject.SetActive(true);
		UI.ui.MoveHpSlider(transform.position + Vector3.up * 1.5f);

		shieldTime = 0;
		shieldSprite.gameObject.SetActive(false);

		// アイテム
		for (int i = 0; i < items.Length; i++)
		{
			// アイテムが入ったままならそれを削除
			if (items[i] != null)
			{
				items[i].gameObject.SetActive(false);
				items[i] = null;
			}
		}
		for (int i = 0; i < items.Length; i++)
		{
			// 所持可能数分だけスロットを表示
			UI.ui.itemSlots[i].gameObject.SetActive(i < capacity);
			UI.ui.slotImages[i].color = new Color(1, 1, 1, 0);
		}

		gameObject.SetActive(true);
	}

	void Update()
	{
		if (!Game.game.playable)
			return;

		// 無敵時間中なら、色に変化をつけて、時間になったら消失判定
		if (shieldTime > 0)
		{
			shieldTime -= Time.deltaTime;
			// Alpha equals the clamped remaining time, so the shield stays opaque until its last
			// second and then fades. For example, 0.4 s left gives alpha 0.4.
			shieldSprite.color = new Color(1, 0.8f, 1, Mathf.Clamp01(shieldTime));
			if (shieldTime <= 0)
				shieldSprite.gameObject.SetActive(false);
		}

		// 目標地点との差分ベクトル（移動先の方向と距離）がある程度あれば目標地点に移動
		if ((goal - transform.position).sqrMagnitude > 0.01f)
		{
			SE.se.PlayFootStep();
			transform.Translate((goal - transform.position).normalized * Time.deltaTime * speed);
			animator.speed = 3f;
		}
		else
		{
			SE.se.StopFootStep();
			animator.speed = 1f;
		}

		// HP用スライダーの位置を調整
		UI.ui.MoveHpSlider(transform.position + Vector3.up * 1.5f);

		// 進路上のカメラに近すぎる位置に来たら
		if ((transform.position.z - Camera.main.transform.position.z) < 5)
		{
			Game.game.outside = true;
			if (shieldTime > 0)
			{
				shieldTime = 0;
				shieldSprite.gameObject.SetActive(false);
			}
			Damaged(100);
		}
	}

	// 進行方向を決める
	private void DecideDirection()
	{
		// Direction comes from the offset between goal and the position at the moment this runs.
		Direction dir = Util.GetDirection(goal - transform.position);
		switch (dir)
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
			// Left-facing cases reuse the right-facing clips and mirror both the model and shadow
			// sprites.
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

	void OnCollisionEnter(Collision collision)
	{
		Item item = collision.collider.GetComponent<Item>();
		if (item != null)
		{
			// ストックアイテムならストック（空きがない場合は離れるまで取得不能）
			if (item.stockable)
			{
				// When every slot below capacity is full, the item is neither stored nor reported
				// to Game.GetItem.
				for (int i = 0; i < capacity; i++)
				{
					if (items[i] == null)
					{
						items[i] = item;
						UI.ui.slotImages[i].sprite = item.modelSprite.sprite;
						UI.ui.slotImages[i].DOFade(1f, 0.5f);
						Game.game.GetItem(item);
						break;
					}
				}
			}
			else
			{
				Game.game.GetItem(item);
				item.Use();
			}
			DecideDirection();
		}
		else
		{
			// 出現したあとのみ衝突判定をもらう
			Enemy enemy = collision.collider.GetComponent<Enemy>();
			// Enemies that are not active cause no damage.
			if (enemy != null && enemy.active)
			{
				Damaged(enemy.attack);
				enemy.Init();
			}
		}
	}

	// ダメージ処理
	public void Damaged(int damage)
	{
		// While shielded, the whole hit is absorbed and only a pulse tween plays, so hp is
		// unchanged.
		if (shieldTime > 0)
		{
			SE.se.Play(Assets.assets.shieldSE, 1f, 1f);
			shieldSprite.transform.DOScaleX(1.2f, 0.5f).SetEase(Master.master.animCurve);
			shieldSprite.transform.DOScaleY(1.2f, 0.5f).SetEase(Master.master.animCurve2).OnComplete(() => shieldSprite.transform.localScale = Vector3.one);
		}
		else
		{
			hp -= damage;
			UI.ui.hpSlider.value = hp - 1;
			// At zero or below, the spawned particle is destroyed after one second, and
			// deactivating the hero stops Update until Init or Continue reactivates it.
			if (hp < 1)
			{
				UI.ui.hpSlider.fillRect.gameObject.SetActive(false);
				GameObject obj = Instantiate(Assets.assets.deadPatrticlePrefab);
				obj.transform.position = hero.transform.position;
				Destroy(obj, 1);
				SE.se.StopFootStep();
				SE.se.Play(Assets.assets.deadSE, 1f, 1f);
				Game.game.Down();
				gameObject.SetActive(false);
			}
			else
			{
				SE.se.Play(Assets.assets.damageSE, 1f, 1f);
				transform.DOScaleX(1.5f, 0.5f).SetEase(Master.master.animCurve);
				// The bounce ends by restoring scale one, so repeated hits don't accumulate scale.
				transform.DOScaleY(1.5f, 0.5f).SetEase(Master.master.animCurve2).OnComplete(() => transform.localScale = Vector3.one);
			}
		}
	}

	public void Continue()
	{
		hp = maxhp;
		UI.ui.hpSlider.value = hp - 1;
		UI.ui.hpSlider.fillRect.gameObject.SetActive(true);
		gameObject.SetActive(true);
		hero.shieldSprite.gameObject.SetActive(true);
		// Shield time is added, so 2 s left becomes 9 s.
		hero.shieldTime += 7f;
	}

	public void Cured(int cure)
	{
		hp += cure;
		// Healing is capped: hp 8, maxhp 10, cure 5 gives 10.
		if (hp > maxhp)
		{
			hp = maxhp;
		}
		UI.ui.hpSlider.value = hp - 1;
	}

	// ボタンが押されたときに呼ばれる
	public void UseItem(int index)
	{
		Item item = items[index];
		if (item != null)
		{
			// The slot is freed before Use, so the same index can accept a new item right away.
			items[index] = null;
			UI.ui.slotImages[index].transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 8, 1f)
									.OnComplete(() => UI.ui.slotImages[index].transform.DOScale(Vector3.one, 0.3f));
			UI.ui.slotImages[index].DOFade(0, 0.5f);
			item.Use();
		}
	}
}
