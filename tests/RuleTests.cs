// Tests of the app's rules, related cases grouped in one class each.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneTro;
using UnityEngine;
using WELRITEC;
using Xunit;

/// <summary>
/// Every class here shares the xUnit collection "app", so their tests run one at a time rather than
/// in parallel. They need this because they read and change the same singletons, such as
/// GameState.Instance and PlayerPrefs.
/// </summary>
[Collection("app")]
public class MessageRouting
{
	/// <summary>
	/// xUnit builds a new instance for each test case, so App.Ready() runs before every case, not
	/// once per class.
	/// </summary>
	public MessageRouting() { App.Ready(); }

	[Theory]
	[InlineData("{\"messageType\":\"HeartBeat\",\"gameState\":\"Lobby\"")] // malformed JSON
	[InlineData("[\"HeartBeat\"]")] // not an object
	[InlineData("{\"messageType\":\"NoSuchMessage\",\"gameState\":\"Lobby\"}")]
	[InlineData("{\"gameState\":\"Lobby\"}")] // no type
	[InlineData("{\"messageType\":\"Event\",\"eventName\":\"NoSuchEvent\"}")]
	[InlineData("{\"messageType\":\"PersistentDataDeltaVars\",\"vars\":[[\"999999\",\"1\"],[1,2,3]]}")]
	public void WhatTheRouterCannotUseIsDroppedAndTheNextMessageIsHandled(string line)
	{
		// The rejected line is followed by an Activate in the same send. The asserts on MainMenu
		// and PrimaryDevice show that the second message was still routed, and the empty
		// App.Exceptions shows that the drop raised nothing that was recorded.
		App.Send(line, "{\"messageType\":\"Activate\"}");
		Assert.Equal(GameState.State.MainMenu, GameState.Instance.CurrentState);
		Assert.Equal(GameState.XboxDeviceState.PrimaryDevice, GameState.Instance.CurrentDeviceState);
		Assert.Empty(App.Exceptions);
		// Sent after the checks so that the next case, which shares the app, does not start
		// already activated.
		App.Send("{\"messageType\":\"Deactivate\"}");
	}

	[Fact]
	public void AFailingStepSkipsOnlyTheRestOfItsMessage()
	{
		// The heartbeat carries both a gameState and a language. Playing is applied but the French
		// language is not, so handling stopped after the state step and the steps before it were
		// kept.
		App.Route("{\"messageType\":\"HeartBeat\",\"gameState\":\"Playing\",\"levelName\":\"mp_relic\",\"language\":\"French\",\"globalProperties\":{\"team\":\"imc\"},\"gameStateProperties\":{\"isAlive\":\"1\"},\"countdowns\":{\"round\":\"soon\"}}");
		Assert.Equal(GameState.State.Playing, GameState.Instance.CurrentState);
		Assert.Equal(Language.ENGLISH, LocalizationManager.Instance.CurrentLanguage);
		// A recorded heartbeat line brings the state back to MainMenu, which shows that the
		// message after the failing one is handled in full.
		App.Route(App.Lines("HeartBeat")[0]);
		Assert.Equal(GameState.State.MainMenu, GameState.Instance.CurrentState);
	}
}

[Collection("app")]
public class BaselineAndDeltas
{
	public BaselineAndDeltas() { App.Ready(); }

	/// <summary>
	/// Routes the lines in order and calls App.Run(1f) only once, after the whole batch rather than
	/// after each line.
	/// </summary>
	static void RouteAll(IEnumerable<string> lines)
	{
		foreach (string line in lines) App.Route(line);
		App.Run(1f);
	}

