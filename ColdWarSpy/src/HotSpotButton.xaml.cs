using WpfGameLib;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BattlegroupLib;

namespace ColdWarSpy
{
    // implement Mouse-Up as event handler and tell them it's a UserControl
    public partial class HotSpotButton : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Map set by Init. A click dereferences it unchecked, so Init must run before the button
        /// can be clicked.
        /// </summary>
        private BoardUc mMap1;
        /// <summary>
        /// Matches the six Image fields in the XAML and the six entries CreateDemoObjectiveList
        /// always returns.
        /// </summary>
        public const int FIELD_ENTRIES = 6;
        private List<CombatGroup> mCgList = null;

        public HotSpotButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init is called once to pass the current map window to this instance of
        /// a hotspotbutton. This is used for a callback to AdjustToPosition() when
        /// the user clicks.
        /// </summary>
        /// <param name="aMap">BoardUc - the map</param>
        public void Init(BoardUc aMap)
        {
            this.mMap1 = aMap;
        }

        /// <summary>
        /// The location is looked up by the text on Line1, so the label must hold the exact name
        /// known to Locations.GetByName.
        /// </summary>
        private void UserControl_MouseUp(
          object sender,
          System.Windows.Input.MouseButtonEventArgs e)
        {
            // get the parent panel. if no parent panel then just return
            StackPanel sp = this.Content as StackPanel;
            if (sp == null)
                return;

            // are there any children to the panel, if not then 
            // just return
            UIElementCollection children = sp.Children;
            if (children == null || children.Count < 1)
                return;

            // the first child should be the location name (child 0),
            // if not then just return
            System.Windows.Controls.Label lbl = children[0] as System.Windows.Controls.Label;
            // A cleared button has an empty Line1, so clicking it does nothing.
            if (lbl == null || lbl.Content == null || String.IsNullOrEmpty(lbl.Content.ToString()))
                return;

            string key = lbl.Content.ToString();
            ColdWarSpyLib.Location loc = ColdWarSpyLib.Utility.Work.Locations.GetByName(key);
            if (loc == null)
                return;

            // calculate an offset on the map to make this location visible
            int newX = -((int)loc.AbsoluteLocation.X - 500);
            int newY = -((int)loc.AbsoluteLocation.Y - 400);

            // adjust the map so the location is visible
            this.mMap1.AdjustToPosition(newX, newY);

        }

        // Set text on the 1st line of the button
        public void SetLine1(string aName)
        {
            // Null becomes an empty string, which ClearLinesFields relies on to blank the label.
            Line1.Content = (aName != null) ? aName : "";
        }

        // return the selected team fields, 0=1st, 5=6th
        public System.Windows.Controls.Image GetTeamImageFieldByIndex(int i)
        {
            switch (i)
            {
                case 0:
                    return this.Image0;
                case 1:
                    return this.Image1;
                case 2:
                    return this.Image2;
                case 3:
                    return this.Image3;
                case 4:
                    return this.Image4;
                case 5:
                    return this.Image5;
            }
            // Any index outside 0..5 gives null.
            return null;
        }

        // clear text on 1st line, clear image 
        // on all fields
        internal void ClearLinesFields()
        {
            SetLine1(null);

            this.Image0.Source = null;
            this.Image1.Source = null;
            this.Image2.Source = null;
            this.Image3.Source = null;
            this.Image4.Source = null;
            this.Image5.Source = null;
        }

        // make fields of image for teams
        // Each combat group is converted to one team image field
        public void SetupTeamFields(List<CombatGroup> aList, bool aIsMadSci)
        {
            int idx = 0;
            // The list is always six long: objective, four own groups, one enemy. Unused slots are
            // null.
            this.mCgList = CreateDemoObjectiveList(aList, aIsMadSci);
            string prefix = "pack://application:,,,/images";
            string hotName = null;
            for (int i = 0; i < this.mCgList.Count; i++)
            {
                // The list never exceeds FIELD_ENTRIES.
                if (idx >= HotSpotButton.FIELD_ENTRIES)
                    break;
                CombatGroup cg = this.mCgList[i];
                Image img = GetTeamImageFieldByIndex(idx);
                if (cg == null)
                {
                    // Null slots still use up a field, so each entry keeps its fixed position.
                    RectCanvas.FillImage(img, prefix, "Hotspots/emptyMini.png");
                    idx++;
                    continue;
                }
                // The objective check comes first, so a group holding the objective shows a crown
                // whatever its leader's side.
                ColdWarSpyLib.SpyItem item = cg.MembersHasObjective();
                if (item != null)
                {
                    // make crown
                    string path = GetCrownFigurePath(item.SideValue);
                    RectCanvas.FillImage(img, path);
                    idx++;
                    continue;
                }
                // This is the own/opposing split from CreateDemoObjectiveList, negated. With
                // aIsMadSci, communist-led groups count as own.
                if (!IsOwnGroup(cg, aIsMadSci))
                {
                    // opposing group, show a spy icon
                    string path = GetSpyIconPath(cg);
                    RectCanvas.FillImage(img, path);
                    idx++;
                    continue;
                }
                // own group, show the mini image of its mission
                BitmapImage bmp = ColdWarSpyLib.FieldTeam.GetHotMiniImage(cg.Mission, cg.Members[0].OffReadiness, out hotName);
                // Without a mini image idx is not advanced, so the next entry takes this field and
                // later ones shift left.
                if (bmp != null)
                {
                    RectCanvas.FillImage(img, bmp);
                    idx++;
                }
            }
        }

