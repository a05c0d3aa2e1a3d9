using System;
using System.Collections.Generic;
using ColdWarSpyLib; // Location, SpyItem, Utility
using CommonLib;
using System.Text;
using WpfGameLib; // RectCanvas

namespace BattlegroupLib
{
    /// <summary>
    /// A team of spies acting together: Members[0] is the leader, Target is what the team acts on
    /// and Loc is where the fight happens. Target and Loc may be null for teams built with no
    /// target.
    /// </summary>
    public class CombatGroup
    {
        /// <summary>
        /// Shared counter for Id. Each constructor takes the next value, so ids are unique only
        /// within one run unless the counter is reset.
        /// </summary>
        public static int mNextId = 1;
        public long Id { get; set; } // unique id for database

        // Priority = mission(attack, watch), type(combatteam, supporters, single),
        //            community service
        public int Priority { get; set; }

        public SpyItem.MissionType Mission { get; set; } // Attack|Watch|other
        public SpyItem Target { get; set; }
        public List<SpyItem> Members { get; set; }
        public Location Loc { get; set; }

        public CombatGroup()
        {
            Id = mNextId++;
            Target = null;
            Members = new List<SpyItem>();
            Loc = null;
            Mission = SpyItem.MissionType.NONE;
            Priority = 0;
        }

        /// <summary>
        /// Members keeps the caller's list rather than a copy, so later Add and Remove calls here
        /// also change that list.
        /// </summary>
        public CombatGroup(SpyItem aTarget, SpyItem.MissionType aMission, List<SpyItem> aAttackers, Location aLoc)
        {
            Id = mNextId++;
            Target = aTarget;
            Members = aAttackers;
            Mission = aMission;
            Loc = aLoc;
            // This is only a start value. PrioritizeGroups sets every group's Priority again from
            // 100.
            Priority = 100;
        }

        public bool MembersHasSpyId(int aSpyId)
        {
            return Members.Find(x => x.IdValue == aSpyId) != null;
        }

        public bool MembersHasSpyName(string aName)
        {
            return Members.Find(x => x.NameValue == aName) != null;
        }

        public string GetLeaderName()
        {
            SpyItem leader = GetLeader();
            if (leader == null) return null;
            return leader.NameValue;
        }

        public SpyItem GetLeader()
        {
            // An empty or null Members list has no leader, so callers receive null and every
            // leader check returns false.
            if (Members == null || Members.Count <= 0) return null;
            return Members[0];
        }

        public bool IsLeaderMinimumReady(int aMinReadiness)
        {
            SpyItem leader = GetLeader();
            if (leader == null) return false;
            return leader.OffReadiness >= aMinReadiness;
        }

        /// <summary>
        /// Members may be working copies. This looks up each spy by name in Loc.Spies and changes
        /// that entry, skipping names it does not find. Loc must not be null.
        /// </summary>
        public void SetOriginalDoAttack(bool ready)
        {
            foreach (SpyItem si in Members)
            {
                SpyItem osi = Loc.Spies.GetSpyByName(si.NameValue);
                if (osi != null) osi.DoAttack = ready;
            }
        }

        /// <summary>
        /// Like SetOriginalDoAttack, this writes to the spy in Loc.Spies that has the same name,
        /// not to the member object itself.
        /// </summary>
        public void SetOriginalMission(SpyItem.MissionType aMission, string aTarget)
        {
            foreach (SpyItem m in Members)
            {
                SpyItem osi = Loc.Spies.GetSpyByName(m.NameValue);
                if (osi != null) {
                    osi.MissionValue = aMission;
                    osi.Target = aTarget;
                }
            }
        }

        public bool IsAttackMission()
        {
            return SpyItem.IsAttackMission(Mission);
        }

        public SpyItem MembersHasSpy(int aSpyId)
        {
            return Members.Find((x) => x.IdValue == aSpyId);
        }

        public SpyItem MembersHasObjective()
        {
            foreach (SpyItem si in Members)
            {
                if (si.IsObjective()) return si;
            }
            return null;
        }

        public bool IsSomeoneNonTriggered()
        {
            return Members.Find( x=> !x.IsTriggered) != null;
        }

        public bool IsAttackReady()
        {
            return Members.Find( x=> x.DoAttack) != null;
        }

