using System.Collections.Generic;

namespace BattlegroupLib
{
    /// <summary>
    /// A combat group together with the canvas position of its box on the battle screen.
    /// </summary>
    public class HsTeam
    {
        public CombatGroup Cg;
        public int X;
        public int Y;

        public HsTeam()
        {
            Cg = null;
            X = 0;
            Y = 0;
        }

        public HsTeam(CombatGroup aCg, int aX, int aY)
        {
            Cg = aCg;
            X = aX;
            Y = aY;
        }

        // called for setup of HsForm
        public static void SetTeamLocations(List<HsTeam> aDemoTeams, List<HsTeam> aCommTeams)
        {
            // Boxes run across at 100-pixel steps from 100, with demo teams at Y 50 and comm teams
            // at Y 200.
            int offsetX = 100;
            for (int i = 0; i < aDemoTeams.Count; i++)
            {
                aDemoTeams[i].SetCoordinates(offsetX, 50);
                offsetX += 100;
            }
            offsetX = 100;
            for (int j = 0; j < aCommTeams.Count; j++)
            {
                aCommTeams[j].SetCoordinates(offsetX, 200);
                offsetX += 100;
            }
        }

        // aX and aY are in canvas coodinates
        private void SetCoordinates(int aX, int aY)
        {
            X = aX;
            Y = aY;
        }

        /// <summary>
        /// Called for setup of HsForm.
        /// Initializes a list of 6 demo and 6 comm teams which are empty.
        /// Places the demo group top of the display and the communists
        /// second row with one box across each line seperated by 100 pixels.
        /// </summary>
        public static void CreateTeamLocations(out List<HsTeam> aDemoTeams, out List<HsTeam> aCommTeams, out HsTeam aObjTeam)
        {
            aDemoTeams = new List<HsTeam>();
            aCommTeams = new List<HsTeam>();
            // The objective box sits at 420,130, between the demo row and the comm row.
            aObjTeam = new HsTeam(null, 420, 130);
            int offsetX = 100;
            for (int i = 0; i < 6; i++)
            {
                aDemoTeams.Add(new HsTeam(null, offsetX, 50));
                aCommTeams.Add(new HsTeam(null, offsetX, 200));
                offsetX += 100;
            }
        }

        // used in the final rendering of the combat groups
        public static List<HsTeam> CreateFromCombatGroups(List<CombatGroup> demoTeams)
        {
            List<HsTeam> rslt = new List<HsTeam>();
            foreach (CombatGroup cg in demoTeams)
            {
                rslt.Add(new HsTeam(cg,0,0));
            }
            return rslt;
        }
    }
}
