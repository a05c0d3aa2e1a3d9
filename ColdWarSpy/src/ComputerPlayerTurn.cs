/*
 * Assigns missions and targets to a computer-controlled side's spies for one round, one location
 * at a time. For each location, DoRound sorts the spies there into friendly, allied and enemy
 * lists. It then either runs the third-party logic in OrderOther or, for the main sides, runs
 * SupportAllies, AttackObjective, AttackUntargetedEnemy, CommenceReadyMissions and MoveOffExcess
 * in that order. Each step mostly hands out work only to spies whose mission is still NONE, so
 * earlier steps claim spies first. Orders are written directly onto each SpyItem's MissionValue
 * and Target. mOtherTraveled persists between calls and limits third-party travel.
 */
using System;
using ColdWarSpyLib;
using NLog;
using static ColdWarSpyLib.Utility;

namespace ColdWarSpy
{
    /// <summary>
    /// Holds only the board, a callback and the third-party travel flag; everything else is read
    /// from and written to the shared Work.Locations state.
    /// </summary>
    public class ComputerPlayerTurn
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private BoardUc mComBoardUc;
        private Action<object> mHandleWaitState;
        /// <summary>
        /// Set once OrderOther has sent a neutral third-party agent travelling; from then on
        /// OrderOther skips that step. Only the constructor clears it here, though the field is
        /// public.
        /// </summary>
        public bool mOtherTraveled;

        public ComputerPlayerTurn(BoardUc aComBoard, Action <object> aHandleWaitState)
        {
            mComBoardUc = aComBoard;
            mHandleWaitState = aHandleWaitState;
            mOtherTraveled = false;
        }

        /// <summary>
        /// Visits every location in Work.Locations order. Missions set at earlier locations are
        /// already visible later, for example when TravelOtherCity looks for spies already heading
        /// to a city, so the order affects which destinations are still free.
        /// </summary>
        public void DoRound(Utility.Side aSide)
        {
            foreach (Location loc in Work.Locations.Items)
            {
                DoRound(loc, aSide);
            }
        }

        /// <summary>
        /// A null location is ignored. A location with no spy of aSide gets no orders at all,
        /// though its lists are still built first.
        /// </summary>
        public void DoRound(Location aLoc, Utility.Side aSide)
        {
            if (aLoc == null) 
                return;
            SpyList friendlyL, alliedL, enemyL;
            SpyItem objective = aLoc.GetObjective();
            // The Mad Scientist is detected by exact name match; it changes who counts as allied
            // and enemy in LoadAgentList and which field teams SupportAllies keeps.
            bool isMadSci = (objective?.NameValue == "Mad Scientist");
            LoadAgentList(aLoc, aSide, out friendlyL, out alliedL, out enemyL, objective, isMadSci);
            Utility.Faction ourF = SideToFaction(aSide);
            Utility.Side alliedSide = SideToAlliedSide(aSide);
            if (friendlyL.GetCount() < 1) return;

            // The third party uses its own ordering and never reaches the main-side steps below.
            if (aSide == Utility.Side.OTHER)
            {
                OrderOther(aLoc, friendlyL, objective, isMadSci);
                return;
            }

            // Existing field teams are topped up before new attacks are started, so free spies go
            // to support before they are spent on fresh missions.
            SupportAllies(aSide, friendlyL, aLoc, isMadSci);
            if (objective != null)
            {
                AttackObjective(objective, friendlyL, ourF);
            }
            // Runs after the objective attack, so enemies are attacked only with spies the
            // objective left idle.
            AttackUntargetedEnemy(friendlyL, alliedL, enemyL, objective);
            CommenceReadyMissions(aLoc, friendlyL, aSide);
            // Runs last so that only spies left with no mission, including explosive agents
            // released by CommenceReadyMissions, are sent away.
            MoveOffExcess(aLoc, friendlyL, alliedL, enemyL, objective);
        }

