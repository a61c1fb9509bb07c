/*
 * Tests the rewarded-ad wrapper on addon.ins.ads and its two providers. After Scene.Start a show
 * goes through OneWay, while on a new device that is loaded but not started it goes through Unity
 * Ads. Each test drives the game with Scene helpers and Host.Tap, waits with Scene.Until, then
 * checks Scene.Log and the showing flag. The tests choose each outcome by setting the static
 * result fields on OneWaySDK and Advertisement.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests
{
    [Fact]
    public void Show_ThroughOneWayOnceStarted()
    {
        Scene.Start();
        bool rewarded = false;
        addon.ins.ads.Show(() => rewarded = true);
        Assert.True(addon.ins.ads.showing);
        Assert.True(Scene.Until(() => rewarded));
        Assert.Contains("OneWaySDK start to show placement", Scene.Log);
        Assert.False(addon.ins.ads.showing);

        // Both SKIPPED and ERROR must end the show without the reward, and each round may wait at
        // most 2 seconds.
        foreach (string result in new[] { "SKIPPED", "ERROR" })
        {
            OneWaySDK.result = result;
            rewarded = false;
            addon.ins.ads.Show(() => rewarded = true);
            Assert.True(Scene.Until(() => !addon.ins.ads.showing, seconds: 2));
            Assert.False(rewarded);
        }
    }

    [Fact]
    public void Show_ThroughUnityAdsWhileTheStartWaits()
    {
        Scene.NewDevice("de_DE.UTF-8");
        Scene.Load();
        Host.Tap("MadPlugin Allow");
        bool rewarded = false;
        addon.ins.ads.Show(() => rewarded = true);
        Assert.True(Scene.Until(() => rewarded));
        Assert.Contains("Unity Ads: showing", Scene.Log);
        Assert.False(addon.ins.ads.showing);
        // Scene.Started is still false, so the ad was shown while the start was waiting.
        Assert.False(Scene.Started);
    }

    [Fact]
    public void NotReadyOrNotFinished_CallFailedOrSkipped()
    {
        Scene.NewDevice();
        Scene.Load();
        string called = null;
        // A new OneWay provider is not ready, so Show returns false and calls the failed callback
        // before any frame runs.
        Assert.False(new addon_ads_oneway().Show(() => called = "success", () => called = "skipped", () => called = "failed"));
        Assert.Equal("failed", called);

        addon_ads_unity unity = new addon_ads_unity();
        Advertisement.result = ShowResult.Skipped;
        unity.Show(() => called = "success", () => called = "skipped", () => called = "failed");
        Assert.True(Scene.Until(() => called == "skipped"));
        Assert.Contains(stringFormat.get_language("alert_ad_fail"), Scene.Log);
        Advertisement.result = ShowResult.Failed;
        unity.Show(() => called = "success", () => called = "skipped", () => called = "failed");
        Assert.True(Scene.Until(() => called == "failed"));
    }
}
