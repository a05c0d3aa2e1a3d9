using System.Collections.Generic;
using ColdWarSpyLib;
using BattlegroupLib;

namespace ColdWarSpy
{
    /// <summary>
    /// The hot-spot buttons above the map. Each filled button names a city where the player's
    /// side has teams and shows those teams; a click on it scrolls the map to that city.
    /// </summary>
    public class HotSpotButtonList
    {
        private List<HotSpotButton> mButtons;

        public HotSpotButtonList(List<HotSpotButton> aButtons, BoardUc aMap)
        {
            mButtons = aButtons;
            // Each button needs the map before its first click.
            foreach (HotSpotButton btn in mButtons)
                btn.Init(aMap);
        }

        /// <summary>
        /// Clears every button, then fills one button per city where the player's side has a
        /// team, in the order of Work.Locations, until the buttons run out.
        /// </summary>
        public void SetupHotSpotButtons()
        {
            foreach (HotSpotButton btn in mButtons)
                btn.ClearLinesFields();

            int idx = 0;
            foreach (Location loc in Utility.Work.Locations.Items)
            {
                if (idx >= mButtons.Count)
                    break;
                bool isMadSci = loc.HasMadScientist();
                List<CombatGroup> groups = CombatGroup.BuildHsCombatGroups(loc);
                if (!HasOwnTeam(groups, isMadSci))
                    continue;
                mButtons[idx].SetLine1(loc.Name);
                mButtons[idx].SetupTeamFields(groups, isMadSci);
                idx++;
            }
        }

        // true when a group that holds no objective counts as own in
        // HotSpotButton.SetupTeamFields
        private static bool HasOwnTeam(List<CombatGroup> aGroups, bool aIsMadSci)
        {
            return aGroups.Exists(cg => cg.MembersHasObjective() == null && HotSpotButton.IsOwnGroup(cg, aIsMadSci));
        }
    }
}