	[Theory]
	[InlineData("one short", false)]
	[InlineData("plus a name outside the allow-list", true)]
	[InlineData("without Start", true)]
	[InlineData("a Start right after the Finish", true)]
	public void BaselineIsTakenOnlyWithExactly2005AllowedNames(string variant, bool taken)
	{
		// Each variant gets its own xp value, equal to 20000 plus the length of its name: "one
		// short" has 9 characters and gives "20009", and "without Start" gives "20013". An xp left
		// over from another case therefore cannot make this one pass.
		string mark = (20000 + variant.Length).ToString();
		string first = "[\"0\",\"timestats.total\",\"13.79\"]";
		// The baseline entry with id 1456 and name xp carries 13100; it is swapped for mark, so
		// the xp pref equals mark only if this baseline was taken.
		List<string> lines = App.Baseline().Select(l => l.Replace("[\"1456\",\"xp\",\"13100\"]", "[\"1456\",\"xp\",\"" + mark + "\"]")).ToList();
		// Removes the timestats.total entry together with its trailing comma, so one name is
		// missing.
		if (variant == "one short") lines = lines.Select(l => l.Replace(first + ",", "")).ToList();
		// Inserts an extra entry named not.a.stat straight after timestats.total.
		if (variant.StartsWith("plus")) lines = lines.Select(l => l.Replace(first, first + ",[\"9999\",\"not.a.stat\",\"1\"]")).ToList();
		// Drops the first line of the batch, which the variant names Start.
		if (variant == "without Start") lines.RemoveAt(0);
		// Repeats the first line after the last one, so a second Start arrives once the batch is
		// finished.
		if (variant.EndsWith("Finish")) lines.Add(lines[0]);
		// Reset first, so a baseline that is not taken leaves exactly "0" in the pref.
		PlayerPrefs.SetString("xp", "0");
		RouteAll(lines);
		Assert.Equal(taken ? mark : "0", App.Pref("xp"));
	}

	// Challenge and burn-card names join the filter after start, with their data.
	[Fact]
	public void DeltaOfANameAddedWithTheChallengeDataIsSaved()
	{
		// The baseline is routed only when the controller does not already hold
		// NUM_BASELINE_VARS_EXPECTED entries, because an earlier test on the shared app may have
		// loaded it already.
		if (TelneTroMessageController.Instance.currentBaseLineData.Count != TelneTroMessageController.NUM_BASELINE_VARS_EXPECTED) RouteAll(App.Baseline());
		// Id 1576 arrives only as a delta here. The asserts show it resolves to
		// challenges[ch_rodeos].progress, both in currentBaseLineData and in the saved prefs.
		App.Route("{\"messageType\":\"PersistentDataDeltaVars\",\"vars\":[[\"1576\",\"77\"]]}");
		Assert.Equal("77", TelneTroMessageController.Instance.currentBaseLineData["challenges[ch_rodeos].progress"]);
		Assert.Equal("77", App.Pref("challenges[ch_rodeos].progress"));
	}
}

[Collection("app")]
public class SavedPreferences
{
	[Fact]
	public void ValuesSurviveFlushAndInit()
	{
		// The key holds '=', a newline and brackets, and the value holds '=', a literal %20, a
		// newline and a non-ASCII letter. All of them must come back unchanged after Flush and
		// Init, and %20 must not turn into a space.
		PlayerPrefs.SetString("odd=key\n[1]", "a=b%20\nZoë");
		// A null value reads back as "" after the reload.
		PlayerPrefs.SetString("empty", null);
		PlayerPrefs.Flush();
		// This change is made after Flush, and Init reloads only what was flushed, so it is
		// discarded and "" is expected.
		PlayerPrefs.SetString("empty", "not flushed");
		PlayerPrefs.Init();
		Assert.Equal("a=b%20\nZoë", App.Pref("odd=key\n[1]"));
		Assert.Equal("", App.Pref("empty"));
	}

	[Theory]
	[InlineData(null, 7)] // missing: the default
	[InlineData("2.7", 2)] // fraction dropped
	[InlineData("lots", 0)] // unparsable: 0, not the default
	public void StoredIntReadsBack(string stored, int expected)
	{
		// Flush before DeleteAll so that Init at the end can restore the flushed values for later
		// tests.
		PlayerPrefs.Flush();
		PlayerPrefs.DeleteAll();
		if (stored != null) PlayerPrefs.SetString("n", stored);
		// 7 is returned only when the key is absent, as the data rows show: unparsable text gives
		// 0 instead.
		Assert.Equal(expected, TelneTroPersistentDataManager.Instance.GetInt("n", 7));
		PlayerPrefs.Init();
	}
}

