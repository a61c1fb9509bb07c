// Stand-in for the anti-cheat library: a namespace that addon_iap only names.
namespace CodeStage.AntiCheat.ObscuredTypes { }