        public bool IsSomeoneNotBusy()
        {
            // IsBusy below 1 means ready. Any value of 1 or more counts as busy here.
            return Members.Find( x=> x.IsBusy < 1) != null;
        }

        // ToString and ToItemString use same string because results
        // are used in two places: set up history item during load
        // of battle screen and to display combat group in item list box.
        // So any differences would confuse the result as being from the
        // same source.
        override
        public string ToString()
        {
            string rslt = "P" + Priority + " " + Mission + " " + (Target?.NameValue ?? "null");
            StringBuilder sb = new StringBuilder();
            foreach (SpyItem si in Members) { 
                if (sb.Length < 1) {
                    sb.Append(si.NameValue);
                }
                else {
                    sb.Append(", " + si.NameValue);
                }
            }
            // With no members, the text ends in "aborted" and has no count, so an emptied group
            // can be told apart in the list box.
            if (sb.Length < 1) return rslt + " aborted";
            // The name list is cut to 60 characters by Utility.ShortString, but the count in
            // brackets is always the full Members.Count.
            return rslt + " by " + Utility.ShortString(sb.ToString(), 60) + " (" + Members.Count + ")";
        }

        public string ToItemString()
        {
            return ToString();
        }

        // called by Team3DoProgress() in FormBattle. When true means
        // no further battle processing necessary (people have revealed)
        public int UnTriggeredCount()
        {
            int cnt = 0;
            foreach (SpyItem si in Members) {
                if (!si.IsTriggered) cnt++;
            }
            return cnt;
        }

        //-----------------------------------------------------------
        //       Combat Groups
        //-----------------------------------------------------------

        // build groups of mission leaders who target aTarget.
        // Called BuildStopList in the past
        public static List<CombatGroup> BuildGroups(SpyItem aTarget, SpyList aSpyL, Location aLoc, bool aIsSetup)
        {
            List<CombatGroup> results = new List<CombatGroup>();

            foreach (SpyItem si in aSpyL) {
                if (si.Target == aTarget.NameValue && si.IsMissionLeader() ) {
                    results.Add(new CombatGroup(aTarget, si.MissionValue, new List<SpyItem>(){si}, aLoc));
                }
            }

            // add supporters for each leader found above.
            // in setup (huddle) supporters show up for informational
            // purposes, they have no impact on assignment.
            foreach (CombatGroup cg in results) {
                cg.AddSupporters(aSpyL, aIsSetup);
            }

            return results;
        }

        /// <summary>
        /// Gives every member one experience point. Rule sets below 3 do nothing, and rule set 3
        /// does nothing when aRequireLevel4 is set. From 4 up, points are always given.
        /// </summary>
        internal void GainExperience(bool aRequireLevel4)
        {
            // don't perform in 'quick game' mode unless it is specifically requested.
            int varRuleSet = Utility.Work.Variations.RuleSetValue;
            if (varRuleSet < 3 ) return;
            if (varRuleSet == 3 && aRequireLevel4) return;

            foreach (SpyItem si in Members) {
                si.ExpPoints++;
            }
        }

        /// <summary>
        /// Adds spies from aSpyL who support the leader (Members[0]), so Members must already hold
        /// the leader. Outside setup, a supporter also needs OffReadiness of at least 1 and must
        /// not be the target.
        /// </summary>
        private void AddSupporters(SpyList aSpyL, bool aIsSetup)
        {
            foreach (SpyItem si in aSpyL) {
                if (aIsSetup) {
                    // from huddleform, Supporters just for informational purposes
                    // we learn Donovan Supports Von Hoffman even though Von Hoffman
                    // may not be in Opera anymore.
                    if (si.Target != Members[0].NameValue) continue;
                    if (si.MissionValue != SpyItem.MissionType.SUPPORT) continue;
                }
                else {
                    // can not support("set bomb")  yourself or
                    // can never support yourself
                    if (si.NameValue == Target.NameValue) continue;
                    if (si.MissionValue != SpyItem.MissionType.SUPPORT) continue;
                    // we've already established the leader does this mission, only add
                    // supporters the leader is ready to support.
                    if (si.OffReadiness < 1) continue;
                    // we already know leader is doing attack mission, only add if supporter
                    // is supporting the leader.
                    if (si.Target != Members[0].NameValue) continue;
                }

                Members.Add(si);
            }
            // Yourself not allowed as supporter in your list.
            // Note: this is not very likely because you can not
            // support yourself but enemies may target you so you'll end
            // up being supported because enemy. Still need to remove yourself.
            SpyItem leader = Members.Find( x=> x.NameValue == Target.NameValue );
            if (leader != null) Members.Remove(leader);
        }

