using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GachaTests {
    /// <summary>
    /// From the post-game win-prize banner (the free gift not yet ready) to the gacha screen.
    /// </summary>
    static void OpenGacha(int coins) {
        TestGame.Boot(null, () => {
            PlayerPrefs.SetInt("coin_count", coins);
            OfferKit.GiftNotReady();
        });
        TestGame.DieAndReachPostGame();
        TestGame.Do("click GachaBannerButton");
        // The screen sets itself up on its first frame: the coin label shows the balance.
        TestGame.RunUntil(() => TestGame.IsActive("GachaCoinsLabel") && TestGame.TextOf("GachaCoinsLabel") == coins.ToString());
    }

    [Fact]
    public void PayingTakes100CoinsAndRevealsANewGoatToShareAndPlay() {
        OpenGacha(150);
        TestGame.Do("click GachaPayButton");
        Assert.Equal(50, Score.singleton.coins);
        TestGame.RunUntil(() => TestGame.IsActive("GachaNewLabel") && TestGame.IsActive("GachaGoat"));
        ItemData item = ItemCatalog.singleton.items.Find(i => i.name == TestGame.TextOf("GachaItemNameLabel"));
        Assert.True(ItemCatalog.singleton.DoesPlayerOwnItem(item.id));
        Assert.Equal("50", TestGame.TextOf("GachaCoinsLabel"));

        TestGame.Do("click GachaShareButton");
        Assert.Matches("^I earned a new goat in #\\w+, " + item.name + "!\nhttp://app-link\\.example/valralin$", EtceteraAndroid.lastShare);

        TestGame.Do("click GachaPlayButton");
        TestGame.RunUntil(() => AppStates.singleton.currentState == AppStates.State.Gameplay
            && TestGame.game.currentState == GameController.State.Waiting);
        Assert.Equal(item.id, ItemCatalog.singleton.GetSelectedItem().id);
        Assert.True(OfferKit.Wears(item));
    }

    [Fact]
    public void AnOwnedGoatOffersTryAgainAndWithoutCoinsNothingIsTaken() {
        OpenGacha(200);
        foreach (ItemData item in ItemCatalog.singleton.items) {
            ItemCatalog.singleton.SetItemAsOwned(item.id);
        }
        int owned = ItemCatalog.singleton.GetItemsOwnedCount();

        // Coins left for another crate: try again, the pay button stays.
        TestGame.Do("click GachaPayButton");
        TestGame.RunUntil(() => TestGame.IsActive("GachaTryAgainLabel"));
        Assert.Equal(100, Score.singleton.coins);
        Assert.False(TestGame.IsActive("GachaNewLabel"));

        // The last 100: try again without the crate or the pay button.
        TestGame.Do("click GachaPayButton");
        TestGame.RunUntil(() => TestGame.IsActive("GachaTryAgainLabel"));
        Assert.Equal(0, Score.singleton.coins);
        Assert.False(TestGame.IsActive("GachaCrateButton"));
        Assert.Null(GamePlayer.FindButton("GachaPayButton"));

        // Back to the crate: tapping it with no coins takes nothing and opens nothing.
        TestGame.Do("click GachaRollAgainButton");
        TestGame.Do("click GachaCrateButton");
        TestGame.Frames(120);
        Assert.Equal(0, Score.singleton.coins);
        Assert.True(TestGame.IsActive("GachaOpenLabel"));
        Assert.Equal(owned, ItemCatalog.singleton.GetItemsOwnedCount());
    }
}
