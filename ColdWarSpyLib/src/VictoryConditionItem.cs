/*
 * Holds the state of one victory condition (name, outcome, completion flag, figure, side, score
 * and description), plus a set of string constants that name targets. Items can be built empty,
 * from explicit values, or copied from another item. MarkTimedOut closes an unfinished condition
 * and picks its outcome and score from the side and the name. Only MarkTimedOut reads the
 * constants, and it checks just TARGETMAD.
 */
namespace ColdWarSpyLib
{
    public class VictoryConditionItem {
        /// <summary>
        /// Display names for targets; MarkTimedOut compares Name against TARGETMAD to treat that
        /// target as a failure whatever its side.
        /// </summary>
        public const string TARGETARCTIC = "Arctic Base";
        public const string TARGETCOM = "Commissar";
        public const string TARGETMAD = "Mad Scientist";
        public const string TARGETCUBAN = "The Cuban";
        public const string TARGETOPPOSITION = "Budget Opposition Meeting";
        public const string TARGETOPEC = "OPEC Expansion";
        public const string TARGETREACTOR = "Delicate Reactor";
        public const string TARGETDEFECTOR = "Defector Chapman";
        public const string TARGETDIP = "Diplomat";
        public const string TARGETEXPLOSIVEF = "Explosive Annie";
        public const string TARGETEXPLOSIVEM = "Explosive Al";
        public const string TARGETCITYHALL = "City Hall";
        public const string TARGETPOWERPLANT = "Power Plant";
        public const string TARGETRR = "Helsinki Railroad";
        public const string TARGETSKI = "Ski Industry";
        public const string TARGET_LINCOLN = "Lincoln Monument";
        public const string TARGET_WASHMONUMENT = "Washington Monument";
        public const string TARGETLONELYA = "Lonely Annjulie";
        public const string TARGETG = "Mastermind";
        public const string TARGETKGB = "KGB Leader";
        public const string TARGETMAR = "PM Thatcher";
        public const string TARGETMONEY = "Money Masters";
        public const string TARGETPRESK = "Pres Kennedy";
        public const string TARGETPRESR = "Pres Reagan";
        public const string TARGETPOWER = "Power Woman";
        public const string TARGETRETIRED = "Retired Spy";
        public const string TARGETGREEK1 = "Greek Actress";
        public const string TARGETGREEK2 = "Greek Collaborator";
        public const string TARGET_SON_AGENT = "Your Son";
        public const string TARGET_ROYAL_AGENT = "Royal Agent";
        public const string TARGETSON = "Son";
        public const string TARGETP = "The Pope";
        public const string TARGETTAX = "Tax Protest";
        public const string TARGETVOLCANO = "Dormant Volcano";
        public const string TARGETWAR = "War Protest";
        public const string TARGETSOVARMOR = "Soviet Armor";
        public const string TARGETWPARMOR = "Warsaw Pact Armor";
        public const string TARGETUNIX = "UNIX OS Inventor";

        public string Name { get; set; }
        public Utility.TriState IsSuccess { get; set; }
        public string FigureName { get; set; }
        public bool IsCompleted { get; set; }
        public Utility.Side SideValue { get; set; }
        public int Score { get; set; }
        public string Description { get; set; }
        
        /// <summary>
        /// Defaults give empty strings, side OTHER, score 0 and UNDECIDED. Calling MarkTimedOut on
        /// such an item only sets IsCompleted: the name is not TARGETMAD and the side is neither
        /// group, so it stays UNDECIDED at 0.
        /// </summary>
        public VictoryConditionItem() {
            Name = "";
            IsSuccess = Utility.TriState.UNDECIDED;
            IsCompleted = false;
            FigureName = "";
            SideValue = Utility.Side.OTHER;
            Score = 0;
            Description = "";
        }

        public VictoryConditionItem(string aName, Utility.TriState aIsSuccess, bool aIsCompleted, string aFigureName, Utility.Side aSide, int aScore, string aDescription) {
            Name = aName;
            IsSuccess = aIsSuccess;
            IsCompleted = aIsCompleted;
            FigureName = aFigureName;
            SideValue = aSide;
            Score = aScore;
            Description = aDescription;
        }

        /// <summary>
        /// Every property is a string, enum, bool or int, so the copy holds no mutable object in
        /// common with aFrom. A null aFrom throws NullReferenceException.
        /// </summary>
        public VictoryConditionItem(VictoryConditionItem aFrom) {
            Name = aFrom.Name;
            IsSuccess = aFrom.IsSuccess;
            IsCompleted = aFrom.IsCompleted;
            FigureName = aFrom.FigureName;
            SideValue = aFrom.SideValue;
            Score = aFrom.Score;
            Description = aFrom.Description;
        }

        /// <summary>
        /// Set this specific vicory condition to timed out.
        /// </summary>
        public void MarkTimedOut() {
            // A condition that is already completed keeps its outcome and score, so a second call
            // changes nothing.
            if (IsCompleted) return;

            IsCompleted = true;
            // NATO or US sides count as a success worth 10 when time runs out. This test runs
            // first, so a NATO item named TARGETMAD still succeeds with 10.
            if (SideValue == Utility.Side.NATO || SideValue == Utility.Side.US) {
                IsSuccess = Utility.TriState.SUCCESS;
                Score = 10;
            } else if (SideValue == Utility.Side.WARSAWPACT || SideValue == Utility.Side.SOVIET || Name == TARGETMAD) {
                IsSuccess = Utility.TriState.FAIL;
                Score = -10;
            } else {
                // Every remaining side ends completed but undecided, scoring 0.
                IsSuccess = Utility.TriState.UNDECIDED;
                Score = 0;
            }
        }
    }
}