        // priority item higher numbers(100) are more important === do it earlier.
        public static void PrioritizeGroups(List<CombatGroup> aGroups)
        {
            // we process groups in ascending order, highest priority gets done first.
            foreach (CombatGroup cg in aGroups) {
                cg.Priority = 100; // base priority
                // small teams are lower priority
                if (cg.Members.Count > 1) cg.Priority -= (10 * (cg.Members.Count-1));
                // Battle on objective is lower priority, so we can defend.
                if (cg.IsAttackMission() && cg.Target.IsObjective()) cg.Priority -= 40;
                // lower priority to eliminate people who are being attacked by others.
                // we're going to eliminate duplicate fights anyway
                foreach (SpyItem si in cg.Members) {
                    // Every member who is the target of some attack group costs 20 per such group.
                    // Two members each attacked once cost 40. Priority can go below zero.
                    Int32 LoweringBecauseGroupAlreadyTargetedBy = MemberIsTargetCount(si, aGroups);
                    cg.Priority -= (20 * LoweringBecauseGroupAlreadyTargetedBy);
                }
            }
        }

        private static Int32 MemberIsTargetCount(SpyItem si, List<CombatGroup> groups)
        {
            Int32 cnt = 0;
            foreach (CombatGroup cg in groups) {
                // Counts attack groups whose Target has this spy's id. Every attack group must
                // have a non-null Target, or this throws.
                if (cg.IsAttackMission() && cg.Target.IdValue == si.IdValue) cnt++;
            }
            return cnt;
        }

        // builds groups where leader is supporting
        public static List<SpyItem> BuildGroupChunk(SpyList aSpyL, SpyItem aLeader)
        {
            List<SpyItem> rslt = new List<SpyItem>();
            rslt.Add(aLeader);
            foreach (SpyItem si in aSpyL) {
                if (si.IdValue == aLeader.IdValue) continue;
                if (si.MissionValue != SpyItem.MissionType.SUPPORT) continue;
                if (si.NameValue == aLeader.NameValue) continue;
                // target has to be in our result group.
                SpyItem target = rslt.Find( x=> x.NameValue == si.Target );
                if (target == null) continue;
                // si has to not already be in our group
                SpyItem already = rslt.Find( x=> x.IdValue == si.IdValue );
                if (already != null) continue;
                rslt.Add(si); // signs him up for attack
            }
            return rslt;
        }


        internal void SetAllSpiesBusy(int aValue)
        {
            foreach (SpyItem si in Members) { si.IsBusy = aValue; }
        }

        internal void SetAllSpiesTriggered(bool aValue)
        {
            foreach (SpyItem m in Members) { m.IsTriggered = aValue; }
        }

        // used when we change somebodies mission
        public void SetAllToMission(SpyItem.MissionType aMission, string aTarget)
        {
            foreach (SpyItem si in Members) { si.SetMission(aMission, aTarget); }
        }

        public void SetAllToDoAttack(bool aDoAttack)
        {
            foreach (SpyItem m in Members) { m.DoAttack = aDoAttack; }
        }

        public static void DoBattles(Location aLoc, out List<BattleGroup> aBattleGroups,
            RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            // Busy flags are cleared before groups are built, so no spy stays busy from the
            // previous round.
            aLoc.SetSpiesNotBusy();

            aBattleGroups = new List<BattleGroup>();
            List<CombatGroup> cgs = CombatGroup.BuildCombatGroups(aLoc, aIsSetup:false );

            if (cgs.Count < 1) return;

            // Attack groups are sorted first, then higher Priority, before BattleGroupComplex
            // builds and prunes the battles.
            cgs.Sort(OrderByMissionPriority);
            BattleGroupComplex bgc = new BattleGroupComplex();
            bgc.Build(aLoc, cgs);
            aBattleGroups = bgc.Prune();

            foreach (BattleGroup bg in aBattleGroups)
            {
                bg.DoBattle(aLoc, aCanvas, aSummaryMsgs);
            }

            // Readiness improves only after every battle has run, and only when at least one
            // combat group existed.
            aLoc.ImproveReadiness();
        }

