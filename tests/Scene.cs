using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The tests share the engine's state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Main's scene as the player loads it, on a device and process of the test's own, frames stepped by the test.
public static class Scene
{
    private static StringWriter log = new StringWriter();

    public static string Log { get { return log.ToString(); } }

    public static void NewDevice(string lang = "en_US.UTF-8")
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "addon_tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("LANG", lang);
        typeof(OneWaySDK).GetField("ready", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Finished;
        OneWaySDK.result = "COMPLETED";
        Backend.Server.Reset();
    }

    public static void Load()
    {
        log = new StringWriter();
        Console.SetOut(log);
        Host.Load();
        Host.Frame(0.02f);
    }

    // A new device, permissions allowed, started.
    public static void Start(string lang = "en_US.UTF-8")
    {
        NewDevice(lang);
        Load();
        Host.Tap("MadPlugin Allow");
        Assert.True(Until(() => Started));
    }

    public static bool Started { get { return Log.Contains("Main: started"); } }

    // Steps frames until done, for at most that many seconds of real time.
    public static bool Until(Func<bool> done, float deltaTime = 0.02f, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            Host.Frame(deltaTime);
            Thread.Sleep(1);
        }
        return done();
    }

    public static void Frames(int count, float deltaTime = 0.02f)
    {
        for (int i = 0; i < count; i++) Host.Frame(deltaTime);
    }

    // Answers the newest backend request as the network does (status, plain body or null), before the server's own answer.
    public static void Answer(int status, string body)
    {
        var pending = (Dictionary<int, Action<int, string>>)typeof(addon_ralvaren).GetField("request_dict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addon.ins.ralvaren);
        addon.ins.ralvaren.Result(pending.Keys.Max(), status, body == null ? null : MadUtil.MadCrypt.AESEncrypt256(body, addon_ralvaren.ralvarenKey, 32));
    }

    public static void SignIn(rank_rule.elem.rank rank = rank_rule.elem.rank.rookie)
    {
        addon.ins.social.SignIn();
        player.ins.character.base_rank = rank;
    }
}
