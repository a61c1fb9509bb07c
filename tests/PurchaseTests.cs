/*
 * Tests the in-game purchase flow by starting the scene, tapping host buttons and stepping frames
 * until a condition holds. Each test then checks the shop's web view, the loading counter, the
 * player's pending payloads, the saved player data and the log. Payloads are stored while the shop
 * is open and removed once the backend's answer arrives in later frames.
 */
using UnityEngine;
using GooglePlayGames;
using Xunit;

public class PurchaseTests
{
    /// <summary>
    /// Used as an Until predicate: true once the shop instance reports its web view as showing.
    /// </summary>
    private static bool WebViewOpen()
    {
        return addon_iap_xsolla_ralvaren.ins.showing;
    }

    [Fact]
    public void Purchase_WebViewWithToken_BackKey_UnpaidFailsAndDropsThePayload()
    {
        Scene.Start();
        Host.Tap("addon Purchase");
        Assert.True(Scene.Until(WebViewOpen));
        // The opened page URL must carry an access token of exactly 32 lowercase hex characters.
        Assert.Matches("paystation2/\\?access_token=[0-9a-f]{32}", Scene.Log);
        // While the shop is open it holds exactly one loading request.
        Assert.Equal(1, ui.ins.loading.num_loadRequest);

        Host.Tap("addon onBackKeyDown");
        // Right after the back key the payload is still stored. It is dropped only when the answer
        // comes in during later frames.
        Assert.Single(player.ins.iap.payloads);
        Assert.True(Scene.Until(() => player.ins.iap.payloads.Count == 0));
        Assert.Contains("response fail, info : 2", Scene.Log);
        Assert.Equal(0, ui.ins.loading.num_loadRequest);
        // The empty payloads array is cut out of the saved JSON first, so any remaining "payloads"
        // text means a non-empty list was saved.
        Assert.DoesNotContain("payloads", PlayerPrefs.GetString("player").Replace("\"payloads\":[]", ""));
    }

    [Fact]
    public void Purchase_NoPayloadOrOpenedTwice_NoShopLeftLoading()
    {
        Scene.Start();
        Host.Tap("addon Purchase");
        // The first request gets success false with info 1, so no payload is issued. The second
        // gets status 0 and a null body, as a failed network call. Neither may leave a loading
        // request behind.
        Scene.Answer(200, "{\"success\":false,\"info\":1}");
        Host.Tap("addon Purchase");
        Scene.Answer(0, null);
        Assert.Equal(0, ui.ins.loading.num_loadRequest);
        // The always-false predicate just steps frames for half a second, giving a late web view
        // time to open.
        Scene.Until(() => false, seconds: 0.5);
        Assert.DoesNotContain("access_token", Scene.Log);

        Host.Tap("addon Purchase");
        Assert.True(Scene.Until(WebViewOpen));
        // A second Purchase while the shop is open must settle at one loading request, not two.
        Host.Tap("addon Purchase");
        Assert.True(Scene.Until(() => ui.ins.loading.num_loadRequest == 1));
        Host.Tap("addon onBackKeyDown");
        Assert.True(Scene.Until(() => Scene.Log.Contains("info : 2")));
        Assert.Equal(0, ui.ins.loading.num_loadRequest);
    }

    [Fact]
    public void Purchase_PaidPayloadCallsSuccessWithItsSku()
    {
        Scene.Start();
        Scene.SignIn();
        // Runs twice, paying once as a plain item and once as currency. Both must reach the
        // success callback with the SKU.
        foreach (bool asCurrency in new[] { false, true })
        {
            string sku = null, failed = null;
            addon_iap_xsolla_ralvaren.ins.onXsollaShop(s => sku = s, s => failed = s);
            Assert.True(Scene.Until(WebViewOpen));
            // The payload is marked paid before closing, so the check run on the back key finds it
            // paid.
            Backend.Server.MarkPaid(PlayGamesSocial.UserName, asCurrency ? "gem_300" : "gem_60", asCurrency);
            Host.Tap("addon onBackKeyDown");
            Assert.True(Scene.Until(() => sku != null));
            Assert.Equal(asCurrency ? "gem_300" : "gem_60", sku);
            Assert.Null(failed);
        }
    }

    [Fact]
    public void Restore_PendingPayloadsAskedAtStartAndEvery30Seconds()
    {
        Scene.Start();
        player.ins.iap.add_payload("left_pending");
        Scene.Load();
        Assert.True(Scene.Until(() => Scene.Started));
        Assert.True(Scene.Until(() => player.ins.iap.payloads.Count == 0));

        player.ins.iap.add_payload("left_pending");
        // A deltaTime of 0 steps frames for 0.3 seconds without advancing game time, so the
        // periodic check must not fire yet.
        Scene.Until(() => false, 0, 0.3);
        Assert.Single(player.ins.iap.payloads);
        // A single 30-second frame is enough to trigger the periodic check.
        Scene.Frames(1, 30f);
        Assert.True(Scene.Until(() => player.ins.iap.payloads.Count == 0));
    }

    [Fact]
    public void Price_FromTheProductTableInCNY()
    {
        Scene.Start();
        Assert.Equal(98m, addon.ins.iap.localizedPrice("gem_980"));
        Assert.Equal("CNY " + 98m.ToString("0.00"), addon.ins.iap.localizedPriceString("gem_980"));
    }
}
