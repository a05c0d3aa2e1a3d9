/*
 * Fills a card view with one spy's details. The constructor that takes a spy calls Set right after
 * InitializeComponent, because Set writes to named child elements that only exist once
 * initialization has run. Set turns a stat grid built for the spy into an image keyed by the spy's
 * id. It then fills the name, identification, type, health, mission, level and vulnerability
 * labels, coloring the identification label by how far the spy has been identified.
 */
namespace ColdWarSpy {
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using ColdWarSpyLib;
	using WpfGameLib;
    
	public partial class CardControl : UserControl {
        public CardControl() {
			this.InitializeComponent();
        }

        public CardControl(SpyItem aSpy) {
            this.InitializeComponent();
            this.Set(aSpy);
        }

        /// <summary>
        /// Every element this writes is overwritten on each call, so one card can be reused to show
        /// a different spy.
        /// </summary>
        public void Set (SpyItem aSpy) {
            string identFigure = aSpy.GetIdentFigure();
            Utility.Side identSide = aSpy.GetIdentSide();
            Grid pGrid = SpyItem.CreateSpyStatGrid(aSpy, false, true, false, false);

            string sid = "spy_" + aSpy.IdValue;
            // Only the rectangle's fill is kept and copied onto the Image element; the rectangle
            // itself is not placed in this control.
            Rectangle pRect = RectCanvas.CreateImageRectangle(pGrid, sid, sid);
            Image.Fill = pRect.Fill;

            string name = aSpy.GetIdentName();
            spyNameLabel.Content = name + " (" + aSpy.GetGenderAbbrev() + ")";
            spyNameLabel.Foreground = Brushes.Blue;

            string level = "UNKNOWN";
            string specialty = "UNKNOWN";
            // Colors run from dark red for partial identification to green for full, and any other
            // level falls to the default red.
            switch (aSpy.IdentLevel) {
                case SpyItem.IdentificationLevel.PARTIAL:
                identLabel.Foreground = Brushes.DarkRed;
                break;

                case SpyItem.IdentificationLevel.MODERATELY:
                identLabel.Foreground = Brushes.Brown;
                break;

                case SpyItem.IdentificationLevel.MOSTLY:
                identLabel.Foreground = Brushes.DarkGoldenrod;
                break;

                case SpyItem.IdentificationLevel.FULLY:
                identLabel.Foreground = Brushes.Green;
                break;

                default:
                identLabel.Foreground = Brushes.Red;
                break;
            }
            identLabel.Content = aSpy.IdentLevelString();
            spyDescLabel.Content = aSpy.GetAgentTypeString();
            
            healthLabel.Content = aSpy.GetHpString(false);
            missionLabel.Content = "Mission: " + aSpy.GetMissionString();
            level = aSpy.GetExperienceString() + " (" + aSpy.ExpPoints + ")";
            specialty = aSpy.GetSpecialtyString();
            spyLevelLabel.Content = "Level: " + level + "   Specialty: " + specialty;
            // Passes the spy's own identification level, the same value that chose the label color
            // above.
            vul1Label.Content = "Vulnerabilities: " + aSpy.GetVulString(aSpy.IdentLevel);
        }
	}
}
