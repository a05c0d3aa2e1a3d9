/*
 * Splits the spies at one location into field teams and draws each team's sprites on a RectCanvas.
 * BuildFieldTeams makes an objective team first, then runs the democratic, communist and other
 * factions through assault, travel and remaining-team passes. Each pass removes the spies it uses
 * from the shared faction lists, so every spy ends up in a single team. The drawing methods then
 * create or reuse a background, a commence marker, a mission line and bullseyes, and place each
 * member at a fixed offset from the team's AbsoluteLocation. Bullseyes belong to the targeted
 * team, while the mission line belongs to the attacking team.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using static ColdWarSpyLib.Utility;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Represents a field unit made from a team of 4 or 1 spy and a location.
    /// </summary>
    /// <remarks>
    /// 2/10/2018 - Created class. 
    /// </remarks>
    public class FieldTeam
    {
        //
        // Private variables
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        //
        // Public variables
        public SpriteAnimatedSequenceImage FieldImageRect = null;
        /// <summary>
        /// Commence marker. It is created only for democratic, non-objective teams whose leader has
        /// DoAttack set, and it is drawn at AbsoluteLocation plus (84, 80).
        /// </summary>
        public SpriteAnimatedSequenceImage CommenceRect = null;
        /// <summary>
        /// Line drawn from this team to the bullseye on its target. SetMissionLine sets it, and
        /// FillExistingSprite and RemoveCommenceLine take it off the canvas.
        /// </summary>
        public SpriteAnimatedSequenceImage MissionLine = null;
        /// <summary>
        /// XmlSerializer skips this field, so a deserialized team has no location until one is
        /// assigned. GetTeamCanvasName and GetTeamCommenceName read mLocation.Name.
        /// </summary>
        [XmlIgnore]public Location mLocation = null;
        public int mId = 0;
        /// <summary>
        /// Canvas anchor for the team. The spy slots, the line start, the commence marker and the
        /// bullseyes are all offsets from this point.
        /// </summary>
        public Point AbsoluteLocation = new Point(0, 0);
        /// <summary>
        /// Readiness used to choose the background colour: 80 and up is Green, 40 to 79 is Yellow,
        /// and anything lower is Red.
        /// </summary>
        public int mOffReadiness = 0;
        public SpyItem.MissionType mMission = SpyItem.MissionType.NONE;
        /// <summary>
        /// The first member counts as the leader. GetLeader, IsObjective, IsDemocratic, IsCommunist
        /// and GetTargetTeam all read index 0.
        /// </summary>
        public List<SpyItem> mMembers = new List<SpyItem>();
        /// <summary>
        /// Bullseyes placed on members of this team by attacking teams. The list is private, so
        /// XmlSerializer does not write it.
        /// </summary>
        private List<SpriteAnimatedSequenceImage> mBullseyes = new List<SpriteAnimatedSequenceImage>();
        /// <summary>
        /// Not serialized.
        /// </summary>
        [XmlIgnore]public int Score = 0;

        //
        // Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public FieldTeam()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="aFrom"></param>
        public FieldTeam(FieldTeam aFrom)
        {
            // Copies location, id, position, readiness, mission and members into a new list that
            // holds the same SpyItem objects. The sprite fields and Score are left at their
            // defaults, and the bullseye list starts empty.
            this.mLocation = aFrom.mLocation;
            this.mId = aFrom.mId;
            this.AbsoluteLocation = new Point(aFrom.AbsoluteLocation.X, aFrom.AbsoluteLocation.Y);
            this.mOffReadiness = aFrom.mOffReadiness;
            this.mMembers = new List<SpyItem>();
            this.mMembers.AddRange(aFrom.mMembers);
            // Bullseyes are canvas sprites owned by the source team, so the copy starts with none.
            this.mBullseyes = new List<SpriteAnimatedSequenceImage>();
            this.mMission = aFrom.mMission;
        }

        /// <summary>
        /// aLoc must not be null, because the position is derived from it straight away. Both
        /// optional lists are copied into new lists, so later changes to the caller's lists do not
        /// reach the team.
        /// </summary>
        public FieldTeam(Location aLoc, int aId, SpyItem.MissionType aMission, int aOffReadiness, List<SpriteAnimatedSequenceImage> aBullseyes = null, List<SpyItem> aMembers = null)
        {
            this.mLocation = aLoc;
            this.mId = aId;
            this.mOffReadiness = aOffReadiness;
            this.mMission = aMission;
            // The city layout gives each team id its own anchor point, so the id also decides
            // where the team is drawn.
            this.AbsoluteLocation = mLocation.GetTeamAbsoluteLocationByCity(aId);

            this.mMembers = new List<SpyItem>();
            if (aMembers != null)
            {
                this.mMembers.AddRange(aMembers);
            }

            this.mBullseyes = new List<SpriteAnimatedSequenceImage>();
            if (aBullseyes != null)
            {
                this.mBullseyes.AddRange(aBullseyes);
            }
        }

        /// <summary>
        /// Build the teams for a location.
        /// </summary>
        /// <returns></returns>
        public static FieldTeamList BuildFieldTeams(Location aLoc)
        {
            // The returned list holds at most one objective team, followed by democratic teams,
            // then communist teams, then other-faction teams.
            FieldTeamList rslt = new FieldTeamList();

            // With no spies there are no teams, not even for an objective.
            if (aLoc.Spies.GetCount() < 1)
            {   // No spies, No Field Teams.
                return rslt;
            }

            SpyItem objective = aLoc.GetObjective();

            List<SpyItem> comSpies =  aLoc.Spies.GetFactionSpies(Faction.COMMUNIST, false);
            List<SpyItem> demSpies = aLoc.Spies.GetFactionSpies(Faction.DEMOCRACY, false);
            // At a location with the Mad Scientist, communist spies join the democratic list. They
            // get democratic ids in the first pass, and the communist pass finds its list empty.
            if(aLoc.HasMadScientist())
            {
                demSpies.AddRange(comSpies);
                comSpies.Clear();
            }
            List<SpyItem> otherSpies = aLoc.Spies.GetFactionSpies(Faction.OTHER, false);

            if (objective != null)
            {   // Objective.
                // The objective gets a one-member team with id StartObjId, no mission and
                // readiness 0.
                rslt.AddItem(new FieldTeam(aLoc, Location.StartObjId, SpyItem.MissionType.NONE, 0, null, new List<SpyItem>() { objective }));
            }

            // Democratic ids start at StartDemoId and communist ids at StartCommId. curId is
            // passed by ref, so each team built takes the next id.
            int curId = Location.StartDemoId;
            BuildDeleteTeams(Faction.DEMOCRACY, ref curId, rslt, demSpies, comSpies, otherSpies, objective, aLoc);
            curId = Location.StartCommId;
            BuildDeleteTeams(Faction.COMMUNIST, ref curId, rslt, comSpies, demSpies, otherSpies, objective, aLoc);
            // curId is not reset here, so other-faction ids continue after the last communist id.
            BuildDeleteTeams(Faction.OTHER, ref curId, rslt, otherSpies, demSpies, comSpies, objective, aLoc);

            return rslt;
        }

        /// <summary>
        /// The order of the passes matters. Assault teams take attack-mission leaders and their
        /// SUPPORT spies first, travel teams then take TRAVEL spies, and the remaining pass takes
        /// everything left. aPrimarySpies is empty afterwards, and every extracted spy is in
        /// exactly one team.
        /// </summary>
        private static void BuildDeleteTeams(Faction aFaction, ref int aCurId, FieldTeamList rslt, List<SpyItem> aPrimarySpies, List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, SpyItem objective, Location aLoc)
        {
            // Build the assault teams.
            List<FieldTeam> aftList = BuildDeleteAssaultTeams(aPrimarySpies, ref aCurId, aEnemy1, aEnemy2, rslt, objective, aLoc);
            if (aftList != null && aftList.Count > 0)
            {
                rslt.AddRange(aftList);
            }

            // Deal with advance and retreat.
            List<FieldTeam> tftList = BuildDeleteTravelTeams(aPrimarySpies, ref aCurId, aLoc);
            if (tftList != null && tftList.Count > 0)
            {
                rslt.AddRange(tftList);
            }

            // Set up any remaining agents together.
            List<FieldTeam> rftList = BuildDeleteRemainingTeams(aPrimarySpies, ref aCurId, aLoc);
            if (rftList != null && rftList.Count > 0)
            {
                rslt.AddRange(rftList);
            }
        }

        /// <summary>
        /// Builds teams for the actual offensives.
        /// </summary>
        /// <param name="aPrimarySpies"></param>
        /// <param name="aCurId"></param>
        /// <param name="aEnemy1"></param>
        /// <param name="aEnemy2"></param>
        /// <param name="aAssigned"></param>
        /// <param name="aObjective"></param>
        /// <param name="aLoc"></param>
        /// <returns></returns>
        private static List<FieldTeam> BuildDeleteAssaultTeams(List<SpyItem> aPrimarySpies, ref int aCurId, List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, FieldTeamList aAssigned, SpyItem aObjective, Location aLoc)
        {
            // ExtractTeam returns null once no attack-mission spy is left, which ends the loop.
            // Each call shrinks aPrimarySpies, so the loop ends.
            List<FieldTeam> rslt = new List<FieldTeam>();

            // Deal with the assault teams.
            List<SpyItem> team = ExtractTeam(aPrimarySpies, aEnemy1, aEnemy2, aAssigned, aObjective, out SpyItem leader, out SpyItem target);
            while (team != null)
            {
                // The team takes its mission and readiness from the leader, not from the support
                // members.
                FieldTeam ft = new FieldTeam(aLoc, aCurId++, leader.MissionValue, leader.OffReadiness, null, team);
                rslt.Add(ft);

                team = ExtractTeam(aPrimarySpies, aEnemy1, aEnemy2, aAssigned, aObjective, out leader, out target);
            }

            return rslt;
        }

        /// <summary>
        /// Builds teams for travel.
        /// </summary>
        /// <param name="ourSpies"></param>
        /// <param name="aCurId"></param>
        /// <param name="aLoc"></param>
        /// <returns></returns>
        private static List<FieldTeam> BuildDeleteTravelTeams(List<SpyItem> ourSpies, ref int aCurId, Location aLoc)
        {
            // Each call pulls up to four TRAVEL spies that share one Target, so travellers to
            // different targets end up in separate teams.
            List<FieldTeam> rslt = new List<FieldTeam>();

            // Deal with the advance and retreat teams.
            List<SpyItem> team = ExtractTravelTeam(ourSpies);
            while (team != null)
            {
                // Travel teams get readiness 0, so GetFieldUri draws them with the Black
                // background whatever the spies' readiness.
                FieldTeam ft = new FieldTeam(aLoc, aCurId++, SpyItem.MissionType.TRAVEL, 0, null, team);
                rslt.Add(ft);

                team = ExtractTravelTeam(ourSpies);
            }

            return rslt;
        }

        /// <summary>
        /// Takes at most four TRAVEL spies from the end of the list, all with the Target of the
        /// first one found. Other spies are skipped and stay in the list. Taken spies are removed
        /// from ourSpies, so repeated calls use the list up.
        /// </summary>
        private static List<SpyItem> ExtractTravelTeam(List<SpyItem> ourSpies)
        {
            string commonTarget = null;
            int i;
            List<SpyItem> rslt = new List<SpyItem>();
            // Scanning backward lets RemoveAt(i) run without shifting the indexes still to be
            // visited.
            for(i = ourSpies.Count - 1; i >= 0; i--)
            {
                SpyItem si = ourSpies[i];
                if(si.MissionValue == SpyItem.MissionType.TRAVEL)
                {
                    // Example: TRAVEL spies at indexes 0, 1 and 2 have targets B, A and A. Index 2
                    // sets A, index 1 joins, and index 0 stays for the next call.
                    if(commonTarget == null || si.Target == commonTarget)
                    {
                        commonTarget = si.Target;
                        rslt.Add(si);
                        ourSpies.RemoveAt(i);
                        if(rslt.Count >= 4)
                        {   // Maximum size of field team
                            break;
                        }
                    }
                }
            }

            // An empty result comes back as null, which is how the calling loop knows to stop.
            if(rslt.Count > 0)
            {
                return rslt;
            }

            return null;
        }

        /// <summary>
        /// Packs the leftover spies of any mission, SUPPORT spies without a leader included, into
        /// teams with no mission.
        /// </summary>
        private static List<FieldTeam> BuildDeleteRemainingTeams(List<SpyItem> ourSpies, ref int aCurId, Location aLoc)
        {
            List<FieldTeam> rslt = new List<FieldTeam>();

            // Deal with the remaining teams.
            List<SpyItem> team = ExtractRemainingTeam(ourSpies);
            while (team != null)
            {
                FieldTeam ft = new FieldTeam(aLoc, aCurId++, SpyItem.MissionType.NONE, 0, null, team);
                rslt.Add(ft);

                team = ExtractRemainingTeam(ourSpies);
            }

            return rslt;
        }

        /// <summary>
        /// Removes the commence marker and the mission line from the canvas but keeps the
        /// references on the team.
        /// </summary>
        public void RemoveCommenceLine(RectCanvas aCanvas)
        {
            if (CommenceRect != null)
            {
                aCanvas.RemoveSasi(CommenceRect);
            }

            if (MissionLine != null)
            {
                aCanvas.RemoveSasi(MissionLine);
            }
        }

        /// <summary>
        /// Takes up to four spies from the end of the list, whatever their mission. Example: six
        /// spies left give one team of four, then a team of two, then null.
        /// </summary>
        private static List<SpyItem> ExtractRemainingTeam(List<SpyItem> ourSpies)
        {
            int ix;
            List<SpyItem> rslt = new List<SpyItem>();
            for (ix = (ourSpies.Count - 1); ix >= 0; ix--)
            {
                SpyItem friend = ourSpies[ix];

                rslt.Add(friend);
                ourSpies.RemoveAt(ix);
                if (rslt.Count >= 4)
                {   // Maximum size of any one non-objective team, right?
                    break;
                }
            }

            if (rslt.Count > 0)
            {
                return rslt;
            }

            return null;
        }

        /// <summary>
        /// Finds the first attack-mission spy in list order and makes it the leader. It then adds
        /// every SUPPORT spy whose Target is the leader's name, with no size limit. It returns null
        /// when no attack-mission spy remains.
        /// </summary>
        private static List<SpyItem> ExtractTeam(List<SpyItem> aPrimarySpies, List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, FieldTeamList aAssigned, SpyItem aObjective, out SpyItem leader, out SpyItem target)
        {
            target = null;
            leader = null;
            int i;
            List<SpyItem> rslt;

            for (i = 0; i < aPrimarySpies.Count; i++)
            {
                SpyItem si = aPrimarySpies[i];
                if (si.IsAttackMission())
                {   // Found a mission spy, build team around them.
                    leader = si;
                    rslt = new List<SpyItem>() { si };
                    // The leader is removed before the support scan, and the method returns inside
                    // this branch, so the forward index i is never used after the removal.
                    aPrimarySpies.RemoveAt(i);
                    target = FindTargetAmongGroups(si, aEnemy1, aEnemy2, aAssigned, aObjective);

                    // Extract any support spies for this mission.
                    for (int j = aPrimarySpies.Count - 1; j >= 0; j--)
                    {
                        // Support spies match on the leader's NameValue, so a SUPPORT spy aimed at
                        // a non-leader is left for the remaining-team pass.
                        if (aPrimarySpies[j].MissionValue == SpyItem.MissionType.SUPPORT && aPrimarySpies[j].Target == si.NameValue)
                        {
                            rslt.Add(aPrimarySpies[j]);
                            aPrimarySpies.RemoveAt(j);
                        }
                    }

                    return rslt;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks for the spy named by si.Target in this order: the two enemy lists, then members of
        /// teams already in aAssigned, then the objective by name. It returns null if none of these
        /// match.
        /// </summary>
        private static SpyItem FindTargetAmongGroups(SpyItem si, List<SpyItem> aEnemy1, List<SpyItem> aEnemy2, FieldTeamList aAssigned, SpyItem aObjective)
        {
            SpyItem rslt = aEnemy1.Find(x => x.NameValue == si.Target);
            if (rslt == null)
            {
                rslt = aEnemy2.Find(x => x.NameValue == si.Target);
            }

            if (rslt == null)
            {   // Haven't found it among unassigned spies, find the assigned spy.
                // Already-built teams matter in later passes. By the communist pass, the
                // democratic pass has emptied the democratic list into teams in the result, so
                // democratic targets are found here.
                FieldTeam t = aAssigned.TheListValue.Find(x => x.MembersHasSpyName(si.Target) == true);
                if (t != null)
                {   // Found a team containing that spy.
                    rslt = t.mMembers.Find(x => x.NameValue == si.Target);
                }
            }

            if (rslt == null && aObjective != null)
            {   // Hmmmm. Is it the objective?
                // The objective is matched only by name and is tried only after the spy lists and
                // teams fail.
                if (si.Target == aObjective.NameValue)
                {
                    rslt = aObjective;
                }
            }

            return rslt;
        }
        /// <summary>
        /// Fills in the sprite bases for this team.
        /// Requires Pos and Props.
        /// </summary>
        /// <param name="aCanvas"></param>
        /// <param name="aLoc"></param>
        /// <param name="aAllTeams"></param>
        public void FillNewSprite(RectCanvas aCanvas, Location aLoc, FieldTeamList aAllTeams)
        {
            // Builds the sprites for a new team. It makes the background if there is none, adds
            // the commence marker and the target's bullseye, then places each member and makes any
            // member sprite that is missing. aAllTeams must contain the target team for the
            // bullseye to appear.
            SpyItem leader = GetLeader();

            // The position is read again from the location, so a team whose mId was changed after
            // construction still gets the right anchor.
            AbsoluteLocation = aLoc.GetTeamAbsoluteLocationByCity(mId); // Just in case.

            string dummy;
            SpyItem objective = aLoc.GetObjective();
            // The objective is matched by its exact display name, and communist backgrounds are
            // drawn only when it is the Mad Scientist.
            bool mad = (objective != null) ? (objective.NameValue == "Mad Scientist") : false;
            if (FieldImageRect == null)
            {
                // If no background image can be made, the method returns before placing members,
                // adding the commence marker or adding bullseyes.
                if (FillFieldSprite(mMission, mId, mOffReadiness) == false)
                {
                    return;
                }
                // The background is made for every team but added to the canvas only for
                // democratic teams, or communist teams at a Mad Scientist location, and never for
                // the objective team.
                if (IsDemocratic() || (IsCommunist() && mad))
                {   // Fill in the table or chest. Note that the mission does not depend on having a leader, 
                    // so check first.
                    if (IsObjective() == false)
                    {
                        FieldImageRect.AddAnimationToCanvas(aCanvas, FieldImageRect.Name, 0, 0, null, out dummy);
                    }
                }
            }

            // Only democratic attackers get a commence marker. AddCommenceRect also requires the
            // leader's DoAttack flag.
            if (IsDemocratic() && IsObjective() == false && leader != null)
            {   // Commence line, sprite land
                AddCommenceRect(aCanvas, leader);
            }

            if (leader != null)
            {   // Bullseye for targeted, but leader is needed for its target name.
                // The target team is known only for attack missions with a target name, and the
                // bullseye lands on that team.
                FieldTeam tgtTeam = GetTargetTeam(aAllTeams);
                if (tgtTeam != null)
                {
                    AddBullseye(aCanvas, tgtTeam, leader.Target, out int tgtIdx);
                }
            }

            int idx;
            for (idx = 0; idx < mMembers.Count; idx++)
            {
                SpyItem m = mMembers[idx];
                // Each member's position is set from its slot index on every call. Existing
                // sprites are not recreated.
                m.AbsoluteLocation = GetSpyLocationInTeam(idx, m.IsObjective());
                if (m.ImageRect == null)
                {
                    // Member sprites are named "fspy" followed by the spy's name with spaces
                    // turned into underscores. RemoveSprites uses the same "fspy" prefix.
                    string fixedName = Utility.SpaceToUnderscore(m.NameValue); // Circumvent a bizarre bug here :^
                    if (m.FillSprite("fspy" + fixedName))
                    {
                        fixedName = Utility.SpaceToUnderscore(m.ImageRect.Name); // Circumvent a bizarre bug here :^
                        m.ImageRect.AddAnimationToCanvas(aCanvas, fixedName, 0, 0, null, out dummy);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the leader has DoAttack set. Otherwise it makes the marker once and
        /// puts it at the commence offset each time.
        /// </summary>
        private void AddCommenceRect(RectCanvas aCanvas, SpyItem leader)
        {
            if (leader.DoAttack == false)
            { // Not sure what the criteria should be here.
                return;
            }

            // If not already there, create it.
            if (CommenceRect == null)
            {
                // If FillFieldSprite has not already made a marker, this one is named "commence"
                // with the team id.
                Rectangle cmRec = RectCanvas.CreateImageRectangle(@"pack://application:,,,/images", @"Fields/commence.png", "commence", mId);
                CommenceRect = new SpriteAnimatedSequenceImage(cmRec);
            }

            // (Re)set location.

            // Try to put it in the middle of the box.
            Point cmLoc = GetCommenceAbsoluteLocation();

            // But don't double add the image.
            CommenceRect.AddAnimationToCanvas(aCanvas, CommenceRect.Name, cmLoc.X, cmLoc.Y, null, out string animName);
            // The marker is added at the commence point, then positioned again against the map.
            aCanvas.AdjustPositionFromMap(CommenceRect, cmLoc);
        }

        /// <summary>
        /// Draws the line from this team to its target's bullseye. It does nothing when the team
        /// has no leader or no target team.
        /// </summary>
        internal void SetMissionLine(RectCanvas aCanvas, Location aLoc, FieldTeamList aAllTeams)
        {
            SpyItem leader = GetLeader();
            if (leader == null)
            {
                return;
            }
            FieldTeam tgtTeam = GetTargetTeam(aAllTeams);
            if (tgtTeam == null)
            {
                return;
            }

            // Finds the target's slot in its team. DrawLineToTarget uses this index to read that
            // member's position.
            int tgtIdx = tgtTeam.GetTeamIndex(leader.Target);
            // The name is unique for each location and team id, so DrawLineToTarget can find a
            // line that already exists and reuse it.
            string name = "teamline_" + aLoc.Name + "_" + mId;
            // The target team's IsObjective result is passed along with the slot index.
            Line line = DrawLineToTarget(aCanvas, name, tgtTeam, tgtIdx, tgtTeam.IsObjective());

            MissionLine = new SpriteAnimatedSequenceImage(line);

            MissionLine.AddAnimationToCanvas(aCanvas, MissionLine.Name, 0, 0, null, out string animName);
        }


        /// <summary>
        /// Assigns this team's sprites based on the overall image array in the input team and
        /// the overall image array in the input location.
        /// </summary>
        /// <param name="aCanvas"></param>
        /// <param name="aLoc"></param>
        /// <param name="aNewTeams"></param>
        /// <param name="aExistingTeams"></param>
        public void FillExistingSprite(RectCanvas aCanvas, Location aLoc, FieldTeamList aNewTeams, FieldTeamList aExistingTeams)
        {
            // Moves this old team's sprites onto the teams in aNewTeams. The background and
            // commence marker go to an equivalent new team, the line and marker are taken off the
            // canvas to be redrawn, each member's image goes to the new spy with the same IdValue,
            // and bullseyes are moved or removed.
            ReuseExistingTeamBackground(aCanvas, aNewTeams);
            if (MissionLine != null)
            {   // Get rid of the old line. We'll have to redraw.
                aCanvas.RemoveSasi(MissionLine);
            }
            if (CommenceRect != null)
            {   // Get rid of the old rect. We'll have to redraw.
                aCanvas.RemoveSasi(CommenceRect);
            }

            foreach (var spy in mMembers)
            {   // Try to find a spy that used to be on this team.
                // Members are matched by IdValue, while newTeam is found by NameValue.
                var newSpy = FindEquivalentMember(spy, aNewTeams);
                var newTeam = aNewTeams.GetTeamWithMember(spy.NameValue);

                // A spy with no counterpart keeps nothing, and the loop goes on to the next
                // member.
                if (newSpy == null)
                {   // That spy not found. Their sprites are already cleared, but we need to clear out their datas.
                    if (FieldImageRect != null)
                    {
                        aCanvas.RemoveSasi(FieldImageRect);
                    }
                    continue;
                }

                // The new SpyItem gets the old sprite object, so no new member sprite has to be
                // made.
                newSpy.ImageRect = spy.ImageRect;

                // This has to run before the spies change teams. MoveBullseye looks the bullseye
                // up on this old team.
                bool isTgt = aNewTeams.SpyIsTarget(spy);
                MoveBullseye(aCanvas, this, newTeam, spy, isTgt);
            }
        }

        /// <summary>
        /// Hands the background and commence marker to the first equivalent new team, or removes
        /// them from the canvas if there is none. In both cases this team drops its references, so
        /// only one team owns each sprite afterwards.
        /// </summary>
        private FieldTeam ReuseExistingTeamBackground(RectCanvas aCanvas, FieldTeamList newTeams)
        {
            if (FieldImageRect == null)
            {
                return null;
            }

            // FindEquivalentTeam skips new teams that already have a background, so two old teams
            // never hand their sprites to the same new team.
            FieldTeam newTeam = FindEquivalentTeam(newTeams);
            if (newTeam == null)
            {   // This will delete this team's old location - and we're OK with that.
                aCanvas.RemoveSasi(FieldImageRect);
                aCanvas.RemoveSasi(CommenceRect);
            }
            else
            {
                // NOTE:
                // We should not switch around any spies. They are all still part of their team.
                // And placement instructions have been given. But if the old team had a commence
                // rect, then the new one should too.
                newTeam.FieldImageRect = FieldImageRect;
                newTeam.CommenceRect = CommenceRect;
            }
            // Clearing these fields stops a later call on this old team from touching sprites that
            // now belong to the new team.
            FieldImageRect = null;
            CommenceRect = null;

            return newTeam;
        }

        /// <summary>
        /// Removes every member whose name matches, scanning backward so RemoveAt does not skip an
        /// entry. For each match it also takes the mission line and that spy's bullseye off the
        /// canvas.
        /// </summary>
        internal void RemoveSpy(RectCanvas aCanvas, SpyItem aSpy)
        {
            int i;
            for (i = (mMembers.Count - 1); i >= 0; i--)
            {
                if (mMembers[i].NameValue == aSpy.NameValue)
                {
                    if (MissionLine != null)
                    {
                        aCanvas.RemoveLineByName(MissionLine.Name);
                    }
                    RemoveBullseye(aCanvas, aSpy);
                    mMembers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Looks the bullseye up by the spy's id among this team's bullseyes, then removes it from
        /// both the canvas and the list.
        /// </summary>
        public void RemoveBullseye(RectCanvas aCanvas, SpyItem aSpy)
        {
            var bull = FindBullseye(aSpy.IdValue);
            if (bull != null)
            {
                aCanvas.RemoveSasi(bull);
                mBullseyes.Remove(bull);
            }
        }

        /// <summary>
        /// Bullseyes are found by the name "bull_" plus the spy id, the same name AddBullseye
        /// searches for.
        /// </summary>
        public SpriteAnimatedSequenceImage FindBullseye(int aId)
        {
            return mBullseyes.Find(x => x.Name == "bull_" + aId);
        }

        /// <summary>
        /// Detaches the spy's bullseye from the old team. It goes to the new team if the spy is
        /// still a target, and is removed from the canvas if not.
        /// </summary>
        private static void MoveBullseye(RectCanvas aCanvas, FieldTeam aFromTeam, FieldTeam aNewTeam, SpyItem aFromSpy, bool aIsTarget)
        {
            var bull = aFromTeam.FindBullseye(aFromSpy.IdValue);
            if (bull == null) { return; }

            aFromTeam.mBullseyes.Remove(bull);
            // NOTE: This works b/c the spies haven't yet switched teams. 
            // And they should not be allowed to switch teams due to this routine.
            if (aIsTarget)
            {   // When correctly copying a whole range of teams, here is where I correctly
                // catch line copying.
                aNewTeam.mBullseyes.Add(bull);
            }
            else
            {   // He's not a target anymore, but his old team needs to get rid of its bull.
                aCanvas.RemoveSasi(bull);
            }
        }

        private static void MoveMissionLine(FieldTeam aFromTeam, FieldTeam aNewTeam)
        {
            var line = aFromTeam.MissionLine;
            if (line == null) { return; }

            aFromTeam.MissionLine = null;
            aNewTeam.MissionLine = line;
        }

        /// <summary>
        /// Returns the team that holds this team's target. It returns null for non-attack missions,
        /// for an empty team, and for a blank target name.
        /// </summary>
        public FieldTeam GetTargetTeam(FieldTeamList aAllTeams)
        {
            // Here's where we should put: Is this a mission team? What's the target?
            if (SpyItem.IsAttackMission(mMission) == false)
            { // Not a target team.
                return null;
            }

            if (mMembers.Count < 1)
            {   // Who's the target?
                return null;
            }

            // Only the first member's Target is read, so support members aimed elsewhere do not
            // change the target team.
            string name = mMembers[0].Target; // Assume all are the same.
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }

            return aAllTeams.GetTeamWithMember(name); // Which is the target in.
        }

        /// <summary>
        /// Adds a bullseye on the target spy. It goes into the target team's list, so a second
        /// attacker on the same spy finds it and makes no duplicate. aTgtIdx is the target's slot,
        /// or -1 when the name is not in that team.
        /// </summary>
        public void AddBullseye(RectCanvas aCanvas, FieldTeam aTgtTeam, string aTgtName, out int aTgtIdx)
        {
            SpyItem tgtSpy = aTgtTeam?.mMembers.Find(x => x.NameValue == aTgtName); // Who are we aiming at?
            aTgtIdx = aTgtTeam.GetTeamIndex(aTgtName);

            if (tgtSpy == null)
            { // Nobody to focus on.
                return;
            }

            logger.Debug("Ft.AddBullseye:1: tgtTeam.AbsLoc='" + aTgtTeam.AbsoluteLocation + "', tgtSpy='"+ tgtSpy.NameValue + "' (" + tgtSpy.AbsoluteLocation + "), tgtIdx=" + aTgtIdx);
            //
            // Find/build a bullseye.
            string bullName = "bull_" + tgtSpy.IdValue;
            // The search runs in the target team's list, not this team's, so the target team owns
            // the bullseye.
            SpriteAnimatedSequenceImage bull = aTgtTeam.mBullseyes.Find(x => x.Name == bullName);
            if (bull == null)
            {
                Rectangle bRect = RectCanvas.CreateImageRectangle(@"pack://application:,,,/images", @"Fields/bullseye.png", "bull", tgtSpy.IdValue);
                bull = new SpriteAnimatedSequenceImage(bRect);
                aTgtTeam.mBullseyes.Add(bull);
                string animAdded;
                bull.AddAnimationToCanvas(aCanvas, "bull", 0, 0, null, out animAdded);
                // The bullseye sits at the target spy's position plus (20, 80).
                SetBullPosition(aCanvas, bull, GetBullPositionFromSpy(aTgtTeam.mMembers[aTgtIdx]));
            }
        }

        /// <summary>
        /// Adds the tagged names of every sprite this team still uses to keepNames: background,
        /// mission line for an attack leader, commence marker when the leader has DoAttack, owned
        /// bullseyes and each member's own names.
        /// </summary>
        public void AddKeepNames(List<string> keepNames)
        {
            SpyItem leader = GetLeader();

            if (FieldImageRect != null)
            {   // Background Image
                keepNames.Add(FieldImageRect.TaggedName);
            }

            if (MissionLine != null && leader.IsAttackMission())
            {   // Attack line
                keepNames.Add(MissionLine.TaggedName);
            }

            if (CommenceRect != null && leader.DoAttack)
            {   // Commence line or rect
                keepNames.Add(CommenceRect.TaggedName);
            }

            foreach (var bull in mBullseyes)
            {   // Targeting indicators.
                keepNames.Add(bull.TaggedName);
            }


            foreach (var m in mMembers)
            {
                m.AddKeepNames(keepNames);
            }
        }

        /// <summary>
        /// Returns the line already on the canvas under aName if there is one. Otherwise it makes a
        /// brown line, 3 wide, from this team's line point to the target's bullseye nudged by (25,
        /// 5).
        /// </summary>
        private Line DrawLineToTarget(RectCanvas aCanvas, string aName, FieldTeam aTgtTeam, int aTeamIdx, bool aIsObjective)
        {
            // Returning the line that is already there keeps SetMissionLine from adding a second
            // line with the same name.
            Line rslt = aCanvas.FindLine(aName, true);
            if (rslt != null)
            {   // This stops the adding lines encapsulated in Canvas AddRectangle if found.
                return rslt;
            }

            Point tgtBullLoc = aTgtTeam.GetBullPositionFromSpy(aTgtTeam.mMembers[aTeamIdx]);
            // Example: a target spy at (300, 200) puts the bullseye at (320, 280), so the line
            // ends at (345, 285).
            Point adjBullLoc = new Point(tgtBullLoc.X + 25, tgtBullLoc.Y + 5);
            logger.Debug("Ft.DrawLineToTarget:2: tgtBullLoc=" + tgtBullLoc + ", adjBullLoc=" + adjBullLoc + "', aTeamIdx=" + aTeamIdx);
            Point lineLoc = GetLineAbsoluteLocation();
            rslt = RectCanvas.CreateLine(aName, lineLoc, adjBullLoc, Brushes.Brown, 3);
            return rslt;
        }

        /// <summary>
        /// Returns null for an empty or null member list. Callers such as SetMissionLine and
        /// FillNewSprite check for that.
        /// </summary>
        public SpyItem GetLeader()
        {
            if (mMembers == null || mMembers.Count < 1)
            {
                return null;
            }

            return mMembers[0];
        }

        /// <summary>
        /// Sets the location of the spies in the team. Is idempotent.
        /// </summary>
        public void SetSpyLocationsInTeam()
        {
            // Running this twice gives the same positions, because each slot depends only on
            // AbsoluteLocation, the index and the objective flag.
            for (int i = 0; i < mMembers.Count; i++)
            {
                SpyItem spy = mMembers[i];
                spy.AbsoluteLocation = GetSpyLocationInTeam(i, spy.IsObjective());
            }
        }

        /// <summary>
        /// Looks for a team and member in a sub-collection with the same id.
        /// Caveat: this might find an entirely wrong team if the player
        /// has been playing around with spies. THEY MUST BE IN ORDER!
        /// </summary>
        /// <param name="newTeams"></param>
        /// <returns></returns>
        private FieldTeam FindEquivalentTeam(FieldTeamList newTeams)
        {
            // Matches on mission and readiness, among new teams with no background yet, so the
            // first new team with the same mission and readiness takes the sprite. The order of
            // newTeams decides which one that is.
            foreach (FieldTeam eq in newTeams)
            {
                SpyItem s0 = eq.mMembers[0];
                if (eq.mMission == mMission &&
                    eq.mOffReadiness == mOffReadiness &&
                    eq.FieldImageRect == null)
                {
                    return eq;
                }
            }
            return null;
        }

        private bool ContainsSpy(SpyItem aSpy)
        {
            return mMembers.Find(x => x.NameValue == aSpy.NameValue) != null;
        }

        /// <summary>
        /// Returns the first spy in any new team with the same IdValue, searching teams and members
        /// in list order, or null.
        /// </summary>
        private static SpyItem FindEquivalentMember(SpyItem aSi, FieldTeamList newTeams)
        {
            foreach (FieldTeam t in newTeams)
            {
                foreach (var s in t.mMembers)
                {
                    if (aSi.IdValue == s.IdValue)
                    {
                        return s;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Slot offsets from the anchor. An objective always goes to (+80, -10), and slots 0 to 3
        /// form two rows.
        /// </summary>
        private Point GetSpyLocationInTeam(int aIdx, bool aIsObjective)
        {
            if (aIsObjective)
            {   // Objective sequence must always be 0. Why not just put it here, always in the same place.
                return new Point(AbsoluteLocation.X + 80, AbsoluteLocation.Y - 10);
            }

            switch (aIdx)
            {
                case 0:
                    return new Point(AbsoluteLocation.X + 20, AbsoluteLocation.Y - 60);
                case 1:
                    return new Point(AbsoluteLocation.X + 90, AbsoluteLocation.Y - 60);
                case 2:
                    return new Point(AbsoluteLocation.X + 60, AbsoluteLocation.Y - 20);
                case 3:
                    return new Point(AbsoluteLocation.X + 120, AbsoluteLocation.Y - 20);
                default:
                    // Slots beyond four go in a row below the box. Index 4 gives (X + 160, Y +
                    // 150), and each further index moves 10 to the right.
                    return new Point(AbsoluteLocation.X + 120 + (aIdx * 10), AbsoluteLocation.Y + 150);
            }
        }

        /// <summary>
        /// Returns -1 when no member has that name.
        /// </summary>
        public int GetTeamIndex(string tgtName)
        {
            return mMembers.FindIndex(x => x.NameValue == tgtName);
        }

        /// <summary>
        /// Builds the background sprite from the mission and readiness, and returns false if no
        /// image is made. It also makes the commence marker for democratic, non-objective teams
        /// whose leader has DoAttack set.
        /// </summary>
        public bool FillFieldSprite(SpyItem.MissionType aMissionType, int aId, int aOffReadiness)
        {
            string url;
            BitmapImage bi = GetFieldBackgroundImage(aMissionType, aOffReadiness, out url);
            if (bi == null)
            {
                return false;
            }
            // The background is named "team" plus the location name plus the id, which is the name
            // RemoveSprites removes by.
            Rectangle bkgRec = RectCanvas.CreateImageRectangle(bi, url, GetTeamCanvasName());
            FieldImageRect = new SpriteAnimatedSequenceImage(bkgRec);

            SpyItem leader = GetLeader();
            // The leader is dereferenced here, so this branch runs only for a democratic,
            // non-objective team with at least one member.
            if (IsDemocratic() && IsObjective() == false && leader.DoAttack == true)
            {
                url = GetTeamCommenceName();
                Rectangle cmRec = RectCanvas.CreateImageRectangle(@"pack://application:,,,/images", @"Fields/commence.png", url, mId);
                CommenceRect = new SpriteAnimatedSequenceImage(cmRec);
            }

            return true;
        }

        /// <summary>
        /// Removes the background by name and the bullseyes this team owns. Member sprites are
        /// removed only when aIncludeSpies is true.
        /// </summary>
        internal void RemoveSprites(RectCanvas aCanvas, bool aIncludeSpies)
        {
            // Remove Field item
            string cName = GetTeamCanvasName();
            aCanvas.RemoveShapeByName(cName);

            if (aIncludeSpies == true)
            {   // Remove members.
                foreach (var p in mMembers)
                {
                    p.RemoveSpySprite(aCanvas, "fspy");
                }
            }

            // Remove Bullseyes
            foreach (SpriteAnimatedSequenceImage s in mBullseyes)
            {
                // The bullseyes are removed from the canvas only. The list still holds them.
                aCanvas.RemoveSasi(s);
            }
        }

        /// <summary>
        /// Example: location "Berlin" with id 3 gives "teamBerlin3".
        /// </summary>
        private string GetTeamCanvasName()
        {
            return "team" + mLocation.Name + mId;
        }

        private string GetTeamCommenceName()
        {
            return "commence" + mLocation.Name + mId;
        }

        /// <summary>
        /// Determines the backgrounds: offensive background, or defensive background based on the health of the team,
        /// et al.
        /// </summary>
        /// <param name="aMissionType"></param>
        /// <param name="aOffReadiness"></param>
        /// <param name="aTag"></param>
        /// <returns></returns>
        private static BitmapImage GetFieldBackgroundImage(SpyItem.MissionType aMissionType, int aOffReadiness, out string aTag)
        {
            // The out tag is the image's file name, or "null" when no URI is produced.
            string imgLoc = GetFieldUri(aMissionType, aOffReadiness);
            aTag = (imgLoc != null) ? System.IO.Path.GetFileName(imgLoc) : "null";
            if (imgLoc == null)
            {
                return null;
            }
            return new BitmapImage(new Uri(imgLoc));
        }

        /// <summary>
        /// Works like GetFieldBackgroundImage but uses the hotspot mini images.
        /// </summary>
        public static BitmapImage GetHotMiniImage(SpyItem.MissionType aMissionType, int aOffReadiness, out string aTag)
        {
            string imgLoc = GetHotMiniUri(aMissionType, aOffReadiness);
            aTag = (imgLoc != null) ? System.IO.Path.GetFileName(imgLoc) : "null";
            if (imgLoc == null)
            {
                return null;
            }
            return new BitmapImage(new Uri(imgLoc));
        }

        /// <summary>
        /// Builds the background URI from a mission letter and a readiness colour. Mission types
        /// not listed map to "n".
        /// </summary>
        public static string GetFieldUri(SpyItem.MissionType aMission, int aOffReadiness)
        {
            string rslt = "pack://application:,,,/Images/Fields";
            string mission = "";
            switch (aMission)
            {
                case SpyItem.MissionType.ASSASSINATE: mission = "a"; break;
                case SpyItem.MissionType.INVESTIGATE: mission = "i"; break;
                case SpyItem.MissionType.KIDNAP: mission = "k"; break;
                case SpyItem.MissionType.WRECK: mission = "w"; break;
                case SpyItem.MissionType.SEDUCE: mission = "s"; break;
                case SpyItem.MissionType.DISTRACT: mission = "d"; break;
                case SpyItem.MissionType.TRAVEL: mission = "t"; break;
                default: mission = "n"; break;
            }

            string ready;
            // The boundaries are inclusive: 80 is Green, 79 and 40 are Yellow, 39 and any negative
            // value are Red.
            if (aOffReadiness >= 80)
            {   
                ready = "Green";
            }
            else if (aOffReadiness >= 40)
            {
                ready = "Yellow";
            }
            else
            {
                ready = "Red";
            }
            if (mission == "n" || mission == "t")
            {   // No mission, or travel, no readiness.
                ready = "Black";
            }

            // Example: ASSASSINATE with readiness 85 gives ".../Images/Fields/aGreenField.png",
            // while TRAVEL with 85 gives "tBlackField.png".
            rslt = rslt + "/" + mission + ready + "Field.png";
            return rslt;
        }

        /// <summary>
        /// Uses the same mission letters and readiness colours as GetFieldUri, but points to the
        /// Hotspots folder.
        /// </summary>
        public static string GetHotMiniUri(SpyItem.MissionType aMission, int aOffReadiness)
        {
            string rslt = "pack://application:,,,/Images/Hotspots";
            string mission = "";
            switch (aMission)
            {
                case SpyItem.MissionType.ASSASSINATE: mission = "a"; break;
                case SpyItem.MissionType.INVESTIGATE: mission = "i"; break;
                case SpyItem.MissionType.WRECK: mission = "w"; break;
                case SpyItem.MissionType.KIDNAP: mission = "k"; break;
                case SpyItem.MissionType.SEDUCE: mission = "s"; break;
                case SpyItem.MissionType.DISTRACT: mission = "d"; break;
                case SpyItem.MissionType.TRAVEL: mission = "t"; break;
                default: mission = "n"; break;
            }

            string ready;
            if (aOffReadiness >= 80)
            {
                ready = "Green";
            }
            else if (aOffReadiness >= 40)
            {
                ready = "Yellow";
            }
            else
            {
                ready = "Red";
            }
            if (mission == "n" || mission == "t")
            {   // No mission, or travel, no readiness.
                ready = "Black";
            }

            // Example: KIDNAP with readiness 50 gives ".../Images/Hotspots/kYellowMini.png".
            rslt = rslt + "/" + mission + ready + "Mini.png";
            return rslt;
        }

        /// <summary>
        /// Adjusts everything except the bullseye sprites
        /// </summary>
        /// <param name="aCanvas"></param>
        public void AdjustCanvasLocations(RectCanvas aCanvas)
        {
            // Sets the background's raw position, then lets AdjustPositionFromMap re-place every
            // sprite against the map.
            aCanvas.SetPosition(FieldImageRect, AbsoluteLocation.X, AbsoluteLocation.Y, null);
            AdjustPositionFromMap(aCanvas);
        }

        /// <summary>
        /// Re-places the line, commence marker and background at the team's back z-level. It then
        /// moves each member and any bullseye this team holds for that member.
        /// </summary>
        public void AdjustPositionFromMap(RectCanvas aCanvas)
        {
            if (MissionLine != null)
            {
                aCanvas.AdjustPositionFromMap(MissionLine, GetLineAbsoluteLocation());
                aCanvas.SetZIndex(MissionLine, Utility.TeamBackZLevel);
            }

            if (CommenceRect != null)
            {
                aCanvas.AdjustPositionFromMap(CommenceRect, GetCommenceAbsoluteLocation());
                aCanvas.SetZIndex(CommenceRect, Utility.TeamBackZLevel);
            }

            if (FieldImageRect != null)
            {
                aCanvas.AdjustPositionFromMap(FieldImageRect, AbsoluteLocation);
                aCanvas.SetZIndex(FieldImageRect, Utility.TeamBackZLevel);
            }


            // Only bullseyes owned by this team are moved here, and those mark its own members.
            foreach (var m in mMembers)
            {
                m.AdjustPositionFromMap(aCanvas);
                var b = FindBullseye(m.IdValue);
                if (b != null)
                {
                    SetBullPosition(aCanvas, b, GetBullPositionFromSpy(m));
                }
            }
        }

        /// <summary>
        /// The line starts at AbsoluteLocation plus (178, 119).
        /// </summary>
        private Point GetLineAbsoluteLocation()
        {
            return new Point(AbsoluteLocation.X + 178, AbsoluteLocation.Y + 119);
        }

        /// <summary>
        /// The commence marker sits at AbsoluteLocation plus (84, 80).
        /// </summary>
        private Point GetCommenceAbsoluteLocation()
        {
            return new Point(AbsoluteLocation.X + 84, AbsoluteLocation.Y + 80);
        }

        private void SetBullPosition(RectCanvas aCanvas, SpriteAnimatedSequenceImage bull, Point aBullLocation)
        {
            aCanvas.SetZIndex(bull, Utility.BullZLevel);

            // NOTE: For reasons unknown, these don't go where they were asked to go-initially.
            // They need to be reloaded upon resize, even if the canvas is garbage.
            aCanvas.AdjustPositionFromMap(bull, aBullLocation);
        }

        /// <summary>
        /// Example: a spy at (300, 200) puts its bullseye at (320, 280).
        /// </summary>
        public Point GetBullPositionFromSpy(SpyItem aSi)
        {
            return new Point(aSi.AbsoluteLocation.X + 20, aSi.AbsoluteLocation.Y + 80);
        }

        /// <summary>
        /// An empty team is never the objective, democratic or communist. All three checks read the
        /// first member only.
        /// </summary>
        public bool IsObjective()
        {
            if (mMembers.Count > 0)
            {
                return mMembers[0].IsObjective();
            }

            return false;
        }

        public bool IsDemocratic()
        {
            if (mMembers.Count > 0)
            {
                return mMembers[0].IsDemocratic();
            }

            return false;
        }

        public bool IsCommunist()
        {
            if (mMembers.Count > 0)
            {
                return mMembers[0].IsCommunist();
            }

            return false;
        }

        /// <summary>
        /// Returns the text "null" for a null spy instead of calling ToString on it.
        /// </summary>
        public static string ToStringP(SpyItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }

            return aValue.ToString();
        }

        public override string ToString()
        {
            return "mId=" + mId + ", " +
                   "ImageRect ='" + FieldImageRect?.Name + "', " +
                   "mLocation=" + mLocation?.Name + ", " +
                   "AbsoluteLocation=" + AbsoluteLocation;
        }

        /// <summary>
        /// Builds the text with LogitDetailToString and writes it at the given level.
        /// </summary>
        public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            string logAs = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, logAs);
        }

        public string LogitDetailToString(NLog.LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            // Returns an empty string when the logger is not enabled for aLevel, so no string is
            // built.
            if (WithinLoggerLevel(logger, aLevel) == false)
            {
                return "";
            }

            System.Text.StringBuilder rslt = new System.Text.StringBuilder();

            // Flat depth gives one line using ToString. Other depths give a block of three lines.
            if (aDepth == LogDocDepth.Flat)
            {
                rslt.Append(aIndent + aHeader + " " + ToString());
                return rslt.ToString();
            }

            rslt.AppendLine(aIndent + aHeader + " FieldTeam (" + aDepth + "):");
            rslt.AppendLine(aIndent + "    mId=" + mId + ", " +
                                                "mImageRect='" + FieldImageRect?.Name + "', " +
                                                "mLocation=" + mLocation);
            rslt.AppendLine(aIndent + "    End of FieldTeam") ;

            return rslt.ToString();
        }

        public bool MembersHasSpyName(string aName)
        {
            return mMembers.Find(x => x.NameValue == aName) != null;
        }

        public bool MembersHasImageRectName(string aName)
        {
            // Members without an image are skipped by the null-conditional and never match.
            return mMembers.Find(x => x.ImageRect?.Name == aName) != null;
        }

        /// <summary>
        /// Hit-tests the background's slanted outline. It returns false when the background has no
        /// Rectangle.
        /// </summary>
        public bool IsPointInSlantBox(RectCanvas aCanvas, Point aPt)
        {
            Rectangle fieldRect = FieldImageRect.ToRectangle();
            if (fieldRect == null)
            {
                return false;
            }
            return IsPointInSlantBox(aCanvas, fieldRect, aPt);
        }

        /// <summary>
        /// Tests the point against two triangles that together form a parallelogram. The top edge
        /// runs from x to x + w/2, and the bottom edge runs from x + w/2 to x + w. It returns false
        /// when the rectangle has no canvas position.
        /// </summary>
        public static bool IsPointInSlantBox(RectCanvas aCanvas, Rectangle aRect, Point aPt)
        {
            double? theX, theY;

            aCanvas.GetPosition(aRect, out theX, out theY);
            if(theX == null)
            {
                return false;
            }

            double curX = theX.Value;
            double curY = theY.Value;
            // Left triangle: top-left, top-middle and bottom-middle. Example with w = 200 and h =
            // 100 at (0, 0): it covers points where y is at most x, so (40, 60) falls outside it.
            Point top = new Point(curX, curY);
            Point right = new Point(curX + aRect.Width / 2, curY);
            Point btom = new Point(curX + aRect.Width / 2, curY + aRect.Height);

            bool lRslt = Utility.IsPointInTriangle(top, right, btom, aPt);

            // Right triangle: top-middle, bottom-middle and bottom-right. In the same example it
            // covers y of at least x - 100, so (120, 60) is inside.
            top = new Point(curX + aRect.Width / 2, curY);
            right = new Point(curX + aRect.Width / 2, curY + aRect.Height);
            btom = new Point(curX + aRect.Width, curY + aRect.Height);

            bool rRslt = Utility.IsPointInTriangle(top, right, btom, aPt);

            return (lRslt || rRslt);
        }

        /// <summary>
        /// Returns "Team" plus the leader's name, or "Team X" for an empty team. The mission text
        /// and readiness are shown only for democratic teams, or communist teams at a Mad Scientist
        /// location.
        /// </summary>
        public string GetSummary(Location aLoc)
        {
            SpyItem leader = GetLeader();

            string leadername = "Team " + (leader?.NameValue ?? "X");
            // Travel teams show the raw Target. Other missions ask the leader for GetIdentTarget,
            // and a null result shows as "none".
            string tgt = (mMission == SpyItem.MissionType.TRAVEL)?
                          leader?.Target:
                          leader?.GetIdentTarget(aLoc.Spies);
            string mstmp = Utility.ToMissionString(mMission, tgt??"none"); // Generically called "mission stamp"
            string efct = (SpyItem.IsAttackMission(mMission)) ? (" (" + GetTeamReadiness() + "% readiness)") : "";

            // Teams that fail this check show only the leader name, so the summary reveals nothing
            // of their mission.
            if (IsDemocratic() || (aLoc.HasMadScientist() && IsCommunist()))
            {
                return leadername + " - " + mstmp + efct;
            }

            return leadername;
        }

        /// <summary>
        /// Gets the team Readiness, which is a weighted average, with the leader counted three times in his contributions.
        /// </summary>
        /// <returns></returns>
        public int GetTeamReadiness()
        {
            // Weighted average with the leader counted three times. Example: 90, 60 and 30 give
            // (270 + 60 + 30) / 5 = 72. An empty team gives 0 / 2 = 0.
            int cnt;
            int sum = 0;

            for (cnt = 0; cnt < mMembers.Count; cnt++)
            {
                if (cnt == 0)
                {
                    sum += mMembers[cnt].OffReadiness * 3;
                }
                else
                {
                    sum += mMembers[cnt].OffReadiness;
                }
            }

            // The denominator is Count + 2 because the leader's two extra shares add two to the
            // member count. Integer division drops any remainder.
            return sum /(mMembers.Count + 2);
        }
    }
}