[Collection("app")]
public class ManifestChoice
{
	[Theory]
	[InlineData(2, true)] // newer remote version: the remote copy, listed for download
	[InlineData(1, false)] // same version: the local copy wins
	[InlineData(0, false)] // unversioned remote entry
	public void RemoteBundleIsUsedOnlyWhenStrictlyNewer(int remoteVersion, bool remote)
	{
		// The method is named by a string, so renaming IsolatedRules.ManifestChoice or changing
		// its parameters must be matched here.
		Isolated.Run("IsolatedRules", "ManifestChoice", remoteVersion, remote);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void UnreachableCdnFallsBackToTheCachedRemoteManifest(bool cached)
	{
		Isolated.Run("IsolatedRules", "ManifestFallback", cached);
	}
}

[Collection("app")]
public class VersionComparison
{
	/// <summary>
	/// Comparing as text would put "1.10" before "1.9". The first two rows show each part is
	/// compared as a number instead: 10 &gt; 9 means no update is needed, and 2 &lt; 10 means one
	/// is.
	/// </summary>
	[Theory]
	[InlineData("1.10.0", "1.9.0", false)] // parts compare as numbers
	[InlineData("1.2.0", "1.10.0", true)]
	[InlineData("1.3.0", "1.3.0", false)]
	[InlineData("2.0.0(35)", "2.0.0(36)", true)] // build number in brackets
	public void UpdateIsRequiredOnlyForANewerStoreVersion(string installed, string store, bool required)
	{
		Isolated.Run("IsolatedRules", "VersionCheck", installed, store, required);
	}
}

[Collection("app")]
public class DiskSpaceGates
{
	[Fact]
	public void LessThanOneMegabyteFreeHoldsTheSplashUntilRetryFindsSpace()
	{
		Isolated.Run("IsolatedRules", "DiskGate");
	}

	[Fact]
	public void DownloadLargerThanTheFreeSpaceCanOnlyBeSkipped()
	{
		Isolated.Run("IsolatedRules", "DownloadTooLarge");
	}
}

[Collection("app")]
public class QualityListFailure
{
	[Fact]
	public void UnreadableRemoteListOffersSkipToTheLocalCopyAndSignIn()
	{
		Isolated.Run("IsolatedRules", "UnreadableQualityList");
	}
}

[Collection("app")]
public class ConnectByIp
{
	public ConnectByIp() { App.Ready(); }

	[Fact]
	public void DialogNamesTheTypedTextCutTo128AndTheSpinnerTheAddress()
	{
		// The file has two lines, and they feed the two taps on ButtonXBConnectIP below in order:
		// first 130 nines, then a valid address.
		string typed = Path.Combine(App.NewDataFolder(), "typed.txt");
		File.WriteAllLines(typed, new[] { new string('9', 130), "127.0.0.1" });
		App.SetEnv("SMARTGLASS_TEXTFIELD_FILE", typed);
		// The dropdown, the connection button and the DISCONNECT confirmation lead to
		// XBConnectPanel; the wait below also requires that no dialog is left open.
		App.Tap("ButtonXBDropdownLarge");
		App.Tap("ButtonXBConnection");
		App.TapDialog("DISCONNECT");
		Assert.True(App.StepUntil(() => App.Current("LoginSubscreenPanelManager") == "XBConnectPanel" && App.Dialog == null));
		App.Tap("ConnectToIpTile/ButtonXBConnectIP");
		Assert.True(App.StepUntil(() => App.Dialog != null));
		// 130 typed characters are shown as the first 128 followed by "...", placed into the tag's
		// {0} and upper-cased.
		Assert.Equal(string.Format(App.Tag("\"{0}\" IS NOT A VALID IP ADDRESS"), new string('9', 128) + "...").ToUpper(), App.Dialog);
		App.TapDialog("OK");
		Assert.True(App.StepUntil(() => App.Dialog == null));
		App.Tap("ConnectToIpTile/ButtonXBConnectIP");
		Assert.True(App.StepUntil(() => App.Dialog != null));
		// The second attempt reads the address line, so the connecting dialog shows it instead of
		// an error.
		Assert.Equal(string.Format(App.Tag("CONNECTING TO XBOX ONE\n{0}"), "127.0.0.1").ToUpper(), App.Dialog);
		Assert.True(App.StepUntil(() => XboxConnectionManager.Instance.isConnectedToXbox && App.Current("MainPanelManager") == "MainFlowPanel"));
	}
}

[Collection("app")]
public class MapDescription
{
	public MapDescription() { App.Ready(); }

