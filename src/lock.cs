/*
 * Turns strings into Base64 ciphertext and back. Encrypt and Decrypt use AES-256 in ECB mode with
 * PKCS7 padding through one shared static cipher object. The web-data pair uses its own key with
 * zero padding, and the XOR pair derives a byte key stream from a key string plus a random number
 * stored in the output. With ECB and a fixed key, equal inputs always give equal outputs.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using Random = UnityEngine.Random;

public class Lock {
	/// <summary>
	/// Static initializers run in textual order, so this call runs before keyArray and rDel below
	/// are set, and Encrypt's null checks cover that.
	/// </summary>
	public static string key = Lock.Encrypt("REPLACE_WITH_SECRET_KEY");
	
	private static byte[] resultArray;
	private static byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
    private static RijndaelManaged rDel = new RijndaelManaged();

    public static string Encrypt(string toEncrypt)
    {
		if(rDel == null)
			rDel = new RijndaelManaged();
		if(keyArray == null)
			keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
		
		byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
		
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

		return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string toDecrypt)
    {
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
		try {
			byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
			
			rDel.Key = keyArray;
			rDel.Mode = CipherMode.ECB;
			rDel.Padding = PaddingMode.PKCS7;
			
			ICryptoTransform cTransform = rDel.CreateDecryptor();
			resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
    		return UTF8Encoding.UTF8.GetString(resultArray);
		} catch {
			return toDecrypt;
		}
    }
    
    /// <summary>
    /// Builds its own cipher object with a separate key instead of using the shared one.
    /// </summary>
    public static string e_web_Data(string toEncrypt)
    {
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_WEB_DATA_KEY_32BYTE");
		
		byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
		
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		// Zeros padding fills the last 16-byte block with zero bytes instead of PKCS7 length
		// bytes.
		rDel.Padding = PaddingMode.Zeros;
		
		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Convert.ToBase64String(resultArray, 0, resultArray.Length); 
	
    }

    public static string d_web_Data(string toDecrypt)
    {
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_WEB_DATA_KEY_32BYTE");
		
		byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
		
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.Zeros;
		
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return UTF8Encoding.UTF8.GetString(resultArray);
    }
    
    public static string xorEncrypt(string original, string key)  {
        long a = 0;
        byte[] kbytes = Encoding.ASCII.GetBytes(key);
        foreach (byte c in kbytes) {
            a += c;
        }
        // 8 digit hex
        long r = (long)Mathf.Round(Random.value * 999999999) % 100000000;
        a += r;
        // 1 byte starting key. Trim to avoid overflow on XOR
        byte next_key = (byte)((2 * a + 1) % 255);
        byte[] obytes = Encoding.ASCII.GetBytes(original);
        byte[] ebytes = new byte[obytes.Length + 8];
        for (int i = 0, n = obytes.Length; i < n; i++) {
            ebytes[i] = (byte)(obytes[i] ^ next_key);
            // double/add and trim 
            next_key = (byte)((2 * next_key + 1) % 255);
        }
        // append our 8 digit hex (string) onto the end
        byte[] rbytes = Encoding.ASCII.GetBytes(r.ToString("x8"));
        for (int i = 0, n = rbytes.Length; i < n; i++) {
            ebytes[obytes.Length + i] = rbytes[i];
        }

        return Convert.ToBase64String(ebytes);
    }

    public static string xorDecrypt(string encrypted, string key) {
        long a = 0;
        byte[] kbytes = Encoding.ASCII.GetBytes(key);
        foreach (byte c in kbytes) {
            a += c;
        }
        // The last eight bytes are the hex salt; everything before them is the XORed text.
        byte[] ebytes = Convert.FromBase64String(encrypted);
        byte[] rbytes = new byte[8];
        for (int i = 0, n = rbytes.Length; i < n; i++) {
            rbytes[i] = ebytes[ebytes.Length - 8 + i];
        }
        // Parse random input bytes as hex
        long r = Convert.ToInt64(Encoding.ASCII.GetString(rbytes), 16);
        a += r;
        // XOR decrypt again
        byte next_key = (byte)((2 * a + 1) % 255);
        // The same key string and salt reproduce the same key sequence, and applying XOR twice
        // restores each byte.
        for (int i = 0, n = ebytes.Length - 8; i < n; i++) {
            ebytes[i] ^= next_key;
            next_key = (byte)((2 * next_key + 1) % 255);
        }

        // Characters outside ASCII were already turned into '?' during encryption, so they do not
        // round-trip.
        return Encoding.ASCII.GetString(ebytes, 0, ebytes.Length - 8);
    }
}
