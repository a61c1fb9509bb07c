/*
 * Tests the startup gates, each run on a fresh device: the permission dialog, the quit path after
 * a deny, the EU consent panel, font choice and memory logging. Most tests reload the scene on the
 * same device to check what persisted.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void Permissions_AskedOnce_AllowLetsTheStartGoOn()
    {
        Scene.NewDevice();
        Scene.Load();
        Assert.Contains("READ_PHONE_STATE,android.permission.WRITE_EXTERNAL_STORAGE", Scene.Log);
        // Five frames with no answer to the dialog must not let the start go on.
        Scene.Frames(5);
        Assert.False(Scene.Started);
        Host.Tap("MadPlugin Allow");
        Assert.True(Scene.Until(() => Scene.Started));

        // On reload the permissions are already granted, so no system dialog is logged.
        Scene.Load();
        Assert.True(Scene.Until(() => Scene.Started));
        Assert.DoesNotContain("system dialog", Scene.Log);
    }

    [Fact]
    public void Permissions_DenyQuits_NextStartDescribesFirst()
    {
        Scene.NewDevice();
        Scene.Load();
        Host.Tap("MadPlugin Deny");
        Assert.Contains(stringFormat.get_language("warning_android_quit"), Scene.Log);
        Host.Tap("ui_warning OnClick_Ok");
        Assert.True(Host.quit);

        // After a deny, the next load first shows a description of each permission, joined by a
        // newline. The system dialog follows only after OK.
        Scene.Load();
        Assert.Contains(stringFormat.get_language("warning_android_READ_PHONE_STATE") + "\n" + stringFormat.get_language("warning_android_WRITE_EXTERNAL_STORAGE"), Scene.Log);
        Assert.DoesNotContain("system dialog", Scene.Log);
        Host.Tap("ui_warning OnClick_Ok");
        Assert.Contains("system dialog", Scene.Log);
        Host.Tap("MadPlugin Allow");
        Assert.True(Scene.Until(() => Scene.Started));
    }

    [Fact]
    public void Consent_InTheEU_PanelWaitsForAccept_KeptAcrossScenes()
    {
        // A German locale counts as an EU region, so the consent panel holds the start after the
        // permissions are allowed.
        Scene.NewDevice("de_DE.UTF-8");
        Scene.Load();
        Host.Tap("MadPlugin Allow");
        Scene.Frames(5);
        Assert.True(ui.ins.gdpr.gameObject.activeSelf);
        Assert.False(Scene.Started);
        Host.Tap("ui_gdpr OnClick_Policy");
        Assert.Contains("OpenURL: https://policies.example/privacy_eu.txt", Scene.Log);
        Host.Tap("ui_gdpr OnClick_Accept");
        Assert.True(Scene.Until(() => Scene.Started));
        Assert.False(ui.ins.gdpr.gameObject.activeSelf);

        // Acceptance persists, so a reload starts without the panel.
        Scene.Load();
        Assert.True(Scene.Until(() => Scene.Started));
        Assert.DoesNotContain("ui_gdpr shown", Scene.Log);
    }

    [Fact]
    public void Consent_RegionMatchedExactlyAfterTrimming()
    {
        Scene.Start();
        Assert.DoesNotContain("ui_gdpr shown", Scene.Log);
        // "fr_FR .UTF-8" passes, so spaces are trimmed. "de_de" fails, so the region match is
        // case-sensitive. "C" has no region and fails.
        System.Environment.SetEnvironmentVariable("LANG", "fr_FR .UTF-8");
        Assert.True(addon.ins.eu_gdpr.IsEURegion());
        System.Environment.SetEnvironmentVariable("LANG", "de_de.UTF-8");
        Assert.False(addon.ins.eu_gdpr.IsEURegion());
        System.Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
        Assert.False(addon.ins.eu_gdpr.IsEURegion());
    }

    [Fact]
    public void Font_ByLanguage_OnTheDefaultStyle()
    {
        Scene.Start();
        addon_fontchanger fonts = addon.ins.fontchanger;
        // An en_US start uses nanumgothic. The jp setting switches to arial and kr switches back.
        Assert.Same(fonts.nanumgothic, fonts.defaultStyle.Font);
        Host.Tap("addon set_font jp");
        Assert.Same(fonts.arial, fonts.defaultStyle.Font);
        Host.Tap("addon set_font kr");
        Assert.Same(fonts.nanumgothic, fonts.defaultStyle.Font);
    }

    [Fact]
    public void Memory_SavedAtTheFirstFrame_ThenByTheTimers()
    {
        Scene.Start();
        Assert.True(PlayerPrefs.HasKey("player"));
        addon.ins.gc.memoryLogger = addon.ins.gameObject.AddComponent<GarlicMemoryLogger>();
        // fish_num is set to 21 and must read 0 once the GC pass has run.
        addon.ins.gc.fish_num = 21;
        // Five 60-second frames (300 s) write no dump. After four more (540 s in total) all four
        // dump files must exist.
        Scene.Frames(5, 60);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "texMemoryBeforeGC.txt")));
        Scene.Frames(4, 60);
        foreach (string name in new[] { "texMemoryBeforeGC", "unityObjectMemoryBeforeGC", "texMemoryAfterGC", "unityObjectMemoryAfterGC" })
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, name + ".txt")), name);
        Assert.Equal(0, addon.ins.gc.fish_num);

        // Split yields one more piece than there are occurrences, so comparing piece counts
        // compares report counts. Twelve more minutes add none, and six minutes after that add
        // four.
        int reports = Scene.Log.Split("Memory report").Length;
        Scene.Frames(12, 60);
        Assert.Equal(reports, Scene.Log.Split("Memory report").Length);
        Scene.Frames(6, 60);
        Assert.Equal(reports + 4, Scene.Log.Split("Memory report").Length);
    }
}