	[Fact]
	public void UnknownNextLevelShowsTheUnknownMapEntry()
	{
		// The third recorded HeartBeat line, with its nextLevel changed to a name that has no map
		// entry.
		App.Send(App.Lines("HeartBeat")[2].Replace("\"nextLevel\":\"mp_relic\"", "\"nextLevel\":\"mp_nowhere\""));
		Assert.True(App.StepUntil(() => App.Active("LiveRootPanel/CurrentMapDescription")));
		Assert.Equal(App.Tag("UNKNOWN_MAP"), App.Text("CurrentMapDescription/MapName"));
		Assert.Equal(App.Tag("UNKNOWN_MAP_DESC"), App.Text("CurrentMapDescription/MapDescription"));
	}
}

[Collection("app")]
public class EndOfGameStats
{
	public EndOfGameStats() { App.Ready(); }

	/// <summary>
	/// Routes the whole baseline with at most one substring swapped (from == null routes it
	/// unchanged), lets it settle with App.Run(1f), and returns the stats built from it.
	/// </summary>
	static EOGStats Build(string from, string to)
	{
		foreach (string line in App.Baseline()) App.Route(from == null ? line : line.Replace(from, to));
		App.Run(1f);
		return EndOfGameDataManager.Instance.EndOfGameStats;
	}

	[Theory]
	[InlineData("250", GameState.Team.IMC)]
	[InlineData("180", GameState.Team.Nobody)] // a tie: a draw
	[InlineData("100", GameState.Team.Militia)]
	public void WinnerIsTheTeamWithTheHigherScore(string imcScore, GameState.Team winner)
	{
		// Only the IMC score is varied; the three rows imply Militia has 180. So 250 gives IMC,
		// 180 gives a draw and 100 gives Militia.
		EOGStats stats = Build("\"savedscoreboarddata.scoreimc\",\"250\"", "\"savedscoreboarddata.scoreimc\",\"" + imcScore + "\"");
		Assert.Equal(winner, stats.WinningTeam);
	}

	[Fact]
	public void RowsXpAndChallengesComeFromTheBaseline()
	{
		EOGStats stats = Build(null, null);
		Assert.Equal(8, stats.Scoreboard.Scores.Count);
		Assert.Contains(stats.Scoreboard.Scores, r => r.PlayerName == "Fenwick" && r.Team == GameState.Team.IMC);
		// The baseline yields one XP entry for each XP_TYPE value below _NUM_TYPES.
		Assert.Equal((int)EOGStats.XP_TYPE._NUM_TYPES, stats.XPEarnedEntries.Count);
		Assert.Equal(600, stats.GetXpEarnedEntryByType(EOGStats.XP_TYPE.EOG_XPTYPE_PILOT_KILLS).Value.xpEarned);
		Assert.NotEmpty(stats.ChallengeEntries);
		Assert.All(stats.ChallengeEntries, c => Assert.True(c.currentProgress > c.previousProgress));
		Assert.True(stats.ChallengeEntries[0].TiersCompleted() > 0);
		// A challenge whose progress did not change is left out, which agrees with the
		// strictly-greater check on every listed entry above.
		Assert.DoesNotContain(stats.ChallengeEntries, c => c.challengeId == "ch_wallrun_kills"); // 7.5 -> 7.5
	}

	[Fact]
	public void SummaryScoreboardListsTheOwnTeamFirstForAMilitiaPlayer()
	{
		// Switching the local player to index 2 makes them a Militia player; the finally block
		// sends the original line back for later tests.
		App.Send(App.Lines("GameData")[0].Replace("\"playerIndex\":3", "\"playerIndex\":2")); // Rook, a Militia row
		try
		{
			Build(null, null);
			App.Tap("ButtonSTATS");
			App.Tap("ButtonGAME_SUMMARY");
			UIScrollList own = App.Find("TeamGroupImcPosition/TeamGroup1/TeamScrollList").GetComponent<UIScrollList>();
			// The list is taken from the position that otherwise holds IMC, yet it must contain
			// the four Militia names, with the local player, Rook, first.
			Assert.Equal(new[] { "Rook", "Vesper", "Tannery", "Holloway" }, Enumerable.Range(0, own.Count).Select(i => own.GetItem(i).transform.Find("UsernameText").GetComponent<SpriteText>().Text));
		}
		finally
		{
			App.Send(App.Lines("GameData")[0]);
		}
	}

