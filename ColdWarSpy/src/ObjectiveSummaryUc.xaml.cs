/*
 * Builds one summary row for an objective: the caller's rectangle is placed at the top-left of
 * grid gc, and three labels show the name with its faction, the objective text and the colored
 * result with its points; the parameterized constructor fixes the width at 700 before calling
 * Init.
 */
using WpfGameLib;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using NLog;

namespace ColdWarSpy
{
    public partial class ObjectiveSummaryUc : UserControl
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ObjectiveSummaryUc()
        {
            InitializeComponent();
        }

        public ObjectiveSummaryUc(System.Windows.Shapes.Rectangle aImageRect, string aName,
            ColdWarSpyLib.Utility.Faction aFaction, string aObjective, string aResult, int aPoints)
        {
            InitializeComponent();
            this.Width = 700;
            Init(aImageRect, aName, aFaction, aObjective, aResult, aPoints);
        }

        public void Init(Rectangle aImageRect, string aName, 
                        ColdWarSpyLib.Utility.Faction aFaction, string aObjective, 
                        string aResult, int aPoints)
        {
            // A WPF element can have only one logical parent, so the rectangle passed in must not
            // already sit in another panel.
            this.gc.Children.Add(aImageRect);
            RectCanvas.SetPosition(aImageRect, 0, 0);
            line1.Content = aName + "  (" + aFaction + ")";
            line2.Content = aObjective;
            // The match is exact and case-sensitive, so any other string, or null, gets blue.
            if (aResult == "SUCCESS")
                line3.Foreground = Brushes.Green;
            else if (aResult == "FAIL")
                line3.Foreground = Brushes.Red;
            else
                line3.Foreground = Brushes.Blue;
            // For example, "FAIL" with 5 points shows "FAIL   ---   5 points" in red.
            line3.Content = aResult + "   ---   " + aPoints + " points";
        }

    }
}