        /// <summary>
        /// Keeps enough agents to cover detected enemies and any objective, then sends idle
        /// friendly spies elsewhere. Example: 3 detected enemies become 5, an objective adds 2 for
        /// 7, and Moscow with an objective adds 1 for 8. With 6 friendly spies none travelling and
        /// 4 allied spies with 1 travelling, spare = 6 + 3 - 8 = 1, so one idle friendly spy is
        /// sent off. Allied spies count toward the total but are never moved here.
        /// </summary>
        private void MoveOffExcess(Location aLoc, SpyList friendlyL, SpyList alliedL, SpyList enemyL, SpyItem objective)
        {
            int enemyCount = enemyL.DetectedCount();
            if (enemyCount > 0)
            {
                // The margin of 2 is added only when at least one enemy is detected; with none
                // detected the count stays 0.
                enemyCount += 2;
            }
            int keepCount = enemyCount + (objective != null ? 2 : 0);
            if (aLoc.Name == "Moscow"
            && objective != null)
            {
                keepCount += 1;
            }
            int spareCount = friendlyL.GetCount() - friendlyL.TravelCount()
                + alliedL.GetCount() - alliedL.TravelCount()
                - keepCount;

            if (spareCount <= 0)
            {
                return;
            }
            // Only spies with mission NONE are moved. If fewer are idle than spareCount, the
            // remainder is simply not sent.
            foreach (SpyItem item in friendlyL)
            {
                if (item.MissionValue == SpyItem.MissionType.NONE
                    && spareCount > 0)
                {
                    this.TravelOtherCity(aLoc, item);
                    spareCount--;
                }
            }
        }

        /// <summary>
        /// Handles the third party. Captured agents are dropped, and neutral agents are set aside
        /// as travel candidates. The remaining agents attack only when the objective is hostile to
        /// them. At most one neutral is then sent to a random city while mOtherTraveled is clear.
        /// </summary>
        private void OrderOther(Location aLoc, 
            SpyList friendlyL, 
            SpyItem objective,
            bool aIsMadSci)
        {
            SpyList otherNeutralL = new SpyList();
            // Walks backwards so RemoveAt does not shift unvisited items and cause one to be
            // skipped.
            int i = friendlyL.TheListValue.Count - 1;
            for (; i >= 0; i--)
            {
                SpyItem item = friendlyL.TheListValue[i];
                if (item.NameValue.StartsWith("Captured"))
                {
                    friendlyL.RemoveAt(i);
                }
                else if (item.TrueNeutral())
                {
                    // A neutral is copied to the travel list and then removed, so it is never
                    // given an attack mission below.
                    otherNeutralL.TheListValue.Add(item);
                    friendlyL.RemoveAt(i);
                }
            }

            // Which agents count as enemies depends on the objective here. Communists are enemies
            // around the Commissar, democratic agents around PM Thatcher, and both around the Mad
            // Scientist. Objective spies themselves are never added.
            SpyList potentialEnemyL = new SpyList();
            IsHostileOtherTarget(objective);
            foreach (SpyItem item in aLoc.Spies)
            {
                if (objective != null 
                    && !item.IsObjective())
                {
                    if (objective.NameValue == "Commissar"
                        && item.IsCommunist())
                    {
                        potentialEnemyL.TheListValue.Add(item);
                    }
                    else if (objective.NameValue == "PM Thatcher"
                        && item.IsDemocratic())
                    {
                        potentialEnemyL.TheListValue.Add(item);
                    }
                    else if (objective.NameValue == "Mad Scientist"
                        && (item.IsDemocratic() || item.IsCommunist()))
                    {
                        potentialEnemyL.TheListValue.Add(item);
                    }
                }
            }

            // Attacks only with non-neutral, non-captured agents left after filtering, and only
            // for the three hostile objectives.
            if (friendlyL.GetCount() > 0
                && IsHostileOtherTarget(objective))
            {
                SupportAllies(Utility.Side.OTHER, friendlyL, aLoc, aIsMadSci);

                AttackObjective(objective, friendlyL, Utility.Faction.OTHER);
                // An empty allied list is passed because the third party has no allies, so only
                // its own spies' targets mark an enemy as already handled.
                AttackUntargetedEnemy(friendlyL, new SpyList(), potentialEnemyL, objective);
                CommenceReadyMissions(aLoc, friendlyL, Utility.Side.OTHER);
            }

            if (mOtherTraveled)
            {
                return;
            }

            // Draws up to 5 random neutrals. A draw is accepted if nobody at its reported location
            // targets it, or, for names starting with Explosive, on a 50 in 100 roll. If all 5
            // draws are rejected, the last one drawn is still sent below. An empty list leaves spy
            // null and nothing travels.
            SpyItem spy = otherNeutralL.GetRandomSpy();
            for (int j = 0; j < 5; j++)
            {
                if (spy != null)
                {
                    Location loc = Work.Locations.GetSpyLocation(spy.NameValue);
                    int rnd = Utility.rnd.Next(100);
                    if (!loc.Spies.IsTarget(spy)
                        || (spy.NameValue.StartsWith("Explosive")
                        && rnd < 50))
                    {
                        break;
                    }
                    else 
                        spy = otherNeutralL.GetRandomSpy();
                }
            }
            if (spy != null)
            {
                TravelRandomCity(aLoc, spy);
                mOtherTraveled = true;
            }
        }