	[Theory]
	[InlineData("4", false)]
	[InlineData("5", true)]
	public void CachedSummaryIsRestoredAtStartOnlyFromVersion5(string version, bool restored)
	{
		// Build stores the summary in the EndOfGameCachedStats pref. A fresh app then starts with
		// that JSON and the given version number, expecting xp 13100 if restored and -1 if not; 0f
		// skips the titan check.
		Build(null, null);
		Isolated.Run("IsolatedRules", "RestoreSummary", App.Pref("EndOfGameCachedStats"), version, restored ? 13100 : -1, 0f);
	}

	[Fact]
	public void CachedChallengeProgressSurvivesACommaCulture()
	{
		// Under de-DE the decimal separator is a comma. The summary is cached under that culture
		// and restored afterwards, and 0.5 must come back as 0.5.
		using (App.Culture("de-DE"))
			Build("\"challenges[ch_dist_titan].progress\",\"0.25\"", "\"challenges[ch_dist_titan].progress\",\"0.5\"");
		Isolated.Run("IsolatedRules", "RestoreSummary", App.Pref("EndOfGameCachedStats"), "5", 13100, 0.5f);
	}
}

[Collection("app")]
public class UnlocksAndTiers
{
	[Theory]
	[InlineData(1499, 1)]
	[InlineData(1500, 2)]
	[InlineData(900000, 50)]
	public void LevelIsTheNumberOfXpThresholdsReached(int xp, int level)
	{
		// 1499 gives level 1 and 1500 gives level 2, so the level 2 threshold is exactly 1500 xp.
		Assert.Equal(level, TelneTroPlayerLevel.Instance.GetPlayerLevelFromXP(xp));
	}

	[Theory]
	[InlineData("3299", true)] // level 2
	[InlineData("3300", false)] // level 3, the wingman's unlock level
	public void WeaponUnlocksAtItsMappedLevel(string xp, bool locked)
	{
		PlayerPrefs.SetString("xp", xp);
		uint level;
		Assert.Equal(locked, TelneTroUnlockController.Instance.IsWeaponLocked("mp_weapon_wingman", out level));
		// The out value is the mapped unlock level, 3, whether or not the weapon is still locked.
		Assert.Equal(3u, level);
		// The wingman is listed among items unlocked from level 2 up to the current level only
		// once the current level has reached 3.
		Assert.Equal(!locked, TelneTroUnlockController.Instance.GetItemsUnlockedForLevelUp(2, TelneTroPlayerLevel.Instance.CurrentPlayerLevel()).Any(o => o.dataId == "mp_weapon_wingman"));
	}