        public void Shoot(CombatGroup cgDefender, bool aIsOffence, List<string> aMessages, ref int aWound, int aAdjLoc)
        {
            // Each shooter targets one randomly picked live enemy one at a time
            foreach (SpyItem shooter in Members)
            {
                if (shooter.HitPoints <= 0) continue;
                SpyItem target = cgDefender.GetRandomLiveTarget();
                if (target == null) continue;

                int specialEquiptmentAdjShooter = BattleGroup.GetAssassinateSpecialLevelEquipAdj(shooter)*1;
                int specialEquiptmentAdjTarget = BattleGroup.GetAssassinateSpecialLevelEquipAdj(target)*1;

                // Maybe hitpoints should be a factor too.
                int adjToRoll = Utility.rnd.Next(100) - aAdjLoc - (specialEquiptmentAdjShooter - specialEquiptmentAdjTarget);
                // Is the target a decoy?
                if (target.NameValue.Contains("-decoy")) adjToRoll -= 40;

                int hitPointsLoss = 0;
                int readiness = aIsOffence ? shooter.OffReadiness : shooter.DefReadiness;

                bool isWoundedNow = false;
                if (adjToRoll <= readiness) {
                    if (aWound < 1) {
                        isWoundedNow = true;
                        aWound = 1;
                    }
                    if (target.NameValue.Contains("-decoy")) {
                        hitPointsLoss = 120;
                    } else
                        hitPointsLoss = 30;
                }
                // A miss subtracts 0. A target already at 0 or below cannot be picked, because
                // GetRandomLiveTarget leaves out the dead.
                target.HitPoints = target.HitPoints - hitPointsLoss;

                // The "Killed" history is written by whichever shot takes hit points below 1. A
                // target killed by this shooter is not picked again in this loop.
                if (target.HitPoints < 1)
                {
                    // group is always shared, both history and offense history.
                    shooter.History.AddItem(new SpyHistoryItem(
                        SpyHistoryItem.ActionType.HasBeenTargeted,
                        Utility.Work.mTurn, "Killed " + target.NameValue));
                    target.History.AddItem(new SpyHistoryItem(
                        SpyHistoryItem.ActionType.HasBeenTargeted,
                        Utility.Work.mTurn, "Killed by " + shooter.NameValue));
                    aWound = 2;
                }
                else if (isWoundedNow)
                {
                    shooter.History.AddItem(new SpyHistoryItem(
                        SpyHistoryItem.ActionType.HasBeenTargeted,
                        Utility.Work.mTurn, "Wounded " + target.NameValue));
                    target.History.AddItem(new SpyHistoryItem(
                        SpyHistoryItem.ActionType.HasBeenTargeted,
                        Utility.Work.mTurn, "Wounded by " + shooter.NameValue));
                }

                string hpLoss = (target.HitPoints > 0) ? "for " + hitPointsLoss + " points" : "killing them";
                aMessages.Add("    " + shooter.NameValue + " shoots (ready " + readiness + ", roll " + adjToRoll + ") "
                    + target.NameValue + " " + hpLoss);
            }
        }

        public void Seduce(CombatGroup cgDefender, List<string> aMessages, bool aIsAttacker)
        {
            // Each Seductor targets one randomly picked live enemy at a time
            foreach (SpyItem seductor in Members)
            {
                if (seductor.Resistance <= 0) continue;
                SpyItem target = cgDefender.GetRandomLiveTarget();
                if (target == null) continue;

                // Attackers remove 20 resistance per seduction and defenders 10. Seductors whose
                // own resistance is 0 or less skip their turn.
                int resistanceLoss = aIsAttacker ? 20 : 10;

                target.Resistance = target.Resistance - resistanceLoss;

                string sLoss = (target.Resistance > 0) ? "for " + resistanceLoss + " points" : "seducing them";
                aMessages.Add("    " + seductor.NameValue + " seduces " + target.NameValue + " " + sLoss);
            }
        }

        public static List<CombatGroup> BuildCombatGroups(Location aLoc, bool aIsSetup)
        {
            List<CombatGroup> rslt = new List<CombatGroup>();
            // from a combat groups standpoint anybody doing attack or spy mission has a target.
            foreach (SpyItem target in aLoc.Spies)
            {
                // Only spies that someone targets can start a group. Groups from every target are
                // prioritized together, because the penalty counts attack groups across the whole
                // list.
                if (!aLoc.Spies.IsTarget(target))
                    continue;
                if (aIsSetup) {
                    // from HuddleForm, don't show a battle group if target is a DM rep.
                    if (target.IsDemocratic())
                        continue;
                }

                List<CombatGroup> groups = CombatGroup.BuildGroups(target, aLoc.Spies, aLoc, aIsSetup);
                rslt.AddRange(groups);
            }
            CombatGroup.PrioritizeGroups(rslt);
            return rslt;
        }