        /// <summary>
        /// True only for the three named objectives; null or any other objective gives false.
        /// </summary>
        public static bool IsHostileOtherTarget(SpyItem objective)
        {
            if (objective == null)
            {
                return false;
            }
            return (objective.NameValue == "PM Thatcher"
                || objective.NameValue == "Commissar"
                || objective.NameValue == "Mad Scientist");
        }

        /// <summary>
        /// Starts planned attacks once a team looks strong enough. For each friendly spy on an
        /// attack mission that has not yet attacked, its team must have at least one offense of 80,
        /// be led by this side, and that spy's readiness must exceed 20. Every member of a
        /// qualifying team is then committed, not just the spy that triggered the check.
        /// </summary>
        private void CommenceReadyMissions(Location aLoc, SpyList friendlyL, Utility.Side aSide)
        {
            foreach (SpyItem item in friendlyL)
            {
                if (item.IsAttackMission()
                    && !item.DoAttack)
                {
                    SpyList team = aLoc.Spies.GetTeam(item);
                    if (team.AtLeastOneOffense(80)
                        && team.IsLeadBySide(aSide)
                        && item.OffReadiness > 20)
                    {
                        team.Logit(LogLevel.Trace, 
                            "",
                            "CommenceReadyMissions: commencing", 
                            WpfGameLib.IdLibrary.LogDocDepth.BULLET);
                        foreach (SpyItem spy in team)
                        {
                            if (spy.NameValue.Contains("Explosive"))
                            {
                                // Clearing the mission back to NONE is what lets MoveOffExcess
                                // pick this agent up later in the same round.
                                spy.MissionValue = SpyItem.MissionType.NONE;
                                spy.Target = "";
                                // we'll let move off excess move him
                            }
                            else
                            {
                                spy.DoAttack = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attacks the location's objective with the mission chosen from its vulnerabilities.
        /// Nothing is assigned when no friendly spy is available or when the objective belongs to
        /// our own faction.
        /// </summary>
        private void AttackObjective(SpyItem objective, SpyList friendlyL, Utility.Faction ourF)
        {
            if (objective == null
                && objective.ToFaction() == ourF)
            {
                return;
            }
            // Reads the first friendly spy's side, which relies on callers having checked that
            // friendlyL is not empty.
            if (friendlyL.GetNextAvailableSpy(friendlyL.GetItem(0).SideValue) == null)
            {
                return;
            }
            if (objective != null
                && objective.ToFaction() != ourF)
            {
                switch (GetMissionByVulnerabilities(friendlyL, objective))
                {
                    case SpyItem.MissionType.INVESTIGATE:
                        InvestigateAgent(objective, friendlyL);
                        break;
                    case SpyItem.MissionType.WRECK:
                        WreckAgent(objective, friendlyL);
                        break;
                    case SpyItem.MissionType.KIDNAP:
                        KidnapAgent(objective, friendlyL);
                        break;
                    case SpyItem.MissionType.SEDUCE:
                        SeduceAgent(objective, friendlyL);
                        break;
                    // Covers ASSASSINATE and any other mission type with a plain attack.
                    default:
                        AttackAgent(objective, friendlyL, objective);
                        break;
                }
            }
        }

        /// <summary>
        /// Scores each vulnerability randomly and takes the highest. Assassination draws from 0 to
        /// 99, kidnap, wreck and seduction from 0 to 49, and investigation from 0 to 19, so
        /// assassination wins most often. Example: ASSASSINATION drawn 70 and KIDNAPPING 30 gives
        /// ASSASSINATE. If SEDUCE drew 45 and led but nobody can seduce, the next entry is used.
        /// Fresh draws on each call mean the same target can get different missions across rounds.
        /// </summary>
        public SpyItem.MissionType GetMissionByVulnerabilities(SpyList friendlyL, SpyItem objective)
        {
            var vul = VulnerabilitiesToMissionTypes(objective);
            vul.Sort(VulCompare);

            // A seduction is chosen only if someone here can seduce the target. Otherwise the next
            // highest vulnerability is used, or a plain attack when there is no other, as for a
            // target with no vulnerability at all.
            if (vul.Count < 1)
            {
                return SpyItem.MissionType.ASSASSINATE;
            }
            if (vul[0].MType == SpyItem.MissionType.SEDUCE)
            {
                if (friendlyL.CanSeduce(objective))
                {
                    return SpyItem.MissionType.SEDUCE;
                }
                if (vul.Count < 2)
                {
                    return SpyItem.MissionType.ASSASSINATE;
                }
                else
                {
                    return vul[1].MType;
                }
            }
            else
            {
                return vul[0].MType;
            }
        }

        /// <summary>
        /// Sorts by descending Score. Scores are between 0 and 99, so the subtraction cannot
        /// overflow.
        /// </summary>
        private int VulCompare(VulItem x, VulItem y)
        {
            return y.Score - x.Score;
        }

        /// <summary>
        /// Pairs a candidate mission with its random score for sorting.
        /// </summary>
        private class VulItem
        {
            public SpyItem.MissionType MType { get; set; }
            public int Score { get; set; }
            public override string ToString()
            {
                return "MType=" + MType + ", Score=" + Score;
            }
        }
        /// <summary>
        /// The three seduction vulnerabilities collapse into a single SEDUCE entry. Each other
        /// listed vulnerability adds an entry every time it appears. Vulnerabilities not checked
        /// here add nothing, so a target with none of them yields an empty list.
        /// </summary>
        private System.Collections.Generic.List<VulItem> VulnerabilitiesToMissionTypes(SpyItem aTarget)
        {
            var mtypeL = new System.Collections.Generic.List<VulItem>();
            foreach (SpyItem.Vulnerability v in aTarget.Vulnerables)
            {
                if (v == SpyItem.Vulnerability.SEDUCTION_BY_MALE
                    || v == SpyItem.Vulnerability.SEDUCTION_BY_FEMALE
                    || v == SpyItem.Vulnerability.SEDUCTION_BY_BOTH)
                {
                    if (mtypeL.Find(x => x.MType == SpyItem.MissionType.SEDUCE) == null)
                    {
                        mtypeL.Add(new VulItem() { MType = SpyItem.MissionType.SEDUCE,
                            Score=Utility.rnd.Next(50) });
                    }
                    continue;
                }
                if (v == SpyItem.Vulnerability.ASSASSINATION)
                {
                    mtypeL.Add(new VulItem() { MType = SpyItem.MissionType.ASSASSINATE,
                        Score = Utility.rnd.Next(100) });
                    continue;
                }
                if (v == SpyItem.Vulnerability.KIDNAPPING)
                {
                    mtypeL.Add(new VulItem() { MType = SpyItem.MissionType.KIDNAP,
                        Score = Utility.rnd.Next(50) });
                    continue;
                }
                if (v == SpyItem.Vulnerability.WRECKING)
                {
                    mtypeL.Add(new VulItem() { MType = SpyItem.MissionType.WRECK,
                        Score = Utility.rnd.Next(50) });
                    continue;
                }
                if (v == SpyItem.Vulnerability.INVESTIGATION)
                {
                    mtypeL.Add(new VulItem() { MType = SpyItem.MissionType.INVESTIGATE,
                        Score = Utility.rnd.Next(20) });
                    continue;
                }
            }
            return mtypeL;
        }

        /// <summary>
        /// Gives each enemy not yet targeted by friendly or allied spies a mission. Each helper
        /// only takes idle spies, and AttackAgent hands every idle spy to one enemy. As a result,
        /// later enemies in the list often find no spy left and stay untargeted.
        /// </summary>
        private void AttackUntargetedEnemy(SpyList friendlyL, SpyList alliedL, SpyList enemyL, SpyItem objective)
        {
            foreach (SpyItem enemy in enemyL)
            {
                if (!friendlyL.IsTarget(enemy) && !alliedL.IsTarget(enemy))
                {
                    // When outnumbered under a rule set above 1, a single distraction is used
                    // instead of an attack. Example: 2 friendly, 0 allied and 3 enemies with rule
                    // set 2 gives a distraction.
                    if (friendlyL.GetCount() + alliedL.GetCount() < enemyL.GetCount()
                    && Work.Variations.RuleSetValue > 1)
                    {

                        logger.Info("AttackUntargetedEnemy: untargeted enemy '" + enemy.NameValue + "' chosen for distract");

                        DistractAgent(enemy, friendlyL);
                    }
                    else
                    {
                        SpyItem.MissionType mtype = GetMissionByVulnerabilities(friendlyL, enemy);
                        logger.Info("AttackUntargetedEnemy: untargeted enemy '" + enemy.NameValue + "' chosen for " + mtype);
                        switch (mtype)
                        {
                            case SpyItem.MissionType.INVESTIGATE:
                                InvestigateAgent(enemy, friendlyL);
                                break;
                            case SpyItem.MissionType.WRECK:
                                WreckAgent(enemy, friendlyL);
                                break;
                            case SpyItem.MissionType.KIDNAP:
                                KidnapAgent(enemy, friendlyL);
                                break;
                            case SpyItem.MissionType.SEDUCE:
                                SeduceAgent(enemy, friendlyL);
                                break;
                            default:
                                AttackAgent(enemy, friendlyL, objective);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reinforces field teams at this location that attack on behalf of our faction. Teams are
        /// handled smallest first, so the weakest get help first. Each qualifying team gains at
        /// most one supporter per call, and the method stops as soon as no friendly spy is
        /// available.
        /// </summary>
        private void SupportAllies(Utility.Side aSide, SpyList friendlyL, Location aLoc, bool aIsMadSci)
        {
            var ftL = FieldTeam.BuildFieldTeams(aLoc);
            ftL.ReduceToFactionAttack(SideToFaction(aSide), aIsMadSci);

            ftL.SortByAscendingCount();
            // A team is topped up only while it has fewer than 3 members with an objective
            // present, or fewer than 2 without.
            int fieldCount = (aLoc.GetObjective() != null ? 3 : 2);
            foreach (FieldTeam ft in ftL)
            {
                SpyItem leader = ft.GetLeader();
                // Investigations of the armor targets are the only investigations that get
                // reinforcements; distractions never do.
                bool IsArmorTopic = (leader?.Target == "Soviet Armor"
                                     || leader?.Target == "Warsaw Pact Armor");
                if (leader.MissionValue != SpyItem.MissionType.DISTRACT
                    && (leader.MissionValue != SpyItem.MissionType.INVESTIGATE || IsArmorTopic)
                    && ft.mMembers.Count < fieldCount)
                {
                    SpyItem spy = friendlyL.GetNextAvailableSpy(aSide);
                    if (spy == null)
                    {
                        return;
                    }
                    spy.MissionValue = SpyItem.MissionType.SUPPORT;
                    spy.Target = leader.NameValue;
                }
            }
        }

        /// <summary>
        /// Sends a spy to the best-scored other city that no spy of its side is already heading to.
        /// Explosive agents never get Moscow. If every candidate already has an incoming spy of
        /// that side, the spy keeps mission NONE.
        /// </summary>
        private void TravelOtherCity(Location aLoc, SpyItem aSpy)
        {
			SideToFaction(aSpy.SideValue);
            var sortCityL = new System.Collections.Generic.List<Location>();
            foreach (Location dest in Work.Locations.Items)
            {
                if (dest.Name != aLoc.Name
                    && !(aSpy.NameValue.Contains("Explosive") && dest.Name == "Moscow"))
                {
                    // Gives each candidate city a move score for this side, which DescendCompare
                    // then sorts on, highest first.
                    dest.SetMoveScore(aSpy.SideValue, 1);
                    sortCityL.Add(dest);
                }
            }
            sortCityL.Sort(DescendCompare);
            for (int i = 0; i < sortCityL.Count; i++)
            {
                Location dest = sortCityL[i];
                int n0 = SpiesGoingToDest(dest, aSpy.SideValue).Count;
                // n is 1 only when no spy of this side, from any location, is travelling to dest.
                int n = (n0 > 0 ? 0 : 1);
                if (n < 1)
                {
                    continue;
                }
                else
                {
                    aSpy.MissionValue = SpyItem.MissionType.TRAVEL;
                    aSpy.Target = dest.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Gathers, across all locations, the spies of aSide whose travel target is dest.
        /// </summary>
        private System.Collections.Generic.List<SpyItem> SpiesGoingToDest(Location dest, Utility.Side aSide)
        {
            System.Collections.Generic.List<SpyItem> spies = new System.Collections.Generic.List<SpyItem>();
            foreach(Location q in Work.Locations.Items)
            {
                spies.AddRange(q.Spies.SpiesGoingToDest(dest, aSide));
            }
            return spies;
        }

        /// <summary>
        /// Orders cities by descending move score; the first entry is the preferred destination.
        /// </summary>
        private int DescendCompare(Location x, Location y)
        {
            return y.Score - x.Score;
        }

        /// <summary>
        /// Gives the spy a travel order to a random city chosen relative to aLoc; if none is
        /// returned, the spy's mission is left unchanged.
        /// </summary>
        private void TravelRandomCity(Location aLoc, SpyItem aSpy)
        {
            Location dest = Work.Locations.GetRandomCity(aLoc);
            if (dest != null)
            {
                aSpy.MissionValue = SpyItem.MissionType.TRAVEL;
                aSpy.Target = dest.Name;
            }
        }

        /// <summary>
        /// Sends every idle friendly spy to the same destination.
        /// </summary>
        private void MoveAgent(Location aDestination, SpyList friendlyL)
        {
            foreach (SpyItem item in friendlyL)
            {
                if (item.MissionValue == SpyItem.MissionType.NONE)
                {
                    item.MissionValue = SpyItem.MissionType.TRAVEL;
                    item.Target = aDestination.Name;
                }
            }
        }

        /// <summary>
        /// Assigns at most one spy, the first idle one in list order. If all are busy, the enemy
        /// stays untargeted.
        /// </summary>
        private void DistractAgent(SpyItem enemy, SpyList friendlyL)
        {
            foreach (SpyItem item in friendlyL)
            {
                //Only one agent can be called in...
                if (item.MissionValue == SpyItem.MissionType.NONE)
                {
                    item.MissionValue = SpyItem.MissionType.DISTRACT;
                    item.Target = enemy.NameValue;
                    return;
                }
            }
        }

        /// <summary>
        /// The first idle, non-neutral spy becomes the assassin, and every later idle, non-neutral
        /// spy supports it. One call can therefore use up all idle spies on a single enemy.
        /// </summary>
        private void AttackAgent(SpyItem enemy, SpyList friendlyL, SpyItem objective)
        {
            SpyItem leader = null;
            foreach (SpyItem item in friendlyL)
            {
                //Assign one agent to do most powerful attack...
                if (item.MissionValue == SpyItem.MissionType.NONE
                    && !item.TrueNeutral())
                {
                    if (leader == null)
                    {
                        leader = item;
                        item.MissionValue = SpyItem.MissionType.ASSASSINATE;
                        item.Target = enemy.NameValue;
                    }
                    else
                    {
                        item.MissionValue = SpyItem.MissionType.SUPPORT;
                        item.Target = leader.NameValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same leader-and-supporters pattern as AttackAgent, but neutral spies are not filtered
        /// out here.
        /// </summary>
        private void InvestigateAgent(SpyItem enemy, SpyList friendlyL)
        {
            SpyItem leader = null;
            foreach (SpyItem item in friendlyL)
            {
                //Assign one agent to do most powerful attack...
                if (item.MissionValue == SpyItem.MissionType.NONE)
                {
                    if (leader == null)
                    {
                        leader = item;
                        item.MissionValue = SpyItem.MissionType.INVESTIGATE;
                        item.Target = enemy.NameValue;
                    }
                    else
                    {
                        item.MissionValue = SpyItem.MissionType.SUPPORT;
                        item.Target = leader.NameValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same leader-and-supporters pattern; every idle friendly spy joins, led by the first.
        /// </summary>
        private void KidnapAgent(SpyItem enemy, SpyList friendlyL)
        {
            SpyItem leader = null;
            foreach (SpyItem item in friendlyL)
            {
                //Assign one agent to do most powerful attack...
                if (item.MissionValue == SpyItem.MissionType.NONE)
                {
                    if (leader == null)
                    {
                        leader = item;
                        item.MissionValue = SpyItem.MissionType.KIDNAP;
                        item.Target = enemy.NameValue;
                    }
                    else
                    {
                        item.MissionValue = SpyItem.MissionType.SUPPORT;
                        item.Target = leader.NameValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same leader-and-supporters pattern as the other mission helpers, with WRECK for the
        /// leader.
        /// </summary>
        private void WreckAgent(SpyItem enemy, SpyList friendlyL)
        {
            SpyItem leader = null;
            foreach (SpyItem item in friendlyL)
            {
                //Assign one agent to do most powerful attack...
                if (item.MissionValue == SpyItem.MissionType.NONE)
                {
                    if (leader == null)
                    {
                        leader = item;
                        item.MissionValue = SpyItem.MissionType.WRECK;
                        item.Target = enemy.NameValue;
                    }
                    else
                    {
                        item.MissionValue = SpyItem.MissionType.SUPPORT;
                        item.Target = leader.NameValue;
                    }
                }
            }
        }

        /// <summary>
        /// Only idle spies able to seduce this target take part, as leader or supporter. If none
        /// can, no mission is assigned and the enemy remains untargeted.
        /// </summary>
        private void SeduceAgent(SpyItem enemy, SpyList friendlyL)
        {
            SpyItem leader = null;
            foreach (SpyItem item in friendlyL)
            {
                //Assign one agent to do attack...
                if (item.TargetIsSeducableByUs(enemy)
                    && item.MissionValue == SpyItem.MissionType.NONE)
                {
                    if (leader == null)
                    {
                        leader = item;
                        item.MissionValue = SpyItem.MissionType.SEDUCE;
                        item.Target = enemy.NameValue;
                    }
                    else
                    {
                        item.MissionValue = SpyItem.MissionType.SUPPORT;
                        item.Target = leader.NameValue;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the location's spies into friendly, allied and enemy lists for aSide. Allied and
        /// enemy lists are built by side and faction, then adjusted for the objective present.
        /// </summary>
        private void LoadAgentList(Location aLoc, Utility.Side aSide, 
            out SpyList friendlyL, out SpyList alliedL, out SpyList enemyL, SpyItem objective, bool aIsMadSci)
        {
            friendlyL = aLoc.Spies.GetSpiesBySide(aSide, false);
            // The third party has no allies. When the US side faces the Mad Scientist, Warsaw
            // Pact and Soviet agents are treated as allies too.
            if (aSide != Utility.Side.OTHER)
            {
                alliedL = aLoc.Spies.GetSpiesBySide(SideToAlliedSide(aSide), true);
                if (aIsMadSci && aSide == Utility.Side.US)
                {
                    alliedL.TheListValue.AddRange(
                        aLoc.Spies.GetSpiesBySide(Utility.Side.WARSAWPACT, true).TheListValue);
                    alliedL.TheListValue.AddRange(
                        aLoc.Spies.GetSpiesBySide(Utility.Side.SOVIET, true).TheListValue);
                }
            }
            else
            {
                alliedL = new SpyList();
            }

            // Only the first objective in the list decides which of the three special objectives
            // this location has.
            SpyList objectiveL = aLoc.Spies.GetObjectivesByFaction(null);
            bool targetIsThatcher = objectiveL.GetCount() > 0 && objectiveL[0].NameValue == "PM Thatcher";
            bool targetIsCommissar = objectiveL.GetCount() > 0 && objectiveL[0].NameValue == "Commissar";
            bool targetIsMadSci = objectiveL.GetCount() > 0 && objectiveL[0].NameValue == "Mad Scientist";

            switch (aSide)
            {
                case Utility.Side.SOVIET:
                case Utility.Side.WARSAWPACT:
                    // Against the Mad Scientist, the communist sides start with no democratic
                    // enemies, leaving only hostile third-party agents.
                    if (!targetIsMadSci)
                    {
                        enemyL = aLoc.Spies.GetSpiesByFaction(Faction.DEMOCRACY);
                    }
                    else
                    {
                        enemyL = new SpyList();
                    }
                    // The Soviets and the Warsaw Pact treat third-party agents as enemies only around
                    // PM Thatcher or the Mad Scientist.
                    if (targetIsThatcher || targetIsMadSci)
                    {
                        this.AddHostileOther(enemyL, aLoc);
                    }
                    break;
                case Utility.Side.US:
                case Utility.Side.NATO:
                    // Against the Mad Scientist, the democratic sides likewise start with no
                    // communist enemies.
                    if (!targetIsMadSci)
                    {
                        enemyL = aLoc.Spies.GetSpiesByFaction(Faction.COMMUNIST);
                    }
                    else
                    {
                        enemyL = new SpyList();
                    }
                    // US and NATO treat third-party agents as enemies only around the
                    // Commissar or the Mad Scientist.
                    if (targetIsCommissar || targetIsMadSci)
                    {
                        this.AddHostileOther(enemyL, aLoc);
                    }
                    break;
                // Covers the third party, whose enemies are chosen in OrderOther instead.
                default:
                    enemyL = new SpyList();
                    break;
            }
            if (aSide == Utility.Side.OTHER
                && !(targetIsMadSci || targetIsThatcher || targetIsCommissar))
            {
                objectiveL = new SpyList();
            }
            objective = (objectiveL.GetCount() > 0 ? objectiveL[0] : null);
        }

        /// <summary>
        /// Adds the location's third-party agents, minus true neutrals, to the enemy list; neutral
        /// third-party agents are never treated as enemies.
        /// </summary>
        private void AddHostileOther(SpyList enemyL, Location aLoc)
        {
            SpyList otherL = aLoc.Spies.GetSpiesByFaction(Faction.OTHER);
            otherL.TheListValue.RemoveAll(x => x.TrueNeutral());
            if (otherL.GetCount() > 0)
            {
                enemyL.TheListValue.AddRange(otherL.TheListValue);
            }
        }
    }
}
