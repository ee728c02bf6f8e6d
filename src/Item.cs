/*
 * Runs a pickup object through its life. Init makes it visible and collectable, and Get plays the
 * pickup sound and tweens. Use then applies an effect chosen by the GameObject's name. Update
 * deactivates items that are still collectable once they fall behind the main camera on z. Effects
 * draw on shared singletons (Hero.hero, Game.game, UI.ui, Pool.pool) and use chained DOTween fade
 * and scale tweens. Timed items register themselves on Game.game so that a newer one can take
 * over.
 */
using UnityEngine;
using DG.Tweening;

public class Item : MonoBehaviour {
	public SpriteRenderer modelSprite;
	public SpriteRenderer shadowSprite;
	public new Collider collider;
	public bool stockable;
	/// <summary>
	/// Restores the collider, scale and colours that Get and Use change, so a reused object starts
	/// visible and collectable again.
	/// </summary>
	public void Init(){
		collider.enabled=true;
		modelSprite.transform.localScale=Vector3.one;
		modelSprite.color=Color.white;
		shadowSprite.color=Color.black;
	}
	/// <summary>
	/// Turning the collider off also stops Update from culling the item. Stockable items stay
	/// active, faded out at scale 1.5, so Use can later move them and fade them back in. Other
	/// items deactivate when their 0.5 s scale tween completes.
	/// </summary>
	public void Get(){
		collider.enabled=false;
		modelSprite.DOFade(0,0.5f);
		shadowSprite.DOFade(0,0.5f);
		if(stockable){
			SE.se.Play(Assets.assets.pickItemSE,1,1);
			modelSprite.transform.DOScale(Vector3.one*1.5f,0.5f);
		}
		else{
			SE.se.Play(Assets.assets.powerupSE,1,1);
			modelSprite.transform.DOScale(Vector3.one*1.5f,0.5f)
				.OnComplete(()=>gameObject.SetActive(false));
		}
	}
	public void Hide(){
		gameObject.SetActive(false);
	}
	void Update(){
		// Only collectable items are culled. For example, an item at z 3 with the camera at z 5
		// gives -2 < 0, so it is deactivated.
		if(collider.enabled){
			if(transform.position.z-Camera.main.transform.position.z<0){
				gameObject.SetActive(false);
			}
		}
	}
	public void Use(){
		// The cases match Unity's instantiated names, which end in "(Clone)". Any other name does
		// nothing.
		switch(name){
			case "Bomb(Clone)":
				SE.se.Play(Assets.assets.putItemSE,1,1);
				var go =Pool.pool.GetGameObject(Assets.assets.circlePrefab);
				go.transform.position=Hero.hero.transform.position;
				go.transform.localScale=Vector3.one*8;
				var sr=go.GetComponent<SpriteRenderer>();
				sr.DOFade(1,0.5f);
				transform.position=Hero.hero.transform.position;
				modelSprite.DOFade(1,0.5f);
				shadowSprite.DOFade(1,0.5f);
				modelSprite.transform.localScale=Vector3.one;
				// The 0.5 s pulse repeats five times, so the blast comes about 2.5 s later. The
				// red bomb runs 10 loops (about 5 s), uses a circle scaled 16, a radius of 8 and
				// attack+30.
				modelSprite.transform.DOScale(1.5f,0.5f)
					.SetLoops(5)
					.OnComplete(()=>{
						sr.DOFade(0,0.2f);
						modelSprite.DOFade(0,0.2f);
						shadowSprite.DOFade(0,0.2f);
						modelSprite.transform.DOScale(5,0.2f)
							.OnComplete(()=>{
								go.SetActive(false);
								gameObject.SetActive(false);
							});
						// The explosion fires as soon as the pulse ends, without waiting for the
						// 0.2 s burst. The circle and the item deactivate only when the scale-to-5
						// tween finishes.
						Game.game.Explode(transform.position,4,Hero.hero.attack);
					});
				break;
			case "Bomb_Red(Clone)":
				SE.se.Play(Assets.assets.putItemSE,1,1);
				var go2 =Pool.pool.GetGameObject(Assets.assets.circlePrefab);
				go2.transform.position=Hero.hero.transform.position;
				go2.transform.localScale=Vector3.one*16;
				var sr2=go2.GetComponent<SpriteRenderer>();
				sr2.DOFade(1,0.5f);
				transform.position=Hero.hero.transform.position;
				modelSprite.DOFade(1,0.5f);
				shadowSprite.DOFade(1,0.5f);
				modelSprite.transform.localScale=Vector3.one;
				modelSprite.transform.DOScale(1.5f,0.5f)
					.SetLoops(10)
					.OnComplete(()=>{
						sr2.DOFade(0,0.2f);
						modelSprite.DOFade(0,0.2f);
						shadowSprite.DOFade(0,0.2f);
						modelSprite.transform.DOScale(5,0.2f)
							.OnComplete(()=>{
								go2.SetActive(false);
								gameObject.SetActive(false);
							});
						Game.game.Explode(transform.position,8,Hero.hero.attack+30);
					});
				break;
			case "Medipack(Clone)":
				SE.se.Play(Assets.assets.cureSE,1,1);
				Hero.hero.Cured(30);
				gameObject.SetActive(false);
				break;
			case "Shield(Clone)":
				SE.se.Play(Assets.assets.shieldSE,1,1);
				Hero.hero.shieldSprite.gameObject.SetActive(true);
				Hero.hero.shieldTime+=7;
				gameObject.SetActive(false);
				break;
			case "CrossedWrenches(Clone)":
				// Capacity tops out at 10. The new slot index is capacity-1, so going from 3 to 4
				// enables itemSlots[3], with its image fully transparent.
				if(Hero.hero.capacity<10){
					Hero.hero.capacity++;
					UI.ui.itemSlots[Hero.hero.capacity-1].gameObject.SetActive(true);
					UI.ui.slotImages[Hero.hero.capacity-1].color=new Color(1,1,1,0);
					var popup1=Pool.pool.GetGameObject(Assets.assets.popupTextPrefab);
					popup1.GetComponent<PopupText>().Popup(Hero.hero.transform.position+Vector3.up*1.8f,"ITEM SLOT");
				}
				break;
			case "Heart(Clone)":
				Hero.hero.maxhp+=10;
				// The bar width follows maxhp, so maxhp 110 gives a 110-by-25 bar. The slider's
				// max and value are both shifted down by one.
				UI.ui.hpSlider.GetComponent<RectTransform>().sizeDelta=new Vector2(Hero.hero.maxhp,25);
				UI.ui.hpSlider.maxValue=Hero.hero.maxhp-1;
				UI.ui.hpSlider.value=Hero.hero.hp-1;
				var popup2=Pool.pool.GetGameObject(Assets.assets.popupTextPrefab);
				popup2.GetComponent<PopupText>().Popup(Hero.hero.transform.position+Vector3.up*1.8f,"MAX HP UP");
				break;
			case "Star(Clone)":
				Hero.hero.attack+=5;
				var popup3=Pool.pool.GetGameObject(Assets.assets.popupTextPrefab);
				popup3.GetComponent<PopupText>().Popup(Hero.hero.transform.position+Vector3.up*1.8f,"ATTACK UP");
				break;
			case "Arrows(Clone)":
				Hero.hero.speed+=0.5f;
				var popup4=Pool.pool.GetGameObject(Assets.assets.popupTextPrefab);
				popup4.GetComponent<PopupText>().Popup(Hero.hero.transform.position+Vector3.up*1.8f,"SPEED UP");
				break;
			case "Hourglass(Clone)":
				SE.se.Play(Assets.assets.clockSE,1,4);
				Game.game.hourglassItem=gameObject;
				Game.game.EnemySpeedChangee(0.2f);
				transform.position=Hero.hero.transform.position;
				modelSprite.DOFade(1,0.5f);
				shadowSprite.DOFade(1,0.5f);
				modelSprite.transform.localScale=Vector3.one;
				modelSprite.transform.DOScale(1.5f,0.5f)
					.SetLoops(10)
					.OnComplete(()=>{
						modelSprite.DOFade(0,1);
						shadowSprite.DOFade(0,1);
						modelSprite.transform.DOScale(0.5f,1)
							.OnComplete(()=>{
								// Only the hourglass still registered restores enemy speed, after
								// 10 pulses plus a 1 s fade. If a newer hourglass replaced it,
								// this one just deactivates and leaves the slowdown running.
								if(Game.game.hourglassItem==gameObject){
									Game.game.hourglassItem=null;
									Game.game.EnemySpeedChangee(1);
								}
								gameObject.SetActive(false);
							});
					});
				break;
			case "Magnet(Clone)":
				SE.se.Play(Assets.assets.putItemSE,1,1);
				Game.game.magnetItem=gameObject;
				transform.position=Hero.hero.transform.position;
				modelSprite.DOFade(1,0.5f);
				shadowSprite.DOFade(1,0.5f);
				modelSprite.transform.localScale=Vector3.one;
				modelSprite.transform.DOScale(1.5f,0.5f)
					.SetLoops(10)
					.OnComplete(()=>{
						modelSprite.DOFade(0,1);
						shadowSprite.DOFade(0,1);
						modelSprite.transform.DOScale(0.5f,1)
							.OnComplete(()=>{
								// The same ownership check keeps an older magnet from clearing a
								// newer one's registration.
								if(Game.game.magnetItem==gameObject){
									Game.game.magnetItem=null;
								}
								gameObject.SetActive(false);
							});
					});
				break;
		}

	}
}
