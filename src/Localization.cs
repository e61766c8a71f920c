/*
 * Looks up the text for each game string by an enum key in one English table, fills in any
 * arguments with string.Format, and hands out the matching font, which is loaded once from
 * Resources. Callers that show text can subscribe to onChangeLanguage, and
 * ClearChangeLanguageFuncs empties that delegate. Nothing here switches the language, so the table
 * and the font always come from English.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings in the active language (English is the only one).
/// </summary>
public static class Localization {

    /// <summary>
    /// Each key needs an entry in the english table below. A key added without one still compiles,
    /// but GetString throws a KeyNotFoundException when it is called with that key.
    /// </summary>
    public enum Key {
        // Menus
        Back,
        Begin,
        Body,
        CharacterCreator,
        CheckOutSteamDiscussions,
        Developer,
        Gloves,
        Helmet,
        Name,
        Next,
        Ok,
        PlayerName,
        Previous,
        RandomizeAll,
        Rotate,
        SkinColor,
        ThankYouForSupport,
        Weapon,
        // Combos
        Combo_Bolt,
        Combo_Earthshatter,
        Combo_Flurry,
        Combo_Healing,
        Combo_Inspire,
        Combo_Refresh,
        Combo_Shield,
        Combo_Spike,
        Combo_SuperSelf,
        Combo_SuperSlash,
        Combo_Whirlwind,
        // Level-up rewards
        SpecialsBar,
        Squad,
        // Story and tutorial
        HereWeSeeTheListOfKnights,
        HereYouCanSeeTheKnights,
        NowLetsTakeOverTheRemaining,
        NowWeNeedToFight,
        NowYouCanMoveTheCursor,
        OpenTheCastleInfo,
        OpenTheInfoWindow,
        /// <summary>
        /// Press_Key, OpenTheInfoWindow and the two tab prompts each carry a {0} slot, which
        /// GetString fills, for example with a button name.
        /// </summary>
        Press_Key,
        RecruitAKnightWhenYouCan,
        RecruitOneWhenYouCan,
        SwitchToRecruitKnightsTab,
        SwitchToTheKnightsTab,
        TheEnemiesHaveInfiltrated,
        TheThroneIsOurs,
        ThereAreSomeKnightsToJoin,
        ThisRegionIsNowOurs,
        WeCanTellTheKnight,
        WeManagedToGetOut,
        WeMustDefendOurLands,
        WeShouldReallyBegin,
        WeTookSomeLosses,
        WeWillNeedResources,
        WereGoingToNeedAllTheHelp,
        YouCanNowConstructBuildings,
    }

    /// <summary>
    /// Values are format strings. A literal brace must be written doubled, and the four texts with
    /// {0} need at least one argument, or string.Format throws a FormatException.
    /// </summary>
    private static Dictionary<Key, string> english = new Dictionary<Key, string> {
        { Key.Back, "Back" },
        { Key.Begin, "Begin" },
        { Key.Body, "Body" },
        { Key.CharacterCreator, "Character Creator" },
        { Key.CheckOutSteamDiscussions, "Check out the discussions on Steam" },
        { Key.Developer, "Developer" },
        { Key.Gloves, "Gloves" },
        { Key.Helmet, "Helmet" },
        { Key.Name, "Name" },
        { Key.Next, "Next" },
        { Key.Ok, "Ok" },
        { Key.PlayerName, "Player Name" },
        { Key.Previous, "Previous" },
        { Key.RandomizeAll, "Randomize All" },
        { Key.Rotate, "Rotate" },
        { Key.SkinColor, "Skin Color" },
        { Key.ThankYouForSupport, "Thank you for your support!" },
        { Key.Weapon, "Weapon" },
        { Key.Combo_Bolt, "Bolt" },
        { Key.Combo_Earthshatter, "Earthshatter" },
        { Key.Combo_Flurry, "Flurry" },
        { Key.Combo_Healing, "Healing" },
        { Key.Combo_Inspire, "Inspire" },
        { Key.Combo_Refresh, "Refresh" },
        { Key.Combo_Shield, "Shield" },
        { Key.Combo_Spike, "Spike" },
        { Key.Combo_SuperSelf, "Super Self" },
        { Key.Combo_SuperSlash, "Super Slash" },
        { Key.Combo_Whirlwind, "Whirlwind" },
        { Key.SpecialsBar, "Specials Bar" },
        { Key.Squad, "Squad" },
        { Key.HereWeSeeTheListOfKnights, "Here we see the list of our knights." },
        { Key.HereYouCanSeeTheKnights, "Here you can see the knights willing to join us." },
        { Key.NowLetsTakeOverTheRemaining, "Now let's take over the remaining castles!" },
        { Key.NowWeNeedToFight, "Now we need to fight back." },
        { Key.NowYouCanMoveTheCursor, "Now you can move the cursor to give the knight an order." },
        { Key.OpenTheCastleInfo, "Open the castle info." },
        { Key.OpenTheInfoWindow, "Press {0} to open the info window." },
        { Key.Press_Key, "Press {0}." },
        { Key.RecruitAKnightWhenYouCan, "Recruit a knight when you can." },
        { Key.RecruitOneWhenYouCan, "Recruit one when you can." },
        { Key.SwitchToRecruitKnightsTab, "Press {0} to switch to the recruit knights tab." },
        { Key.SwitchToTheKnightsTab, "Press {0} to switch to the knights tab." },
        { Key.TheEnemiesHaveInfiltrated, "The enemies have infiltrated our lands!" },
        { Key.TheThroneIsOurs, "The throne is ours!" },
        { Key.ThereAreSomeKnightsToJoin, "There are some knights here who want to join us." },
        { Key.ThisRegionIsNowOurs, "This region is now ours." },
        { Key.WeCanTellTheKnight, "We can tell the knight where to go." },
        { Key.WeManagedToGetOut, "We managed to get out." },
        { Key.WeMustDefendOurLands, "We must defend our lands!" },
        { Key.WeShouldReallyBegin, "We should really begin with the village." },
        { Key.WeTookSomeLosses, "We took some losses. Grab reinforcements from the villages." },
        { Key.WeWillNeedResources, "We will need resources. Let's attack the village." },
        { Key.WereGoingToNeedAllTheHelp, "We're going to need all the help we can get." },
        { Key.YouCanNowConstructBuildings, "You can now construct buildings." },
    };

    /// <summary>
    /// Stays null until GetFont is first called, then holds the loaded font.
    /// </summary>
    private static Font font;

    public static MyUtils.DelVoid onChangeLanguage;

    public static void ClearChangeLanguageFuncs() {
        onChangeLanguage = null;
    }

    /// <summary>
    /// The string for key with args put in place of {0}, {1}...
    /// </summary>
    public static string GetString(Key key, params string[] args) {
        // For example, GetString(Key.Press_Key, "X") gives "Press X.". Arguments beyond the slots
        // a string uses are ignored, so passing args with a plain text such as Key.Back still
        // returns "Back".
        return string.Format(english[key], args);
    }

    public static Font GetFont() {
        // A failed load leaves font null, so the load is tried again on every later call.
        if (font == null) font = Resources.Load<Font>("Fonts/English");
        return font;
    }

}