	[Theory]
	[InlineData(-1f, true)]
	[InlineData(0f, false)]
	public void ModUnlocksWhenItsChallengeTierIsMet(float belowGoal, bool locked)
	{
		// 900000 xp is level 50 by the case above, so the level cannot be what locks the mod; only
		// the challenge tier decides.
		PlayerPrefs.SetString("xp", "900000");
		// TeirValues[2] is the third tier's goal. The stored progress is either one below it or
		// exactly at it, and it is written with the invariant culture so the text always has a
		// dot.
		float goal = ChallengeController.Instance.GetChallengeForChallengeId("ch_car_kills").TeirValues[2];
		PlayerPrefs.SetString("challenges[ch_car_kills].progress", (goal + belowGoal).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Equal(locked, TelneTroUnlockController.Instance.isModOrAttachmentLocked("mp_weapon_car", "att_scope"));
	}

	[Theory]
	[InlineData("30", 2, 1)]
	[InlineData("100", 3, 3)]
	public void TierFollowsTheThresholdsMet(string progress, int tier, int completed)
	{
		// Tier goals are 10, 50 and 100. Progress 30 meets only 10, so one tier is completed and
		// tier 2 is in progress. Progress 100 meets all three, and the tier stays 3 because there
		// is no fourth.
		Challenge c = new Challenge("ch_rule_test", "", null, new float[] { 10, 50, 100 }, "", "", "0", false);
		PlayerPrefs.SetString("challenges[ch_rule_test].progress", progress);
		Assert.Equal(tier, c.playersTeirForChallenge());
		Assert.Equal(completed, c.playersCompletedTeirForChallenge());
	}
}

[Collection("app")]
public class LocalizationFallbacks
{
	[Theory]
	[InlineData("French", Language.FRENCH, false)]
	[InlineData("German", Language.GERMAN, true)] // no German files: English
	[InlineData("CHINESE", Language.TRADITIONAL_CHINESE, true)]
	[InlineData("Klingon", Language.ENGLISH, true)]
	public void LanguageNameMapsToItsStringsOrEnglish(string name, Language language, bool english)
	{
		App.Ready();
		App.Console.Beating = false; // the repeated heartbeat would set English again
		// The English texts are captured before switching, so english == true means the text did
		// not change.
		string startsIn = App.Tag("STARTS IN"), copyright = App.Tag("COPYRIGHT_TEXT");
		try
		{
			LocalizationManager.Instance.ChangeLanguage(name);
			Assert.Equal(language, LocalizationManager.Instance.CurrentLanguage);
			Assert.True(App.StepUntil(() => !LocalizationManager.Instance.IsLoadingBundle));
			Assert.Equal(english, App.Tag("STARTS IN") == startsIn);
			Assert.Equal(english, App.Tag("COPYRIGHT_TEXT") == copyright);
		}
		finally
		{
			// English is restored, and its bundle is waited for, so later tests get English tags.
			LocalizationManager.Instance.ChangeLanguage("English");
			App.StepUntil(() => !LocalizationManager.Instance.IsLoadingBundle);
		}
	}

	[Fact]
	public void MissingTagGivesEmptyOrTheCallersFallback()
	{
		Assert.Equal("", LocalizationManager.Instance.GetStringByTag("NO SUCH TAG"));
		Assert.Equal("fallback", LocalizationManager.Instance.GetStringByTag("NO SUCH TAG", "fallback"));
	}
}

[Collection("app")]
public class TimeAndNumbers
{
	[Theory]
	[InlineData(13.79f, "13H 47M")]
	[InlineData(26.5f, "1D 2H 30M")]
	public void HoursFormatAsDaysHoursMinutes(float hours, string text)
	{
		Assert.Equal(text, TimeFormatter.FormatTimeString(hours));
	}

	[Theory]
	[InlineData(29, "0H 0M")]
	[InlineData(89, "0H 1M")] // rounded to the nearest minute
	[InlineData(3599, "1H 0M")] // the rounding carries into the hour
	[InlineData(90030, "1D 1H 1M")]
	public void SecondsFormatToTheNearestMinute(int seconds, string text)
	{
		Assert.Equal(text, TimeFormatter.FormatTimeString(seconds));
	}

	[Theory]
	[InlineData("42", 42, true)]
	[InlineData("-2.7", -2, true)] // truncated toward zero
	[InlineData("", 0, true)]
	[InlineData(null, 0, false)]
	[InlineData("4x", 0, false)]
	public void TextToInt(string text, int value, bool ok)
	{
		int result;
		// Truncation comes from the rows: "-2.7" gives -2, and an empty string counts as a success
		// with 0 while null fails.
		Assert.Equal(ok, WELRITECConvert.StringToInt(text, out result, false));
		Assert.Equal(value, result);
	}

	[Fact]
	public void TextToFloatReadsADotOnEveryCulture()
	{
		float result;
		using (App.Culture("fr-FR"))
			Assert.True(WELRITECConvert.StringToFloat("13.79", out result, false));
		// Checked after the using block restores the culture. The fr-FR decimal comma did not make
		// the dot text unreadable, and 13.79 was read in full.
		Assert.Equal(13.79f, result);
	}
}

// Rules that need a fresh app (or a fresh bundle manager); each runs in its own load context.
public static class IsolatedRules
{
	/// <summary>
	/// Each read calls App.FreePort() again, so two reads may give different ports. It stands
	/// wherever a test needs an address that no TestCdn answers.
	/// </summary>
	static string Closed { get { return "http://127.0.0.1:" + App.FreePort() + "/"; } }