        /// <summary>
        /// Builds the teams for the battle screen. This empties the faction lists as spies are
        /// taken into teams, and when a mad scientist is present the DM spies fight on the COM
        /// side.
        /// </summary>
        public static List<CombatGroup> BuildHsCombatGroups(Location aLoc)
        {
            List<CombatGroup> rslt = new List<CombatGroup>();
            if (aLoc.Spies.GetCount() < 1) return rslt; // nobody home.

            SpyItem objective = aLoc.GetObjective();

            List<SpyItem> demo = aLoc.Spies.GetFactionSpies(Utility.Faction.DEMOCRACY, false);
            List<SpyItem> comm = aLoc.Spies.GetFactionSpies(Utility.Faction.COMMUNIST, false);
            if (aLoc.HasMadScientist())
            {
                // all nations martial the same cause in a military incursion.
                comm.AddRange(demo);
                demo.Clear();
            }
            List<SpyItem> nat = aLoc.Spies.GetFactionSpies(Utility.Faction.OTHER, false);

            // add objective first, so he shows up on top of team boxes in battle screen
            if (objective != null) rslt.Add(new CombatGroup(null, SpyItem.MissionType.NONE, new List<SpyItem>() { objective}, aLoc));

            // This is destroy mission for combat_teams.  Revealing makes you target
            // this is delete for delete_teams try to kill nearly every body in the opera house.
            BuildDeleteTeams(Utility.Faction.COMMUNIST, rslt, comm, demo, nat, objective, aLoc);
            BuildDeleteTeams(Utility.Faction.DEMOCRACY, rslt, demo, comm, nat, objective, aLoc);
            BuildDeleteTeams(Utility.Faction.OTHER, rslt, nat, comm, demo, objective, aLoc);

            return rslt;
        }

        // in this function, we reach into the Victim's faction to set up the Offensive list for attack.
        // at this point the Victim is in the pro-position, so he'll be visible in the
        // positions section if he isn't already there.
        private static void BuildDeleteTeams(Utility.Faction aFaction, List<CombatGroup> rslt,
            List<SpyItem> aPrimarySpies, List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, SpyItem objective, Location aLoc)
        {
            // attack missions
            List<CombatGroup> deleteTeams = BuildDeleteAssaultTeams(aPrimarySpies, aEnemy1, aEnemy2, rslt, objective, aLoc);
            if (deleteTeams != null && deleteTeams.Count > 0) rslt.AddRange(deleteTeams);

            // travel missions
            List<CombatGroup> travelTeams = BuildDeleteTravelTeams(aPrimarySpies, aLoc);
            if (travelTeams != null && travelTeams.Count > 0) rslt.AddRange(travelTeams);

            // remaining (stand guard, swordfish, disrupt, vacation, guard... )
            List<CombatGroup> extraTeams = BuildDeleteRemainingTeams(aPrimarySpies, aLoc);
            if (extraTeams != null && extraTeams.Count > 0) rslt.AddRange(extraTeams);
        }

        private static List<CombatGroup> BuildDeleteTravelTeams(List<SpyItem> ourSpies, Location aLoc)
        {
            List<CombatGroup> rslt = new List<CombatGroup>();
            while (true)
            {
                List<SpyItem> extractedTeam = ExtractTravelTeam(ourSpies);
                if (extractedTeam == null) break; // done extracting teams
                rslt.Add(new CombatGroup(null, SpyItem.MissionType.TRAVEL, extractedTeam, aLoc));
            }
            return rslt;
        }

