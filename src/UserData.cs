/*
 * Holds the player's saved progress in static fields, kept as strings passed through Lock.Encrypt.
 * Typed properties decrypt on read, and most of them encrypt and write to the ES2 file at once
 * when set. Class data (the charInfo array, equipItem and inapplist) is binary-serialized to
 * Base64 before saving. A few flags go to PlayerPrefs as plain text. Load must run after
 * characterAttribute is filled and before any stat getter runs, because it builds charInfo and
 * gachaPB. The Get* methods combine a character's stored stat levels with equipment, artifact and
 * overcome bonuses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

public class UserData
{
	/// <summary>
	/// Every ES2 read and write in this class uses this one file. Entries are told apart only by
	/// the tag on settings.
	/// </summary>
	private const string fileName = "Warning.byte";// 파일 이름
	/// <summary>
	/// This settings object is shared, and each save, load or Exists call first overwrites its tag.
	/// The tag set just before a call is the one that call uses.
	/// </summary>
	public static ES2Settings settings = new ES2Settings(fileName + "?tag=Setting");
	/// <summary>
	/// Holds the encrypted date of the last launch. It stays null after DataLoad if no entry was
	/// saved.
	/// </summary>
	public static string  time;

	/// <summary>
	/// Every field is an encrypted string, so each read decrypts and parses it. The class is marked
	/// Serializable so BinaryFormatter can store it inside the charInfo and equipItem entries.
	/// </summary>
	[Serializable]
	public class Stat{
		public string minAtk;
		public string maxAtk;
		public string hp;
		public string cri;
		public string cp;
		public string evs;
		public string combo;
		public string life;

		/// <summary>
		/// Sets every stat to the same value. Characters start at level "1", while equipItem is
		/// built with "0" so it adds nothing.
		/// </summary>
		public Stat(string value = "1"){
			minAtk = Lock.Encrypt(value); 
			maxAtk = Lock.Encrypt(value);
			hp = Lock.Encrypt(value);
			cri = Lock.Encrypt(value);
			cp = Lock.Encrypt(value);
			evs = Lock.Encrypt(value);
			combo = Lock.Encrypt(value);
			life = Lock.Encrypt(value);
		}

		/// <summary>
		/// With equip true and EquipBonus bought, the stored value is doubled; for example, 20
		/// becomes 40. With equip false, the raw value is returned.
		/// </summary>
		public int MinAtk(bool equip = true){
			return UserData.EncToDecInt(minAtk) * (equip ? (UserData.inapplist.EquipBonus ? 2: 1) : 1);
		}

		/// <summary>
		/// Unlike the other getters, this one takes no equip flag and is never doubled.
		/// </summary>
		public int MaxAtk(){
			return UserData.EncToDecInt(maxAtk);
		}

		public int Hp(bool equip = true){
			return UserData.EncToDecInt(hp) * (equip ? (UserData.inapplist.EquipBonus ? 2: 1) : 1);
		}

		public int Cri(bool equip = true){
			return UserData.EncToDecInt(cri) * (equip ? (UserData.inapplist.EquipBonus ? 2: 1) : 1);
		}
		
		public int Cp(bool equip = true){
			return UserData.EncToDecInt(cp) * (equip ? (UserData.inapplist.EquipBonus ? 2: 1) : 1);
		}
		
		public int Evs(bool equip = true){
			return UserData.EncToDecInt(evs) * (equip ? (UserData.inapplist.EquipBonus ? 2: 1) : 1);
		}
		
		//테스트용 데이터
		public void MaxUp()
		{
			// The exp is written on the selected entry of charInfo, while the three stats change
			// on this instance.
			UserData.charInfo[UserData.SelectCharacter].exp = Lock.Encrypt("7865858");
			minAtk = Lock.Encrypt("300");
			maxAtk = Lock.Encrypt("300");
			hp = Lock.Encrypt("300");
		}
	}

	/// <summary>
	/// Adds ownership, experience, chapter and boss-event state to the stat levels. Both
	/// constructors reset overcome and own after the field initializers run.
	/// </summary>
	[Serializable]
	public class CharacterInfo : Stat{		
		public string own = Lock.Encrypt("false");
		public string exp = Lock.Encrypt("0");
		public string chapter = Lock.Encrypt("1");
		public string bossEvent = Lock.Encrypt("false");
		public LimitOverCome overcome = new LimitOverCome();
		public CharacterInfo() : base("1"){
			overcome = new LimitOverCome();
			own = Lock.Encrypt("false");
		}

		/// <summary>
		/// own must be "true" or "false" in some letter case, since EnctoDecBool parses it with
		/// bool.Parse.
		/// </summary>
		public CharacterInfo(string own) : base("1"){
			overcome = new LimitOverCome();
			this.own = Lock.Encrypt(own);
		}

		/// <summary>
		/// Leaves the stat levels as they are; DataReset clears those separately.
		/// </summary>
		public void ResetExpChapter(){
			exp = Lock.Encrypt("0");
			chapter = Lock.Encrypt("1");
		}
	}
	[Serializable]
	public class ShopItem{
		public string own;

		public ShopItem(){
			own = Lock.Encrypt("false");
		}
	}
	/// <summary>
	/// Flags for bought bonuses. The setters change memory only; Load restores this object from the
	/// inapplist tag.
	/// </summary>
	[Serializable]
	public class InAppList{
		public string expBonus = Lock.Encrypt("false");
		public string continueBonus = Lock.Encrypt("false");
		public string equipBonus = Lock.Encrypt("false");
		public string bloodstealBonus = Lock.Encrypt("false");
		
		public InAppList(){
		}
		
		public void Reset(){
			expBonus = Lock.Encrypt("false");
			continueBonus = Lock.Encrypt("false");
			equipBonus = Lock.Encrypt("false");
			bloodstealBonus = Lock.Encrypt("false");
		}
		
		public bool ExpBonus{
			get{
				return UserData.EnctoDecBool(expBonus);
			}
			set{
				// bool.ToString gives "True" or "False", which bool.Parse in the getter accepts
				// without regard to case.
				expBonus = Lock.Encrypt(value.ToString());
			}
		}
		
		public bool ContinueBonus{
			get{
				return UserData.EnctoDecBool(continueBonus);
			}
			set{
				continueBonus = Lock.Encrypt(value.ToString());
			}
		}
		
		public bool EquipBonus{
			get{
				return UserData.EnctoDecBool(equipBonus);
			}
			set{
				equipBonus = Lock.Encrypt(value.ToString());
			}
		}

		public bool BloodStealBonus{
			get{
				return UserData.EnctoDecBool(bloodstealBonus);
			}
			set{
				bloodstealBonus = Lock.Encrypt(value.ToString());
			}
		}

	}

	/// <summary>
	/// These are the values used when no save exists; DataLoad in Load replaces only those whose
	/// tag is found. Gold starts at 499 and each raid ticket count at 3.
	/// </summary>
	public static string raid1Clear = Lock.Encrypt("false");
	public static string raid2Clear = Lock.Encrypt("false");
	public static string legendSword = Lock.Encrypt("false");
	public static string raidDragonPiece= Lock.Encrypt("0");
	public static string raidTicket = Lock.Encrypt("3");
	public static string raidTicket1 = Lock.Encrypt("3");
	private static string gachaCount=Lock.Encrypt("0");
	/// <summary>
	/// Load sets index 0 itself and fills indexes 1 to 14 from column 7 of characterAttribute.
	/// </summary>
	public static string[] gachaPB = new string[15];
	public static string bossClear = Lock.Encrypt("false");

	public static string abyssBossClear = Lock.Encrypt("false");
	public static string artifact = Lock.Encrypt("0");
	public static string userGold= Lock.Encrypt("499");

	/// <summary>
	/// Read through EnctoDecBool, so Common.False must decrypt to text that bool.Parse accepts.
	/// </summary>
	private static string inappAuto = Common.False;
	
	public static string selectCharacter= Lock.Encrypt("0");
	public static string userBestStage= Lock.Encrypt("0");

	public static string userFacebook = Lock.Encrypt("false");

	public static Stat equipItem = new Stat("0");
	public static List<ShopItem> shopItem = new List<ShopItem>();
	public static bool BGM=true;
	public static bool SFX=true;

	/// <summary>
	/// These flags are stored in PlayerPrefs as plain "True" or "False", not encrypted.
	/// </summary>
	private static bool review = false;//리뷰 팝업
	private static bool auto = false;//자동전투 여부
	private static bool tutoClear = false;//튜토리얼 체크
	private static bool leveltutoClear = false;//튜토리얼 체크
	private static bool breathTuto = false;

	/// <summary>
	/// Has one row of strings per character. Column 2 is the attack multiplier and column 3 the HP
	/// multiplier, both parsed as invariant floats. Columns 4, 5 and 6 are added to crit, cp and
	/// evasion and must be integers. Column 7 feeds gachaPB.
	/// </summary>
	public static List<string[]> characterAttribute = new List<string[]>();
	/// <summary>
	/// All 17 slots are null until Load fills each one.
	/// </summary>
	public static CharacterInfo[] charInfo = new CharacterInfo[17];
	public static InAppList inapplist = new InAppList();
	public static string clearCount = Lock.Encrypt("0");
	
	public static string SaveTime
	{
		get{
			return saveTime;
		}
		set{
			saveTime = value;
			PlayerPrefs.SetString("saveTime", saveTime);
		}
	}
	private static string saveTime=string.Empty;
	
	/// <summary>
	/// Like the properties below it, the getter decrypts. The setter encrypts "True" or "False" and
	/// writes the entry to ES2 at once under the tag given.
	/// </summary>
	public static bool InAppAuto{
		get{
			return EnctoDecBool(inappAuto);
		}
		set{
			inappAuto = Lock.Encrypt(string.Empty + value);
			DataSave(inappAuto, "inappAuto");
		}
	}
	
	public static bool Raid1Clear
	{
		get{
			return EnctoDecBool(raid1Clear);
		}
		set{
			raid1Clear = Lock.Encrypt(string.Empty + value);
			DataSave(raid1Clear, "raid1Clear");
		}
	}
	
	public static bool Raid2Clear
	{
		get{
			return EnctoDecBool(raid2Clear);
		}
		set{
			raid2Clear = Lock.Encrypt(string.Empty + value);
			DataSave(raid2Clear, "raid2Clear");
		}
	}
	
	public static bool LegendSword  {
		get{
			return EnctoDecBool(legendSword);
		}
		set{
			legendSword = Lock.Encrypt(string.Empty + value);
			DataSave(legendSword, "legendSword");
		}
	}

	public static bool BreathTuto  {
		get{
			return breathTuto;
		}
		set{
			breathTuto = value;
			PlayerPrefs.SetString("breathTuto", breathTuto.ToString());
		}
	}

	public static int RaidDragonPiece
	{
		get{
			return EncToDecInt(raidDragonPiece);
		}
		set{
			raidDragonPiece = Lock.Encrypt(string.Empty + value);
			DataSave(raidDragonPiece, "raidDragonPiece");
		}
	}
	
	public static int RaidTicket
	{
		get{
			return EncToDecInt(raidTicket);
		}
		set{
			raidTicket = Lock.Encrypt(string.Empty + value);
			DataSave(raidTicket, "raidTicket");
		}
	}
	
	public static int RaidTicket1
	{
		get{
			return EncToDecInt(raidTicket1);
		}
		set{
			raidTicket1 = Lock.Encrypt(string.Empty + value);
			DataSave(raidTicket1, "raidTicket1");
		}
	}

	public static int GachaCount
	{
		get{
			return EncToDecInt(gachaCount);
		}
		set{
			gachaCount = Lock.Encrypt(string.Empty + value);
			DataSave(gachaCount, "gachaCount");
		}
	}

	public static bool TutoClear
	{
		get{
			return tutoClear;
		}
		set{
			tutoClear = value;
			PlayerPrefs.SetString("tutoClear", tutoClear.ToString());
		}
	}
	
	public static bool LevelTutoClear
	{
		get{
			return leveltutoClear;
		}
		set{
			leveltutoClear = value;
			PlayerPrefs.SetString("leveltutoClear", leveltutoClear.ToString());
		}
	}


	public static bool Auto{
		get{
			return auto;
		}
		set{
			auto = value;
			PlayerPrefs.SetString("auto", auto.ToString());
		}
	}
	
	public static int ClearCount
	{
		get{
			return EncToDecInt(clearCount);
		}
		set{
			clearCount = Lock.Encrypt(string.Empty + value);
			DataSave(clearCount, "clearCount");
		}
	}
	
	public static int UserGold
	{
		get{
			return EncToDecInt(userGold);
		}
		set{
			userGold = Lock.Encrypt(string.Empty+value);
			DataSave(userGold, "userGold");
		}
	}

	public static bool BossClear
	{
		get{
			return EnctoDecBool(bossClear);
		}
		set{
			bossClear = Lock.Encrypt(string.Empty + value);
			DataSave(bossClear, "bossClear");
		}
	}

	public static bool AbyssBossClear
	{
		get{
			return EnctoDecBool(abyssBossClear);
		}
		set{
			abyssBossClear = Lock.Encrypt(string.Empty + value);
			DataSave(abyssBossClear, "abyssBossClear");
		}
	}

	/// <summary>
	/// Acts on the selected character. Any change re-serializes and saves the whole charInfo array.
	/// </summary>
	public static bool BossEvent{
		get{
			return EnctoDecBool(charInfo[SelectCharacter].bossEvent);
		}
		set{
			charInfo[SelectCharacter].bossEvent = Lock.Encrypt(string.Empty + value);
			ClassDataSave(charInfo, "charInfo");
		}
	}

	public static int ArtifactCount{
		get{
			return EncToDecInt(artifact);
		}
		set{
			artifact = Lock.Encrypt(string.Empty + value);
			DataSave(artifact, "artifact");
		}
	}

	public static bool FaceBook{
		get{
			return EnctoDecBool(userFacebook);
		}
		set{
			userFacebook = Lock.Encrypt(string.Empty + value);
			DataSave(userFacebook, "userFacebook");
		}
	}

	public static int[] UserLevelExpDemandExp(){
		return UserLevelExpDemandExp(SelectCharacter);
	}

	/// <summary>
	/// Returns {level, exp into that level, exp needed for the next level}. Reaching level i costs
	/// round(i*i/1.15 + 2), and these costs are taken from the total until it goes negative. With 0
	/// exp, the level 2 cost of 5 gives -5, so the result is {1, 0, 5}. With 5 exp, the level 2
	/// cost of 5 leaves 0. Level 3 costs 10, so the result is {2, 0, 10}. If the exp covers every
	/// level up to 1001, the loop ends and the initial {1, 0, 0} is returned.
	/// </summary>
	public static int[] UserLevelExpDemandExp(int selectchar){
		int curExp = EncToDecInt(charInfo[selectchar].exp);
		int[] lvPerExp = {1,0,0};
		int totalExp = 0;
		
		int lv = 1;
		for( float i=2; i<1002f; i++ ) {
			totalExp = Mathf.RoundToInt( (i)*(i)/1.15f + 2 );
			curExp -= totalExp;
			if( curExp < 0 ) {
				lv = Mathf.RoundToInt( i - 1 );
				curExp = totalExp + curExp;

				lvPerExp[0] = lv;
				lvPerExp[1] = curExp;
				lvPerExp[2] = totalExp;
				
					return lvPerExp;
			}
		}
		return lvPerExp;
	}
	
	/// <summary>
	/// Serves as the index into charInfo on every access, so it must stay between 0 and 16.
	/// </summary>
	public static int SelectCharacter{
		get{
			return EncToDecInt(selectCharacter);
		}
		set{
			selectCharacter = Lock.Encrypt(string.Empty + value);
			DataSave(selectCharacter, "selectCharacter");
		}
	}
	
	/// <summary>
	/// The chapter is stored per character; the setter saves the whole charInfo array.
	/// </summary>
	public static int UserChapter
	{
		get{
			return EncToDecInt(charInfo[SelectCharacter].chapter);
		}
		set{
			charInfo[SelectCharacter].chapter = Lock.Encrypt(string.Empty+value);
			ClassDataSave(charInfo, "charInfo");
		}
	}
	
	public static int UserBestStage
	{
		get{
			return EncToDecInt(userBestStage);
		}
		set{
			userBestStage = Lock.Encrypt(string.Empty+value);
			DataSave(userBestStage, "userBestStage");
		}
	}
	

	
	/// <summary>
	/// The stored minAtk is a level, not an attack value.
	/// </summary>
	public static int GetMinAtk(){
		int level = EncToDecInt(charInfo[SelectCharacter].minAtk);
		return GetMinAtk(SelectCharacter, level);
	}

	public static int GetMinAtk(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].minAtk);
		return GetMinAtk(selectchar, level);
	}

	/// <summary>
	/// The result is floor((4 + level^1.7/5 + (level-1)*2) * column 2), plus equipment, artifact
	/// and overcome attack. At level 1 with a multiplier of 1.0, this is floor(4.2) = 4 plus the
	/// bonuses.
	/// </summary>
	public static int GetMinAtk(int selectchar, int level){
		return Mathf.FloorToInt((4f + Mathf.Pow(level,1.7f)/5 + (level - 1) * 2) * float.Parse(characterAttribute[selectchar][2], CultureInfo.InvariantCulture))
			+ equipItem.MinAtk(true) + Artifact.Atk() + charInfo[selectchar].overcome.Atk(); 
	}

	public static int GetMaxAtk(){
		int selectchar = SelectCharacter;
		int level = EncToDecInt(charInfo[selectchar].maxAtk);
		return GetMaxAtk(selectchar, level);
	}

	public static int GetMaxAtk(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].maxAtk);
		return GetMaxAtk(selectchar, level);
	}

	/// <summary>
	/// Starts from GetMinAtk(selectchar), which uses the character's own minAtk level, not the
	/// level passed in. At level 1 with a multiplier of 1.0, it adds round(5.25) = 5 plus
	/// equipItem.MaxAtk.
	/// </summary>
	public static int GetMaxAtk(int selectchar, int level){
		return GetMinAtk(selectchar) +
			Mathf.RoundToInt((5 + Mathf.Pow(level,1.8f)/4 + (level - 1) * 3) * float.Parse(characterAttribute[selectchar][2], CultureInfo.InvariantCulture)) + equipItem.MaxAtk();
	}

	public static int GetHp(){
		int selectchar = SelectCharacter;
		int level = EncToDecInt(charInfo[selectchar].hp);
		return GetHp(selectchar, level);
	}

	public static int GetHp(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].hp);
		return GetHp(selectchar, level);
	}

	/// <summary>
	/// Below level 2 the base is 100 times column 3. Above that, the formula is scaled by 0.1,
	/// rounded and multiplied by 10, which rounds to the nearest 10. Level 2 with a multiplier of
	/// 1.0 gives 150.8, then 15, then 150. Owning more than 2 artifacts adds 1000.
	/// </summary>
	public static int GetHp(int selectchar, int level){
		if(level < 2){
			return Mathf.RoundToInt(100 * float.Parse(characterAttribute[selectchar][3], CultureInfo.InvariantCulture)) + equipItem.Hp(true) + (ArtifactCount > 2 ? 1000 : 0) + charInfo[selectchar].overcome.Hp();
		}else{
			return Mathf.FloorToInt(Mathf.Round((Mathf.Pow(level,1.3f) * 45 + 40) * float.Parse(characterAttribute[selectchar][3], CultureInfo.InvariantCulture) * 0.1f) * 10) + equipItem.Hp(true) + (ArtifactCount > 2 ? 1000 : 0) + charInfo[selectchar].overcome.Hp();
		}
			
	}

	public static float GetCri(){
		return GetCri(SelectCharacter);
	}

	public static float GetCri(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].cri);
		return GetCri(selectchar, level);
	}

	/// <summary>
	/// Each level from 2 on adds round(0.985^(i-1)*10)*0.1. Level 2 adds 1.0, and the step shrinks
	/// toward 0.1 as levels rise. A flat 5 is then added, with 5 more for more than one artifact.
	/// The result is capped at 100 and rounded to one decimal.
	/// </summary>
	public static float GetCri(int selectchar, int level){
		float returnValue = 0;
		int artiValue = ArtifactCount > 1 ? 5 : 0;

		if(level == 1){
			returnValue = Mathf.Min(5 + int.Parse(characterAttribute[selectchar][4]) + equipItem.Cri(true) + artiValue + charInfo[selectchar].overcome.Cri(), 100);
		}else{
			for(int i= 2; i<=level; i++){
				returnValue += Mathf.Round((Mathf.Pow(0.985f, (i-1))* 10)) * 0.1f;
			}
			returnValue += int.Parse(characterAttribute[selectchar][4]) + equipItem.Cri(true) + artiValue + charInfo[selectchar].overcome.Cri();
			returnValue =Mathf.Round((Mathf.Min(returnValue + 5,100)) * 10) / 10f;
			returnValue = Mathf.Min(returnValue,100);
		}

		return returnValue;
	}
	
	public static float GetCp(){
		return GetCp(SelectCharacter);
	}

	public static float GetCp(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].cp);
		return GetCp(selectchar, level);
	}

	/// <summary>
	/// Starts at 150. Each level adds round(0.99^(i-1)*20)*0.1, so level 2 adds 2.0. The result is
	/// rounded to one decimal and has no upper cap.
	/// </summary>
	public static float GetCp(int selectchar, int level){
		float returnValue = 150f;
		
		if(level == 1){
			returnValue += int.Parse(characterAttribute[selectchar][5]) + equipItem.Cp(true) + Artifact.Cp() + charInfo[selectchar].overcome.Cp();
		}else{
			for(int i=2; i<=level; i++){
				returnValue += Mathf.Round((Mathf.Pow(0.99f, (i-1)) * 2 * 10)) * 0.1f;
			}
			returnValue += int.Parse(characterAttribute[selectchar][5]) + equipItem.Cp(true) + Artifact.Cp() +charInfo[selectchar].overcome.Cp();
			returnValue =Mathf.Round(returnValue * 10) / 10f;

		}
		
		return returnValue;
	}
	

	public static float GetEvs(){
		return GetEvs(SelectCharacter);	
	}

	public static float GetEvs(int selectchar){
		int level = EncToDecInt(charInfo[selectchar].evs);
		return GetEvs(selectchar, level);
	}

	/// <summary>
	/// Uses the same per-level steps as crit but without the flat 5. The result is capped at 66 on
	/// every path.
	/// </summary>
	public static float GetEvs(int selectchar, int level){
		float returnValue = 0f;
		
		if(level == 1){
			returnValue += int.Parse(characterAttribute[selectchar][6]) + equipItem.Evs(true) + Artifact.Evs() + charInfo[selectchar].overcome.Evs();
		}else{
			for(int i=2; i<=level; i++){
				returnValue += Mathf.Round((Mathf.Pow(0.985f, (i-1))) * 10 ) *0.1f;
			}
			returnValue += int.Parse(characterAttribute[selectchar][6]) + equipItem.Evs(true) + Artifact.Evs() + charInfo[selectchar].overcome.Evs();
			returnValue =Mathf.Round(returnValue * 10) / 10f;
		}
		returnValue = Mathf.Min(returnValue, 66);
		return returnValue;
	}

	/// <summary>
	/// Reads every slot, so it needs Load to have replaced the null entries first.
	/// </summary>
	public static int GetOwnCharacter(){
		int ownCount=0;

		foreach(CharacterInfo ci in charInfo){
			if(EnctoDecBool(ci.own))
				ownCount++;
		}

		return ownCount;
	}
	
	/// <summary>
	/// Sets the six stat levels of the selected character back to 1 in memory only; combo and life
	/// stay as they are. Nothing here saves charInfo afterwards.
	/// </summary>
	public static void DataReset(){
		int selectchar = SelectCharacter;
		charInfo[selectchar].minAtk = Lock.Encrypt("1");
		charInfo[selectchar].maxAtk = Lock.Encrypt("1");
		charInfo[selectchar].hp = Lock.Encrypt("1");
		charInfo[selectchar].cri = Lock.Encrypt("1");
		charInfo[selectchar].cp = Lock.Encrypt("1");
		charInfo[selectchar].evs = Lock.Encrypt("1");
	}

	public static bool Review
	{
		get{
			return review;
		}
		set{
			review = value;
			PlayerPrefs.SetString("Review", review.ToString());
		}
	}
	public static void Load(){
		// Makes Mono's BinaryFormatter use reflection. It is set before any deserializing below.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER","yes");
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Input.multiTouchEnabled=false;
		Application.targetFrameRate = 60;
		// On the first launch no date exists, so today is saved and the tickets are left alone.
		// Otherwise, if the saved date parses and is at least a day before today, both ticket
		// setters reset to 3 and save.
		DataLoad(ref time, "time");
		if(time == null){
			time = Lock.Encrypt(DateTime.Today.ToString(CultureInfo.InvariantCulture));
			DataSave(time, "time");
		}else{
			DateTime last;
			if(DateTime.TryParse(Lock.Decrypt(time), CultureInfo.InvariantCulture, DateTimeStyles.None, out last) && (System.DateTime.Today - last).Days > 0){
				RaidTicket = 3;
				RaidTicket1 = 3;
			}
		}
		// Today's date is written on every launch, so the reset happens at most once a day.
		DataSave(Lock.Encrypt(DateTime.Today.ToString(CultureInfo.InvariantCulture)), "time");

		// Default characters are created before reading saves, so a missing charInfo entry leaves
		// fresh characters. characterAttribute must already hold at least 15 rows for the gachaPB
		// loop.
		for(int i=0; i<charInfo.Length; i++){
			charInfo[i] = new CharacterInfo();
		}

		gachaPB[0] = Lock.Encrypt("115");
		for(int i=1; i<gachaPB.Length; i++){
			gachaPB[i] = Lock.Encrypt(characterAttribute[i][7]);
		}

		settings.tag = Lock.Encrypt("selectCharacter");
		// With no saved entry, the setter both sets 0 and writes it to the file.
		if(ES2.Exists(fileName, settings))
			DataLoad(ref selectCharacter, "selectCharacter");
		else
			SelectCharacter = 0;
		
		// Each of these keeps its default from the field initializer when its tag is absent.
		DataLoad(ref userGold, "userGold");
		DataLoad(ref userBestStage, "userBestStage");
		DataLoad(ref clearCount, "clearCount");
		DataLoad(ref gachaCount, "gachaCount");
		DataLoad(ref bossClear, "bossClear");
		DataLoad(ref abyssBossClear, "abyssBossClear");
		DataLoad(ref artifact, "artifact");
		DataLoad(ref userFacebook, "userFacebook");

		//legend
		DataLoad(ref raidDragonPiece, "raidDragonPiece");
		DataLoad(ref raidTicket, "raidTicket");
		DataLoad(ref raidTicket1, "raidTicket1");
		DataLoad(ref legendSword, "legendSword");

		DataLoad(ref raid2Clear, "raid2Clear");
		DataLoad(ref raid1Clear, "raid1Clear");

		DataLoad(ref inappAuto, "inappAuto");

		//기기 데이터 초기화로 서버 연동이 되지 않을 경우대비
		settings.tag = Lock.Encrypt("charInfo");
		// Copies the saved characters by index, so the saved array may hold at most 17 entries; a
		// shorter one leaves the last slots at their defaults. Saves with no overcome value get a
		// new LimitOverCome.
		if(ES2.Exists(fileName, settings)){
			string saveString = ES2.Load<string>(fileName, settings);
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(saveString));
			CharacterInfo[] temp = bf.Deserialize(ms) as CharacterInfo[];
			if(temp != null){ 
				for(int i=0; i<temp.Length; i++){
					if(temp[i].overcome == null)
						temp[i].overcome = new LimitOverCome();
					charInfo[i] = temp[i]; 
				}
			}
		}

		settings.tag = Lock.Encrypt("equipItem");
		if(ES2.Exists(fileName, settings)){
			string saveString = ES2.Load<string>(fileName, settings);
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(saveString));
			Stat temp = bf.Deserialize(ms) as Stat;
			if(temp != null){ equipItem = temp; }
		}

		settings.tag = Lock.Encrypt("inapplist");
		if(ES2.Exists(fileName, settings)){
			string saveString = ES2.Load<string>(fileName, settings);
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(saveString));
			InAppList temp = bf.Deserialize(ms) as InAppList;
			if(temp != null){ inapplist = temp; }
		}

		// These PlayerPrefs values were written with bool.ToString, and each defaults to "false"
		// when the key is absent.
		review = bool.Parse(PlayerPrefs.GetString("Review","false"));
		auto = bool.Parse(PlayerPrefs.GetString("auto", "false"));
		tutoClear = bool.Parse(PlayerPrefs.GetString("tutoClear", "false"));
		leveltutoClear = bool.Parse(PlayerPrefs.GetString("leveltutoClear", "false"));
		breathTuto = bool.Parse(PlayerPrefs.GetString("breathTuto", "false"));
		saveTime =PlayerPrefs.GetString("saveTime", string.Empty);

		// Character 0 is marked owned after every load, whatever the save held.
		charInfo[0].own = Common.True;
	}
	
	/// <summary>
	/// Stores both switches as text and then applies them at once to SoundManager and NGUI.
	/// </summary>
	public static void MusicSave(){
		PlayerPrefs.SetString("BGM", BGM.ToString());
		PlayerPrefs.SetString("SFX", SFX.ToString());
		SoundManager.SetDisableBGM(!BGM);
		if(BGM){
			SoundManager.PlayConnection(Application.loadedLevelName, false, 0);//1은 구간반복, 0은 반복재생
		}else{
			SoundManager.StopMusicImmediately();
		}
		// NGUI's volume is either full or silent, with no level in between.
		NGUITools.soundVolume = SFX? 1 : 0;
		SoundManager.SetDisableSFX(!SFX);
	}
	
	public static void MusicLoad(){
		// Both switches default to on when no preference was saved.
		BGM = bool.Parse(PlayerPrefs.GetString("BGM", "true"));
		SFX = bool.Parse(PlayerPrefs.GetString("SFX", "true"));
		SoundManager.SetDisableBGM(!BGM);
		if(BGM){
			SoundManager.PlayConnection(Application.loadedLevelName, false, 0);//1은 구간반복, 0은 반복재생
		}else{
			SoundManager.StopMusicImmediately();
		}
		NGUITools.soundVolume= SFX? 1 : 0;
		SoundManager.SetDisableSFX(!SFX);
	}

	public static SystemLanguage Language ;
	/// <summary>
	/// Stores the language's enum name and applies it to Localization at once.
	/// </summary>
	public static void LanguageSave(SystemLanguage language){
		PlayerPrefs.SetString("Language", language.ToString());
		Localization.language = language.ToString();
	}
	
	/// <summary>
	/// Defaults to the system language and writes the value back so the key exists afterwards.
	/// Enum.Parse throws if the stored text is not a SystemLanguage name. This method does not set
	/// Localization.language.
	/// </summary>
	public static void LanguageLoad(){
		Language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), 
		                                             PlayerPrefs.GetString("Language", Application.systemLanguage.ToString()));
		
		PlayerPrefs.SetString("Language", Language.ToString());
	}
	
	/// <summary>
	/// bool.Parse throws a FormatException if the decrypted text is not a boolean. The int and
	/// float helpers below throw the same way for their types.
	/// </summary>
	public static bool EnctoDecBool(string enc){
		return bool.Parse(Lock.Decrypt(enc));
	}
	
	public static int EncToDecInt(string enc){
		return int.Parse(Lock.Decrypt(enc));
	}

	public static float EncToDecFloat(string enc){
		return float.Parse(Lock.Decrypt(enc), CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Decrypts, adds and re-encrypts; for example, an encrypted "10" plus 5 gives an encrypted
	/// "15". The overloads that return a string leave enc unchanged, while the ref overloads
	/// replace it.
	/// </summary>
	public static string EncPlus(string enc, int num){
		int original = int.Parse(Lock.Decrypt(enc));
		original += num;
		return Lock.Encrypt(original.ToString());
	}

	public static void EncPlus(ref string enc, int num){
		int original = int.Parse(Lock.Decrypt(enc));
		original += num;
		enc = Lock.Encrypt(original.ToString());
	}

	/// <summary>
	/// These float overloads parse and format with the current culture, not InvariantCulture.
	/// </summary>
	public static string EncPlus(string enc, float num){
		float original = float.Parse(Lock.Decrypt(enc));
		original += num;
		return Lock.Encrypt(original.ToString());
	}
	
	public static void EncPlus(ref string enc, float num){
		float original = float.Parse(Lock.Decrypt(enc));
		original += num;
		enc = Lock.Encrypt(original.ToString());
	}


	public static void DataSave<T>(T data, string tag){
		// The tag is encrypted before use, so stored tag names are encrypted too. Load's Exists
		// checks encrypt the same way to match them.
		settings.tag = Lock.Encrypt(tag);
		ES2.Save(data, fileName, settings);
	}

	/// <summary>
	/// Serializes data with BinaryFormatter and saves it as a Base64 string. Load reverses this
	/// with FromBase64String and Deserialize. Every type in the graph, LimitOverCome included, must
	/// be serializable.
	/// </summary>
	public static void ClassDataSave<T>(T data, string tag){
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		bf.Serialize(ms, data);
		DataSave(Convert.ToBase64String(ms.GetBuffer()), tag);
	}


	/// <summary>
	/// Leaves data unchanged when the tag is missing, which is how the field defaults survive a
	/// first run.
	/// </summary>
	public static void DataLoad<T>(ref T data, string tag){
		settings.tag = Lock.Encrypt(tag);
		if(ES2.Exists(fileName, settings))
			data = ES2.Load<T>(fileName, settings);
	}
}
