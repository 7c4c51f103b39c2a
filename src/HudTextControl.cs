/*
 * Shows a floating combat number or status word at a world position, picking its motion, color and
 * text from an AttackType and a damage value. Spawn moves the label under the HUD text root, then
 * either pops it with a shrinking scale tween or lets it drift upward under light physics. Either
 * way it goes back to the "Effect" pool after a delay, so every call sets color, localization and
 * text again.
 */
using UnityEngine;
using DG.Tweening;

public class HudTextControl : MonoBehaviour {
	
	public enum AttackType
	{
		Normal,
		Critical,
		Damage,
		CriDamage,
		Block,
		Dodged,
		Heal,
		Skill,
		Condition

	}
	
	public void Spawn(int damage, Vector3 pos, AttackType type, float scale = 1f)
	{
		transform.parent = GameManager.instance.ui_hudtext.transform;

		// These five types pop in place with gravity off. Normal, Block, Dodged and Heal take the
		// drifting branch below.
		if (type == AttackType.Critical || type == AttackType.Skill || type == AttackType.CriDamage || type == AttackType.Damage || type == AttackType.Condition)
		{
			Vector3 offset = Random.insideUnitSphere * 0.1f;
			offset.z = 0f;

            rigidbody2D.gravityScale = 0f;
            transform.position = new Vector3(pos.x, pos.y + ((type == AttackType.Condition) ? 0f : 0.3f), -0.2f);

            // Condition text sits 0.1 above pos and tilts -15 to 14 degrees. The other pop types
            // sit 0.3 above and tilt -30 to -11 degrees, since integer Random.Range excludes its
            // upper bound.
            if (type != AttackType.Condition)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, (float)Random.Range(-30, -10));
                transform.position = new Vector3(pos.x, pos.y + 0.3f, -0.2f);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, 0f, (float)Random.Range(-15, 15));
                transform.position = new Vector3(pos.x, pos.y + 0.1f, -0.2f);
            }

			transform.position += offset;
			
			// Shrinks from 2.5 to 1.5 times scale over 0.25 s, so scale 2 goes from 5 to 3. The
			// pool takes the label back 0.2 s after the tween ends.
			DOTween.To(() => Vector3.one * 2.5f * scale, value =>
			{
				transform.localScale = value;
			},
			Vector3.one * 1.5f * scale, 0.25f)
			.SetEase(Ease.OutQuad).OnComplete(() => 
			{
				PathologicalGames.PoolManager.Pools["Effect"].Despawn(transform, 0.2f);
			}).Play();
		}
		else
		{
			transform.position = new Vector3(pos.x, pos.y + 0.3f, -0.2f);
			
			// rotWeight runs from -8 to 8 and sets both tilt and sideways push. For example, -3
			// gives a tilt of -5 to 14 degrees and a force of (-3, 20), so the label rises while
			// moving left. A value of 0 gives no tilt and a straight rise.
			int rotWeight = Random.Range(-8, 9);
			
			if (rotWeight < 0) transform.rotation = Quaternion.Euler(0f, 0f, (float)Random.Range(-5, 15));
			else if (rotWeight > 0) transform.rotation = Quaternion.Euler(0f, 0f, (float)Random.Range(-15, 5));
			else transform.rotation = Quaternion.Euler(Vector3.zero);

			rigidbody2D.gravityScale = 0.1f;
			
			rigidbody2D.AddForce(new Vector2(rotWeight, 20f));

			transform.localScale = Vector3.one * scale;
			
			PathologicalGames.PoolManager.Pools["Effect"].Despawn(transform, 0.7f);
		}
		
		if      (type == AttackType.Normal)   GetComponent<UILabel>().color = Color.white;
		else if (type == AttackType.Critical) GetComponent<UILabel>().color = Color.yellow;
		else if (type == AttackType.Damage)   GetComponent<UILabel>().color = Color.red;
		else if (type == AttackType.CriDamage)GetComponent<UILabel>().color = new Color(220f/255f, 0 / 255f, 1);
		else if (type == AttackType.Block)    GetComponent<UILabel>().color = Color.white;
		else if (type == AttackType.Dodged)   GetComponent<UILabel>().color = new Color(24f / 255f, 200f / 255f, 1);
		else if (type == AttackType.Heal)   GetComponent<UILabel>().color = Color.green;
		else if (type == AttackType.Skill) { GetComponent<UILabel>().color = Color.cyan; }
        else if (type == AttackType.Condition) { GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f); }
		
		GetComponent<UILocalize>().enabled = true;
		
		// Damage values -6 to 0 are codes for localized words, and UILocalize stays on for them.
		// Any other value, including one below -6, is shown as a number. Only the -6 word is
		// nudged 0.07 left and up.
		if (damage == -6) { transform.Translate(-0.07f, 0.07f, 0f); GetComponent<UILabel>().text = Localization.Get("COMBO FINISH"); }
		else if (damage == -5) GetComponent<UILabel>().text = Localization.Get("SLOW");
		else if (damage == -4) GetComponent<UILabel>().text = Localization.Get("SILENCE");
		else if (damage == -3) GetComponent<UILabel>().text = Localization.Get("BRAKE");
		else if (damage == -2) GetComponent<UILabel>().text = Localization.Get("WARP");
		else if (damage == -1) GetComponent<UILabel>().text = Localization.Get("DODGE");

		else if (damage == 0)  GetComponent<UILabel>().text = Localization.Get("BLOCK");
		else
		{
			GetComponent<UILocalize>().enabled = false;
			GetComponent<UILabel>().text = string.Empty + damage;
		}
	}
}