        /// <summary>
        /// Walks from the end and takes travellers who share the first destination found, up to 4,
        /// removing them from ourSpies. Returns null when there are none.
        /// </summary>
        private static List<SpyItem> ExtractTravelTeam(List<SpyItem> ourSpies)
        {
            string firstDest = null;
            List<SpyItem> team = new List<SpyItem>();
            for (int i = ourSpies.Count - 1; i >= 0; i--)
            {
                SpyItem si = ourSpies[i];
                if (si.MissionValue == SpyItem.MissionType.TRAVEL)
                {
                    if (firstDest == null || si.Target == firstDest)
                    {
                        firstDest = si.Target;
                        team.Add(si);
                        ourSpies.RemoveAt(i);
                        // teams can only be up to 4 in size.
                        if (team.Count >= 4) break;
                    }
                }
            }
            if (team.Count > 0) return team;
            return null;
        }

        // checks used to be backwards i.e. those doing none and stand guard
        // were first in line against defense in new build, now equal numbers
        // returns list of teams to add to rslt
        private static List<CombatGroup> BuildDeleteRemainingTeams(List<SpyItem> ourSpies, Location aLoc)
        {
            List<CombatGroup> rslt = new List<CombatGroup>();
            while (true)
            {
                List<SpyItem> extractedTeam = ExtractRemainingTeam(ourSpies);
                if (extractedTeam == null) break; // done extracting teams
                rslt.Add(new CombatGroup(null, SpyItem.MissionType.NONE, extractedTeam, aLoc));
            }
            return rslt;
        }

        // take whoever is left over. target should be none.  With guard mission targets
        // are taken and we hook them up to the target in question anyway so the
        // team will function properly.
        private static List<SpyItem> ExtractRemainingTeam(List<SpyItem> ourSpies)
        {
            List<SpyItem> team = new List<SpyItem>();
            for (int i = ourSpies.Count - 1; i >= 0; i--)
            {
                SpyItem si = ourSpies[i];
                // guards etc. may have different targets
                team.Add(si);
                ourSpies.RemoveAt(i);
                if (team.Count >= 4) break; // team sizes capped to 4
            }
            if (team.Count > 0) return team;
            return null;
        }

        // returns assault(attack,watch) teams to add to rslt,
        // take champions first because they are doing DoAttack, spy missions are easier to kill.
        private static List<CombatGroup> BuildDeleteAssaultTeams(List<SpyItem> aPrimarySpies,
            List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, List<CombatGroup> aAssigned, SpyItem aObjective, Location aLoc)
        {
            List<CombatGroup> rslt = new List<CombatGroup>();
            while (true)
            {
                SpyItem leader, target;
                List<SpyItem> team = ExtractTeam(aPrimarySpies, aEnemy1, aEnemy2, aAssigned, aObjective, out leader, out target);
                if (team == null) break; // done extracting teams
                rslt.Add(new CombatGroup(target, leader.MissionValue, team, aLoc));
            }
            return rslt;
        }

        // because we already sorted the list, first list item is also an attack leader.
        // that will hold true for offensive, because every thing is none,guard,attack
        // and likewise for defensive because we always place none,guard then attack.
        private static List<SpyItem> ExtractTeam(List<SpyItem> aPrimarySpies,
            List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, List<CombatGroup> aAssigned,
            SpyItem aObjective, out SpyItem leader, out SpyItem target)
        {
            target = null;
            leader = null;
            for (int i = 0; i < aPrimarySpies.Count; i++)
            {
                SpyItem si = aPrimarySpies[i];
                if (si.IsAttackMission())
                {
                    leader = si;
                    List<SpyItem> team = new List<SpyItem>() { si};
                    aPrimarySpies.RemoveAt(i); // take out the leader
                    target = FindTargetAmongGroups(si, aEnemy1, aEnemy2, aAssigned, aObjective);

                    // item at end are the supporters
                    for (int kount = aPrimarySpies.Count-1; kount >= 0; kount--)
                    {
                        // support targets should not matter much to group def/off, as long as they
                        // and their target are both aligned in the battle group.
                        if (aPrimarySpies[kount].MissionValue == SpyItem.MissionType.SUPPORT &&
                            aPrimarySpies[kount].Target == si.NameValue) 
                        {
                            team.Add(aPrimarySpies[kount]);
                            aPrimarySpies.RemoveAt(kount); // remove supporter
                        }
                    }
                    return team;
                }
            }
            return null;
        }