        // An own group is led by a democratic spy, or by a communist one when the city has the
        // Mad Scientist.
        internal static bool IsOwnGroup(CombatGroup aCg, bool aIsMadSci)
        {
            ColdWarSpyLib.SpyItem leader = aCg.GetLeader();
            return leader.IsDemocratic() || (leader.IsCommunist() && aIsMadSci);
        }

        // create a list of team fields with the own groups on top (6 max)
        // This puts the objective on field 1 (if present), up to four own
        // groups on fields 2..5, and an enemy group as sixth field
        private List<BattlegroupLib.CombatGroup> CreateDemoObjectiveList(
                                List<BattlegroupLib.CombatGroup> aList, bool aIsMadSci)
        {
            // Opposing groups collect here, and only one of them is shown, picked by
            // GetEnemyCombatGroup.
            List<BattlegroupLib.CombatGroup> enemyGroups = new List<BattlegroupLib.CombatGroup>();
            BattlegroupLib.CombatGroup objCg = null;
            List<BattlegroupLib.CombatGroup> alliances = new List<BattlegroupLib.CombatGroup>();
            // split when objective
            foreach (BattlegroupLib.CombatGroup cg in aList)
            {
                // If several groups hold an objective, the last one in aList is kept.
                if (cg.MembersHasObjective() != null)
                    objCg = cg;
                else if (IsOwnGroup(cg, aIsMadSci))
                    alliances.Add(cg);
                else
                    enemyGroups.Add(cg);
            }
            // Keeps the first four own groups in input order, then pads with null to exactly four.
            while (alliances.Count > 4)
                alliances.RemoveAt(alliances.Count - 1);
            while (alliances.Count < 4)
                alliances.Add(null);
            // Slot 0 is reserved for the objective even when there is none.
            if (objCg != null)
                alliances.Insert(0, objCg); // at first position
            else
                alliances.Insert(0, null); // at first position

            // find enemy group as last item
            CombatGroup enemyCg = GetEnemyCombatGroup(enemyGroups);
            // The enemy slot always goes last, making six entries in total.
            if (enemyCg != null)
                alliances.Add(enemyCg); 
            else
                alliances.Add(null);

            return alliances;
        }

        // get the first CombatGroup on list that has a communist member
        // which is not an objective, otherwise one with a neutral member
        private BattlegroupLib.CombatGroup GetEnemyCombatGroup(
                        List<BattlegroupLib.CombatGroup> enemyGroups)
        {
            // find in communist groups
            foreach (BattlegroupLib.CombatGroup cg in enemyGroups)
            {
                // This first pass covers every group, so a communist group later in the list wins
                // over a neutral group earlier on.
                foreach (ColdWarSpyLib.SpyItem s1 in cg.Members)
                {
                    // Objective members never decide the choice.
                    if (s1.IsObjective())
                        continue;
                    if (s1.IsCommunist())
                        return cg;
                }
            }
            // in case not found, find any other enemy
            foreach (BattlegroupLib.CombatGroup cg in enemyGroups)
            {
                foreach (ColdWarSpyLib.SpyItem s1 in cg.Members)
                {
                    if (s1.IsObjective())
                        continue;
                    if (s1.SideValue == ColdWarSpyLib.Utility.Side.OTHER)
                        return cg;
                }
            }
            // Null when no group has a communist or neutral non-objective member. The sixth field
            // then shows the empty image.
            return null;
        }

        // path of the crown image for an objective of the given side
        public static string GetCrownFigurePath(ColdWarSpyLib.Utility.Side aSide)
        {
            string prefix = "pack://application:,,,/images/Hotspots";
            // Allied sides share the crown of their main side. Every other side, neutral included,
            // gets the neutral crown.
            switch (aSide)
            {
                case ColdWarSpyLib.Utility.Side.US:
                case ColdWarSpyLib.Utility.Side.NATO:
                    return prefix + "/democrown.png";
                case ColdWarSpyLib.Utility.Side.SOVIET:
                case ColdWarSpyLib.Utility.Side.WARSAWPACT:
                    return prefix + "/commcrown.png";
                default:
                    return prefix + "/neucrown.png";
            }
        }

        // spy icon of a group: the side of an identified communist member,
        // otherwise the neutral icon
        public static string GetSpyIconPath(BattlegroupLib.CombatGroup aCg)
        {
            foreach (ColdWarSpyLib.SpyItem s1 in aCg.Members)
            {
                // Only a communist member identified at least partially decides the icon, and the
                // first such member wins.
                if (s1.IsCommunist() && s1.IdentLevel >= ColdWarSpyLib.SpyItem.IdentificationLevel.PARTIAL)
                    return GetSpyIconPath(s1.SideValue);
            }
            // Otherwise the group shows with the neutral-side icon.
            return GetSpyIconPath(ColdWarSpyLib.Utility.Side.OTHER);
        }

        // path of the spy icon for the given side
        public static string GetSpyIconPath(ColdWarSpyLib.Utility.Side aSide)
        {
            string prefix = "pack://application:,,,/images/Hotspots";
            switch (aSide)
            {
                case ColdWarSpyLib.Utility.Side.US:
                case ColdWarSpyLib.Utility.Side.NATO:
                    return prefix + "/gspy1.png";
                case ColdWarSpyLib.Utility.Side.SOVIET:
                case ColdWarSpyLib.Utility.Side.WARSAWPACT:
                    return prefix + "/bspy1.png";
                default:
                    return prefix + "/gspy1.png";
            }
        }

    }
}
