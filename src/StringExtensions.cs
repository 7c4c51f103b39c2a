/// <summary>
/// The encryption helpers of Lock and UserData as string extensions, e.g. "0".Encrypt() or
/// hp.EncToDecInt(); each hands on to its counterpart so both forms read each other's values.
/// </summary>
public static class StringExtensions {

	public static string Encrypt(this string plain) {
		return Lock.Encrypt(plain);
	}

	public static string Decrypt(this string enc) {
		return Lock.Decrypt(enc);
	}

	public static int EncToDecInt(this string enc) {
		return UserData.EncToDecInt(enc);
	}

	public static float EncToDecFloat(this string enc) {
		return UserData.EncToDecFloat(enc);
	}

	public static string EncPlus(this string enc, int num) {
		return UserData.EncPlus(enc, num);
	}
}