	// A bundle manager alone (no scene), its manifests loaded from cdn.
	static FFBundleManager Manager(string cdn, string cachedRemoteManifest)
	{
		// A new data folder per manager keeps a RemoteAssetManifest.txt from an earlier run from
		// being read; a cached manifest is written there only when one is given.
		Application.persistentDataPath = App.NewDataFolder();
		if (cachedRemoteManifest != null) File.WriteAllText(Path.Combine(Application.persistentDataPath, "RemoteAssetManifest.txt"), cachedRemoteManifest);
		EngineHost.Quiet = true;
		FFBundleManager m = new GameObject("Bundles").AddComponent<FFBundleManager>();
		bool done = false;
		// The same flag is set on both outcomes, so the wait ends whether the load succeeds or
		// fails, and the asserts then decide.
		m.LoadAssetManifest(cdn, () => done = true, () => done = true);
		Assert.True(App.StepUntil(() => done));
		return m;
	}

	static string Logo(int version, long size = 1)
	{
		return "[{\"name\":\"Logo\",\"version\":" + version + ",\"size\":" + size + ",\"sizeLow\":" + size + "}]";
	}

	public static void ManifestChoice(int remoteVersion, bool remote)
	{
		using (TestCdn cdn = new TestCdn().Put("AssetManifest.txt", Logo(remoteVersion)))
		{
			// The remote Logo bundle holds "remote"; a bundle loaded from the local copy does not,
			// which is what the last assert checks.
			cdn.Files["Logo.bun"] = App.Bundle("remote.txt");
			FFBundleManager m = Manager(cdn.Url, null);
			// Loading the manifest from the server caches it on disk under the name that Manager
			// writes when a cache is given.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "RemoteAssetManifest.txt")));
			Assert.Equal(remote, m.GetBundleInfosForBundlesThatRequireDownload(cdn.Url).Any(b => b.m_bundleName == "Logo"));
			AssetBundle bundle = null;
			m.LoadBundle(cdn.Url, "Logo", (n, b) => bundle = b, null);
			Assert.True(App.StepUntil(() => bundle != null));
			Assert.Equal(remote, bundle.Load("remote") != null);
		}
	}

	public static void ManifestFallback(bool cached)
	{
		FFBundleManager m = Manager(Closed, cached ? Logo(2) : null);
		Assert.True(m.IsManifestLoaded());
		// Without a cache RemoteBundleDB may be null, and that case is counted as version 0.
		Assert.Equal(cached ? 2 : 0, m.RemoteBundleDB == null ? 0 : m.RemoteBundleDB.GetBundleVersion("Logo"));
		Assert.Equal(cached, m.GetBundleInfosForBundlesThatRequireDownload(Closed).Count > 0);
	}

	public static void VersionCheck(string installed, string store, bool required)
	{
		App.SetEnv("SMARTGLASS_APP_VERSION", installed);
		try
		{
			using (TestCdn cdn = new TestCdn().Put("version.json", "{\"\":{\"appStoreURL\":\"https://store.example/app\",\"version\":\"" + store + "\"}}"))
			{
				App.Boot(Closed, cdn.Url + "version.json");
				Assert.True(App.StepUntil(() => App.Dialog != null || App.SplashGone));
				// When no update is required, the splash is expected to close instead of any
				// dialog appearing.
				Assert.Equal(required, App.Dialog == App.Tag("APP UPDATE REQUIRED").ToUpper());
				Assert.Equal(!required, App.SplashGone);
			}
		}
		finally
		{
			// Restored in finally so later boots report 1.0.0 even if an assert fails.
			App.SetEnv("SMARTGLASS_APP_VERSION", "1.0.0");
		}
	}

	public static void DiskGate()
	{
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory("/proc"); // the native free-space check reads the current folder: 0 bytes here
		try
		{
			App.Boot(Closed, Closed);
			Assert.True(App.StepUntil(() => App.Dialog != null));
			// Five seconds later the splash must still be up: the gate waits for the user and does
			// not retry by itself.
			Assert.Equal(App.Tag("NotEnoughSpace").ToUpper(), App.Dialog);
			App.Run(5f);
			Assert.False(App.SplashGone);
		}
		finally
		{
			// The folder is restored before RETRY, so the second check reads a folder with space
			// and the splash closes.
			Directory.SetCurrentDirectory(cwd);
		}
		App.TapDialog("Button RETRY");
		Assert.True(App.StepUntil(() => App.SplashGone));
	}

