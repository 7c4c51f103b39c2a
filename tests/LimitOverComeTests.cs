/*
 * Checks how LimitOverCome derives its gold price and stat bonuses from five overcome counts; With
 * stores each count encrypted, as the class's fields hold them.
 */
using Xunit;

public class LimitOverComeTests {

    static LimitOverCome With(int atk, int hp, int cri, int cp, int evs) {
        LimitOverCome l = new LimitOverCome();
        l.atk = Lock.Encrypt(atk.ToString());
        l.hp = Lock.Encrypt(hp.ToString());
        l.cri = Lock.Encrypt(cri.ToString());
        l.cp = Lock.Encrypt(cp.ToString());
        l.evs = Lock.Encrypt(evs.ToString());
        return l;
    }

    [Fact]
    public void PriceRisesFiftyPerOvercome() {
        Assert.Equal(100, new LimitOverCome().Price());
        // Counts 1, 2, 1, 2 and 1 make seven overcomes, so the price is 100 plus 350, or 450.
        Assert.Equal(100 + 7 * 50, With(1, 2, 1, 2, 1).Price());
    }

    [Fact]
    public void BonusSumsGrowPerStep() {
        LimitOverCome l = With(3, 2, 4, 5, 6);
        // Three atk steps add 10, 15 and 20, each step 5 more than the last.
        Assert.Equal(10 + 15 + 20, l.Atk());
        Assert.Equal(100 + 150, l.Hp());
        Assert.Equal(8, l.Cri());
        Assert.Equal(25, l.Cp());
        Assert.Equal(6, l.Evs());
        // A count given overrides the stored one.
        Assert.Equal(10, l.Atk(1));
    }
}
