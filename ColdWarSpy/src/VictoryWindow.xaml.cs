/*
 * Shows the victory status. The turn constructor lists every victory condition of the current game
 * in one of four list boxes, sets a turn or game-over header and shows the total objective score.
 * The parameterless constructor used by XAML sets only the header and the score.
 */
namespace ColdWarSpy
{
    using ColdWarSpyLib;

    /// <summary>
    /// Interaction logic for VictoryWindow.xaml
    /// </summary>
    public partial class VictoryWindow : System.Windows.Window
    {
        /// <summary>
        /// Default Constructor used by XAML
        /// </summary>
        public VictoryWindow()
        {
            this.InitializeComponent();

            this.LoadHeaderLabel(0, 0, true);
            this.DetermineScore();
        }

        public VictoryWindow(int aTurn, bool aIsGameOver)
        {
            this.InitializeComponent();

            foreach (VictoryConditionItem vci in Utility.Work.Victory.Items)
            {
                this.AddObjectiveToLb(vci);
            }

            this.LoadHeaderLabel(aTurn, Utility.Work.mLastTurn, aIsGameOver);
            this.DetermineScore();
        }

        /// <summary>
        /// Named objectives, meaning a figure name starting with "objective" or one of the fixed
        /// names, go to the completed or active list according to IsCompleted. Explosive names
        /// containing "-decoy" skip that branch and are sorted by faction. Items of any faction
        /// other than the two tested are not added.
        /// </summary>
        private void AddObjectiveToLb(VictoryConditionItem vci)
        {
            System.Windows.Shapes.Rectangle rect = SpyItem.GetSpyRectangle(vci.FigureName, vci.SideValue, 0, 1);
            Utility.Faction faction = Utility.SideToFaction(vci.SideValue);

            ObjectiveSummaryUc uc = new ObjectiveSummaryUc(rect, vci.Name, faction, vci.Description, vci.IsSuccess.ToString(), vci.Score);

            if( vci.FigureName.StartsWith("objective") || 
                vci.Name.StartsWith("Defector") ||
                ( vci.Name.StartsWith("Explosive") && !vci.Name.Contains("-decoy")) ||
                vci.Name.StartsWith("Lonely") ||
                vci.Name == "Your Son" ||
                vci.Name == "Royal Agent"
                )
            {
                if (vci.IsCompleted)
                {
                    this.compobjLb.Items.Add(uc);
                }
                else
                {
                    this.actobjLb.Items.Add(uc);
                }
            }
            else if( faction == Utility.Faction.COMMUNIST)
            {
                this.enemySpyLb.Items.Add(uc);
            }
            else if(faction == Utility.Faction.DEMOCRACY)
            {
                this.friendlySpyLb.Items.Add(uc);
            }
        }
              

        /// <summary>
        /// For example, turn 3 with end turn 10 shows "Turn 3/10 Status" in blue. When the game is
        /// over, the header reads "Game Over" in red and the turn numbers are ignored.
        /// </summary>
        public void LoadHeaderLabel(int aTurn, int aEndTurn, bool aIsGameOver)
        {
            if( aIsGameOver)
            {
                this.hdrlabel.Content = "Game Over";
                this.hdrlabel.Foreground = System.Windows.Media.Brushes.Red;                
                return;
            }

            this.hdrlabel.Content = "Turn " + aTurn + "/" + aEndTurn + " Status";
            this.hdrlabel.Foreground = System.Windows.Media.Brushes.Blue; 
        }

        private void DetermineScore()
        {
            // Score
            int scr = Utility.Work.Victory.GetObjectiveScore();
            this.totalLabelCount.Content = scr.ToString();
        }
    }
}
