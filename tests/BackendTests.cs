/*
 * Tests the game's requests to its backend: cloud save and load, coupons, mail and gifts, bans and
 * the notice. Each test starts a scene, signs in where needed and starts a flow by tapping a
 * method on a named GameObject. It then waits with Scene.Until and checks the log, the player's
 * state or Host.quit. Text builds each expected message from the same string table the game uses,
 * and Idle takes zero open load requests as the end of a request.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;
using rank = rank_rule.elem.rank;

public class BackendTests
{
    private static string Text(string key, params object[] args)
    {
        return string.Format(stringFormat.get_language(key), args);
    }

    private static bool Idle()
    {
        return ui.ins.loading.num_loadRequest == 0;
    }

    [Fact]
    public void CloudSave_SignInThenRankThenWarning()
    {
        Scene.Start();
        // This first tap comes before sign-in and only alerts that a connection is needed; after
        // it the social addon reports a connection, which the next tap relies on.
        Host.Tap("addon Cloud_Save_Warn");
        Assert.Contains(Text("alert_addon_gpgs_needConnect"), Scene.Log);
        Assert.True(addon.ins.social.isConnected);
        Host.Tap("addon Cloud_Save_Warn");
        Assert.Contains(Text("alert_ralvaren_needRank"), Scene.Log);

        // With the rank set to miracle, the rank check passes and the third tap reaches the save
        // warning.
        player.ins.character.base_rank = rank.miracle;
        Host.Tap("addon Cloud_Save_Warn");
        Assert.Contains(Text("warning_ralvaren_save"), Scene.Log);
        Host.Tap("ui_warning OnClick_Ok");
        // Confirming the warning starts the save, and the test waits for the interstitial to show
        // before checking the success alert.
        Assert.True(Scene.Until(() => Scene.Log.Contains("AdMob interstitial shown")));
        Assert.Contains(Text("alert_ralvaren_save_success"), Scene.Log);

        Host.Tap("addon Cloud_Save_Auto");
        Assert.True(Scene.Until(Idle));
        // The automatic save logs a second start marker but no second success alert. Splitting on
        // the marker gives one more piece than it has matches: 3 pieces mean 2 starts.
        Assert.Equal(2, Scene.Log.Split("RALVAREN_SAVE:START").Length - 1);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Scene.Log, Text("alert_ralvaren_save_success")));
    }

    [Fact]
    public void CloudLoad_WarningThenReplacesTheSave()
    {
        Scene.Start();
        // The first tap comes before sign-in; the second, after Scene.SignIn, must show the load
        // warning with the backup's time.
        Host.Tap("addon Cloud_Load_Warn player_miracle");
        Scene.SignIn();
        Host.Tap("addon Cloud_Load_Warn player_miracle");
        Assert.True(Scene.Until(() => Scene.Log.Contains(Text("warning_ralvaren_load", "2026-11-30 21:04:00"))));
        Host.Tap("ui_warning OnClick_Ok");
        Assert.Equal(rank.miracle, player.ins.character.base_rank);
        Assert.Equal(5000, player.ins.currency.amount["gold"]);
        Assert.Equal(PlayGamesSocial.UserName, player.ins.setting.gpgs_id);

        // Reloading the scene shows that the loaded rank was kept.
        Scene.Load();
        Assert.Equal(rank.miracle, player.ins.character.base_rank);
    }

    [Fact]
    public void CloudLoad_NewerVersionRefused_UnknownOrNoAnswerFails_EncryptedRead()
    {
        Scene.Start();
        Scene.SignIn();
        Host.Tap("addon Cloud_Load_Warn player_future");
        Assert.True(Scene.Until(Idle));
        Assert.Contains(Text("alert_ralvaren_load_version", 9f, 1.2f), Scene.Log);
        Host.Tap("addon Cloud_Load_Warn nobody");
        Assert.True(Scene.Until(Idle));
        Assert.Contains(Text("alert_ralvaren_load_fail"), Scene.Log);
        // Neither the refused nor the unknown backup may open a warning; each gives only an alert.
        Assert.DoesNotContain("[warning]", Scene.Log);
        Host.Tap("addon Cloud_Load_Warn player_miracle");
        // After Scene.Answer(0, null), the open request count must be zero at once, with no Until,
        // and still no warning must be open.
        Scene.Answer(0, null);
        Assert.True(Idle());
        Assert.DoesNotContain("[warning]", Scene.Log);

        // Confirming the player_old backup replaces the save: the stored ID becomes player_old and
        // pearls become 4.
        Host.Tap("addon Cloud_Load_Warn player_old");
        Assert.True(Scene.Until(Idle));
        Host.Tap("ui_warning OnClick_Ok");
        Assert.Equal("player_old", player.ins.setting.gpgs_id);
        Assert.Equal(4, player.ins.currency.amount["pearl"]);
    }

    [Fact]
    public void Coupon_AddsCurrenciesOnce_UnknownAndUsedAlert()
    {
        Scene.Start();
        Scene.SignIn();
        Host.Tap("addon Coupon_Request WELCOME2026 true");
        Assert.True(Scene.Until(Idle));
        Assert.Equal(50, player.ins.currency.amount["gem"]);
        Assert.Equal(1000, player.ins.currency.amount["gold"]);
        // The rank alert is logged even on this first, successful use.
        Assert.Contains(Text("alert_ralvaren_needRank"), Scene.Log);

        // The same code used twice gets the detail 2 text and the unknown code gets detail 1,
        // while the gems stay at 50.
        Host.Tap("addon Coupon_Request WELCOME2026 true");
        Assert.True(Scene.Until(Idle));
        Assert.Contains(Text("ralvaren_coupon_detail_2"), Scene.Log);
        Host.Tap("addon Coupon_Request NOSUCHCODE true");
        Assert.True(Scene.Until(Idle));
        Assert.Contains(Text("ralvaren_coupon_detail_1"), Scene.Log);
        Assert.Equal(50, player.ins.currency.amount["gem"]);
    }

    [Fact]
    public void MailAndGifts_LandInTheMailboxOnce()
    {
        Scene.Start();
        Scene.SignIn(rank.miracle);
        // The test waits for "isDel":true in the log and checks that the thank-you mail is not yet
        // in the box; then it waits for the box to hold five entries.
        Assert.True(Scene.Until(() => Scene.Log.Contains("\"isDel\":true")));
        Assert.DoesNotContain(player.ins.mail.box, m => m.Value == "Thank you for playing");
        Assert.True(Scene.Until(() => player.ins.mail.box.Count == 5));
        Assert.Contains(player.ins.mail.box, m => m.Key.cur.key == "ticket" && m.Key.num == 2 && m.Value == "Thank you for playing");
        Assert.Contains(player.ins.mail.box, m => m.Key.cur.key == "gold" && m.Key.num == 500 && m.Value == "Weekend gift");
        Assert.Equal(2, player.ins.www.last_gift_received);

        // Until with a condition that is never true just runs frames for one second, and its
        // result is ignored; a second refresh must not add mail twice.
        Refresher.Initiate.Invoke();
        Scene.Until(() => false, seconds: 1);
        Assert.Equal(5, player.ins.mail.box.Count);
    }

    [Fact]
    public void Ban_QuitWarningForABannedId()
    {
        Scene.Start();
        addon.ins.social.isConnected = true;
        addon.ins.social.id = "banned_player";
        player.ins.character.base_rank = rank.miracle;
        // Setting the connection, ID and rank directly, with no tap, is enough to bring up the ban
        // warning.
        Assert.True(Scene.Until(() => Scene.Log.Contains(Text("warning_ralvaren_ban", "banned_player"))));
        Host.Tap("ui_warning OnClick_Ok");
        // Confirming the ban warning sets Host.quit, which ends the host's frame loop.
        Assert.True(Host.quit);
    }

    [Fact]
    public void Notice_BranchChosenByMode()
    {
        Scene.Start();
        addon.ins.social.SignIn();
        // TesterMod chooses the tester branch. The second round clears it, turns god mode on and
        // sets last_gift_received to 0 so that a second gift can land.
        Main.ins.BuildOptions.TesterMod = true;
        addon.ins.ralvaren.notice.Connect();
        Assert.True(Scene.Until(() => player.ins.mail.box.Count == 1));
        Assert.Equal("Tester gift", player.ins.mail.box[0].Value);

        Main.ins.BuildOptions.TesterMod = false;
        godmod.ins.isGodmod = true;
        player.ins.www.last_gift_received = 0;
        addon.ins.ralvaren.notice.Connect();
        Assert.True(Scene.Until(() => player.ins.mail.box.Count == 2));
        godmod.ins.isGodmod = false;
        Assert.Equal("God mode gift", player.ins.mail.box[1].Value);
    }
}
