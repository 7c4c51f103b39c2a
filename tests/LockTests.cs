/*
 * Checks that Encrypt changes text and Decrypt restores it, that Decrypt returns plain or empty
 * text unchanged, and that the keyed xor pair round-trips.
 */
using Xunit;

public class LockTests {

    [Fact]
    public void EncryptThenDecryptGivesTheText() {
        string cipher = Lock.Encrypt("12345");
        Assert.NotEqual("12345", cipher);
        Assert.Equal("12345", Lock.Decrypt(cipher));
    }

    [Fact]
    public void DecryptOfPlainTextGivesItBack() {
        Assert.Equal("MinAtk", Lock.Decrypt("MinAtk"));
        Assert.Equal("", Lock.Decrypt(""));
    }

    [Fact]
    public void XorEncryptRoundTrip() {
        string cipher = Lock.xorEncrypt("gold=500", "key");
        Assert.Equal("gold=500", Lock.xorDecrypt(cipher, "key"));
    }
}
