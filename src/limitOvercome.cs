/*
 * Holds one character's five limit-break counters as encrypted strings. OverCome raises one
 * counter at random and saves all characters, while Price and the stat methods derive values from
 * the counters.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using Random = UnityEngine.Random;
using Math = System.Math;

[Serializable]
public class LimitOverCome {
	
	public string atk;
	public string hp;
	public string cri;
	public string cp;
	public string evs;

	public LimitOverCome() {
		atk = Lock.Encrypt("0");
		hp = Lock.Encrypt("0");
		cri = Lock.Encrypt("0");
		cp = Lock.Encrypt("0");
		evs = Lock.Encrypt("0");
	}
	
	public string OverCome () {
		
		// Rolls 0 to 99: atk 30%, hp 30%, cri 10%, cp 20%, evs 10%.
		int value = Random.Range(0, 100);
		string img = string.Empty;
		if (value < 30 ) {
			UserData.EncPlus(ref atk, 1);
			img = "SP_Dmg";
		} else if (value < 60 ) {
			UserData.EncPlus(ref hp, 1);
			img = "SP_Hp";
		} else if (value < 70 ) {
			UserData.EncPlus(ref cri, 1);
			img = "SP_Cri";
		} else if (value < 90 ) {
			UserData.EncPlus(ref cp, 1);
			img = "SP_Cp";
		} else {
			UserData.EncPlus(ref evs, 1);
			img = "SP_Evs";
		};
		
		UserData.ClassDataSave<UserData.CharacterInfo[]>(UserData.charInfo, "charInfo");
		
		return img;
	}
	
	public int Price () {
		// Three counters raised in total give 100 + 3 * 50 = 250.
		return 100 + TotalOverComeCount() * 50;
	}
	
	/// <summary>
	/// A nonzero count replaces the stored counter, so any level can be computed. Each level i adds
	/// 5 + 5i, so 3 levels give 10 + 15 + 20 = 45, and a zero or negative level gives 0.
	/// </summary>
	public int Atk (int count = 0) {
		int n = UserData.EncToDecInt(atk);
		if(count != 0) {
			n = count;
		}
		int sum = 0;
		for(int i = 1; i <= n; i++)
		{
			sum += 5 + i * 5;
		}
		
		return sum;
	}
	
	public int Hp (int count = 0) {
		int n = UserData.EncToDecInt(hp);
		if(count != 0) {
			n = count;
		}
		int sum = 0;
		for(int i = 1; i <= n; i++)
		{
			// Two levels give 100 + 150 = 250.
			sum += 50 + i * 50;
		}
		
		return sum;
	}

	/// <summary>
	/// Cri, Cp and Evs grow linearly: 2, 5 and 1 per level.
	/// </summary>
	public int Cri (int count = 0) {
		int n = UserData.EncToDecInt(cri);
		if(count != 0) {
			n = count;
		}
		int sum = 0;
		for(int i = 1; i <= n; i++)
		{
			sum += 2;
		}
		
		return sum;
	}
	
	public int Cp (int count = 0) {
		int n = UserData.EncToDecInt(cp);
		if(count != 0) {
			n = count;
		}
		int sum = 0;
		for(int i = 1; i <= n; i++)
		{
			sum += 5;
		}
		
		return sum;
	}
	
	public int Evs (int count = 0) {
		int n = UserData.EncToDecInt(evs);
		if(count != 0) {
			n = count;
		}
		int sum = 0;
		for(int i = 1; i <= n; i++)
		{
			sum += 1;
		}
		
		return sum;
	}
	
	public int TotalOverComeCount () {
		return UserData.EncToDecInt(atk) + 
				UserData.EncToDecInt(hp) +
				UserData.EncToDecInt(cri) +
				UserData.EncToDecInt(cp) +
				UserData.EncToDecInt(evs);
    }
}