        // because every body will be at opera house, the enemy lists may not be valid
        // belonging to some other location.
        private static SpyItem FindTargetAmongGroups(SpyItem si,
            List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, List<CombatGroup> aAssigned, SpyItem aObjective)
        {
            SpyItem target = aEnemy1.Find(x => x.NameValue == si.Target);
            if (target == null) target = aEnemy2.Find(x => x.NameValue == si.Target);
            if (target == null)
            {
                CombatGroup cg = aAssigned.Find(x => x.MembersHasSpyName(si.Target));
                if (cg != null)
                {
                    target = cg.Members.Find(x => x.NameValue == si.Target);
                }
            }
            if (target == null && aObjective != null && si.Target == aObjective.NameValue)
            {
                target = aObjective;
            }
            return target;
        }

        // called during battle, targets are opposed to the defenders/offenders on the list
        // in other words they're all hostile
        private SpyItem GetRandomLiveTarget()
        {
            List<SpyItem> targets = new List<SpyItem>();
            foreach (SpyItem si in Members)
            {
                if (si.HitPoints > 0) targets.Add(si);
            }
            return GetRandomMember(targets);
        }

        // upto 1000 spies... 30000/1000 means divide by 1000, integer
        // math no remainder because we subtract 1.
        // one way to make a big battle royal is to return the whole list(targets) here.
        public static SpyItem GetRandomMember(List<SpyItem> targets)
        {
            if (targets == null || targets.Count < 1) return null;
            int outOf = (targets.Count * 1000) - 1;
            int val = Utility.rnd.Next(outOf);
            return targets[val / 1000];
        }

        // find the team defending against aTarget, i.e. the team guarding this group from attack
        private static CombatGroup GetDefendingGroup(List<CombatGroup> grps, SpyItem target)
        {
            foreach (CombatGroup cg in grps)
            {
                if (cg.Mission != SpyItem.MissionType.DEFEND) continue;
                if (cg.Target.IdValue != target.IdValue) continue;
                // A guard group is skipped when every living member has IsBusy of 2 or more.
                if (cg.IsAllBusy(2)) continue;
                return cg;
            }
            return null;
        }

        /// <summary>
        /// Dead members count as unavailable. An empty group is always all busy.
        /// </summary>
        public bool IsAllBusy(int aMaxBusy)
        {
            foreach (SpyItem si in Members)
            {
                if (si.IsBusy >= aMaxBusy) continue;
                if (si.HitPoints <= 0) continue;
                // at least one warm body ready to go.
                return false;
            }
            return true;
        }

        // When ending an operation, ending spies mission all (doesn't include just starting operations).
        // end of defense is begun as busy=1 and then
        // lowered to 0 at beginning of next battle round. Example vacation group ends after Guard group begins.
        // At the end of an operation (attack, guard, disrupt) a spy is set busy(lower two bits 0x3)(not ready)
        // so you can't do attack & defend attack, attack & defend guard in same round.
        // 
        // Example: How to do double attack: attack midnight, then roll off attack theater
        // and cause team A to win. On the second attack defend A vs. opera B. Idle players
        // in B on watch(32s) defend.
        public void SetBusyStatus(bool aValue)
        {
            foreach (SpyItem si in Members)
            {
                // When true, each member's busy count goes up by one. When false, it is reset to
                // 0.
                si.IsBusy = aValue ? si.IsBusy + 1 : 0;
            }
        }

        public void SetBusyStatus(int aValue)
        {
            foreach (SpyItem si in Members)
            {
                si.IsBusy = aValue;
            }
        }

        // args may be busy:1(start of defend operation)
        //             busy:2(start of attack operation)
        public void RemoveBusy(int aMaxBusy, List<string> aMessages)
        {
            for (int i = Members.Count - 1; i >= 0; i--)
            {
                if (Members[i].HitPoints < 1)
                {
                    aMessages.Add("    " + Members[i].NameValue + " is dead");
                    Members.RemoveAt(i);
                    continue;
                }
                if (Members[i].IsBusy >= aMaxBusy)
                {
                    aMessages.Add("    " + Members[i].NameValue + " is busy");
                    Members.RemoveAt(i);
                    continue;
                }
            }
        }

        // sort descending; attack is always before guard and none.
        public static int OrderByMissionPriority(CombatGroup x, CombatGroup y)
        {
            // Attack groups always come first. Between two groups of the same kind, the higher
            // Priority comes first, because the result is y minus x.
            if (x.IsAttackMission() && y.IsAttackMission() == false) return -1;
            if (y.IsAttackMission() && x.IsAttackMission() == false) return 1;
            return y.Priority - x.Priority;
        }
    }
}
