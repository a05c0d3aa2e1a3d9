/*
 * Resolves one encounter between an attacking and a defending CombatGroup, and builds one-sided
 * groups, with a null Defender, for listing spies at a location. DoBattle clears busy members,
 * exposes spies, awards experience and checks for cancellation. It then runs a mission roll plus
 * its CarryOut method, or PlaceShots for other missions. Each roll's result is stored on the first
 * defender, and the Changes passes later in DoBattle read it to turn, remove or score spies, then
 * reset it to FAIL. Rolls add readiness, location and equipment bonuses to a roll from the shared
 * rnd. Afterwards both groups are rebuilt from SpyItem snapshots.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using CommonLib;
using ColdWarSpyLib;
using WpfGameLib;
using NLog;
using static ColdWarSpyLib.SpyItem;
using static ColdWarSpyLib.Utility;
using static WpfGameLib.IdLibrary;

namespace BattlegroupLib
{
    /// <summary>
    /// Either side may be null, as in the groups from the static builders. ToString,
    /// SetAllSpiesBusy and Matches tolerate a null side, while DoBattle and the detail log
    /// dereference both sides and need them set.
    /// </summary>
    public class BattleGroup
    {
        /// <summary>
        /// Mark is only stored and printed in the detail log by this class. No method here branches
        /// on it.
        /// </summary>
        public enum MarkType { UNKNOWN, KEEP, DELETE };
        public MarkType Mark = MarkType.UNKNOWN;
        public CombatGroup Attacker { get; set; }
        public CombatGroup Defender { get; set; }
        /// <summary>
        /// These are the lines describing the group's outcome. The constructor copies the given
        /// list in, and each DoBattle appends its lines, either through isCancellationReason or
        /// after the mission branch. A group fought twice therefore holds both sets.
        /// </summary>
        public List<string> Messages;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The message list is copied into a new list, so later changes to aMessages do not reach
        /// this group. Passing null for aMessages makes AddRange throw ArgumentNullException. Both
        /// sides are stored as given, including null.
        /// </summary>
        public BattleGroup(MarkType aMark, CombatGroup aAttacker, CombatGroup aDefender, List<string> aMessages)
        {
            Attacker = aAttacker;
            Defender = aDefender;
            Mark = aMark;
            Messages = new List<string>();
            Messages.AddRange(aMessages);
        }

        #region logging

        /// <summary>
        /// A side prints as its first member's name followed by the member count in brackets. For
        /// example, a three-member group led by a spy named Red gives "Red(3)". A group with no
        /// members prints "empty", which is how the target-only groups from
        /// AddFriendlyObjectiveUntargeted and AddEnemyUntargeted appear. A missing side prints
        /// "null".
        /// </summary>
        public override string ToString()
        {
            string sAttacker = "null";
            if (Attacker != null)
            {
                sAttacker = Attacker.Members.Count > 0 ? Attacker.Members[0].NameValue + "(" + Attacker.Members.Count + ")" : "empty";
            }

            string sDefender = "null";
            if ( Defender != null )
            {
                sDefender = Defender.Members.Count > 0 ? Defender.Members[0].NameValue + "(" + Defender.Members.Count + ")" : "empty";
            }

            // Only the count is shown, not the lines themselves. The null fallback covers a
            // Messages field set to null from outside, since the field is public.
            string sMsgs = Messages?.Count.ToString() ?? "null";
            return "Attacker=" + sAttacker + ", Defender=" + sDefender + ", Msgs=" + sMsgs;
        }

        /// <summary>
        /// The same level is used to build the text and to log it, so the filter test inside
        /// LogitDetailToString and the logger agree. When the level is filtered out, the empty
        /// string is still passed to logger.Log.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            string sLog = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, sLog);
        }

        /// <summary>
        /// HEADER depth gives a single line built from ToString. Every other depth gives a
        /// multi-line block with the mark, the message count and each side's ToItemString, closed
        /// by an "End of BattleGroup" line. The depth value itself is printed in the block's first
        /// line.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Returns empty text when the level is filtered out, which skips building the string.
            if ( ! IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            if ( aDepth == LogDocDepth.HEADER )
            {
                sb.Append(aIndent + aHeader + " " + this.ToString());
                return sb.ToString();
            }

            sb.AppendLine(aIndent + aHeader + " BattleGroup (" + aDepth + "):");
            sb.AppendLine(aIndent + "    Mark=" + Mark + ", Messages=[" + (Messages?.Count.ToString() ?? "null") + "]");
            // The detail view dereferences both groups, so callers must not request details for a
            // BattleGroup with a null side.
            sb.AppendLine(aIndent+"    Attacker=" + Attacker.ToItemString());
            sb.AppendLine(aIndent+"    Defender=" + Defender.ToItemString());
            sb.AppendLine(aIndent+"    End of BattleGroup");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Returns every group from aStartIdx to the end whose Attacker is the same object as this
        /// one, each paired with its index in grps. This group itself is included when it lies in
        /// that range. An aStartIdx at or past grps.Count returns an empty list, and aStartIdx must
        /// not be negative.
        /// </summary>
        internal List<Tuple<BattleGroup, int>> FindAllBgs(List<BattleGroup> grps, int aStartIdx)
        {
            int i;
            var result = new List<Tuple<BattleGroup, int>>();
            for (i = aStartIdx; i < grps.Count; i++)
            {
                // Matches by reference to the same attacking CombatGroup. The search starts at
                // aStartIdx so earlier entries can be skipped.
                if (grps[i].Attacker == this.Attacker)
                {
                    result.Add(new Tuple<BattleGroup, int>(grps[i], i));
                }
            }
            return result;
        }

        /// <summary>
        /// Members[0] is read without a count check, so both groups must be non-empty when they are
        /// present. A null side on either entry is ignored, so it matches anything.
        /// </summary>
        public bool Matches(BattleGroup matchEntry)
        {
            if (Attacker != null && matchEntry.Attacker != null)
            {
                // Names are compared by string value, so two different groups whose first members
                // share a name and whose missions agree count as a match. Only Members[0] is
                // compared, and the rest of each team is ignored.
                if (Attacker.Members[0].NameValue != matchEntry.Attacker.Members[0].NameValue)
                {
                    return false;
                }
                if (Attacker.Mission != matchEntry.Attacker.Mission)
                {
                    return false;
                }
            }

            if (Defender != null && matchEntry.Defender != null)
            {
                if (Defender.Members[0].NameValue != matchEntry.Defender.Members[0].NameValue)
                {
                    return false;
                }
                if (Defender.Mission != matchEntry.Defender.Mission)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Needs both Attacker and Defender set and Attacker.Target non-null, because all three are
        /// dereferenced before any check. The first local message is the header. The CarryOut
        /// methods and PlaceShots later insert a result headline at index 0, so the stored lines
        /// read headline, header, then details. aSummaryMsgs collects turn-summary lines and is
        /// shared with the Changes passes.
        /// </summary>
        public void DoBattle(Location aLoc, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            List<string> messages = new List<string>();

            // With no members left, the header names only the mission and the target.
            // isCancellationReason later cancels such a battle, so this line becomes part of the
            // cancellation text.
            if (Attacker.Members.Count < 1)
            {
                messages.Add("Mission to " + Attacker.Mission + " " + Attacker.Target.NameValue);
            } else
            {
                messages.Add(Attacker.Members[0].NameValue + " " + Attacker.Mission + " " + Attacker.Target.NameValue);
            }

            // Busy-removal and exposure run before the cancellation check. Spies are exposed and
            // gain experience even when the battle is then cancelled.
            Attacker.RemoveBusy(1, messages);
            Defender.RemoveBusy(2, messages);
            // The attackers' GainExperience(false) runs for every battle that gets this far,
            // cancelled or not. The four mission branches below each add a GainExperience(true)
            // only when their roll reaches its success threshold. PlaceShots adds none.
            Attacker.GainExperience(false);
            string sMessage;
            // Every remaining attacker is exposed to PARTIAL. Each non-null exposure message is
            // added both to this battle's lines and to the turn summary, with the PLAYED state.
            foreach (var spy in Attacker.Members)
            {
                spy.ExposeSpy(IdentificationLevel.PARTIAL, aCanvas, out sMessage);
                if ( sMessage != null)
                {
                    messages.Add(sMessage);
                    aSummaryMsgs.Add(new ResultLine(sMessage, ResultBox.CenterState.PLAYED));
                }
            }

            bool requireLevel4 = true;
            // Under rule set 3, defenders gain experience only from surviving an assassination.
            if ( Attacker.Mission == MissionType.ASSASSINATE && Work.Variations.RuleSetValue == 3 )
            {
                requireLevel4 = false;
            }
            // The flag is true in every case except an assassination under rule set 3. It is
            // passed straight into GainExperience for the whole defending group.
            Defender.GainExperience(requireLevel4);
            foreach (var spy in Defender.Members)
            {
                // Each defender has a 20% chance (rolls 80..99) of being exposed by the clash.
                if (rnd.Next(100) >= 80)
                {
                    spy.ExposeSpy(IdentificationLevel.PARTIAL, aCanvas, out sMessage);
                    if (sMessage != null)
                    {
                        messages.Add(sMessage);
                        aSummaryMsgs.Add(new ResultLine(sMessage, ResultBox.CenterState.PLAYED));
                    }
                }
            }

            // The cancellation check must come after RemoveBusy, because busy members were just
            // removed and may have emptied the team.
            if ( isCancellationReason(messages) )
            {
                // Returning here skips the mission branch, the stand-down and the group
                // replacement below. The live Attacker and Defender are kept, and their spies keep
                // DoAttack and their missions. isCancellationReason has already copied the
                // cancellation text into Messages.
                return;
            }

            // Exactly one branch runs, chosen by the attacker group's mission. ASSASSINATE,
            // DISTRACT and any other mission not listed fall through to PlaceShots.
            if (Attacker.Mission == MissionType.SEDUCE)
            {
                SpyItem leader;
                var seduceResult = DoSeductionAttack(Attacker, Defender, messages, out leader);
                // Experience depends on the enum's declared order. NEUTRAL and every value
                // declared after it count as success, so reordering SeductionResults changes who
                // gains experience.
                if (seduceResult >= SpyItem.SeductionResults.NEUTRAL )
                {
                    Attacker.GainExperience(true);
                }
                // Seduction results are recorded on Defender.Members[0] here, which
                // SeductionChangeSides later reads. A null leader records FAIL.
                Defender.Members[0].SeductionResultsValue = seduceResult;
                // The null-conditional covers the called-off case, where no leader was found and
                // the stored result is FAIL.
                logger.Info($"DoBattle:2: '{leader?.NameValue}' doing seduce in '{aLoc.Name}', result={seduceResult}");
                CarryOutSeductionResult(seduceResult, aLoc, leader, Attacker, Defender, messages, aSummaryMsgs, aCanvas);
            }
            else if (Attacker.Mission == MissionType.KIDNAP)
            {
                SpyItem leader;
                var kidnapResult = DoKidnapAttack(Attacker, Defender, messages, out leader);
                // The same ordering rule applies to KidnapResults. SUCCESS and any later value
                // earn the attackers experience.
                if (kidnapResult >= KidnapResults.SUCCESS)
                {
                    Attacker.GainExperience(true);
                }
                logger.Info($"DoBattle:3: '{leader?.NameValue}' doing kidnap in '{aLoc.Name}', result={kidnapResult}");
                CarryOutKidnapResult(kidnapResult, aLoc, leader, Attacker, Defender, messages, aSummaryMsgs, aCanvas);
            }
            else if (Attacker.Mission == MissionType.INVESTIGATE)
            {
                SpyItem leader;
                var investResult = DoInvestigationAttack(Attacker, Defender, messages, out leader);
                // For investigations PARTIAL already counts, so any result at or above PARTIAL in
                // declaration order earns experience.
                if (investResult >= InvestigateResults.PARTIAL)
                {
                    Attacker.GainExperience(true);
                }
                logger.Info($"DoBattle:3: '{leader?.NameValue}' doing investigate in '{aLoc.Name}', result={investResult}");
                CarryOutInvestigateResult(investResult, aLoc, leader, Attacker, Defender, messages, aSummaryMsgs, aCanvas);
            }
            else if (Attacker.Mission == MissionType.WRECK)
            {
                SpyItem leader;
                // DoWreckAttack and CarryOutWreckResult receive no summary list, so this branch
                // adds no turn-summary lines of its own.
                var wreckResult = DoWreckAttack(Attacker, Defender, messages, out leader);
                if (wreckResult >= WreckResults.SUCCESS)
                {
                    Attacker.GainExperience(true);
                }
                logger.Info($"DoBattle:3: '{leader?.NameValue}' doing wreck in '{aLoc.Name}', result={wreckResult}");
                CarryOutWreckResult(wreckResult, aLoc, leader, Attacker, Defender, messages, aCanvas);
            }
            else
            {
                // PlaceShots reads Members[0] of both live groups. The cancellation check has
                // already ruled out an empty team on either side.
                PlaceShots(Attacker, Defender, messages);
            }

            // Messages collected by the mission branches are kept before the groups are replaced
            // below.
            Messages.AddRange(messages);

            // move attackers away, but after victory check
            SpyItem savAttackerTarget = new SpyItem(Attacker.Target);
            List<SpyItem> savAttackerMembers = new List<SpyItem>();
            foreach (SpyItem spy in Attacker.Members)
            {
                savAttackerMembers.Add(new SpyItem(spy));
            }
            // Each live attacker is stood down. DoAttack is turned off, offensive readiness is set
            // to 0 and the mission is cleared. When GetTeamBySpy finds the spy's team, that team's
            // commence line is removed from the canvas.
            foreach (SpyItem spy in Attacker.Members)
            {
                spy.DoAttack = false;
                spy.OffReadiness = 0;
                spy.SetMission(MissionType.NONE, "");
                var team = aLoc.GetTeamBySpy(spy);
                team?.RemoveCommenceLine(aCanvas);
            }
            // Attacker.Mission is read from the old group while the new one is built. The
            // replacement keeps the mission even though every live member now has NONE.
            Attacker = new CombatGroup(savAttackerTarget, Attacker.Mission, savAttackerMembers, aLoc);

            // move spies with no changes away, but after victory check
            SpyItem savDefenderTarget = new SpyItem(Defender.Target);
            List<SpyItem> savDefenderMembers = new List<SpyItem>();
            // The Changes calls run for every defender, not only Members[0], and each acts only on
            // the result values it handles. savAttackerMembers[0] exists because an empty
            // attacking team was cancelled earlier.
            foreach (SpyItem spy in Defender.Members)
            {
                savDefenderMembers.Add(new SpyItem(spy));
                // The side passed on is the first attacker's side from the snapshot, because the
                // ChangeSide calls below may move live members. Each Changes method resets its own
                // result field, so a spy is processed only once per result.
                KidnapChanges(spy, savAttackerMembers[0].SideValue, aLoc, aCanvas, aSummaryMsgs);
                InvestigateChanges(spy, savAttackerMembers[0].SideValue, aLoc, aCanvas, aSummaryMsgs);
                WreckChanges(spy, savAttackerMembers[0].SideValue, aLoc, aCanvas, aSummaryMsgs);
                SeductionChangeSides(spy, savAttackerMembers[0].SideValue, aLoc, aCanvas, aSummaryMsgs);
            }
            foreach (SpyItem spy in Defender.Members)
            {
                // Only defenders that were themselves attacking are stood down. Others keep their
                // mission.
                if (spy.DoAttack)
                {
                    spy.DoAttack = false;
                    spy.OffReadiness = 0;
                    spy.SetMission(MissionType.NONE, "");
                }
            }
            // The replacement Defender is built from snapshots, each taken before that spy's
            // Changes calls and stand-down. It keeps the old group's mission and a copy of its
            // target.
            Defender = new CombatGroup(savDefenderTarget, Defender.Mission, savDefenderMembers, aLoc);
        }

        /// <summary>
        /// Applies a stored seduction result to one defender. CONVERT and CONVERT_TEMP move a
        /// non-objective to aLeaderSide, and NEUTRAL moves it to Side.OTHER. In all three cases an
        /// objective is removed instead. Any other stored value leaves the spy as it is. The final
        /// reset to FAIL keeps the same result from being applied again in a later battle.
        /// </summary>
        private void SeductionChangeSides(SpyItem si, Side aLeaderSide, Location aLoc, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            List<string> messages = new List<string>();
            switch (si.SeductionResultsValue)
            {
                case SeductionResults.CONVERT:
                case SeductionResults.CONVERT_TEMP:
                    // Victory is scored before the spy is removed or turned. Objectives are
                    // removed, not turned.
                    Work.Victory.VictoryUpdate(aLeaderSide, si, false, true, false, false, false, aSummaryMsgs);
                    if (si.IsObjective())
                    {
                        si.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    else
                    {
                        ChangeSide(si, messages, aLeaderSide, aLoc, aSummaryMsgs, aCanvas);
                    }
                    break;
                case SeductionResults.NEUTRAL:
                    // A neutral outcome scores the same victory flags as a full conversion. Only
                    // the side handed to ChangeSide differs.
                    Work.Victory.VictoryUpdate(aLeaderSide, si, false, true, false, false, false, aSummaryMsgs);
                    if (si.IsObjective())
                    {
                        si.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    else
                    {
                        ChangeSide(si, messages, Side.OTHER, aLoc, aSummaryMsgs, aCanvas);
                    }
                    break;
            }

            si.SeductionResultsValue = SpyItem.SeductionResults.FAIL;
        }

        /// <summary>
        /// Wraps SpyItem.ChangeSide and then tidies a "Lonely " name. The prefix test runs after
        /// the side change, on the name as that call leaves it.
        /// </summary>
        private void ChangeSide(SpyItem si, List<string> messages, Side aLeaderSide, Location aLoc, List<ResultLine> aSummaryMsgs, RectCanvas aCanvas)
        {
            si.ChangeSide(messages, aLeaderSide, aLoc, aSummaryMsgs, aCanvas);
            // "Lonely " spies lose the prefix once turned. Their identification becomes friendly
            // only when they join the US side.
            if (si.NameValue.StartsWith("Lonely "))
            {
                // "Lonely ".Length is 7, so a name "Lonely Red" becomes "Red". The MOSTLY level
                // applies for every side other than US.
                si.NameValue = si.NameValue.Substring("Lonely ".Length);
                si.IdentLevel = (aLeaderSide == Side.US) ? IdentificationLevel.FULLY : IdentificationLevel.MOSTLY;
            }
        }

        /// <summary>
        /// Only a stored SUCCESS has an effect, and every other result falls through to the reset.
        /// aLeaderSide is used only for victory scoring, because prefixed spies move to Side.US
        /// whatever side kidnapped them.
        /// </summary>
        private void KidnapChanges(SpyItem si, Side aLeaderSide, Location aLoc, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            switch (si.KidnapResultsValue)
            {
                case KidnapResults.SUCCESS:
                    Work.Victory.VictoryUpdate(aLeaderSide, si, false, false, true, false, false, aSummaryMsgs);
                    // "Captured " and "Defector " spies are stripped of the prefix and join the US
                    // side. Any other kidnapped spy leaves the map.
                    if (si.NameValue.StartsWith("Captured "))
                    {
                        // "Captured ".Length is 9, so "Captured Red" becomes "Red".
                        // SetSpyImageAccordingtoMission is then called with the spy already on its
                        // new side and identification level.
                        si.NameValue = si.NameValue.Substring("Captured ".Length);
                        si.SideValue = Side.US;
                        si.IdentLevel = IdentificationLevel.FULLY;
                        aLoc.SetSpyImageAccordingtoMission(si, aCanvas);
                    }
                    else if (si.NameValue.StartsWith("Defector "))
                    {
                        // "Defector ".Length is also 9, and this branch takes the same steps as
                        // the captured case.
                        si.NameValue = si.NameValue.Substring("Defector ".Length);
                        si.SideValue = Side.US;
                        si.IdentLevel = IdentificationLevel.FULLY;
                        aLoc.SetSpyImageAccordingtoMission(si, aCanvas);
                    }
                    else
                    {
                        si.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    break;

            }
            si.KidnapResultsValue = SpyItem.KidnapResults.FAIL;
        }

        /// <summary>
        /// A stored SUCCESS scores the wreck victory flag and removes the target from the map.
        /// Other results leave it in place, and the reset to FAIL follows in every case.
        /// </summary>
        private void WreckChanges(SpyItem si, Side aLeaderSide, Location aLoc, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            switch (si.WreckResultsValue)
            {
                case WreckResults.SUCCESS:
                    Work.Victory.VictoryUpdate(aLeaderSide, si, false, false, false, false, true, aSummaryMsgs);
                    si.RemovedKilledSpy(aCanvas, aLoc);
                    // Destroying the unit with this name cuts the Soviet player's budget by 300,
                    // reported as 3 replacements.
                    if (si.NameValue == "Money Masters")
                    {
                        // The null-conditional skips the budget change when GetSide finds no
                        // Soviet player. The summary line below is added either way.
                        Work.Players.GetSide(Side.SOVIET)?.AdjustBudget(-3 * PlayerItem.LEVEL1_SPY_COST);
                        aSummaryMsgs.Add(new ResultLine($"Destruction of {si.NameValue} has dropped Soviet funding by 3 replacements.", ResultBox.CenterState.PLAYED));
                    }
                    break;

            }
            si.WreckResultsValue = SpyItem.WreckResults.FAIL;
        }

        /// <summary>
        /// PARTIAL and SUCCESS are handled the same way here. A defender whose name starts with
        /// "Explosive" is removed, and a non-explosive objective is scored and removed. Any other
        /// spy is left as it is, apart from the reset.
        /// </summary>
        private void InvestigateChanges(SpyItem si, Side aLeaderSide, Location aLoc, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            switch (si.InvestigateResultsValue)
            {
                case InvestigateResults.PARTIAL:
                case InvestigateResults.SUCCESS:
                    // Removing a real explosive triggers the check below. When no non-decoy
                    // explosive is left anywhere, victory is scored and all remaining decoys are
                    // cleared.
                    if (si.NameValue.StartsWith("Explosive"))
                    {
                        si.RemovedKilledSpy(aCanvas, aLoc);
                        var explosives = Work.Locations.GetSpiesStartingWith("Explosive");
                        // Find returns null both when the list is empty and when every remaining
                        // explosive is a decoy, so either case passes the test. The Count check
                        // only makes the empty case explicit.
                        var oneReal = explosives.Find(x => !x.NameValue.Contains("-decoy"));
                        if (explosives.Count < 1 || oneReal == null)
                        {
                            Work.Victory.VictoryUpdate(aLeaderSide, si, false, false, false, true, false, aSummaryMsgs);
                            foreach (var exp in explosives)
                            {
                                // When this block runs, every listed explosive is a decoy. Each is
                                // removed at the location found by its name, and a decoy whose
                                // location lookup returns null is skipped.
                                Location aLoc2 = Work.Locations.GetSpyLocation(exp.NameValue);
                                if (aLoc2 != null)
                                {
                                    exp.RemovedKilledSpy(aCanvas, aLoc2);
                                }
                            }
                        }
                        // For a decoy, the arrest line uses PublicNameValue in dark green. For a
                        // real explosive, it uses NameValue in green.
                        if (si.NameValue.Contains("-decoy"))
                        {
                            aSummaryMsgs.Add(new ResultLine($"{si.PublicNameValue} decoy has been arrested.", Brushes.DarkGreen, ResultBox.CenterState.PLAYED));
                        }
                        else
                        {
                            aSummaryMsgs.Add(new ResultLine($"{si.NameValue} has been arrested.", Brushes.Green, ResultBox.CenterState.PLAYED));
                        }

                    }
                    else
                    if (si.IsObjective())
                    {
                        Work.Victory.VictoryUpdate(aLeaderSide, si, false, false, false, true, false, aSummaryMsgs);
                        si.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    break;

            }
            si.InvestigateResultsValue = SpyItem.InvestigateResults.FAIL;
        }

        /// <summary>
        /// Turns a seduction result into text. A headline is inserted at index 0 of aMessages,
        /// detail lines are appended, and history entries are added for the supporters, leader and
        /// defender. Apart from the named defector removed in the CONVERT case, sides are not
        /// changed here. SeductionChangeSides does that later, from the value DoBattle stored on
        /// Defender.Members[0].
        /// </summary>
        private void CarryOutSeductionResult(
            SpyItem.SeductionResults rslt, Location aLoc, SpyItem aLeader, CombatGroup attacker, CombatGroup defender,
            List<string> aMessages, List<ResultLine> aSummaryMsgs, RectCanvas aCanvas)
        {
            // GetRange(1, Count-1) needs at least one member. This is ensured by the earlier
            // cancellation check, but a called-off attempt still reaches this point.
            foreach (var spy in attacker.Members.GetRange(1, attacker.Members.Count - 1))
            {
                spy.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Supported seduction attempt on " + defender.Members[0].NameValue));
            }

            SpyItem def = defender.Members[0];
            switch (rslt)
            {
                case SeductionResults.FAIL:
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Subject of failed seduction attempt"));

                    aMessages.Insert(0, "Seduction failed!");
                    break;

                case SeductionResults.SHOT:
                    aMessages.Insert(0, "Seducer was shot!");
                    // The shot attacker is picked at random, not necessarily the leader. Damage is
                    // 10..39.
                    var attlost = CombatGroup.GetRandomMember(attacker.Members);
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Shot at " + attlost.NameValue + " who was trying to seduce me"));
                    // Example: a spy at 25 HitPoints hit for 30 drops to -5 and is reported as
                    // killed in both its message and its history. At 45 HitPoints the same hit
                    // would be reported as 30 damage.
                    var damage = rnd.Next(30) + 10;
                    attlost.HitPoints -= damage;
                    // Zero or fewer HitPoints reads as killed in the text, but the spy is not
                    // removed in this method.
                    string msg1 = attlost.NameValue + (attlost.HitPoints > 0 ? " took " + damage + " damage" : " was killed");
                    string msg2 = (attlost.HitPoints > 0 ? "Took " + damage + " damage from " : "Was killed by ") + def.NameValue;
                    aMessages.Add(msg1);
                    attlost.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn, msg2));

                    break;

                // aLeader is non-null in this case and the later ones, because DoSeductionAttack
                // returns FAIL whenever it finds no leader. SHOT does not use aLeader.
                case SeductionResults.REJECTED:
                    aMessages.Insert(0, "Rejected!");
                    def = defender.Members[0];
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Seduction rejected by " + def.NameValue));
                    aMessages.Add(aLeader.NameValue + " advances were rejected by " + def.NameValue);
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Rejected " + aLeader.NameValue + " advances"));
                    break;

                case SeductionResults.NEUTRAL:
                    aMessages.Insert(0, "Converted to Neutral");
                    def = defender.Members[0];
                    aMessages.Add(aLeader.NameValue + " convinced " + def.NameValue + " to at least turn neutral");
                    // The defender's exposure here is only PARTIAL, while a full conversion below
                    // raises it to MOSTLY.
                    IncrementSeductionResistance(aLeader, def, aSummaryMsgs, 1);
                    var msg3 = "";
                    def.ExposeSpy(IdentificationLevel.PARTIAL, aCanvas, out msg3);
                    if (msg3 != null)
                    {
                        aSummaryMsgs.Add(new ResultLine(msg3, ResultBox.CenterState.PLAYED));
                    }
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Seduced " + def.NameValue + " to neutral"));
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Seduced to neutral by " + aLeader.NameValue));
                    break;

                case SeductionResults.CONVERT:
                case SeductionResults.CONVERT_TEMP:
                    def = defender.Members[0];
                    // This named spy defects to headquarters as an OBJECTIVE unit and is scored and
                    // removed instead of changing sides.
                    if (def.NameValue == "Lonely Annjulie")
                    {
                        aMessages.Insert(0, "Happily comes to HQ.");
                        aSummaryMsgs.Add(new ResultLine(def.NameValue + " happily defected and will remain at Headquarters", Brushes.Green, ResultBox.CenterState.PLAYED));
                        // UnType is set before VictoryUpdate and the removal, so both calls see
                        // the spy as an OBJECTIVE. The victory is scored for the leader's side.
                        def.UnType = SpyItem.UnitType.OBJECTIVE;
                        Work.Victory.VictoryUpdate(aLeader.SideValue, def, false, true, false, false, false, aSummaryMsgs);
                        def.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    else
                    {
                        aMessages.Insert(0, "Converted to " + aLeader.SideValue);
                        IncrementSeductionResistance(aLeader, def, aSummaryMsgs, 2);
                        aMessages.Add(aLeader.NameValue + " convinced " + def.NameValue + " to join " + aLeader.SideValue + " side");
                        var msg4 = "";
                        def.ExposeSpy(IdentificationLevel.MOSTLY, aCanvas, out msg4);
                        if (msg4 != null)
                        {
                            aSummaryMsgs.Add(new ResultLine(msg4, ResultBox.CenterState.PLAYED));
                        }
                        aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Seduced " + def.NameValue + " to join " + aLeader.SideValue + " side"));
                        def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Seduced to join " + aLeader.SideValue + " side by " + aLeader.NameValue));
                    }
                    break;
            }
        }

        /// <summary>
        /// Example: a counter at 5 plus a conversion worth 2 reaches 7, which is above 6, so the
        /// warning is added. This method only adds to the counter, so every later increment adds
        /// the warning again.
        /// </summary>
        private void IncrementSeductionResistance(SpyItem aLeader, SpyItem aDefender, List<ResultLine> aSummaryMsgs, int aAmt)
        {
            // Only US-faction seducers build resistance, and converting an objective never counts
            // toward it.
            if ( ColdWarSpyLib.Utility.SideToFaction(aLeader.SideValue) != Faction.DEMOCRACY || aDefender.IsObjective() )
            {
                return;
            }
            // A neutral conversion adds 1 and an own-side conversion adds 2. The counter feeds the
            // penalty in DoSeductionAttack once it passes 6.
            Work.mSeductionsThisGame += aAmt;
            if ( Work.mSeductionsThisGame > 6)
            {
                aSummaryMsgs.Add(new ResultLine($"Our enemies are getting more resistant to seduction.", Brushes.DarkRed, ResultBox.CenterState.PLAYED));
            }
        }

        /// <summary>
        /// The kidnap counterpart of CarryOutSeductionResult writes a headline at index 0, detail
        /// lines and histories. Ordinary victims are turned or removed later by KidnapChanges,
        /// which reads the KidnapResultsValue that DoKidnapAttack stored on the defender.
        /// </summary>
        private void CarryOutKidnapResult(
            SpyItem.KidnapResults rslt, Location aLoc, SpyItem aLeader, CombatGroup attacker, CombatGroup defender,
            List<string> aMessages, List<ResultLine> aSummaryMsgs, RectCanvas aCanvas)
        {
            foreach (var spy in attacker.Members.GetRange(1, attacker.Members.Count - 1))
            {
                spy.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Supported kidnap attempt on " + defender.Members[0].NameValue));
            }

            SpyItem def = defender.Members[0];
            switch (rslt)
            {
                case KidnapResults.FAIL:
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Subject of failed kidnap attempt"));

                    aMessages.Insert(0, "Kidnap failed!");
                    break;

                case KidnapResults.SHOT:
                    aMessages.Insert(0, "Kidnapper was shot!");
                    var attlost = CombatGroup.GetRandomMember(attacker.Members);
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Shot at " + attlost.NameValue + " who was trying to kidnap me"));
                    var damage = rnd.Next(30) + 10;
                    attlost.HitPoints -= damage;
                    string msg1 = attlost.NameValue + (attlost.HitPoints > 0 ? " took " + damage + " damage" : " was killed");
                    string msg2 = (attlost.HitPoints > 0 ? "Took " + damage + " damage from " : "Was killed by ") + def.NameValue;
                    aMessages.Add(msg1);
                    attlost.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn, msg2));

                    break;

                // def here is still the Members[0] read before the switch. This case and SUCCESS
                // use aLeader, which is non-null because a missing leader returns FAIL.
                case KidnapResults.GOTAWAY:
                    aMessages.Insert(0, "Got away!");
                    aMessages.Add(def.NameValue + " got away from " + aLeader.NameValue);
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Kidnap victim " + def.NameValue + " got away"));
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Escaped kidnap attempt by " + aLeader.NameValue));
                    break;

                case KidnapResults.SUCCESS:
                    def = defender.Members[0];
                    // This named defector goes to headquarters as an OBJECTIVE unit and is scored and
                    // removed. KidnapChanges still runs for it later.
                    if ( def.NameValue == "Defector Chapman")
                    {
                        aMessages.Insert(0, "Happily comes to HQ.");
                        aSummaryMsgs.Add(new ResultLine(def.NameValue + " happily defected and will remain at Headquarters", Brushes.Green, ResultBox.CenterState.PLAYED));
                        def.UnType = SpyItem.UnitType.OBJECTIVE;
                        Work.Victory.VictoryUpdate(aLeader.SideValue, def, false, true, false, false, false, aSummaryMsgs);
                        def.RemovedKilledSpy(aCanvas, aLoc);
                    }
                    else
                    {
                        aMessages.Insert(0, "Abducted by " + aLeader.NameValue);
                        aMessages.Add(aLeader.NameValue + " abducted " + def.NameValue);
                        aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Abducted " + def.NameValue));
                        def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Abducted by " + aLeader.NameValue));
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike the other CarryOut methods, this one gets no summary list and exposes nobody. It
        /// writes only the headline, detail lines and histories. Removal of a wrecked target
        /// happens later, in WreckChanges.
        /// </summary>
        private void CarryOutWreckResult(
            SpyItem.WreckResults rslt, Location aLoc, SpyItem aLeader, CombatGroup attacker, CombatGroup defender,
            List<string> aMessages, System.Windows.Controls.Canvas aCanvas)
        {
            foreach (var spy in attacker.Members.GetRange(1, attacker.Members.Count - 1))
            {
                spy.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Supported wreck attempt on " + defender.Members[0].NameValue));
            }

            SpyItem def = defender.Members[0];
            switch (rslt)
            {
                case WreckResults.FAIL:
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Subject of failed wreck attempt"));

                    aMessages.Insert(0, "Wreck failed!");
                    break;

                case WreckResults.SHOT:
                    aMessages.Insert(0, "Wrecker was shot!");
                    var attlost = CombatGroup.GetRandomMember(attacker.Members);
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Shot at " + attlost.NameValue + " who was trying to wreck me"));
                    var damage = rnd.Next(30) + 10;
                    attlost.HitPoints -= damage;
                    string msg1 = attlost.NameValue + (attlost.HitPoints > 0 ? " took " + damage + " damage" : " was killed");
                    string msg2 = (attlost.HitPoints > 0 ? "Took " + damage + " damage from " : "Was killed by ") + def.NameValue;
                    aMessages.Add(msg1);
                    attlost.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn, msg2));

                    break;

                case WreckResults.GOTAWAY:
                    // GOTAWAY means the target was only damaged and stays in play, because
                    // WreckChanges acts only on SUCCESS.
                    aMessages.Insert(0, "only damaged!");
                    aMessages.Add(def.NameValue + " only damaged by " + aLeader.NameValue);
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Wreck victim " + def.NameValue + " only damaged"));
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Escaped wreck attempt by " + aLeader.NameValue));
                    break;

                case WreckResults.SUCCESS:
                    aMessages.Insert(0, "Wrecked by " + aLeader.NameValue);
                    aMessages.Add(aLeader.NameValue + " wrecked " + def.NameValue);
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Wrecked " + def.NameValue));
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Wrecked by " + aLeader.NameValue));
                    break;
            }
        }

        /// <summary>
        /// Besides writing text and histories, this is where an investigation raises the defender's
        /// identification. SHOT exposes to PARTIAL, PARTIAL to MODERATELY and SUCCESS to MOSTLY,
        /// and each of these raised levels is skipped for objectives. Arrests and victory scoring
        /// happen later, in InvestigateChanges.
        /// </summary>
        private void CarryOutInvestigateResult(
            SpyItem.InvestigateResults rslt, Location aLoc, SpyItem aLeader, CombatGroup attacker, CombatGroup defender,
            List<string> aMessages, List<ResultLine> aSummaryMsgs, RectCanvas aCanvas)
        {
            foreach (var spy in attacker.Members.GetRange(1, attacker.Members.Count - 1))
            {
                spy.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Supported investigation attempt on " + defender.Members[0].NameValue));
            }

            SpyItem def = defender.Members[0];
            switch (rslt)
            {
                case InvestigateResults.FAIL:
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Subject of failed investigation attempt"));

                    aMessages.Insert(0, "Investigation failed!");
                    break;

                case InvestigateResults.SHOT:
                    aMessages.Insert(0, "Investigator was shot!");
                    var attlost = CombatGroup.GetRandomMember(attacker.Members);
                    def = defender.Members[0];
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Shot at " + attlost.NameValue + " who was trying to investigate me"));
                    var damage = rnd.Next(30) + 10;
                    attlost.HitPoints -= damage;
                    string msg1 = attlost.NameValue + (attlost.HitPoints > 0 ? " took " + damage + " damage" : " was killed");
                    string msg2 = (attlost.HitPoints > 0 ? "Took " + damage + " damage from " : "Was killed by ") + def.NameValue;
                    aMessages.Add(msg1);
                    attlost.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn, msg2));

                    if (!def.IsObjective())
                    {
                        var msgC = "";
                        def.ExposeSpy(IdentificationLevel.PARTIAL, aCanvas, out msgC);
                        if (msgC != null)
                        {
                            aSummaryMsgs.Add(new ResultLine(msgC, ResultBox.CenterState.PLAYED));
                        }
                    }

                break;

                case InvestigateResults.NOEFFECT:
                    aMessages.Insert(0, "No effect");
                    aMessages.Add(aLeader.NameValue + " did not get useful information about " + def.NameValue);
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Investigating " + def.NameValue + " did not get useful information"));
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Foiled investigation attempt by " + aLeader.NameValue));
                    break;

                case InvestigateResults.PARTIAL:
                    aMessages.Insert(0, "Partially investigated by " + aLeader.NameValue);
                    aMessages.Add(aLeader.NameValue + " partially investigated " + def.NameValue);
                    // ExplosiveInvestigation also inserts at index 0, so its "Caught!" or "Decoy!"
                    // line ends up ahead of the headline just inserted.
                    if (def.NameValue.Contains("Explosive"))
                    {
                        ExplosiveInvestigation(aMessages, aSummaryMsgs, def);
                    }
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Partially investigated " + def.NameValue));
                    if (!def.IsObjective())
                    {
                        var msgD = "";
                        def.ExposeSpy(IdentificationLevel.MODERATELY, aCanvas, out msgD);
                        if (msgD != null)
                        {
                            aSummaryMsgs.Add(new ResultLine(msgD, ResultBox.CenterState.PLAYED));
                        }
                    }
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Partially investigated by " + aLeader.NameValue));
                    break;

                case InvestigateResults.SUCCESS:
                    aMessages.Insert(0, "Fully investigated by " + aLeader.NameValue);
                    aMessages.Add(aLeader.NameValue + " fully investigated " + def.NameValue);
                    if (def.NameValue.Contains("Explosive"))
                    {
                        ExplosiveInvestigation(aMessages, aSummaryMsgs, def);
                    }
                    aLeader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Fully investigated " + def.NameValue));
                    var msg = "";
                    // The PARTIAL exposure message is discarded. Only the counter-level
                    // message is reported.
                    def.ExposeSpy(IdentificationLevel.PARTIAL, aCanvas, out msg);
                    if (!def.IsObjective())
                    {
                        var msg3 = "";
                        def.ExposeSpy(IdentificationLevel.MOSTLY, aCanvas, out msg3);
                        if (msg3 != null)
                        {
                            aSummaryMsgs.Add(new ResultLine(msg3, ResultBox.CenterState.PLAYED));
                        }
                    }
                    def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Fully investigated by " + aLeader.NameValue));
                    break;
            }
        }

        /// <summary>
        /// Only adds a headline that names the explosive by its public name and marks it as a decoy
        /// or as caught. The arrest and removal come later, in InvestigateChanges.
        /// </summary>
        private void ExplosiveInvestigation(List<string> aMessages, List<ResultLine> aSummaryMsgs, SpyItem def)
        {
            if (def.NameValue.Contains("-decoy"))
            {
                aMessages.Insert(0, def.PublicNameValue + " Decoy! ");
            }
            else
            {
                aMessages.Insert(0, def.PublicNameValue + " Caught! ");
            }
        }



        /// <summary>
        /// Builds the list shown for a location. It holds one group per CombatGroup, sorted by
        /// mission priority, and outside result mode one more group of unassigned friendly spies.
        /// </summary>
        public static List<BattleGroup> SetupBattleGroups(Location aLocation, bool aIsResult, bool aIsOverview)
        {
            // Every group fills the Attacker slot, non-attack missions too (as in the other group
            // builders), and Defender is left null. In result mode, the flag passed here is false.
            var combatGrps = CombatGroup.BuildCombatGroups(aLocation, aIsResult == false);
            combatGrps.Sort(CombatGroup.OrderByMissionPriority);
            var battlegroups = new List<BattleGroup>();
            foreach (var cg in combatGrps)
            {
                battlegroups.Add(new BattleGroup(MarkType.UNKNOWN, cg, null, new List<string>()));
            }

            // don't show Friendly unassigned for results
            if (aIsResult == false)
            {
                // The unassigned group is appended after the sort, so it comes last and is not
                // ordered by mission priority.
                battlegroups.AddRange(GetFriendlyUnassigned(aLocation));
            }

            return battlegroups;
        }

        /// <summary>
        /// Groups democratic spies on TRAVEL missions by destination, one CombatGroup per target,
        /// with spies in location order. Example: travellers heading to A, B and A give two groups,
        /// the first holding the first and third spy.
        /// </summary>
        public static List<BattleGroup> GetFriendlyTravellers(Location aLocation)
        {
            var battlegroups = new List<BattleGroup>();
            var combatGrps = new List<CombatGroup>();
            foreach (SpyItem spy in aLocation.Spies)
            {
                if (spy.IsDemocratic() && spy.MissionValue == MissionType.TRAVEL)
                {
                    var combatGrp = GetExistingTravelDestination(spy, combatGrps);
                    if (combatGrp != null)
                    {
                        combatGrp.Members.Add(spy);
                    } else
                    {
                        // The group's own target is null. Its destination is read from the first
                        // member's Target in GetExistingTravelDestination.
                        var cg = new CombatGroup(null, spy.MissionValue, new List<SpyItem> { spy }, aLocation);
                        combatGrps.Add(cg);
                    }
                }
            }

            foreach (var cg in combatGrps)
            {
                battlegroups.Add(new BattleGroup(MarkType.UNKNOWN, cg, null, new List<string>()));
            }

            return battlegroups;
        }

        /// <summary>
        /// Returns the first group whose first member has the same Target as aSpy, or null when
        /// none does. A null group or an empty group yields a null si and is skipped.
        /// </summary>
        private static CombatGroup GetExistingTravelDestination(SpyItem aSpy, List<CombatGroup> cgrps)
        {
            foreach (CombatGroup cg in cgrps)
            {
                // Travellers are grouped by shared target, so each destination gets one group.
                SpyItem si = (cg?.Members.Count > 0) ? cg.Members[0] : null;
                if (si != null && si.Target == aSpy.Target)
                {
                    return cg;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns at most one group holding every democratic, non-objective spy with no mission,
        /// or an empty list when there is none. ClearMissingTarget runs on each spy before its
        /// mission is tested. A spy whose mission that call resets to NONE joins the group in the
        /// same pass.
        /// </summary>
        public static List<BattleGroup> GetFriendlyUnassigned(Location aLocation)
        {
            var battlegroups = new List<BattleGroup>();

            CombatGroup cg = null;
            foreach (SpyItem spy in aLocation.Spies)
            {
                // first clear assignment where target is gone
                aLocation.Spies.ClearMissingTarget(spy);

                // add spies that do not have assignment
                if ((spy.MissionValue == MissionType.NONE) && spy.IsDemocratic() && ! spy.IsObjective())
                {
                    if (cg != null)
                    {
                        cg.Members.Add(spy);
                    }
                    else
                    {
                        // The group takes the mission of its first spy, which is NONE here.
                        cg = new CombatGroup(null, spy.MissionValue, new List<SpyItem> { spy }, aLocation);
                    }
                }
            }
            if (cg != null)
            {
                battlegroups.Add(new BattleGroup(MarkType.UNKNOWN, cg, null, new List<string>()));
            }

            return battlegroups;
        }

        /// <summary>
        /// Appends one group per qualifying spy, with the spy as the CombatGroup target, mission
        /// NONE and an empty member list. ToString therefore prints such a side as "empty".
        /// </summary>
        public static void AddFriendlyObjectiveUntargeted(Location aLocation, List<BattleGroup> bgrps, bool aIsResult)
        {
            foreach (SpyItem spy in aLocation.Spies)
            {
                if (spy.IsDemocratic() && !aLocation.Spies.IsTargetByEnemy(spy))
                {
                    // In result mode every untargeted friendly spy is listed. Otherwise only
                    // objectives are.
                    if (aIsResult || spy.IsObjective() )
                    {
                        CombatGroup cg = new CombatGroup(spy, MissionType.NONE, new List<SpyItem>(), aLocation);
                        bgrps.Add(new BattleGroup(MarkType.UNKNOWN, cg, null, new List<string>()));
                    }
                }
            }
        }

        /// <summary>
        /// A non-democratic spy on any side other than Side.OTHER qualifies. A spy on Side.OTHER
        /// qualifies only through the true-neutral test. Each qualifying spy not targeted by an
        /// enemy becomes a target-only group, like those in AddFriendlyObjectiveUntargeted.
        /// </summary>
        public static void AddEnemyUntargeted(Location aLocation, List<BattleGroup> bgrps, bool aIsOverview)
        {
            foreach (SpyItem spy in aLocation.Spies)
            {
                // A location whose GetObjective returns null counts as non-democratic here. The
                // value does not depend on the loop spy.
                bool isObjDem = (aLocation.GetObjective()?.IsDemocratic() == true);
                // Independents are shown only when they are true neutrals and the location's
                // objective is democratic.
                bool trueNeutral = spy.TrueNeutral() && isObjDem;
                if (!spy.IsDemocratic() && ( spy.SideValue != Side.OTHER || trueNeutral ) )
                {
                    if (!aLocation.Spies.IsTargetByEnemy(spy))
                    {
                        // The overview lists only untargeted enemy objectives. Other views list
                        // every untargeted enemy.
                        if (!aIsOverview || spy.IsObjective() )
                        {
                            CombatGroup cg = new CombatGroup(spy, MissionType.NONE, new List<SpyItem>(), aLocation);
                            bgrps.Add(new BattleGroup(MarkType.UNKNOWN, cg, null, new List<string>()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A reason to cancel is that all members of attacking team are either dead or busy.
        /// </summary>
        private bool isCancellationReason(List<string> aMessages)
        {
            // The checks run in order: no attackers, dead target, then empty defender. The first
            // match decides the message.
            if (Attacker.Members.Count < 1)
            {
                aMessages.Insert(0, "Cancelled");
                // Each cancellation leaves the headline "Cancelled", a blank line and the reason.
                // It also copies the whole local list into Messages itself, so DoBattle returns
                // without adding the lines again.
                aMessages.Add("");
                aMessages.Add("Cancelled due to lack of members");
                Messages.AddRange(aMessages);
                return true;
            }

            // Attacker.Target must be set here. A target already at 0 or fewer HitPoints cancels
            // the battle even when both teams still have members.
            if (Attacker.Target.HitPoints < 1)
            {
                aMessages.Insert(0, "Cancelled");
                aMessages.Add("");
                aMessages.Add("Cancelled due to target being dead already");
                Messages.AddRange(aMessages);
                return true;
            }

            if ( Defender.Members.Count < 1 )
            {
                aMessages.Insert(0, "Cancelled");
                aMessages.Add("");
                aMessages.Add("Cancelled due enemy getting away");
                Messages.AddRange(aMessages);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the shoot-out for any mission that has no roll of its own. Each side's leader is
        /// simply Members[0]. The history wording comes from that attacker's own MissionValue, so
        /// every mission other than ASSASSINATE is written as "distract". defWound and attWound
        /// start at 0 and are passed by ref to Shoot each round, and their final values pick the
        /// wound words in the summary.
        /// </summary>
        private void PlaceShots(CombatGroup cgAttacker, CombatGroup cgDefender, List<string> aMessages)
        {
            int round;
            int defWound = 0;
            int attWound = 0;
            var def = cgDefender.Members[0];
            SpyItem attacker = cgAttacker.Members[0];
            string mType = attacker.MissionValue == MissionType.ASSASSINATE ? "assassination" : "distract";
            // Both groups are marked busy before any shot is fired. The mission rolls, by
            // contrast, set busy status only after a leader is found.
            cgAttacker.SetBusyStatus(true);
            cgDefender.SetBusyStatus(true);
            attacker.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Led " + mType + " attempt on " + def.NameValue));
            def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Defended against " + mType + " attempt by " + attacker.NameValue));
            for (int i = 1; i < cgAttacker.Members.Count; i++)
            {
                cgAttacker.Members[i].History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                        "Supported " + mType + " attempt on " + def.NameValue));
            }

            // The shoot-out lasts up to 3 rounds. A distracting attacker stops after round 1. A
            // travelling defender never fires back and disengages after round 1. A distracting
            // defender disengages after the third round.
            for (round = 0; round < 3; round++)
            {
                // Each round takes the sides from GetLeader at that point, using Side.UNKNOWN for
                // a group without a leader, before computing the location bonus.
                var sideAtt = cgAttacker.GetLeader()?.SideValue ?? Side.UNKNOWN;
                var sideDef = cgDefender.GetLeader()?.SideValue ?? Side.UNKNOWN;
                int locationAdj = GetLocationAdjustment(cgAttacker.Loc, sideAtt, sideDef);
                cgAttacker.Shoot(cgDefender, true, aMessages, ref defWound, locationAdj);

                // The second clause is redundant. A defender returns fire whenever it is not
                // travelling.
                if (cgDefender.Mission != MissionType.TRAVEL || cgDefender.Mission == MissionType.SEDUCE)
                {
                    sideAtt = cgDefender.GetLeader()?.SideValue ?? Side.UNKNOWN;
                    sideDef = cgAttacker.GetLeader()?.SideValue ?? Side.UNKNOWN;
                    // Return fire still uses the attacker's location, with the roles swapped in
                    // the call. The owner's bonus therefore goes to the defending group when its
                    // faction matches the owner.
                    locationAdj = GetLocationAdjustment(cgAttacker.Loc, sideAtt, sideDef);
                    cgDefender.Shoot(cgAttacker, false, aMessages, ref attWound, locationAdj);
                }

                if (cgAttacker.Mission == MissionType.DISTRACT)
                {
                    InconclusiveShootOut(attacker, def, aMessages, "Attacker disengages");
                    break;
                }

                if (cgDefender.Mission == MissionType.TRAVEL)
                {
                    InconclusiveShootOut(attacker, def, aMessages, "Defender disengages");
                    break;
                }

                if (cgDefender.Mission == MissionType.DISTRACT && round == 2)
                {
                    InconclusiveShootOut(attacker, def, aMessages, "Defender disengages");
                    break;
                }

            }
            string attsMsg = "Attacker " + WoundToString(attWound);
            string defsMsg = "Defender " + WoundToString(defWound);
            // Wound codes are 0 unharmed, 1 wounded, 2 killed. Any other value also reads as
            // unharmed.
            aMessages.Insert(0, attsMsg + ", " + defsMsg);
            aMessages.Add("");
        }

        /// <summary>
        /// The history text follows the leader's own MissionValue rather than the group's. aMsg is
        /// appended after whatever lines Shoot added during the rounds.
        /// </summary>
        private void InconclusiveShootOut(SpyItem leader, SpyItem def, List<string> aMessages, string aMsg)
        {
            if (leader.MissionValue == MissionType.DISTRACT)
            {
                leader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Distracted " + def.NameValue));
                def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Distracted by " + leader.NameValue));
            }
            else
            { 
                leader.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Inconclusive " + leader.MissionValue + " attempt on " + def.NameValue));
                def.History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CONVERSATION, Work.mTurn,
                            "Inconclusive " + leader.MissionValue + " attempt by " + leader.NameValue));
            }
            aMessages.Add(aMsg);
        }

        private string WoundToString(int aWound)
        {
            switch (aWound)
            {
                case 1: return "wounded";
                case 2: return "KILLED";
                default: return "unharmed";
            }
        }

        /// <summary>
        /// A null side is skipped, so this also works on the one-sided groups made by the static
        /// builders.
        /// </summary>
        public void SetAllSpiesBusy(int aValue)
        {
            Attacker?.SetAllSpiesBusy(aValue);
            Defender?.SetAllSpiesBusy(aValue);
        }

        /// <summary>
        /// Only the attacking side is changed, and the defender keeps its busy value.
        /// </summary>
        public void SetAllAttackingSpiesBusy(int aValue)
        {
            Attacker?.SetAllSpiesBusy(aValue);
        }

        /// <summary>
        /// The order of steps matters. The leader is chosen, the two best free supporters are
        /// selected, and then ReshuffleOrder moves the leader to index 0 of aAttacker.Members
        /// before attack and equipment are summed. Both groups are set busy only once a leader
        /// exists, so a called-off attempt returns FAIL without changing busy status.
        /// </summary>
        public SeductionResults DoSeductionAttack(
            CombatGroup aAttacker, CombatGroup aDefender,
            List<string> aMessages,
            out SpyItem aLeader)
        {
            var def = aDefender.Members[0];
            aLeader = GetSeductionLeader(aAttacker.Members, def);
            if (aLeader == null)
            {
                aMessages.Insert(0, "Called off (no leader)");
                aMessages.Add("Seduction attempt on " + def.NameValue + " called off (no leader)");
                return SeductionResults.FAIL;
            }

            List<SpyItem> offSupportL;
            SelectBestTwoSeductionSupporters(aAttacker, aLeader, out offSupportL);

            ReshuffleOrder(aAttacker, aLeader, offSupportL);

            int att = GetSeductionBaseAttack(aLeader, offSupportL);
            // Name-based modifiers: a decoy is 60 harder to seduce, Lonely Annjulie is 20 easier,
            // and a Manhater is 20 harder. These are checked in order, so only the first match
            // applies.
            if (def.NameValue.Contains("-decoy"))
            {
                att -= 60;
            }
            else if (def.NameValue == "Lonely Annjulie")
            {
                att += 20;
            }
            else if (def.NameValue.StartsWith("Manhater "))
            {
                att -= 20;
            }

            int locationAdj = GetLocationAdjustment(aAttacker.Loc, aLeader.SideValue, def.SideValue);
            int specialEquip = GetSeduceSpecialLevelEquipAdj(aLeader, offSupportL);
            int defEquip = GetSeduceSpecialLevelEquipAdj(def, new List<SpyItem>());
            // Example: a readiness total of 60, location +10, own equipment 30 and defender
            // equipment 8 give att 92. The defender's bonus is taken as a leader with no
            // supporters, so its member bonus counts four times.
            att = att + locationAdj + specialEquip - defEquip;

            // rnd.Next(100) yields 0 to 99, so the roll alone moves the result by at most 99.
            int randomRange = rnd.Next(100);
            // This reads the counter before this battle's own increment. A conversion here raises
            // the penalty only for later attempts.
            bool seductionPenalty = ColdWarSpyLib.Utility.Work.mSeductionsThisGame > 6 && !def.IsObjective();

            Faction faction = ColdWarSpyLib.Utility.SideToFaction(aLeader.SideValue);
            // The penalty applies only to US-faction leaders against non-objectives, and only once
            // more than 6 seductions are counted. Each count above 6 costs 7 points. Example: a
            // count of 9 gives (9-6)*7 = 21 off the roll.
            int seductionIncreasePenalty = seductionPenalty && faction == Faction.DEMOCRACY ? (ColdWarSpyLib.Utility.Work.mSeductionsThisGame - 6) * 7 : 0;

            // Final roll is att plus a 0..99 roll, minus the repeat-seduction penalty. Bands: <=30
            // seducer shot, <=100 rejected, <=140 neutral, <=160 own side, above 160 neutral-gone.
            // Example: att 70, roll 50, penalty 0 gives 120, so the defender turns neutral.
            int result = att + randomRange - seductionIncreasePenalty;
            aAttacker.SetBusyStatus(true);
            aDefender.SetBusyStatus(true);
            // Only att and the roll are shown. The repeat-seduction penalty subtracted in result
            // does not appear in this line.
            aMessages.Add("Attack=" + att + ", roll=" + randomRange);
            SeductionResults rslt = SeductionResults.FAIL;
            if (result <= 30)
            {
                rslt = SeductionResults.SHOT; // negative 
            } else if (result <= 100)
            {
                rslt = SeductionResults.REJECTED; // negative
            } else if (result <= 140)
            {
                rslt = SeductionResults.NEUTRAL; // positive
            } else if (result <= 160 )
            {
                rslt = SeductionResults.CONVERT; // positive
            } else
            {
                rslt = SeductionResults.CONVERT_TEMP; // positive
            }

            return rslt;
        }

        /// <summary>
        /// Remove followed by Insert(0) keeps the relative order of the other members. If aLeader
        /// is already first, the list ends up unchanged.
        /// </summary>
        private void ReshuffleOrder(CombatGroup aAttacker, SpyItem aLeader, List<SpyItem> offSupportL)
        {
            var spys = aAttacker.Members;
            // Moves the chosen leader to index 0 so that later code reading Members[0] sees the
            // leader. That includes SplitIntoLeaderSupport-based equipment sums and name lookups.
            // This changes the caller's member list in place.
            spys.Remove(aLeader);
            spys.Insert(0, aLeader);
        }

        /// <summary>
        /// Factions are compared through SideToFaction, so any side that maps to the owner's
        /// faction shares the bonus. Example: an attacker of the owner's faction against another
        /// faction gets +10, or +20 in either capital. The same pair with roles swapped gives -10
        /// or -20.
        /// </summary>
        public int GetLocationAdjustment(Location aLoc, Side aAtk, Side aDef)
        {
            Faction afa = SideToFaction(aAtk);
            Faction ofa = SideToFaction(aLoc.Owner);
            Faction dfa = SideToFaction(aDef);
            // The location owner's faction gets the bonus whether it is attacking or defending.
            // Washington and Moscow double it to 20. If neither side matches the owner, the
            // adjustment is 0.
            int adj = 10;
            if (aLoc.Name == "Washington" || aLoc.Name == "Moscow")
            {
                adj = 20;
            }

            // The attacker check comes first, so when both sides share the owner's faction the
            // attacker still gets +adj.
            if (afa == ofa)
            {
                return adj;
            }
            if (dfa == ofa)
            {
                return -adj;
            }

            return 0;
        }

        private int GetSeductionBaseAttack(SpyItem leader, List<SpyItem> offSupportL)
        {
            int att = leader.OffReadiness;
            foreach (SpyItem spy in offSupportL)
            {
                // Each supporter adds a quarter of its readiness, using integer division. Example:
                // a leader at 50 with supporters at 40 and 30 gives 50+10+7 = 67.
                att += spy.OffReadiness / 4;
            }
            return att;
        }

        /// <summary>
        /// The leader never counts even when free, and busy spies are dropped before sorting.
        /// List.Sort is not stable, so equally ready supporters keep no guaranteed order, and a tie
        /// for second place may drop either spy.
        /// </summary>
        private void SelectBestTwoSeductionSupporters(CombatGroup aAttacker, SpyItem leader, out List<SpyItem> offSupportL)
        {
            offSupportL = new List<SpyItem>();
            foreach (SpyItem spy in aAttacker.Members)
            {
                // Supporters are matched by name, not reference, so a second spy with the leader's
                // name is excluded too. Only spies with IsBusy below 1 can support.
                if (spy.NameValue != leader.NameValue && spy.IsBusy < 1)
                {
                    offSupportL.Add(spy);
                }
            }

            if (offSupportL.Count > 1)
            {
                offSupportL.Sort(CompareDecreasingOffense);
            }

            if (offSupportL.Count > 2)
            {
                // Keeps only the two highest-OffReadiness supporters, trimming from the end.
                // Example: supporters with 60, 40, 30 keep 60 and 40.
                for (int i = offSupportL.Count - 1; i >= 2; i--)
                {
                    offSupportL.RemoveAt(i);
                }
            }
        }

        private int CompareDecreasingOffense(SpyItem x, SpyItem y)
        {
            // Sorts in descending order by OffReadiness. Subtraction is safe here as long as
            // readiness values stay far from int limits.
            return y.OffReadiness - x.OffReadiness;
        }

        /// <summary>
        /// Picks, among spies that TargetIsSeducableByUs allows, the one with the highest
        /// OffReadiness plus seduction member bonus. The strict comparison gives a tie to the
        /// earlier member. Because the best score starts at -1, a spy scoring -1 or less is never
        /// chosen. For example, readiness 0 at ExpLevel 0 scores -2.
        /// </summary>
        private SpyItem GetSeductionLeader(List<SpyItem> aAttackers, SpyItem aDefender)
        {
            SpyItem leader = null;
            int offense = -1;
            foreach (SpyItem spy in aAttackers)
            {
                if (spy.TargetIsSeducableByUs(aDefender) && (spy.OffReadiness + GetMemberBonus(spy, MissionType.SEDUCE)) > offense)
                {
                    leader = spy;
                    offense = spy.OffReadiness + GetMemberBonus(spy, MissionType.SEDUCE);
                }
            }

            return leader;
        }

        /// <summary>
        /// Follows the same sequence as DoSeductionAttack, but the leader is chosen on readiness
        /// alone and there are three bands. Example: att 45 with a roll of 50 gives 95, and the
        /// victim gets away. A roll of 60 gives 105, and the kidnap succeeds.
        /// </summary>
        public KidnapResults DoKidnapAttack(
            CombatGroup aAttacker, CombatGroup aDefender,
            List<string> aMessages,
            out SpyItem aLeader)
        {
            var def = aDefender.Members[0];
            aLeader = GetKidnapLeader(aAttacker.Members, def);
            if (aLeader == null)
            {
                aMessages.Insert(0, "Called off (no leader)");
                aMessages.Add("Kidnap attempt on " + def.NameValue + " called off (no leader)");
                return KidnapResults.FAIL;
            }

            List<SpyItem> offSupportL;
            SelectBestTwoKidnapSupporters(aAttacker, aLeader, out offSupportL);

            ReshuffleOrder(aAttacker, aLeader, offSupportL);

            int att = GetKidnapBaseAttack(aLeader, offSupportL);
            // Decoys and a defending leader whose name starts with "Captured" each make a kidnap
            // 40 easier. The two bonuses stack.
            if (def.NameValue.Contains("-decoy"))
            {
                att += 40;
            }
            if (aDefender.GetLeaderName().StartsWith("Captured"))
            {
                att += 40;
            }

            int locationAdj = GetLocationAdjustment(aAttacker.Loc, aLeader.SideValue, def.SideValue);
            int specialEquip = GetKidnapSpecialLevelEquipAdj(aLeader, offSupportL);
            int defEquip = GetKidnapSpecialLevelEquipAdj(def, new List<SpyItem>());
            att = att + locationAdj + specialEquip - defEquip;

            int randomRange = rnd.Next(100);
            // Bands: <=30 kidnapper shot, <=100 victim escapes, above 100 kidnapped.
            int result = att + randomRange;
            aAttacker.SetBusyStatus(true);
            aDefender.SetBusyStatus(true);
            // The K prefix marks the kidnap roll. As in the other rolls, att is shown after the
            // location and equipment adjustments.
            aMessages.Add("K Attack=" + att + ", roll=" + randomRange);
            KidnapResults rslt = KidnapResults.FAIL;
            if (result <= 30)
            {
                rslt = KidnapResults.SHOT; // -ve
            }
            else if (result <= 100)
            {
                rslt = KidnapResults.GOTAWAY; // -ve
            }
            else
            {
                rslt = KidnapResults.SUCCESS; // +ve
            }

            // Stored on the defender so KidnapChanges can apply the side or removal effects after
            // the messages are built. Seduction is stored by DoBattle instead.
            def.KidnapResultsValue = rslt;

            return rslt;
        }

        /// <summary>
        /// Uses the same rule as the seduction base attack: full leader readiness plus a quarter of
        /// each supporter's, rounded down.
        /// </summary>
        private int GetKidnapBaseAttack(SpyItem leader, List<SpyItem> offSupportL)
        {
            int att = leader.OffReadiness;
            foreach (SpyItem spy in offSupportL)
            {
                att += spy.OffReadiness / 4;
            }
            return att;
        }

        /// <summary>
        /// Filters, sorts and trims supporters the same way as SelectBestTwoSeductionSupporters,
        /// kept as a separate copy for kidnaps.
        /// </summary>
        private void SelectBestTwoKidnapSupporters(CombatGroup aAttacker, SpyItem leader, out List<SpyItem> offSupportL)
        {
            offSupportL = new List<SpyItem>();
            foreach (SpyItem spy in aAttacker.Members)
            {
                if (spy.NameValue != leader.NameValue && spy.IsBusy < 1)
                {
                    offSupportL.Add(spy);
                }
            }

            if (offSupportL.Count > 1)
            {
                offSupportL.Sort(CompareDecreasingOffense);
            }

            if (offSupportL.Count > 2)
            {
                for (int i = offSupportL.Count - 1; i >= 2; i--)
                {
                    offSupportL.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Ranks by OffReadiness alone, without the member bonus used for seduction leaders. Ties
        /// go to the earlier member, and a spy at -1 or lower readiness is never picked.
        /// </summary>
        private SpyItem GetKidnapLeader(List<SpyItem> aAttackers, SpyItem aDefender)
        {
            SpyItem leader = null;
            int offense = -1;
            foreach (SpyItem spy in aAttackers)
            {
                if (spy.TargetIsKidnapableByUs(aDefender) && spy.OffReadiness > offense)
                {
                    leader = spy;
                    offense = spy.OffReadiness;
                }
            }

            return leader;
        }

        /// <summary>
        /// No name-based modifier changes att here, and the named targets are handled only in the
        /// middle band below. Example: att 40 with a roll of 45 gives 85, which is GOTAWAY for most
        /// targets but SUCCESS for the two named ones.
        /// </summary>
        public WreckResults DoWreckAttack(
            CombatGroup aAttacker, CombatGroup aDefender,
            List<string> aMessages,
            out SpyItem aLeader)
        {
            var def = aDefender.Members[0];
            aLeader = GetWreckLeader(aAttacker.Members, def);
            if (aLeader == null)
            {
                aMessages.Insert(0, "Called off (no leader)");
                aMessages.Add("Wreck attempt on " + def.NameValue + " called off (no leader)");
                return WreckResults.FAIL;
            }

            List<SpyItem> offSupportL;
            SelectBestTwoWreckSupporters(aAttacker, aLeader, out offSupportL);

            ReshuffleOrder(aAttacker, aLeader, offSupportL);

            int att = GetWreckBaseAttack(aLeader, offSupportL);

            int locationAdj = GetLocationAdjustment(aAttacker.Loc, aLeader.SideValue, def.SideValue);
            int specialEquip = GetWreckSpecialLevelEquipAdj(aLeader, offSupportL);
            int defEquip = GetWreckSpecialLevelEquipAdj(def, new List<SpyItem>());
            att = att + locationAdj + specialEquip - defEquip;

            int randomRange = rnd.Next(100);
            // Bands: <=30 wrecker shot, <=100 low damage, above 100 high damage.
            int result = att + randomRange;
            aAttacker.SetBusyStatus(true);
            aDefender.SetBusyStatus(true);
            aMessages.Add("W Attack=" + att + ", roll=" + randomRange);
            WreckResults rslt = WreckResults.FAIL;
            if (result <= 30)
            {
                rslt = WreckResults.SHOT; // -ve
            }
            else if (result <= 100)
            {
                rslt = WreckResults.GOTAWAY; // -ve
                // These two named targets can never be only lightly damaged. A mid-band roll still
                // wrecks them.
                if ( def.NameValue == "OPEC Expansion" || def.NameValue == "Delicate Reactor")
                {
                    rslt = WreckResults.SUCCESS;
                }
            }
            else
            {
                rslt = WreckResults.SUCCESS; // +ve
            }

            // Stored for WreckChanges, which removes the target on SUCCESS and otherwise only
            // resets the value.
            def.WreckResultsValue = rslt;

            return rslt;
        }

        /// <summary>
        /// Uses the same quarter-readiness rule as the other base attacks.
        /// </summary>
        private int GetWreckBaseAttack(SpyItem leader, List<SpyItem> offSupportL)
        {
            int att = leader.OffReadiness;
            foreach (SpyItem spy in offSupportL)
            {
                att += spy.OffReadiness / 4;
            }
            return att;
        }

        /// <summary>
        /// Uses the same selection rule as the other SelectBestTwo methods: name-based leader
        /// exclusion, the busy filter, a descending sort and a trim to two.
        /// </summary>
        private void SelectBestTwoWreckSupporters(CombatGroup aAttacker, SpyItem leader, out List<SpyItem> offSupportL)
        {
            offSupportL = new List<SpyItem>();
            foreach (SpyItem spy in aAttacker.Members)
            {
                if (spy.NameValue != leader.NameValue && spy.IsBusy < 1)
                {
                    offSupportL.Add(spy);
                }
            }

            if (offSupportL.Count > 1)
            {
                offSupportL.Sort(CompareDecreasingOffense);
            }

            if (offSupportL.Count > 2)
            {
                for (int i = offSupportL.Count - 1; i >= 2; i--)
                {
                    offSupportL.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Ranks by readiness only, as for kidnap leaders, with TargetIsWreckableByUs as the
        /// filter. Ties go to the earlier member.
        /// </summary>
        private SpyItem GetWreckLeader(List<SpyItem> aAttackers, SpyItem aDefender)
        {
            SpyItem leader = null;
            int offense = -1;
            foreach (SpyItem spy in aAttackers)
            {
                if (spy.TargetIsWreckableByUs(aDefender) && spy.OffReadiness > offense)
                {
                    leader = spy;
                    offense = spy.OffReadiness;
                }
            }

            return leader;
        }

        /// <summary>
        /// Follows the same sequence as the other rolls, with four bands instead of three. Example:
        /// att 20 with a roll of 35 gives 55, which is NOEFFECT. Against a decoy the same roll
        /// gives 95, which is PARTIAL.
        /// </summary>
        public InvestigateResults DoInvestigationAttack(
            CombatGroup aAttacker, CombatGroup aDefender,
            List<string> aMessages,
            out SpyItem aLeader)
        {
            var def = aDefender.Members[0];
            aLeader = GetInvestigateLeader(aAttacker.Members, def);
            if (aLeader == null)
            {
                aMessages.Insert(0, "Called off (no leader)");
                aMessages.Add("Investigation attempt on " + def.NameValue + " called off (no leader)");
                return InvestigateResults.FAIL;
            }

            List<SpyItem> offSupportL;
            SelectBestTwoInvestigateSupporters(aAttacker, aLeader, out offSupportL);

            ReshuffleOrder(aAttacker, aLeader, offSupportL);

            int att = GetInvestigateBaseAttack(aLeader, offSupportL);

            int locationAdj = GetLocationAdjustment(aAttacker.Loc, aLeader.SideValue, def.SideValue);
            int specialEquip = GetInvestigateSpecialLevelEquipAdj(aLeader, offSupportL);
            int defEquip = GetInvestigateSpecialLevelEquipAdj(def, new List<SpyItem>());
            att = att + locationAdj + specialEquip - defEquip;
            // The decoy bonus is added after equipment and location, so it is never offset by
            // them.
            if ( def.NameValue.Contains("-decoy"))
            {
                att += 40;
            }

            int randomRange = rnd.Next(100);
            int result = att + randomRange;
            aAttacker.SetBusyStatus(true);
            aDefender.SetBusyStatus(true);
            aMessages.Add("I Attack=" + att + ", roll=" + randomRange);
            InvestigateResults rslt = InvestigateResults.FAIL;
            // Bands: <=30 investigator shot, <=60 no effect, <=100 partial info, above 100 full
            // info.
            if (result <= 30)
            {
                rslt = InvestigateResults.SHOT; // -ve
            }
            else if (result <= 60)
            {
                rslt = InvestigateResults.NOEFFECT; // -ve
            }
            else if (result <= 100)
            {
                rslt = InvestigateResults.PARTIAL; // +ve
            }
            else
            {
                rslt = InvestigateResults.SUCCESS; // +ve
            }

            // Stored for InvestigateChanges, which arrests explosives and removes objectives on
            // PARTIAL or SUCCESS.
            def.InvestigateResultsValue = rslt;

            return rslt;
        }

        /// <summary>
        /// Treats index 0 as the leader and every other member as a supporter, with no busy filter
        /// and no two-supporter limit, unlike the SelectBestTwo methods. The team list itself is
        /// not changed.
        /// </summary>
        public static void SplitIntoLeaderSupport(List<SpyItem> aTeam, out SpyItem leader, out List<SpyItem> offSupportL)
        {
            leader = null;
            offSupportL = new List<SpyItem>();
            // An empty team yields a null leader. The caller's bonus lookup then dereferences it.
            if (aTeam.Count < 1)
            {
                return;
            }
            leader = aTeam[0];
            if (aTeam.Count < 2)
            {
                return;
            }
            for (int i = 1; i < aTeam.Count; i++)
            {
                offSupportL.Add(aTeam[i]);
            }
            return;
        }
        
        /// <summary>
        /// The team overloads take the leader from Members[0]. That is the chosen leader once
        /// ReshuffleOrder has run. On a team that was never reshuffled, whichever spy is first is
        /// used.
        /// </summary>
        public static int GetInvestigateSpecialLevelEquipAdj(List<SpyItem> aTeam)
        {
            SpyItem leader;
            List<SpyItem> offSupportL;
            SplitIntoLeaderSupport(aTeam, out leader, out offSupportL);

            return GetInvestigateSpecialLevelEquipAdj(leader, offSupportL);
        }

        /// <summary>
        /// The leader's bonus counts four times and each supporter's once, the same weighting as
        /// for seduction, kidnap and wreck.
        /// </summary>
        public static int GetInvestigateSpecialLevelEquipAdj(SpyItem leader, List<SpyItem> offSupportL)
        {
            int sum = GetMemberBonus(leader, MissionType.INVESTIGATE) * 4;
            foreach (SpyItem spy in offSupportL)
            {
                sum += GetMemberBonus(spy, MissionType.INVESTIGATE);
            }

            return sum;
        }

        public static int GetSeduceSpecialLevelEquipAdj(List<SpyItem> aTeam)
        {
            SpyItem leader;
            List<SpyItem> offSupportL;
            SplitIntoLeaderSupport(aTeam, out leader, out offSupportL);

            return GetSeduceSpecialLevelEquipAdj(leader, offSupportL);
        }

        public static int GetSeduceSpecialLevelEquipAdj(SpyItem leader, List<SpyItem> offSupportL)
        {
            // The leader's bonus counts four times and each supporter's once. Example: a leader
            // bonus of 6 and supporter bonuses of 2 and 4 give 24+2+4 = 30.
            int sum = GetMemberBonus(leader, MissionType.SEDUCE) * 4;
            foreach (SpyItem spy in offSupportL)
            {
                sum += GetMemberBonus(spy, MissionType.SEDUCE);
            }

            return sum;
        }

        public static int GetKidnapSpecialLevelEquipAdj(List<SpyItem> aTeam)
        {
            SpyItem leader;
            List<SpyItem> offSupportL;
            SplitIntoLeaderSupport(aTeam, out leader, out offSupportL);

            return GetKidnapSpecialLevelEquipAdj(leader, offSupportL);
        }

        /// <summary>
        /// Uses the same four-times leader weighting as the other non-assassination missions.
        /// </summary>
        public static int GetKidnapSpecialLevelEquipAdj(SpyItem leader, List<SpyItem> offSupportL)
        {
            int sum = GetMemberBonus(leader, MissionType.KIDNAP) * 4;
            foreach (SpyItem spy in offSupportL)
            {
                sum += GetMemberBonus(spy, MissionType.KIDNAP);
            }

            return sum;
        }

        public static int GetAssassinateSpecialLevelEquipAdj(List<SpyItem> aTeam)
        {
            SpyItem leader;
            List<SpyItem> offSupportL;
            SplitIntoLeaderSupport(aTeam, out leader, out offSupportL);

            return GetAssassinateSpecialLevelEquipAdj(leader, offSupportL);
        }

        /// <summary>
        /// With no supporters, the result is five times the spy's own bonus. Example: an ExpLevel 3
        /// assassination specialist has a bonus of 16, giving 80.
        /// </summary>
        public static int GetAssassinateSpecialLevelEquipAdj(SpyItem aSi)
        {
            return GetAssassinateSpecialLevelEquipAdj(aSi, new List<SpyItem>());
        }

        public static int GetAssassinateSpecialLevelEquipAdj(SpyItem leader, List<SpyItem> offSupportL)
        {
            // Assassination weights the leader five times, where the other missions use four.
            int sum = GetMemberBonus(leader, MissionType.ASSASSINATE) * 5;
            foreach (SpyItem spy in offSupportL)
            {
                sum += GetMemberBonus(spy, MissionType.ASSASSINATE);
            }

            return sum;
        }

        public static int GetWreckSpecialLevelEquipAdj(List<SpyItem> aTeam)
        {
            SpyItem leader;
            List<SpyItem> offSupportL;
            SplitIntoLeaderSupport(aTeam, out leader, out offSupportL);

            return GetWreckSpecialLevelEquipAdj(leader, offSupportL);
        }

        public static int GetWreckSpecialLevelEquipAdj(SpyItem leader, List<SpyItem> offSupportL)
        {
            int sum = GetMemberBonus(leader, MissionType.WRECK) * 4;
            foreach (SpyItem spy in offSupportL)
            {
                sum += GetMemberBonus(spy, MissionType.WRECK);
            }

            return sum;
        }

        /// <summary>
        /// GetSeductionLeader adds this bonus when ranking candidates, and every
        /// SpecialLevelEquipAdj sum in this class is built from it.
        /// </summary>
        public static int GetMemberBonus(SpyItem si, MissionType aMissionType)
        {
            // Each experience level above 1 adds 2. A matching specialty adds 2 more, and
            // assassination specialists get another 10. Example: ExpLevel 3 with an assassination
            // specialty gives 4+10+2 = 16. ExpLevel 0 gives -2.
            int baseMemberBonus = (si.ExpLevel - 1) * 2;
            if ( si.Specialty == aMissionType )
            {
                if (si.Specialty == MissionType.ASSASSINATE )
                {
                    baseMemberBonus += 10;
                }
                baseMemberBonus += 2;
            }


            return baseMemberBonus;
        }

        /// <summary>
        /// Uses the same rule as the other base attacks: full leader readiness plus a quarter of
        /// each supporter's, rounded down.
        /// </summary>
        private int GetInvestigateBaseAttack(SpyItem leader, List<SpyItem> offSupportL)
        {
            int att = leader.OffReadiness;
            foreach (SpyItem spy in offSupportL)
            {
                att += spy.OffReadiness / 4;
            }
            return att;
        }

        /// <summary>
        /// Uses the same filtering, descending sort and trim to two as the other SelectBestTwo
        /// methods.
        /// </summary>
        private void SelectBestTwoInvestigateSupporters(CombatGroup aAttacker, SpyItem leader, out List<SpyItem> offSupportL)
        {
            offSupportL = new List<SpyItem>();
            foreach (SpyItem spy in aAttacker.Members)
            {
                if (spy.NameValue != leader.NameValue && spy.IsBusy < 1)
                {
                    offSupportL.Add(spy);
                }
            }

            if (offSupportL.Count > 1)
            {
                offSupportL.Sort(CompareDecreasingOffense);
            }

            if (offSupportL.Count > 2)
            {
                for (int i = offSupportL.Count - 1; i >= 2; i--)
                {
                    offSupportL.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Ranks by readiness only, filtered by TargetIsInvestigatableByUs. Ties go to the earlier
        /// member.
        /// </summary>
        private SpyItem GetInvestigateLeader(List<SpyItem> aAttackers, SpyItem aDefender)
        {
            SpyItem leader = null;
            int offense = -1;
            foreach (SpyItem spy in aAttackers)
            {
                if (spy.TargetIsInvestigatableByUs(aDefender) && spy.OffReadiness > offense)
                {
                    leader = spy;
                    offense = spy.OffReadiness;
                }
            }

            return leader;
        }
    }
}
