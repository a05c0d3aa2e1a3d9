/*
 * Scores a game's victory objectives: each completed objective becomes an entry, keyed by name,
 * that holds a score and a success state, and the objective score is the sum of all entry scores.
 * VictoryUpdate is the entry point after a mission result. Agent targets go to AddObjective, which
 * creates an entry when none exists. Named objectives go through UpdateObjectiveVictory to
 * UpdateObjective or UpdateArmor, which only change entries already present. Some objectives also
 * schedule follow-up events through the shared Work game state. The state can be copied, turned
 * into XML, and written to or restored from a file.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using static ColdWarSpyLib.SpyItem;
using static ColdWarSpyLib.Utility;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Holds the victory entries and two eliminated-spy counters; a new instance starts with no
    /// entries and both counters at zero.
    /// </summary>
    public class VictoryCondition
    {
        #region Fields
        //--------
        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Entries are looked up by Name through GetVciFromItems, which returns the first match, so
        /// only one entry per name is ever reached.
        /// </summary>
        public List<VictoryConditionItem> Items;
        /// <summary>
        /// Set by the constructors and by Set; no other method of this class changes this counter
        /// or the one below.
        /// </summary>
        public int FriendlySpiesEliminated;
        public int EnemySpiesEliminated;
        #endregion

        #region Constructors
        //--------
        public VictoryCondition()
        {
            Items = new List<VictoryConditionItem>();
            FriendlySpiesEliminated = 0;
            EnemySpiesEliminated = 0;
        }
        /// <summary>
        /// Copy constructor: Set builds new entry objects, so changing the copy's entries does not
        /// touch the source's entries.
        /// </summary>
        public VictoryCondition(VictoryCondition aFrom)
        {
            Set(aFrom);
        }
        #endregion

        #region Public Methods
        //--------
        #region private functions
        //--------
        private void Set(VictoryCondition aFrom)
        {
            // A fresh list replaces the old one, so entries present before the call are dropped
            // rather than merged.
            Items = new List<VictoryConditionItem>();
            foreach (VictoryConditionItem item in aFrom.Items)
            {
                Items.Add(new VictoryConditionItem(item));
            }
            FriendlySpiesEliminated = aFrom.FriendlySpiesEliminated;
            EnemySpiesEliminated = aFrom.EnemySpiesEliminated;
        }
        /// <summary>
        /// Records the result of a mission against aSpy for the side aLeaderSide. The flags tell
        /// how the target was taken, and aMessages collects text for the player from some
        /// objectives.
        /// </summary>
        public void VictoryUpdate(Side aLeaderSide, SpyItem aSpy,
                bool aIsKilled, bool aIsSeduced, bool aIsKidnapped,
                bool aIsInvestigated, bool aIsWrecked, List<ResultLine> aMessages)
        {
            switch(aSpy.UnType)
            {
                case UnitType.AGENT:
                    // Assassination is the default. When several flags are set, the first one in
                    // the order seduced, kidnapped, investigated, wrecked decides the type, which
                    // only feeds the entry's description.
                    MissionType missType = MissionType.ASSASSINATE;
                    if(aIsSeduced) { missType = MissionType.SEDUCE; }
                    else if(aIsKidnapped) { missType = MissionType.KIDNAP; }
                    else if(aIsInvestigated) { missType = MissionType.INVESTIGATE; }
                    else if(aIsWrecked) { missType = MissionType.WRECK; }
                    // The base score is 1, and certain target names raise it; the first matching
                    // test wins. Example: an Explosive target without -decoy that was investigated
                    // scores 10, while one that was not investigated falls through to 3.
                    int score = 1;
                    if((aSpy.NameValue == "Defector Chapman") && aIsKidnapped) { score = 10; }
                    else if(aSpy.NameValue == "Your Son") { score = 20; }
                    else if(aSpy.NameValue == "Royal Agent") { score = 10; }
                    else if(((aSpy.NameValue.StartsWith("Explosive")) && !aSpy.NameValue.Contains("-decoy")) && aIsInvestigated) { score = 10; }
                    else if((aSpy.NameValue.StartsWith("Lonely")) && aIsSeduced) { score = 10; }
                    else if((aSpy.NameValue.StartsWith("Explosive"))) { score = 3; }

                    // Agents always score against the democratic faction, with a kidnap bonus of 1
                    // and no seduction bonus. Example: a plain agent kidnapped while the leader
                    // side is democratic scores 1 + 1 = 2.
                    AddObjective(aLeaderSide, aSpy, missType, Faction.DEMOCRACY, score,
                                    1, aIsKidnapped, 0, aIsSeduced);
                    break;
                case UnitType.OBJECTIVE:
                    UpdateObjectiveVictory(aLeaderSide, aSpy.NameValue, aIsKidnapped, aIsSeduced, aIsWrecked, aMessages);
                    break;
                default:
                    // An unknown unit type only shows an error; no entry changes.
                    ResultBox.ShowError("VictoryUpdate: Unknown UnitType '"+aSpy.UnType+"'");
                    break;
            }
        }
        #region private functions
        //--------
        private void UpdateObjectiveVictory(Side aLeaderSide, string aName, bool aIsKidnapped,
                                            bool aIsSeduced, bool aIsWrecked,
                                            List<ResultLine> aMessages)
        {
            // Dispatches on the objective name. Most cases use score 10 with kidnap bonus 1,
            // seduction bonus 2 and wreck bonus 1. A few cases differ, and three of them first
            // schedule events when the leader side is democratic. Unknown names only show an
            // error.
            switch (aName)
            {
                case "Mad Scientist":
                    // The only case whose desired faction is OTHER, so a democratic leader side
                    // gets the negative score here.
                    UpdateObjective(aLeaderSide, aName,
                            Faction.OTHER, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Power Woman":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Budget Opposition Meeting":
                    // The budget is decided only for a democratic leader side, but the scoring
                    // below runs for either side.
                    if (Utility.SideToFaction(aLeaderSide) == Faction.DEMOCRACY)
                    {
                        DecideOpposition(Work.Locations, Work.Events, Work.mTurn, aMessages);
                    }
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Commissar":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Defector Chapman":
                case "Lonely Annjulie":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Your Son":
                case "Royal Agent":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Diplomat":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                // Negative bonuses: for the desired faction a seduction gives 10 + (-2) = 8 and a
                // kidnap gives 10 + (-1) = 9, while a wreck still gives 11.
                case "The Pope":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                -1, aIsKidnapped, -2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "PM Thatcher":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Pres Kennedy":
                case "Pres Reagan":
                case "The Cuban":
                case "UNIX OS Inventor":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Retired Spy":
                case "Arctic Base":
                case "City Hall":
                case "Power Plant":
                case "Lincoln Monument":
                case "Washington Monument":
                case "Ski Industry":
                case "Helsinki Railroad":
                case "OPEC Expansion":
                case "Delicate Reactor":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Dormant Volcano":
                    if (Utility.SideToFaction(aLeaderSide) == Faction.DEMOCRACY)
                    {
                        DecideVolcano(Work.Locations, Work.Events, Work.mTurn, aMessages);
                    }
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Greek Actress":
                    if (Utility.SideToFaction(aLeaderSide) == Faction.DEMOCRACY)
                    {
                        DecideGreekActress(Work.Locations, Work.Events, Work.mTurn);
                    }
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Greek Collaborator":
                case "Money Masters":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Mastermind":
                case "War Protest":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                // Score 20 with no kidnap or seduction bonus; only a wreck without seduction or
                // kidnap adds 1, giving 21.
                case "KGB Leader":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 20,
                                0, aIsKidnapped, 0, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Son":
                case "Tax Protest":
                    UpdateObjective(aLeaderSide, aName,
                            Faction.DEMOCRACY, 10,
                                1, aIsKidnapped, 2, aIsSeduced, 1, aIsWrecked);
                    break;
                case "Soviet Armor":
                case "Warsaw Pact Armor":
                    // Armor objectives ignore the capture flags and get a flat 10 or -10.
                    UpdateArmor(aLeaderSide, aName);
                    break;
                default:
                    ResultBox.ShowError("UpdateObjectiveVictory: Unknown Name '" + aName + "'");
                    break;
            }
        }
        /// <summary>
        /// Next(100) yields 0 to 99, so values 51 to 99 return at once and the events are scheduled
        /// in 51 of 100 cases. The events are: a partially identified Soviet objective in Athens
        /// next turn, a Soviet spy tied to it by key the turn after, and its removal later.
        /// </summary>
        private void DecideGreekActress(LocationList locations, EventList aEvents, int aTurn)
        {
            if (Utility.rnd.Next(100) > 50) { return; }
            string colKey = "Greek Collaborator";
            // The objective this call returns is handed to the REMOVE_OBJECTIVE event built below.
            SpyItem colObj = RandomGame.AddObjectiveEvent(locations, aEvents, colKey, Side.SOVIET, "objective04", Gender.FEMALE,
                                MissionType.NONE, 1, aTurn + 1, "Athens",
                                "Kidnap", "Our Greek Actress is confirmed to be a KGB Collaborator. Bring her in!", IdentificationLevel.PARTIAL);
            RandomGame.AddSpyEvent(locations, aEvents, aTurn + 2, "Bellomir", RandomGame.GetRandomMaleName(locations, null), "man02", "genericmale", Gender.MALE,
                                    Side.SOVIET, Side.SOVIET, 1, MissionType.NONE, RandomGame.VariationIdent(IdentificationLevel.PARTIAL), "Athens",
                                    "Our collaborator now has a bodyguard.", colKey);
            // Removal is due at aTurn + 7, so an objective that appears at aTurn + 1 stays open
            // for six turns.
            EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE,
                                    Side.SOVIET, false, aTurn + 7, colKey, "", 0,
                                    colObj, "Our collaborator has vanished.", colKey);
            aEvents.AddItem(ev);
        }
        private void DecideVolcano(LocationList locations, EventList aEvents, int aTurn, List<ResultLine> aMessages)
        {
            // Values 71 to 99, that is 29 of 100, only add a message. Otherwise a Soviet objective
            // appears in Iceland next turn, with spies around it, and is removed at aTurn + 7.
            if (Utility.rnd.Next(100) > 70)
            {
                aMessages.Add(new ResultLine("The volcanic crater was a test site for Mad Scientist's bomb."));
                return;
            }
            string arcKey = "Arctic Base";
            SpyItem arcObj = RandomGame.AddObjectiveEvent(locations, aEvents, arcKey, Side.SOVIET, "objective06", Gender.MALE,
                                MissionType.NONE, 1, aTurn + 1, "Iceland",
                                "Wreck", "The volcano conceals a secret Communist Base. Wreck it!", IdentificationLevel.PARTIAL);
            // Rule set value 3 or higher raises the Soviet guards from one to two.
            int numSp = (Work.Variations.RuleSetValue>=3)? 2:1;
            RandomGame.AddRandomSpyEvent(locations, "Iceland", aEvents, Side.SOVIET, numSp, aTurn + 1,
            null, IdentificationLevel.PARTIAL, "", arcKey);
            // A Warsaw Pact spy arrives unidentified and a NATO spy mostly identified, both a turn
            // after the objective appears.
            RandomGame.AddRandomSpyEvent(locations, "Iceland", aEvents, Side.WARSAWPACT, 1, aTurn + 2, null,
                                    IdentificationLevel.UNIDENTIFIED, "", arcKey);
            RandomGame.AddRandomSpyEvent(locations, "Iceland", aEvents, Side.NATO, 1, aTurn + 2, null, IdentificationLevel.MOSTLY,
                                    "Our allies send help to Iceland.", arcKey);
            EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE,
                                    Side.SOVIET, false, aTurn + 7, arcKey, "", 0,
                                    arcObj, arcKey + " has been evacuated, along with it's secrets.", arcKey);
            aEvents.AddItem(ev);
        }
        private void DecideOpposition(LocationList locations, EventList aEvents, int aTurn, List<ResultLine> aMessages)
        {
            // The message is added even when no US player exists, because the budget step below is
            // separate.
            aMessages.Add(new ResultLine("Budget went my way. Now I can pay everybody and replace losses.", System.Drawing.Brushes.Green));

            // Only the US player gets a new budget, built from the shared location list; without a
            // US player nothing else happens.
            PlayerItem us = Work.Players.GetSide(Side.US);
            if(us != null) { us.CreateBudget(Work.Locations); }
        }
        /// <summary>
        /// Unlike UpdateObjective, this creates the entry when no entry has the target's name,
        /// starting it undecided with score 1 and a description naming the mission type. The score
        /// is then overwritten. Example: desired faction, score 10, seduced with bonus 0 gives 10,
        /// and the other faction gets -10.
        /// </summary>
        private void AddObjective(Side aLeaderSide, SpyItem aTarget,
                                    MissionType aType, Faction aDesiredFac, int aScore,
                                    int aKidnapBonus, bool aIsKidnapped, int aSeductionBonus, bool aIsSeduced)
        {
            // The target's name is the entry key, so a repeat result against the same name
            // rewrites one entry instead of adding another.
            string objKey = aTarget?.NameValue ?? "null";
            VictoryConditionItem vci = GetVciFromItems(objKey);
            if (vci == null)
            {
                vci = new VictoryConditionItem(objKey, TriState.UNDECIDED, true, aTarget.FigureName,
                                    aTarget.SideValue, 1, "Victim of " + aType.ToString());
                Items.Add(vci);
            }

            // Seduction takes precedence over kidnapping, so at most one bonus applies; the other
            // faction gets the mirror negative score.
            if (Utility.SideToFaction(aLeaderSide) == aDesiredFac)
            {
                vci.Score = aScore;
                if (aIsSeduced)
                {
                    vci.Score += aSeductionBonus;
                }
                else if (aIsKidnapped)
                {
                    vci.Score += aKidnapBonus;
                }
                vci.IsSuccess = TriState.SUCCESS;
            }
            else
            {
                vci.Score = -aScore;
                if (aIsSeduced)
                {
                    vci.Score -= aSeductionBonus;
                }
                else if (aIsKidnapped)
                {
                    vci.Score -= aKidnapBonus;
                }
                vci.IsSuccess = TriState.FAIL;
            }
            // Set in both branches, so any result here marks the entry finished.
            vci.IsCompleted = true;
        }
        /// <summary>
        /// Scores only entries already in Items; a name without an entry is ignored without notice.
        /// At most one bonus applies, checked as seduction, then kidnap, then wreck. Example: a
        /// wrecked objective with score 10 and wreck bonus 1 gives 11 for the desired faction and
        /// -11 otherwise.
        /// </summary>
        private void UpdateObjective(Side aLeaderSide, string aObjective,
                                Faction aDesiredFac, int aScore, int aKidnapBonus, 
                                bool aIsKidnapped, int aSeductionBonus, bool aIsSeduced, 
                                int aWreckBonus, bool aIsWrecked)
        {
            VictoryConditionItem vci = GetVciFromItems(aObjective);
            if (vci != null)
            {
                Faction fac = Utility.SideToFaction(aLeaderSide);
                if (fac == aDesiredFac)
                {
                    vci.Score = aScore;
                    if (aIsSeduced)
                    {
                        vci.Score += aSeductionBonus;
                    }
                    else if (aIsKidnapped)
                    {
                        vci.Score += aKidnapBonus;
                    }
                    else if (aIsWrecked)
                    {
                        vci.Score += aWreckBonus;
                    }
                    vci.IsSuccess = TriState.SUCCESS;
                }
                else
                {
                    vci.Score = -aScore;
                    if (aIsSeduced)
                    {
                        vci.Score -= aSeductionBonus;
                    }
                    else if (aIsKidnapped)
                    {
                        vci.Score -= aKidnapBonus;
                    }
                    else if (aIsWrecked)
                    {
                        vci.Score -= aWreckBonus;
                    }
                    vci.IsSuccess = TriState.FAIL;
                }
                vci.IsCompleted = true;
            }
        }
        /// <summary>
        /// Like UpdateObjective, this changes only an existing entry, and the democratic faction is
        /// always the desired one.
        /// </summary>
        private void UpdateArmor(Side aLeaderSide, string aName)
        {
            VictoryConditionItem vci = GetVciFromItems(aName);
            if (vci != null)
            {
                if (Utility.SideToFaction(aLeaderSide) == Faction.DEMOCRACY)
                {
                    vci.Score = 10;
                    vci.IsSuccess = TriState.SUCCESS;
                }
                else
                {
                    vci.Score = -10;
                    vci.IsSuccess = TriState.FAIL;
                }
                vci.IsCompleted = true;
            }
        }
        /// <summary>
        /// Adds 2 for a seduction, or else 1 for a kidnap, to the counter passed by reference;
        /// otherwise nothing is added.
        /// </summary>
        private void AddBonus(bool aIsSeduced, bool aIsKidnapped, ref int enemySpiesEliminated)
        {
            if (aIsSeduced)
            {
                enemySpiesEliminated += 2;
            }
            else if (aIsKidnapped)
            {
                enemySpiesEliminated += 1;
            }
        }
        #endregion
        /// <summary>
        /// Sum of all entry scores, negative ones included; the result is 0 when there are no
        /// entries.
        /// </summary>
        public int GetObjectiveScore()
        {
            int score = 0;

            foreach (VictoryConditionItem item in Items)
            {
                score += item.Score;
            }
            return score;
        }
        /// <summary>
        /// Calls MarkTimedOut on each entry; what that changes depends on the entry type.
        /// </summary>
        public void TimeOutAll()
        {
            foreach (VictoryConditionItem vci in Items)
            {
                vci.MarkTimedOut();
            }
        }
        /// <summary>
        /// Exact, case-sensitive match on Name; returns the first matching entry, or null when none
        /// matches.
        /// </summary>
        public VictoryConditionItem GetVciFromItems(string aName)
        {
            return Items.Find(x => x.Name == aName);
        }
        #region Serialization methods
        //--------
        public string ToXML()
        {
            try
            {
                // Serializes the public fields, entries included. Any failure is logged and
                // rethrown wrapped, so callers get an exception rather than a partial string.
                XmlSerializer xs = new XmlSerializer(typeof(VictoryCondition));
                using (var textWriter = new WpfGameLib.IdLibrary.Utf8StringWriter())
                {
                    xs.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }
        /// <summary>
        /// Returns a new object and leaves this one unchanged. Null or empty input gives null, and
        /// bad XML throws a wrapped exception.
        /// </summary>
        public VictoryCondition FromXML(string xml)
        {
            VictoryCondition result = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(VictoryCondition));
                    StringReader reader = new StringReader(xml);
                    result = (VictoryCondition)xs.Deserialize(reader);
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns false instead of throwing when serializing or writing fails, and logs the cause.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (System.Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the file and copies its contents into this instance through Set. An empty file or
        /// any failure returns false. A failure before Set is reached leaves the current state as
        /// it was.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader file = new StreamReader(fileName);
                string xml = file.ReadToEnd();
                file.Close();

                VictoryCondition r = FromXML(xml);
                if (r == null) return false;
                Set(r);
            }
            catch (System.Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }
        #endregion
        #endregion
        #endregion Methods
    }
}
