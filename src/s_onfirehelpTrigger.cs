/*
 * Handles a bubble collider entering this object's trigger during the fire demos. A bubble not
 * already disabled is greyed out, and three named bubbles also play an extra effect. Bubble 11
 * shows a pooled glass break, bubble 8 explodes and disables neighbours 14, 15 and 9, and bubble
 * 29 launches a skull blast.
 */
using UnityEngine;

public class s_onfirehelpTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other){
		// Disabled bubbles are skipped, so each bubble's effect fires at most once until its
		// sprite is reset.
		if (!other.GetComponent<tk2dSprite> ().CurrentSprite.name.Contains ("disable_")) {
			tk2dSprite sprite = other.GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName ("disable_1_0");
			if (other.name.Contains ("bubble_fire_11")) {
				callParticle ("glass break", other.transform);
			} else if (other.name.Contains ("bubble_fire_8")) {
				other.transform.GetChild (0).gameObject.SetActive (false);
				Transform explosion = PopupManager.sInstance.SpawnObjectFromResource ("Particles", "explosion V 2").transform;

				explosion.transform.parent = other.transform;
				explosion.position = new Vector3(other.transform.position.x,other.transform.position.y,other.transform.position.z - 0.5f);
				explosion.gameObject.SetActive (true);
				Destroy (explosion.gameObject, 1.5f);
				GameObject parent = transform.parent.gameObject;
				// The neighbours are found under this object's parent and set straight to
				// disabled, so later contact with them plays nothing.
				tk2dSprite neighbour_sprite = parent.transform.Find ("bubble_fire_14").GetComponent<tk2dSprite>();
				neighbour_sprite.spriteId = neighbour_sprite.GetSpriteIdByName ("disable_1_0");
				neighbour_sprite = parent.transform.Find ("bubble_fire_15").GetComponent<tk2dSprite>();
				neighbour_sprite.spriteId = neighbour_sprite.GetSpriteIdByName ("disable_1_0");
				neighbour_sprite = parent.transform.Find ("bubble_fire_9").GetComponent<tk2dSprite>();
				neighbour_sprite.spriteId = neighbour_sprite.GetSpriteIdByName ("disable_1_0");
			}else if (other.name.Contains ("bubble_fire_29")) {
				Transform skull_blast = PopupManager.sInstance.SpawnObjectFromResource ("Particles", "Skull_Blast").transform;
				skull_blast.transform.parent = other.transform;
				skull_blast.transform.localPosition = new Vector3(0f,0f,-1f);
				// These tweens leave out ignoretimescale, so they follow Time.timeScale: the blast
				// grows to 2.5, then after 1 s drops to y -8.
				iTween.ScaleTo(skull_blast.gameObject, iTween.Hash("x", (2.5f), "y", (2.5f), "speed", 15, "easeType", iTween.EaseType.linear));
				iTween.MoveTo(skull_blast.gameObject, iTween.Hash("delay", 1.0f,"y", (-8f), "speed", 15, "easeType", iTween.EaseType.easeInCirc));
				if (Constants.SOUND_STATUS == 1) {
					skull_blast.GetComponent<AudioSource> ().Play ();
				}
				Destroy(skull_blast.gameObject,3.5f);
			}
		}
	}
	/// <summary>
	/// Same pooled spawn as in s_keyHelp: offset shifts y, zoffset shifts z, and
	/// despawnParticleForFreezeHelp receives the particle afterwards.
	/// </summary>
	void callParticle (string particle_name,Transform Go,float offset=0.0f,float zoffset=-0.2f)
	{
		Transform particle = s_classic_gameplay.sInstance.ParticlePool.Spawn(s_classic_gameplay.sInstance.ParticlePool.prefabs[particle_name]);
		particle.transform.position = new Vector3(Go.position.x, Go.position.y+offset,Go.position.z+zoffset);
		particle.gameObject.SetActive (true);
		s_classic_gameplay.sInstance.despawnParticleForFreezeHelp(particle);
	}
}