	public static void DownloadTooLarge()
	{
		// Sizes are read as ints, so the download is made of enough 2 GB bundles to pass the free space.
		long free = new DriveInfo(Directory.GetCurrentDirectory()).AvailableFreeSpace;
		// One bundle more than the free space needs, so the total always exceeds it: 5 GB free
		// gives 2 + 1 = 3 bundles, or 6 GB.
		int count = (int)(free / 2000000000L) + 1;
		string manifest = "[" + string.Join(",", Enumerable.Range(0, count).Select(i => "{\"name\":\"Big" + i + "\",\"version\":1,\"size\":2000000000,\"sizeLow\":1}")) + "]";
		using (TestCdn cdn = new TestCdn().Put("AssetManifest.txt", manifest))
		{
			App.Boot(cdn.Url, Closed);
			Assert.True(App.StepUntil(() => App.Dialog != null));
			// The message shows megabytes with integer division; for 3 bundles, 6000000000 /
			// 1048576 gives 5722.
			Assert.Equal(string.Format(App.Tag("NOT ENOUGH SPACE FOR ASSET DOWNLOAD"), count * 2000000000L / (1024 * 1024)).ToUpper(), App.Dialog);
			App.TapDialog("OK");
			Assert.True(App.StepUntil(() => App.SplashGone));
			// Choosing OK starts the app with remote asset downloads turned off.
			Assert.False(FFBundleManager.AllowRemoteAssetDownloads);
		}
	}

	// The list's entry is an image, so reading it throws as a parse error does.
	public static void UnreadableQualityList()
	{
		using (TestCdn cdn = new TestCdn().Put("AssetManifest.txt", "[{\"name\":\"DeviceQualityList\",\"version\":9,\"size\":10,\"sizeLow\":10}]"))
		{
			cdn.Files["DeviceQualityList.bun"] = App.Bundle("DeviceQualityList.png");
			App.Boot(cdn.Url, Closed);
			Assert.True(App.StepUntil(() => App.Dialog != null));
			Assert.Equal(App.Tag("ASSET BUNDLE FAILED").ToUpper(), App.Dialog);
			App.Run(3f); // the rest of the start-up settles meanwhile
			App.TapDialog("Button SKIP");
			Assert.True(App.StepUntil(() => App.SplashGone));
			// Skip leads to the sign-in panel, which shows that start-up continued with the local
			// list.
			Assert.Equal("XBLSignInPanel", App.Current("LoginSubscreenPanelManager"));
			// The one failure reading the bundle is recorded; the list is cleared so tests that
			// expect an empty App.Exceptions are not affected.
			Assert.Single(App.Exceptions);
			App.Exceptions.Clear();
		}
	}

	// A start with a cached summary: restored (its new XP and a challenge's current progress
	// checked) or not (expectedXp -1).
	public static void RestoreSummary(string json, string version, int expectedXp, float titanProgress)
	{
		// The callback writes the prefs file before the app starts, one key=value per line with
		// the value URI-escaped.
		App.Boot(Closed, Closed, data => File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"),
			"EndOfGameCachedStats=" + System.Uri.EscapeDataString(json) + "\nEndOfGameCachedStatsVersionNumber=" + version + "\n"));
		Assert.True(App.StepUntil(() => App.SplashGone));
		EOGStats stats = EndOfGameDataManager.Instance.EndOfGameStats;
		// IsStatDataLoaded must be true exactly when a restore is expected.
		Assert.Equal(expectedXp >= 0, EndOfGameDataManager.Instance.IsStatDataLoaded());
		if (expectedXp < 0) return;
		Assert.Equal(expectedXp, stats.NewXP);
		Assert.Equal(8, stats.Scoreboard.Scores.Count);
		// 0f skips this check; otherwise exactly one ch_dist_titan entry must exist.
		if (titanProgress > 0f) Assert.Equal(titanProgress, stats.ChallengeEntries.Single(c => c.challengeId == "ch_dist_titan").currentProgress);
	}
}
