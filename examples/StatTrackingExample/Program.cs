// A console program that plays Unity's part (and the game's calls into the tracker) for one run.
// Usage: dotnet run --project examples/StatTrackingExample -- [NAME=AMOUNT ...]; the save folder is UNITY_PERSISTENT_DATA_PATH.
using System;
using System.Collections.Generic;
using System.Linq;
using ELLEDEX.Loca;
using ELLEDEX.SaveLoad;
using ELLEDEX.StatTrackingSystem;
using LB_Utility.Singletons;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;

// Stats register under this label, and the tracker below is given the same one, so it can load
// each of them.
const string STAT_LABEL = "GameplayStats";
List<GameplayStat_SO> liStats = new();

// As the editor would: author the stat assets, register them under the label and localize their names.
GameplayStat_SO CreateStat(string _strGuid, string _strName, GameplayStat_SO.AddBehavior _eAddBehavior = GameplayStat_SO.AddBehavior.Add)
{
    // StatName reads the ("Stats", guid) entry, so this sets the display name that the command
    // line is matched against.
    LocalizationSettings.SelectedLocaleStrings[("Stats", _strGuid)] = _strName;
    GameplayStat_SO statSO = UnityHost.Create<GameplayStat_SO>(("m_strGUID", _strGuid), ("m_statName", new CustomLocalizedString("Stats", _strGuid)),
                                                               ("m_eAddBehavior", _eAddBehavior));
    UnityHost.RegisterAddressable(STAT_LABEL, statSO);
    liStats.Add(statSO);
    return statSO;
}

GameplayStat_SO enemiesDefeatedSO = CreateStat("0b1f6a52-enemies", "Enemies Defeated");
CreateStat("4c8e2d17-fastest", "Fastest Run", GameplayStat_SO.AddBehavior.ReplaceIfLower);
GameplayStat_SO totalPlaytimeSO = CreateStat("9a3d7e60-playtime", "Total Playtime");

MedalBase_SO slayerMedalSO = UnityHost.Create<MedalBase_SO>(("m_checkStatSO", enemiesDefeatedSO));
(MedalTierData tier, string strName, int iUnlockAmount)[] arTiers =
{
    (slayerMedalSO.MedalTierOne, "Bronze", 10), (slayerMedalSO.MedalTierTwo, "Silver", 25),
    (slayerMedalSO.MedalTierThree, "Gold", 50), (slayerMedalSO.MedalTierFour, "Platinum", 100),
};
// Each tier gets an unlock amount, a name like "Gold Slayer" and its own earned-count stat, made
// through CreateStat so that it is loaded and printed too.
foreach ((MedalTierData tier, string strName, int iUnlockAmount) in arTiers)
{
    LocalizationSettings.SelectedLocaleStrings[("Medals", strName)] = $"{strName} Slayer";
    UnityHost.SetFields(tier, ("m_iUnlockAmount", iUnlockAmount), ("m_localizedName", new CustomLocalizedString("Medals", strName)),
                        ("m_tierEarnedAmountStatSO", CreateStat($"{strName}-tier-earned", $"{strName} Medals Earned")));
}

// As loading the scene would: create the behaviours with their serialized fields, then awake them in order.
SaveLoadManager saveLoadManager = new();
// Left out of the scene array: the OrderedInitializer awakes it.
StatTracker statTracker = UnityHost.Create<StatTracker>(("m_statAssetLabel", new AssetLabelReference { labelString = STAT_LABEL }),
                                                        ("m_totalPlaytimeStatSO", totalPlaytimeSO));
OrderedInitializer orderedInitializer = UnityHost.Create<OrderedInitializer>(("m_arOrderedInitializables", new MonoBehaviour[] { statTracker }));
GameProgressionLoader gameProgressionLoader = new();
GameTimeTracker gameTimeTracker = new();
// In this order, SaveLoadManager.Instance is set before the tracker awakes and before EnterIngame
// reads the save.
MonoBehaviour[] arScene = { saveLoadManager, orderedInitializer, gameProgressionLoader, gameTimeTracker };
Array.ForEach(arScene, UnityHost.Awake);

// The game: enter ingame, play one run with the command line's stats, finish it and save.
gameProgressionLoader.EnterIngame();

StatTracker.Instance.StartTracking();
foreach (string strArgument in args)
{
    // Only the first '=' splits; an argument without one stays a single part and is skipped below.
    string[] arParts = strArgument.Split('=', 2);
    // Exact, case-sensitive match on the displayed name, e.g. "Enemies Defeated=12" quoted as one
    // argument.
    GameplayStat_SO statSO = liStats.FirstOrDefault(_stat => _stat.StatName.GetLocalizedString() == arParts[0]);
    // The length check comes before arParts[1], so a one-part argument never indexes past the end.
    if (statSO == null || arParts.Length < 2 || !int.TryParse(arParts[1], out int iAmount))
    {
        Console.Error.WriteLine($"Skipped '{strArgument}': expected NAME=AMOUNT with a stat's name and a whole number.");
        continue;
    }
    StatTracker.Instance.ModifyStat(statSO, iAmount);
}
// The tests expect this true to show as the run's m_bRunSuccessful.
StatTracker.Instance.StopTracking(true);

// By the tests' expectations, this is the highest tier whose unlock amount is met: Enemies
// Defeated=30 gives Silver, and 9 gives null.
MedalTierData earnedTier = slayerMedalSO.GetMedalTier(StatTracker.Instance.RuntimeStats);
if (earnedTier != null)
{
    // Must come before FinishTrackingProcess, which the tests expect to count each earned tier
    // into its lifetime stat.
    StatTracker.Instance.RuntimeStats.AddEarnedMedalTier(earnedTier);
}
// false keeps the run; the tests expect true to drop it.
StatTracker.Instance.FinishTrackingProcess(false);
SaveLoadManager.Instance.SaveProgressionToStorage();

foreach (GameplayStat_SO statSO in liStats)
{
    string strValue = statSO == totalPlaytimeSO
        ? $"{StatTracker.Instance.LifeTimeStats.dGetStatValue(statSO):0.###} s"
        : StatTracker.Instance.LifeTimeStats.iGetStatValue(statSO).ToString();
    Console.WriteLine($"{statSO.StatName.GetLocalizedString()}: {strValue}");
}
Console.WriteLine($"Medal earned this run: {earnedTier?.strGetName() ?? "none"}");
Console.WriteLine($"Pursuit points: {slayerMedalSO.iGetEarnedPursuitPointsForMedal()}");

// Appended, then reversed: OnDestroy runs from the tracker back to SaveLoadManager, which is
// cleared last.
Array.ForEach(arScene.Append(statTracker).Reverse().ToArray(), UnityHost.Destroy);
