/*
 * Builds candidate chains of battles among the combat groups at one location, then reduces the
 * chosen chain to one battle per set of matching battles. Build tries each group as the starting
 * attacker. BuildComplex repeatedly pairs an attacker with its target and recursively adds each
 * group whose target is a member of a group already involved, giving one BattleGroupList per pass.
 * Busy and triggered flags on the spies are shared state between these steps, so they are reset
 * before each attempt and after all attempts. Build keeps one random candidate's lists in mItems,
 * which Prune then reads.
 */
using ColdWarSpyLib;
using NLog;
using System.Collections.Generic;
using System.Text;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace BattlegroupLib
{
    class BattleGroupComplex
    {
        /// <summary>
        /// Lists of battles in the chosen chain. Build sets this to null when no groups are given
        /// or no candidate could be built, and Prune treats null as empty.
        /// </summary>
        public List<BattleGroupList> mItems;
        public BattleGroupComplex()
        {
            mItems = new List<BattleGroupList>();
        }
        public void Build(Location aLoc, List<CombatGroup> grps)
        {
            // Candidate complexes, one per group able to start an attack; only the random winner's
            // lists are kept.
            List<BattleGroupComplex> items = new List<BattleGroupComplex>();
            if (grps.Count < 1)
            {
                mItems = null;
                return;
            }
            foreach (CombatGroup first in grps)
            {
                // Returns null when this group has no attack mission or is not ready, so only such
                // groups start a candidate.
                BattleGroupComplex grp = BuildComplex(first, aLoc, grps);
                if (grp != null)
                {
                    items.Add(grp);
                }
                foreach (BattleGroupList lst in mItems)
                {
                    lst.SetAllSpiesBusy(0);
                }
            }
            // The last attempt leaves attacking spies busy at level 2; this returns every group's
            // spies to 0 once all candidates are built.
            foreach (CombatGroup cg in grps)
            {
                cg.SetAllSpiesBusy(0);
            }
            // Logs every candidate at AOS depth before one is chosen.
            LogComplexes(items, LogLevel.Info, "", "Complex.Build: Possibles in " + aLoc.Name, LogDocDepth.AOS);
            if (items.Count < 1)
            {
                mItems = null;
                return;
            }
            // Next(100*n) yields 0 to 100n-1, and integer division by 100 turns that into an index
            // from 0 to n-1. For n = 3, values 0-99 pick 0, 100-199 pick 1 and 200-299 pick 2.
            int idx = Utility.rnd.Next(100*items.Count) / 100;
            // Adopts the winner's list collection by reference.
            mItems = items[idx].mItems;
        }

        
        /// <summary>
        /// Writes a single log entry for a set of candidates. AOSNF gives only a header with the
        /// count. Other depths append each complex's detail, whose own depth handling shortens the
        /// output further at each nested level.
        /// </summary>
        public void LogComplexes(List<BattleGroupComplex> complexes, LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Skips building the text when the logger would discard this level.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return;
            StringBuilder sb = new StringBuilder();
            if (aDepth == LogDocDepth.AOSNF)
            {
                sb.Append(aIndent + aHeader + " LogComplexes. item count=" + complexes.Count + ":");
                logger.Log(aLevel, sb.ToString());
                return;
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " LogComplexes. item count=" + complexes.Count + " (" + aDepth + "):");
            for (int i = 0; i < complexes.Count; i++)
            {
                switch (aDepth)
                {
                    case LogDocDepth.ALL:
                        sb.AppendLine(complexes[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth));
                        break;
                    case LogDocDepth.AOS:
                        sb.AppendLine(complexes[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth));
                        break;
                    case LogDocDepth.AOSN:
                        sb.AppendLine(complexes[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.AOSN));
                        break;
                    default:
                        sb.AppendLine("unknown");
                        break;
                }
            }
            sb.Append(aIndent + "    End of LogComplex");

            logger.Log(aLevel, sb.ToString());
        }
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {

            string output = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, output);
        }

        /// <summary>
        /// AOSNF returns a single line. Otherwise ALL is passed down unchanged, AOS asks each list
        /// for AOSN and AOSN asks for AOSNF, so each nesting level shows less. Returns an empty
        /// string when the level is not enabled.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            if (aDepth == LogDocDepth.AOSNF)
            {
                sb.Append(aIndent + aHeader + " BattleGroupComplex. item count=" + mItems.Count + ":");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " BattleGroupComplex. item count=" + mItems.Count + " (" + aDepth + "):");
            for (int i = 0; i < mItems.Count; i++)
            {
                switch (aDepth)
                {
                    case LogDocDepth.ALL:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth));
                        break;
                    case LogDocDepth.AOS:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.AOSN));
                        break;
                    case LogDocDepth.AOSN:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.AOSNF));
                        break;
                    default:
                        sb.AppendLine("unknown");
                        break;
                }
            }
            sb.Append(aIndent + "    End of BattleGroupComplex");

            return sb.ToString();
        }

        /// <summary>
        /// Builds one candidate starting from cgr. After clearing all busy and triggered flags,
        /// each pass adds a list for the current attacker and the groups it triggers, then marks
        /// that list's attacking spies busy. The loop ends when no ready attacking group has a
        /// non-busy member or GetAvailableGroup finds none.
        /// </summary>
        private BattleGroupComplex BuildComplex(CombatGroup cgr, Location aLoc, List<CombatGroup> grps)
        {
            BattleGroupComplex complex;
            CombatGroup grp = cgr;
            foreach (CombatGroup cg in grps)
            {
                cg.SetAllSpiesBusy(0);
                cg.SetAllSpiesTriggered(false);
            }
            // Checked after the reset, so a rejected start still leaves all groups cleared.
            if (!cgr.IsAttackMission() || !cgr.IsAttackReady())
                return null;
            complex = new BattleGroupComplex();
            grp = cgr;
            while (AtLeast1AttackMemberLeft(grps, aLoc))
            {
                BattleGroupList lst = AddBattleGroupAndTriggered(grp, grps, aLoc);
                // Level 2 is the same value GetAvailableGroup passes to IsAllBusy when choosing
                // the next attacker.
                lst.SetAllAttackingSpiesBusy(2);
                complex.Add(lst);
                grp = GetAvailableGroup(grps);
                if (grp == null)
                {
                    break;
                }
            }
            return complex;
        }

        /// <summary>
        /// Returns the first attacking group in list order that is ready and not entirely busy at
        /// level 2, so a defending group never starts a chain.
        /// </summary>
        private CombatGroup GetAvailableGroup(List<CombatGroup> grps)
        {
            foreach (CombatGroup grp in grps)
            {
                if (grp.IsAttackMission() && grp.IsAllBusy(2) == false && grp.IsAttackReady())
                    return grp;
            }
            return null;
        }

        public void Add(BattleGroupList bgL)
        {
            mItems.Add(bgL);
        }

        /// <summary>
        /// True as soon as any group has an attack mission, is attack-ready and has a member that
        /// is not busy.
        /// </summary>
        private bool AtLeast1AttackMemberLeft(List<CombatGroup> grps, Location aLoc)
        {
            foreach (CombatGroup grp in grps)
            {
                if (grp.IsAttackMission() && grp.IsAttackReady() && grp.IsSomeoneNotBusy())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a list with one battle. cgr's members and its target are marked triggered, and
        /// the target alone forms the defending group with its own mission value. The battle
        /// carries an empty sector list, and the groups drawn in by it are appended through
        /// AddTriggeredGroups.
        /// </summary>
        private BattleGroupList AddBattleGroupAndTriggered(CombatGroup cgr, List<CombatGroup> grps, Location aLoc)
        {
            BattleGroupList bgL = new BattleGroupList();
            List<string> sectL = new List<string>();
            foreach (SpyItem si in cgr.Members)
            {
                si.IsTriggered = false;
            }
            foreach (SpyItem si in cgr.Members)
            {
                si.IsTriggered = true;
            }
            CombatGroup cg = new CombatGroup(cgr.Target, cgr.Target.MissionValue, new List<SpyItem>() { cgr.Target }, aLoc);
            cgr.Target.IsTriggered = true;
            BattleGroup bg1 = new BattleGroup(BattleGroup.MarkType.UNKNOWN, cgr, cg, sectL);
            bgL.mItems.Add(bg1);
            AddTriggeredGroups(cgr, bgL, aLoc, grps);
            return bgL;
        }

        /// <summary>
        /// Appends all groups that target members of cg, then repeats for each of them as attacker.
        /// For example, if A triggers B and C, and B triggers D, the order is A, B, C, D. Recursion
        /// ends when GetTriggeredGroups returns nothing for every branch.
        /// </summary>
        private void AddTriggeredGroups(CombatGroup cg, BattleGroupList bgL, Location aLoc, List<CombatGroup> grps)
        {
            List<BattleGroup> temps = GetTriggeredGroups(cg, grps, aLoc);
            if (temps.Count > 0)
            {
                bgL.mItems.AddRange(temps);
                foreach (BattleGroup bg in temps)
                {
                    AddTriggeredGroups(bg.Attacker, bgL, aLoc, grps);
                }
            }
        }


        /// <summary>
        /// Finds groups whose target has the same NameValue as a member of the intercepted group,
        /// that pass IsLeaderMinimumReady(21) and report untriggered members. Each becomes the
        /// attacker of a new battle. The defender is built from that member with a DEFEND mission
        /// and the group's target as its only member.
        /// </summary>
        private List<BattleGroup> GetTriggeredGroups(CombatGroup interceptee, List<CombatGroup> groups, Location aLoc)
        {
            List<BattleGroup> outputs = new List<BattleGroup>();
            foreach (SpyItem si in interceptee.Members)
            {
                foreach (CombatGroup grp in groups)
                {
                    if (grp.Target.NameValue == si.NameValue)
                    {
                        if (grp.IsLeaderMinimumReady(21))
                        {
                            if (grp.UnTriggeredCount() > 0)
                            {
                                // All members are marked triggered before the battle is returned,
                                // which affects the UnTriggeredCount check when this group is
                                // reached again.
                                foreach (SpyItem member in grp.Members)
                                {
                                    member.IsTriggered = true;
                                }
                                BattleGroup bg = new BattleGroup(BattleGroup.MarkType.UNKNOWN, grp,
                                    new CombatGroup(si, SpyItem.MissionType.DEFEND, new List<SpyItem>() { grp.Target }, aLoc),
                                    new List<string>());
                                outputs.Add(bg);
                            }
                        }
                    }
                }
            }
            return outputs;
        }

        /// <summary>
        /// Reduces mItems to one battle per set of matching battles. Each list marks matches DELETE
        /// and one of each set KEEP, collecting the kept entries. The kept battles are returned
        /// ordered by descending position within their list, and a null or empty mItems gives an
        /// empty list.
        /// </summary>
        public List<BattleGroup> Prune()
        {
            if (mItems == null || mItems.Count<1)
                return new List<BattleGroup>();
            
            List<BattleGroupComplexIndex> idxL = new List<BattleGroupComplexIndex>();
            for (int i = 0; i < mItems.Count; i++)
            {
                BattleGroupList l = mItems[i];
                BattleGroupComplexIndex highestL = null;
                // highestL starts fresh for each list; only idxL gathers results across lists.
                l.Prune(ref highestL, i, mItems, idxL);
            }
            idxL.Sort(LSorter);

            List<BattleGroup> highests = new List<BattleGroup>();
            foreach (BattleGroupComplexIndex item in idxL)
            {
                highests.Add(item.Bg);
            }
            return highests;
        }

        /// <summary>
        /// Orders by descending ListIndex: for x at position 4 and y at position 1 it returns 1 - 4
        /// = -3, so position 4 sorts first.
        /// </summary>
        private int LSorter(BattleGroupComplexIndex x, BattleGroupComplexIndex y)
        {
            return y.ListIndex - x.ListIndex;
        }
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Locates a battle inside a complex. ComplexIndex is the position of its list in the complex
    /// and ListIndex its position within that list; both are -1 when unset.
    /// </summary>
    public class BattleGroupComplexIndex
    {
        public int ComplexIndex { get; set; }
        public int ListIndex { get; set; }
        public BattleGroup Bg { get; set; }
        public BattleGroupComplexIndex()
        {
            ComplexIndex = -1;
            ListIndex = -1;
            Bg = null;
        }
        public BattleGroupComplexIndex(int aComplexIndex, int aListIndex, BattleGroup aBg)
        {
            ComplexIndex = aComplexIndex;
            ListIndex = aListIndex;
            Bg = aBg;
        }
        public override string ToString()
        {
            return "CIdx=" + ComplexIndex + ", LIdx=" + ListIndex + ", Bg=" + (Bg?.ToString() ?? "null");
        }


    }







}
