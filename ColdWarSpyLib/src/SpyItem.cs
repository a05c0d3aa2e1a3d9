/*
 * Models one spy or objective unit in the game: its identity, side, mission, health, readiness,
 * experience and mission outcomes, plus the WPF sprite that draws it. Many getters filter what is
 * shown through IdentLevel, returning a public name, a generic figure, an unknown side or
 * "UNKNOWN" until the unit is identified enough. Mission checks compare this spy's side with a
 * target's side and look for the needed entry in the target's Vulnerables list. CreateSpyStatGrid
 * builds a stat card from those filtered getters. Set, ToXML, FromXML and ReadFile copy or persist
 * state, while ImageRect is left out of XML and has to be rebuilt by FillSprite or
 * SetOurSpriteRect. Shared game state such as the turn, the rule set and the location list is read
 * from Utility.Work.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using WpfGameLib;
using CommonLib;
using NLog;
using Bitmap = System.Drawing.Bitmap;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Mutable unit record used by map, battle and save code. XmlSerializer needs the public
    /// parameterless constructor, which fills placeholder values through Reset before the XML
    /// values are applied.
    /// </summary>
    [Serializable]
	public class SpyItem
	{
		/// <summary>
		/// Also the default HitPoints and Resistance set in Reset (100), and the width of the
		/// centre column of the stat card.
		/// </summary>
		public const int SpyImageWidth = 100;
        /// <summary>
        /// Matches the stat card columns built in CreateStatRowsColumns: 10 + 100 + 10 = 120.
        /// </summary>
        public const int SpyStatWidth = 120;
        /// <summary>
        /// Matches the full card rows: 105 + 4 * 15 = 165. A basic card uses 165 - 60 = 105, which
        /// is exactly the picture row.
        /// </summary>
        public const int SpyStatHeight = 165;
        /// <summary>
        /// IsReadyToPromote compares ExpPoints (plus 2 for communist sides) against these
        /// thresholds. A level 1 spy needs 6 points and a level 2 spy needs 10.
        /// </summary>
        public const int EXP_TO_LEVEL2 = 6;
        public const int EXP_TO_LEVEL3 = 10;

        /// <summary>
        /// ChangeSide turns an OBJECTIVE into an AGENT. Objectives show as faction objectives and
        /// report no mission, experience or specialty.
        /// </summary>
        public enum UnitType
		{
			AGENT, OBJECTIVE
		}

		public enum MissionType
		{
			/// <summary>
			/// Also used for Specialty. NONE means no current mission, and ORDER has no specialty
			/// icon.
			/// </summary>
			ASSASSINATE, DEFEND, SUPPORT, TRAVEL, DISTRACT, KIDNAP, SEDUCE, INVESTIGATE, ORDER, WRECK, NONE
		}

        public enum Gender
        {
            MALE, FEMALE
        }

        /// <summary>
        /// The declaration order is relied on. ExposeSpy compares levels with &lt;= and &lt;, so a
        /// unit's level only rises, from UNDETECTED up to FULLY.
        /// </summary>
        public enum IdentificationLevel
        {
            UNDETECTED, UNIDENTIFIED, PARTIAL, MODERATELY, MOSTLY, FULLY
        }

        public enum Vulnerability
        {
            ASSASSINATION, DISTRACTION, KIDNAPPING, SEDUCTION_BY_MALE, SEDUCTION_BY_FEMALE, SEDUCTION_BY_BOTH, INVESTIGATION, WRECKING
        }

        /// <summary>
        /// The values are ordered so GetStatusMark can compare with &gt;. Only SUCCESS exceeds
        /// GOTAWAY.
        /// </summary>
        public enum KidnapResults
        {
            FAIL = -1, SHOT = 30, GOTAWAY = 100, SUCCESS = 140
        }

        /// <summary>
        /// Ordered like KidnapResults. Only SUCCESS exceeds GOTAWAY, and that gives the WRECKED
        /// mark.
        /// </summary>
        public enum WreckResults
        {
            FAIL = -1, SHOT = 30, GOTAWAY = 100, SUCCESS = 140
        }

        /// <summary>
        /// Ordered outcome values, with FAIL as the default set by Reset.
        /// </summary>
        public enum InvestigateResults
        {
            FAIL = -1, SHOT = 30, NOEFFECT = 60, PARTIAL = 100, SUCCESS = 140
        }

        /// <summary>
        /// Ordered outcomes. Anything above NEUTRAL (CONVERT_TEMP, CONVERT) gives the SEDUCED mark,
        /// and exactly NEUTRAL gives SEDUCED_NEUTRAL.
        /// </summary>
        public enum SeductionResults
        {
            FAIL = -1, SHOT = 30, REJECTED = 100, NEUTRAL = 140, CONVERT_TEMP = 160, CONVERT = 180
        }

		/// <summary>
		/// Card overlay states chosen by GetStatusMark. GetMarkColor turns each one into a letter
		/// and a brush, and NONE gives empty text.
		/// </summary>
		public enum StatusMarks
		{
		    KILLED,
            KIDNAPPED,
            WRECKED,
            INVESTIGATED,
            SEDUCED,
            SEDUCED_NEUTRAL,
		    INEFFECTIVE,
            NONE
		}

        /// <summary>
        /// Not serialized, so a deserialized item has no sprite until FillSprite or
        /// SetOurSpriteRect runs. Set(SpyItem) copies this reference, so copies share one sprite
        /// object.
        /// </summary>
        [XmlIgnore]
		public SpriteAnimatedSequenceImage ImageRect = null;
        /// <summary>
        /// SetCommon and Set build a fresh list from the source, so the caller's list is not
        /// shared. HasVulnerability and the TargetIs... checks search it.
        /// </summary>
        public List<Vulnerability> Vulnerables { get; set; }
        /// <summary>
        /// Map coordinates. AdjustPositionFromMap converts them to a canvas position for ImageRect.
        /// </summary>
        public Point AbsoluteLocation { get; set; }
        public IdentificationLevel IdentLevel { get; set; }
        public UnitType UnType { get; set; }
		public string FigureName { get; set; }
		public string PublicFigureName { get; set; }
		/// <summary>
		/// Set and SetCommon replace this with a new SpyHistoryList built from the source list.
		/// IsRecentArrival reads the last move from it.
		/// </summary>
		public SpyHistoryList History { get; set; }
        [XmlIgnore]
		public int Score = 0;
        /// <summary>
        /// Reset sets these four outcome fields to FAIL. GetStatusMark reads them to pick the card
        /// overlay.
        /// </summary>
        public InvestigateResults InvestigateResultsValue { get; set; }
        public KidnapResults KidnapResultsValue { get; set; }
        public WreckResults WreckResultsValue { get; set; }
        public SeductionResults SeductionResultsValue { get; set; }
		
		public bool OrderedAlly { get; set; }  // order given by player for ally to follow mission
        public bool DoAttack { get; set; } // player-controlled attack item
        public string Target { get; set; } // for general spy ops
        /// <summary>
        /// Zeroed by Reset and SetCommon, and copied by Set.
        /// </summary>
        public int IsBusy { get; set; } // for missions
        /// <summary>
        /// SetCommon sets HitPoints and MaxHitPoints from the same argument, so a newly set unit
        /// starts at full health.
        /// </summary>
        public int HitPoints { get; set; }
        public int MaxHitPoints { get; set; }
        public int Resistance { get; set; }
        public int MaxResistance { get; set; }
        public bool IsTriggered { get; set; }
		/// <summary>
		/// Shown as a percentage on the card and in GetSummary. A value below 1 on an attack or
		/// SUPPORT mission gives the INEFFECTIVE mark.
		/// </summary>
		public int OffReadiness { get; set; }
        /// <summary>
        /// Reset and TeleportSpy return this to 20.
        /// </summary>
        public int DefReadiness { get; set; }
        public MissionType Specialty { get; set; }
        /// <summary>
        /// Level 2 and 3 get star icons. IsReadyToPromote only promotes from levels 1 and 2.
        /// </summary>
        public int ExpLevel { get; set; }
        /// <summary>
        /// Reset sets this to 0 but leaves ExpLevel untouched.
        /// </summary>
        public int ExpPoints { get; set; } // points towards the next level

		private int mId;
		public int IdValue
		{
			get { return mId; }
			set { mId = value;  }
		}

		private string mName;
		public string NameValue
		{
			get { return mName; }
		    set { mName = value;  }
		}
        public string PublicNameValue { get; set; }

        /// <summary>
        /// A public field rather than a property. XmlSerializer still writes it, because it
        /// serializes public fields as well.
        /// </summary>
        public Gender GenderValue;

		private Point mLocation;
		public Point LocationValue
		{
			get { return mLocation; }
			set { mLocation = value; }
		}

        private Utility.Side mSide;
		public Utility.Side SideValue
        {
			get { return mSide; }
			set { mSide = value; }
		}

        /// <summary>
        /// Compared with SideValue to mark defectors. GetAgentTypeString does this when the rule
        /// set is above 3, and AddLoyaltyIcon when the rule set is 4 or more.
        /// </summary>
        public Utility.Side OrigSideValue { get; set; }

        private MissionType mMission;
		public MissionType MissionValue
		{
			get { return mMission; }
			set { mMission = value; }
		}

		public static string CLASS_NAME = typeof(SpyItem).ToString();
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        
		/// <summary>
		/// Used by XmlSerializer and FromXML. Reset leaves placeholder names, id -1 and no sprite.
		/// </summary>
		public SpyItem()
		{
		   Reset();
		}
		
		/// <summary>
		/// Reset first, then Set, which copies the values, builds the sprite, adds it to aCanvas
		/// and moves it to the map position.
		/// </summary>
		public SpyItem(RectCanvas aCanvas, int aId, string aName, string aPublicName, SpyHistoryList aHistory, List<Vulnerability> aVulnerables, Gender aGender, SpyItem.MissionType aSpecialty, int aExpLevel, int aExpPoints,
            UnitType aUnType, string aFigureName, string aPublicFigureName, Point aLocation, Utility.Side aSide, Utility.Side aOrigSide, MissionType aMission, string aMissionArg1, 
            BitmapImage aBi, int aMaxHp, int aMaxResist, SpyItem.IdentificationLevel aIdentLevel, int aOffReadiness, int aDefReadiness,
            SeductionResults aSeductionResultsValue, KidnapResults aKidnapResultsValue, WreckResults aWreckResultsValue, InvestigateResults aInvestigateResultsValue)		
		{
            Reset();
            Set(aCanvas, aId, aName, aPublicName, aHistory, aVulnerables, aGender, aSpecialty, aExpLevel, aExpPoints, aUnType, aFigureName, aPublicFigureName, aLocation, 
                aSide, aOrigSide, aMission, aMissionArg1, aBi, aMaxHp, aMaxResist, aIdentLevel, aOffReadiness, aDefReadiness,
                aSeductionResultsValue, aKidnapResultsValue, aWreckResultsValue, aInvestigateResultsValue);
		}
		
		/// <summary>
		/// Reset is not called here. Set(null) resets, and otherwise every field except Score is
		/// copied, including the shared ImageRect reference.
		/// </summary>
		public SpyItem(SpyItem aItem)
		{
            Set(aItem);
		}
		
		// create a clone of item in the Battle Station (at this Location)
		public SpyItem(RectCanvas aCanvas, SpyItem aItem, Point aPt, bool aIsTargeted)
		{
            // The source's current HitPoints and Resistance are passed as maxima, so SetCommon
            // sets both current and max to them. The next line restores the real maxima. For
            // example, a 40/100 source first becomes 40/40 and then 40/100.
            SetCommon(aItem.IdValue, aItem.NameValue, aItem.PublicNameValue, aItem.History, aItem.Vulnerables, aItem.GenderValue, aItem.Specialty, aItem.ExpLevel, aItem.ExpPoints, aItem.UnType, aItem.FigureName, aItem.PublicFigureName,
                aItem.SideValue, aItem.OrigSideValue, aItem.MissionValue, aItem.Target, aPt, aItem.HitPoints, aItem.Resistance, aItem.IdentLevel, aItem.OffReadiness, aItem.DefReadiness, 
                aItem.SeductionResultsValue, aItem.KidnapResultsValue, aItem.WreckResultsValue, aItem.InvestigateResultsValue);
            // Must follow SetCommon, which overwrites both maxima.
            MaxHitPoints = aItem.MaxHitPoints; MaxResistance = aItem.MaxResistance;

            // A full card showing readiness, not location, and HP with its category.
            bool basicPic = false;
			bool hpOnly = false;
            bool showLocation = false;
			
            Grid gr = CreateSpyStatGrid(aItem, aIsTargeted, basicPic, showLocation, hpOnly);
			
			// Copied separately because SetCommon does not set DoAttack.
			DoAttack = aItem.DoAttack;

            // used by BattleStation
            string name = "spy_" + mId;
			// Uses the same "spy_" + id pattern that GetSpyFromSprite compares with a Rectangle's
			// Name.
			Rectangle r = RectCanvas.CreateImageRectangle(gr, name, name);
            ImageRect = new SpriteAnimatedSequenceImage(r);
            string rectTag;
			// Places the card at aPt rather than at the map position.
			ImageRect.AddAnimationToCanvas(aCanvas, ImageRect.Name, aPt.X, aPt.Y, 3, out rectTag);
		}

		/// <summary>
		/// Returns null when no spy in aList has the Target name. Otherwise it returns that spy's
		/// name as filtered by its own IdentLevel.
		/// </summary>
		public string GetIdentTarget(SpyList aList)
		{
			SpyItem targetSpy = aList.GetSpyByName(Target);
			if (targetSpy == null) return null;
		    return targetSpy.GetIdentName();
		}

        /// <summary>
        /// Returns the public name while UNDETECTED or UNIDENTIFIED, or while PARTIAL and the real
        /// name contains "-decoy". For example, PARTIAL "X-decoy" shows the public name, but
        /// MODERATELY shows "X-decoy". NameValue must be non-null when the level is PARTIAL, since
        /// Contains is called on it.
        /// </summary>
        public string GetIdentName()
        {
            if ((IdentLevel == IdentificationLevel.UNDETECTED) || (IdentLevel == IdentificationLevel.UNIDENTIFIED) ||
                ((IdentLevel == IdentificationLevel.PARTIAL) && NameValue.Contains("-decoy")))
            {
                return PublicNameValue;
            }
            return NameValue;
        }

		/// <summary>
		/// Reports UNKNOWN until the spy reaches at least PARTIAL.
		/// </summary>
		public Utility.Side GetIdentSide()
		{
			if ((IdentLevel == IdentificationLevel.UNDETECTED) || (IdentLevel == IdentificationLevel.UNIDENTIFIED)) return Utility.Side.UNKNOWN;
		    return SideValue;
		}
        
        public Utility.Side GetIdentFigureSide()
        {
            return GetIdentFigureSide(SideValue, IdentLevel, GenderValue);
        }

        /// <summary>
        /// Below PARTIAL the side comes from gender alone (male gives SOVIET, female gives
        /// WARSAWPACT), so the generic figure is drawn in a fixed colour set.
        /// </summary>
        public static Utility.Side GetIdentFigureSide(Utility.Side aSide, IdentificationLevel aIdent, Gender aGender)
        {
            if ((aIdent == IdentificationLevel.UNDETECTED) || (aIdent == IdentificationLevel.UNIDENTIFIED))
            {
                if (aGender == Gender.MALE) return Utility.Side.SOVIET;
                return Utility.Side.WARSAWPACT;
            }
            return aSide;
        }

		public string GetIdentFigure()
		{
            return GetIdentFigure(FigureName, IdentLevel, GenderValue);
		}

        /// <summary>
        /// Below PARTIAL the real figure is hidden behind "genericmale" or "genericfemale", chosen
        /// by gender.
        /// </summary>
        public static string GetIdentFigure(string aFigureName, IdentificationLevel aIdent, Gender aGender)
        {
            if ((aIdent == IdentificationLevel.UNDETECTED) || (aIdent == IdentificationLevel.UNIDENTIFIED))
            {
                if (aGender == Gender.MALE) return "genericmale";
                return "genericfemale";
            }
            return aFigureName;
        }

		// get a unique Id number ...
		public static int GetNextSpyId(LocationList aLocations)
		{
			// Takes the highest id over all spies in every location and adds one. Ids 0, 3 and 7
			// give 8, gaps are never reused, and no spies gives 0. Placeholder ids of -1 never
			// raise the maximum.
			int maxId = -1, n;
			List<SpyItem> allSpies = aLocations.GetAllSpies();
			foreach (SpyItem spy in allSpies)
			{
				n = spy.IdValue;
				if (n > maxId) maxId = n;
			}
			return maxId + 1;
		}

		/// <summary>
		/// Sets defaults only. Specialty, ExpLevel, OrderedAlly, IsTriggered and Score are left as
		/// they were.
		/// </summary>
		public void Reset()
		{
			mId = -1;
			mName = "unused1";
            PublicNameValue = "unused2";
            IdentLevel = IdentificationLevel.FULLY;
            History = new SpyHistoryList();
            GenderValue = Gender.MALE;
            UnType = UnitType.AGENT;
            Vulnerables = new List<Vulnerability>();
            FigureName = "unknown";
            PublicFigureName = "unknown";
            mLocation = new Point(0, 0);
            AbsoluteLocation = new Point(0, 0);
            mSide = Utility.Side.OTHER;
            OrigSideValue = Utility.Side.OTHER;
            mMission = MissionType.NONE;
            Target = null;
            ImageRect = null;
            HitPoints = SpyImageWidth;
            MaxHitPoints = HitPoints;
            Resistance = SpyImageWidth;
            MaxResistance = Resistance;
            IsBusy = 0;
            OffReadiness = 0;
            DefReadiness = 20;
            DoAttack = false;
            KidnapResultsValue = KidnapResults.FAIL;
            WreckResultsValue = WreckResults.FAIL;
            SeductionResultsValue = SeductionResults.FAIL;
            InvestigateResultsValue = InvestigateResults.FAIL;
            ExpPoints = 0;
		}
		
		/// <summary>
		/// SetCommon must run first, because the sprite name uses NameValue. The sprite must exist
		/// before it is added to the canvas and positioned. The rectangle is added at 0,0 and then
		/// moved to AbsoluteLocation by AdjustPositionFromMap. The position argument goes to
		/// AbsoluteLocation, and mLocation is not changed.
		/// </summary>
		public void Set(RectCanvas aCanvas, int aId, string aName, string aPublicName, SpyHistoryList aHistory, List<Vulnerability> aVulnerables, Gender aGender, MissionType aSpecialty, int aExpLevel, int aExpPoints,
            UnitType aUnType, string aFigureName, string aPublicFigureName, Point aAbsoluteLocation, Utility.Side aSide, Utility.Side aOrigSide, MissionType aMission, string aMissionArg1, BitmapImage aBi, 
            int aMaxHp, int aMaxResist, SpyItem.IdentificationLevel aIdentLevel, int aOffReadiness, int aDefReadiness,
            SeductionResults aSeductionResultsValue, KidnapResults aKidnapResultsValue, WreckResults aWreckResultsValue, InvestigateResults aInvestigateResultsValue)
		{
			SetCommon(aId, aName, aPublicName, aHistory, aVulnerables, aGender, aSpecialty, aExpLevel, aExpPoints, aUnType, aFigureName, aPublicFigureName, aSide, aOrigSide, aMission, aMissionArg1,
                aAbsoluteLocation, aMaxHp, aMaxResist, aIdentLevel, aOffReadiness, aDefReadiness, aSeductionResultsValue, aKidnapResultsValue,
                aWreckResultsValue, aInvestigateResultsValue);

            string rectTag;
            string nameUS = Utility.SpaceToUnderscore(NameValue);  // get rid of potential XML oddity from space in mName
			
            // The Rectangle's Name becomes "fspy" plus the underscored name, and the id argument
            // is not part of it.
            SetOurSpriteRect(aBi, "fspy" + nameUS, aId);

			ImageRect.AddAnimationToCanvas(aCanvas, ImageRect.Name, 0, 0, 3, out rectTag);

			AdjustPositionFromMap(aCanvas);
		}

		/// <summary>
		/// Copies the values onto this item without touching ImageRect, mLocation, DoAttack or
		/// OrderedAlly. Current HitPoints and Resistance are set equal to the maxima, IsBusy is
		/// cleared, and aMissionArg1 becomes Target.
		/// </summary>
		public void SetCommon(int aId, string aName, string aPublicName, SpyHistoryList aHistory, List<Vulnerability> aVulnerables, Gender aGender,
            MissionType aSpecialty, int aExpLevel, int aExpPoints,
            UnitType aUnType, string aFigureName, string aPublicFigureName, Utility.Side aSide, Utility.Side aOrigSide,
			MissionType aMission, string aMissionArg1, Point aAbsoluteLocation,
            int aMaxHp, int aMaxResist, SpyItem.IdentificationLevel aIdentLevel, int aOffReadiness, int aDefReadiness,
            SeductionResults aSeductionResultsValue, KidnapResults aKidnapResultsValue, WreckResults aWreckResultsValue, InvestigateResults aInvestigateResultsValue)
		{
			mId = aId;
			mName = aName;
            PublicNameValue = aPublicName;
            // A null argument gives an empty list rather than null, so HasVulnerability can always
            // search it.
            Vulnerables = new List<Vulnerability>();
            if (aVulnerables != null)
            {
                foreach (Vulnerability v in aVulnerables)
                {
                    Vulnerables.Add(v);
                }
            }
			IdentLevel = aIdentLevel;
			OffReadiness = aOffReadiness;
            DefReadiness = aDefReadiness;
            History = new SpyHistoryList(aHistory);
			GenderValue = aGender;
			Specialty = aSpecialty;
			ExpLevel = aExpLevel;
			ExpPoints = aExpPoints;
			UnType = aUnType;
			FigureName = aFigureName;
			PublicFigureName = aPublicFigureName;
		    mSide = aSide;
		    OrigSideValue = aOrigSide;
			mMission = aMission;
            Target = aMissionArg1;
			HitPoints = aMaxHp;
			MaxHitPoints = HitPoints;
			Resistance = aMaxResist;
			MaxResistance = Resistance;
			IsBusy = 0;
			AbsoluteLocation = aAbsoluteLocation;
            SeductionResultsValue = aSeductionResultsValue;
            KidnapResultsValue = aKidnapResultsValue;
            WreckResultsValue = aWreckResultsValue;
            InvestigateResultsValue = aInvestigateResultsValue;
        }
		
        /// <summary>
        /// True only for an OTHER side spy whose real name does not start with "Irish", "Polish" or
        /// "Henchman". For example, an OTHER spy named "Polish courier" gives false.
        /// </summary>
        public bool TrueNeutral()
        {
            if (mSide != Utility.Side.OTHER) return false;

            if (mName.StartsWith("Irish") || mName.StartsWith("Polish") || mName.StartsWith("Henchman")) return false;

            return true;
        }

		/// <summary>
		/// A null source resets this item. Otherwise everything is copied except Score, and the
		/// sprite is shared by reference rather than rebuilt.
		/// </summary>
		public void Set(SpyItem aFrom)
		{
			if (aFrom == null) 
			{
				Reset();
				return;
			}
			
			mId = aFrom.mId;

            mName = aFrom.mName;
            PublicNameValue = aFrom.PublicNameValue;
            Vulnerables = new List<Vulnerability>();
            if (aFrom.Vulnerables != null)
            {
                foreach (Vulnerability v in aFrom.Vulnerables)
                {
                    Vulnerables.Add(v);
                }
            }
            History = new SpyHistoryList(aFrom.History);
			UnType = aFrom.UnType;
			FigureName = aFrom.FigureName;
			PublicFigureName = aFrom.PublicFigureName;

			mLocation = aFrom.mLocation;
            AbsoluteLocation = aFrom.AbsoluteLocation; 
		    mSide = aFrom.mSide;
		    OrigSideValue = aFrom.OrigSideValue;
			mMission = aFrom.mMission;
			Target = aFrom.Target;
			ImageRect = aFrom.ImageRect;
			IsBusy = aFrom.IsBusy;
			HitPoints = aFrom.HitPoints;
            MaxHitPoints = aFrom.MaxHitPoints;
			Resistance = aFrom.Resistance;
            MaxResistance = aFrom.MaxResistance;
			GenderValue = aFrom.GenderValue;
			Specialty = aFrom.Specialty;
			ExpLevel = aFrom.ExpLevel;
			ExpPoints = aFrom.ExpPoints;
			OffReadiness = aFrom.OffReadiness;
            DefReadiness = aFrom.DefReadiness;
			DoAttack = aFrom.DoAttack;
			IdentLevel = aFrom.IdentLevel;
            SeductionResultsValue = aFrom.SeductionResultsValue;
            KidnapResultsValue = aFrom.KidnapResultsValue;
            WreckResultsValue = aFrom.WreckResultsValue;
            InvestigateResultsValue = aFrom.InvestigateResultsValue;
		}

		/// <summary>
		/// Null-safe wrapper around ToString for log messages.
		/// </summary>
		public static string ToStringP(SpyItem aValue)
		{
			if (aValue == null) return "null";
		    return aValue.ToString();
		}
		
		/// <summary>
		/// ToMissionString may look up the target spy in Utility.Work.Locations, so that list must
		/// be available when this is called.
		/// </summary>
		public override string ToString()
		{
			return "mId=" + mId + " (" + ExpLevel + "-" + Specialty + "), Busy=" + IsBusy + ", Off=" + OffReadiness +
				", mName ='" + mName +
				"',Type=" + UnType + ", mLocation=" + mLocation + ", mSide=" + mSide +
				", OrSide=" + OrigSideValue + ", mMission=" + ToMissionString() + ", ExpPoints=" + ExpPoints;
		}
		
		/// <summary>
		/// Builds the text first, so nothing is formatted when the logger level filters it out.
		/// </summary>
		public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
		{
            string msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
			logger.Log(aLevel, msg);
		}
		
		public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
		{
			// Returns an empty string when NLog would drop this level, so callers can append it
			// without checking.
			if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";

            StringBuilder result = new StringBuilder();
			
			// TERSE gives one line built from ToString. Any other depth gives a fixed block of
			// four lines.
			if (aDepth == IdLibrary.LogDocDepth.TERSE)
			{
				result.Append(aIndent + aHeader + " " + ToString());
				return result.ToString();
			}

            result.AppendLine(aIndent + aHeader + " SpyItem (" + aDepth + "):");
            result.AppendLine(aIndent + "    mId=" + mId +", mName='" + mName + "', mLocation=" + mLocation);
			result.AppendLine(aIndent + "    mSide=" + mSide + ", mMission=" + mMission);
            result.AppendLine(aIndent + "    End of SpyItem");
			return result.ToString();
		}

		/// <summary>
		/// Serializes the whole item except the [XmlIgnore] members. Any failure is logged and
		/// rethrown wrapped, with the original exception as the inner exception.
		/// </summary>
		public string ToXML()
		{
			XmlSerializer serializer = null;
			
			try 
			{
				serializer = new XmlSerializer(typeof(SpyItem));
				using (StringWriter writer = new IdLibrary.Utf8StringWriter())
				{
				    serializer.Serialize(writer, this);
				    return writer.ToString();
				}
			}
			catch (Exception e)
			{
				logger.Error("ToXML: Exception '" + e + "'");
				throw new Exception("ToXML", e);
			}
		}
		
		/// <summary>
		/// Returns a new object and does not change this one. Null or empty XML gives null, and
		/// ReadFile then resets this item through Set(null).
		/// </summary>
		public SpyItem FromXML(string xml)
		{
		    SpyItem si = null;

		    if (xml != null && xml.Length > 0)
		    {
		        try
		        {
		            XmlSerializer serializer = new XmlSerializer(typeof(SpyItem));
		            si = (SpyItem)serializer.Deserialize(new StringReader(xml));
		        }
		        catch (Exception e)
		        {
		            logger.Error("FromXML: Got exception '" + e + "'");
		            throw new Exception("FromXML", e);
		        }
		    }

		    return si;
		}
		
		/// <summary>
		/// Reports failure by returning false and logging at Info level, instead of throwing.
		/// </summary>
		public bool WriteFile(string fileName)
		{
            try
            {
                using StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
		    return true;
		}
		
		/// <summary>
		/// Replaces this item's values with the file's content through Set. The deserialized item
		/// has no sprite, so ImageRect ends up null; ReadFill then calls FillSprite. An empty file
		/// resets the item and still returns true.
		/// </summary>
		public bool ReadFile(string fileName)
		{
            try
            {
                using StreamReader file = new StreamReader(fileName);
                string xml = file.ReadToEnd();
                file.Close();

                SpyItem si = FromXML(xml);
                Set(si);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
		    return true;
		}

        /// <summary>
        /// Only NATO spies qualify. Once the global ordered-ally flag is set, only the spy already
        /// holding OrderedAlly stays orderable.
        /// </summary>
        public bool IsOrderableAlly()
        {
            if (SideValue != Utility.Side.NATO) return false;

            return (!Utility.Work.mOrderedAlly || OrderedAlly);
        }

		/// <summary>
		/// US and NATO spies show their mission and, for attack or support missions, their
		/// offensive readiness. Other sides show no mission and may show "RECENTLY ARRIVED". The
		/// name, experience, specialty and HP parts are all filtered by IdentLevel.
		/// </summary>
		public string GetSummary()
		{
            string agentType = GetAgentTypeString();
            string hpStr = GetHpString(false);
			string expStr = GetExperienceString() + " (" + ExpPoints + ")";
            string specStr = GetSpecialtyString();
            string dtlStr = "Lv: " + expStr + ", Spec: " + specStr;
            string offRjyStr = (IsAttackOrSupportMission()) ? " (" + OffReadiness + "% ready)" : "";
            bool wasRec = IsRecentArrival(Utility.Work.mTurn);
            string nameStr = GetIdentName();

			if (IsDemocratic())
			{
	            return agentType + " '" + nameStr + "' (" +GetGenderAbbrev(GenderValue) + ", " + dtlStr + ") - " + 
                    hpStr + " - Mission: " + ToMissionString() + offRjyStr;
			}
			return GetAgentTypeString() + " '" + nameStr + "' (" + GetGenderAbbrev(GenderValue) + ", " + dtlStr + ") - " +
                GetHpString(false) + (wasRec ? " - RECENTLY ARRIVED" : "");
		}

        /// <summary>
        /// Uses the unfiltered real name. ExposeSpy sends this only when a spy crosses into PARTIAL
        /// or higher.
        /// </summary>
        public string GetExposeSummary()
        {
            string agentType = GetAgentTypeString();
            return PublicNameValue + " has been exposed as " + agentType + " " + NameValue + "!";
        }

	    /// <summary>
	    /// Recent means fewer than 3 turns since the last recorded move. At turn 10, a last move at
	    /// 8 gives 2 and counts as recent, while a move at 7 gives 3 and does not.
	    /// </summary>
	    private bool IsRecentArrival(int aTurn)
	    {
	        int lastMove = History.GetLastMove();
	        int dt = aTurn - lastMove;
	        return (dt < 3);
	    }

        /// <summary>
        /// Only raises the identification level. It returns early with a null message when aIdent
        /// is not higher. ImageRect must be set, because the sprite fill is redrawn with the newly
        /// revealed figure.
        /// </summary>
        public void ExposeSpy(SpyItem.IdentificationLevel aIdent, RectCanvas aCanvas, out string aMessage)
        {
            aMessage = null;

            if (aIdent <= IdentLevel) return;  // can't be less identified

            SpyItem.IdentificationLevel origIdent = IdentLevel;
            IdentLevel = aIdent;

            string figureName = GetIdentFigure();
            Utility.Side figureSide = GetIdentSide();

            // A message is produced only when crossing from below PARTIAL. UNIDENTIFIED to MOSTLY
            // reports, but PARTIAL to FULLY does not.
            if (origIdent < SpyItem.IdentificationLevel.PARTIAL) aMessage = GetExposeSummary();

            BitmapImage image = GetSpyImage(figureName, figureSide, SpyItem.MissionType.NONE);
            ImageRect.SetFill(image);
            ImageRect.UpdateCanvasFill(aCanvas);
        }
        
		/// <summary>
		/// Objectives show their faction. UNIDENTIFIED spies show "Unknown Side spy", and any other
		/// level shows the side, with "(Defector)" when the rule set is above 3 and the side
		/// differs from the original.
		/// </summary>
		public string GetAgentTypeString()
		{
		    if (IsObjective())
		    {
		        return Utility.SideToFaction(SideValue) + " objective";
		    }

		    if (IdentLevel != IdentificationLevel.UNIDENTIFIED)
		    {
		        if ((Utility.Work.Variations.RuleSetValue > 3) && (SideValue != OrigSideValue))
		        {
		            return SideValue + " spy (Defector)";
		        }
		        return SideValue + " spy";
		    }

		    return "Unknown Side spy";
		}

		/// <summary>
		/// FULLY shows the category and the numbers, or only the numbers when aHpOnly is set.
		/// UNDETECTED and UNIDENTIFIED show "UNKNOWN", and the middle levels show only the
		/// category.
		/// </summary>
		public string GetHpString(bool aHpOnly) 
		{
		    string hpCatStr = GetHpCategoryString(IdentLevel);
			string hpNumStr = "HP " + HitPoints + "/" + MaxHitPoints;
			
		    if (IdentLevel == IdentificationLevel.FULLY)
		    {
		        if (!aHpOnly)
		        {
		            return hpCatStr + " (" + hpNumStr + ")";
		        }
		        return hpNumStr;
		    }
		    if ((IdentLevel == IdentificationLevel.UNDETECTED) || (IdentLevel == IdentificationLevel.UNIDENTIFIED)) return "UNKNOWN";
		    return hpCatStr;
		}

        public string GetMissionString()
        {
            string resultStr;

            if (IsObjective())
            {
                return "NONE";
            }

            // Friendly US/NATO spies, and every spy under rule set 1, show the real mission.
            if ((SideValue == Utility.Side.NATO) || (SideValue == Utility.Side.US) || (Utility.Work.Variations.RuleSetValue == 1))
            {
                // everybody knows friendly missions
                return ToMissionString();
            }
            
            // Unknown missions that require absolute certainty as to what's going on        
		    if ((IdentLevel == IdentificationLevel.UNIDENTIFIED) || (IdentLevel == IdentificationLevel.PARTIAL) ||
		        (IdentLevel == IdentificationLevel.MODERATELY) || (IdentLevel == IdentificationLevel.MOSTLY))
		    {
				return "UNKNOWN";
			}			
			
			return ToMissionString();
		}

        /// <summary>
        /// Objectives report 1, and rule set 1 reports the true level. UNIDENTIFIED and PARTIAL
        /// also report 1, which keeps the stat card free of stars.
        /// </summary>
        public int GetIdentExperience()
        {
            if (IsObjective())
            {
                return 1;
            }
            else if (Utility.Work.Variations.RuleSetValue == 1)
            {
                return ExpLevel;
            }

            if ((IdentLevel == IdentificationLevel.UNIDENTIFIED) || (IdentLevel == IdentificationLevel.PARTIAL))
            {
                return 1;
            }

            return ExpLevel;
        }

        /// <summary>
        /// The text form of GetIdentExperience. The same rules hide the level as "UNKNOWN" instead
        /// of 1.
        /// </summary>
        public string GetExperienceString()
        {
            if (IsObjective())
            {
                return "NONE";
            }
            else if (Utility.Work.Variations.RuleSetValue == 1)
            {
                return ExpLevel.ToString();
            }

            if ((IdentLevel == IdentificationLevel.UNIDENTIFIED) || (IdentLevel == IdentificationLevel.PARTIAL))
            {
                return "UNKNOWN";
            }

            return ExpLevel.ToString();
        }

        /// <summary>
        /// The specialty stays hidden one level longer than experience: through MODERATELY.
        /// </summary>
        public string GetSpecialtyString()
        {
            if (IsObjective())
            {
                return "NONE";
            }
            else if (Utility.Work.Variations.RuleSetValue == 1)
            {
                return Specialty.ToString();
            }

            if ((IdentLevel == IdentificationLevel.UNIDENTIFIED) || (IdentLevel == IdentificationLevel.PARTIAL) ||
                (IdentLevel == IdentificationLevel.MODERATELY))
            {
                return "UNKNOWN";
            }

            return Specialty.ToString();
        }

        /// <summary>
        /// Joins the vulnerabilities with ", ". For example [ASSASSINATION, KIDNAPPING] gives
        /// "ASSASSINATION, KIDNAPPING", and an empty list gives "".
        /// </summary>
        public string GetVulString(IdentificationLevel aIdentLevel)
	    {
            StringBuilder result = new StringBuilder();

            foreach (SpyItem.Vulnerability vul in Vulnerables)
            {
                if (result.Length > 0)
                {
                    result.Append(", " + vul.ToString());
                }
                else
                {
                    result.Append(vul.ToString());
                }
            }

            return result.ToString();
	    }

        /// <summary>
        /// UNIDENTIFIED gets a coarse two-way split at 50%. Every other level gets four bands on
        /// strict &gt;. With a maximum of 100: 95 is Healthy, 80 is Minor Wounds, 50 is Moderate
        /// Wounds, and 40 is Badly Injured because 40 is not above 40.
        /// </summary>
        private string GetHpCategoryString(IdentificationLevel aIdentLevel)
	    {
	        if (aIdentLevel == IdentificationLevel.UNIDENTIFIED)
	        {
	            if (HitPoints > MaxHitPoints*0.5)
	            {
	                return "Healthy";
	            }
	            return "Injured";
	        }

	        if (HitPoints > MaxHitPoints*0.9)
	        {
	            return "Healthy";
	        }
	        if (HitPoints > MaxHitPoints*0.7)
	        {
	            return "Minor Wounds";
	        }
	        if (HitPoints > MaxHitPoints*0.4)
	        {
	            return "Moderate Wounds";
	        }
	        return "Badly Injured";
	    }

        /// <summary>
        /// Unlike GetSummary, this shows the real side and name regardless of IdentLevel.
        /// </summary>
        public string GenerateHelpString()
        {
            string agentType;
            
            if (IsObjective())
            {
                agentType = Utility.SideToFaction(SideValue) + " objective"; // this is true
            }
            else
            {
                agentType = SideValue + " spy";
            }

            return agentType + " '" + NameValue + "' (" + GetGenderAbbrev(GenderValue) + ") - " + ToMissionString();
        }

        public string GetGenericPublicFigureName()
        {
            return GetGenericPublicFigureName(GenderValue);
        }

        /// <summary>
        /// Same generic names as GetIdentFigure uses for units that are not yet identified.
        /// </summary>
        public static string GetGenericPublicFigureName(Gender aValue)
        {
            if (aValue == Gender.MALE) return "genericmale";
            return "genericfemale";
        }

        /// <summary>
        /// Loading replaces ImageRect with null, so the sprite is rebuilt afterwards with the "spy"
        /// prefix.
        /// </summary>
        public bool ReadFill(string aFilename)
        {
            if (!ReadFile(aFilename)) return false;
            return FillSprite("spy");
        }
		
		/// <summary>
		/// Builds ImageRect from the identity-filtered figure and side but does not add it to any
		/// canvas. Callers must place it themselves.
		/// </summary>
		public bool FillSprite(string aPrefix)
		{
			string figureName = GetIdentFigure();
			Utility.Side figureSide = GetIdentSide();

		    int exp = GetIdentExperience();
            
			BitmapImage bi = GetSpyImage(figureName, figureSide, SpyItem.MissionType.NONE);
            if (bi == null) return false;
						
			SetOurSpriteRect(bi, aPrefix, IdValue);
            return true;
		}

		/// <summary>
		/// ImageRect must already exist.
		/// </summary>
		public void SetImageSource(BitmapImage aBi)
		{
            ImageRect.SetShapeImageSource(aBi);
		}

        /// <summary>
        /// Uses the real FigureName and SideValue rather than the filtered ones, with
        /// MissionType.NONE.
        /// </summary>
        public void SetSpyImageAccordingtoMission()
        {
            int ourExp = GetIdentExperience();
            BitmapImage bi = GetSpyImage(FigureName, SideValue, SpyItem.MissionType.NONE);            
            SetImageSource(bi);
        }

		/// <summary>
        /// Spy (could be control agent) converts to another side.
		/// </summary>
		/// <param name="aMessages"></param>
        /// <param name="aCanvas"></param>
		public void ChangeSide(List<string> aMessages, Utility.Side aSideValue, Location aLoc, List<ResultLine> aSummaryMsgs, RectCanvas aCanvas)
		{
			// The message uses the real name.
			aMessages.Add(NameValue + " switches to " + aSideValue);
		    if (IsObjective())
		    {
		        UnType = SpyItem.UnitType.AGENT;
		    }

		    // Any mission and target from the old side are dropped.
		    MissionValue = MissionType.NONE;
            Target = "";

		    string exposeMsg = null;
		    // The side is set before exposing, so the redrawn figure and the later location
		    // refresh use the new side.
		    SideValue = aSideValue;
		    // Moving to OTHER exposes the spy to at least PARTIAL, and moving to a democratic side
		    // exposes it to at least MOSTLY. Moving to a communist side exposes nothing. ExposeSpy
		    // never lowers the level, so a spy that is already identified keeps its level.
		    if (aSideValue == Utility.Side.OTHER)
		    {
				ExposeSpy(SpyItem.IdentificationLevel.PARTIAL, aCanvas, out exposeMsg);  // because they may not stay long enough to be confirmed as Neutral
			}
			else if (Utility.SideToFaction(aSideValue) == Utility.Faction.DEMOCRACY)
			{
				ExposeSpy(SpyItem.IdentificationLevel.MOSTLY, aCanvas, out exposeMsg);
			}
            if (exposeMsg != null) aSummaryMsgs.Add(new ResultLine(exposeMsg));

			aLoc.SetSpyImageAccordingtoMission(this, aCanvas);
		}

        /// <summary>
        /// Next(100) gives 0 to 99. Values 0 to 70 (71 values) give UNIDENTIFIED, so the odds are
        /// 71% UNIDENTIFIED and 29% PARTIAL.
        /// </summary>
        internal static SpyItem.IdentificationLevel RandomIdentToPartial()
        {
            int num = Utility.rnd.Next(100);
            if (num <= 70) return IdentificationLevel.UNIDENTIFIED;
            return IdentificationLevel.PARTIAL;
        }

        public static bool IsObjective(UnitType aUnType)
        {
            return (aUnType == UnitType.OBJECTIVE);
        }

        public bool IsObjective()
        {
            return IsObjective(UnType);
        }

	    /// <summary>
	    /// OTHER belongs to neither IsDemocratic nor IsCommunist.
	    /// </summary>
	    public bool IsDemocratic()
	    {
	        return ((mSide == Utility.Side.US) || (mSide == Utility.Side.NATO));
	    }

	    public bool IsCommunist()
	    {
	        return ((mSide == Utility.Side.SOVIET) || (mSide == Utility.Side.WARSAWPACT));
	    }

        /// <summary>
        /// Every mission except NONE and ORDER needs a target container. The container yields a
        /// location and a spy, and the attack, DEFEND and SUPPORT cases read the spy's fields, so
        /// it must be non-null for them. Targets whose real name starts with "Captured" are
        /// rejected for most attack types. With aIsMadSci, communist targets are rejected for
        /// assassinate, distract, kidnap, seduce and investigate.
        /// </summary>
        public bool IsMissionValid(SpyItem.MissionType aMission, TargetContainer aTarget, bool aIsMadSci)
        {
            Location loc = null;
            SpyItem si = null;

            if ((aTarget == null) && (aMission != MissionType.NONE) && (aMission != MissionType.ORDER)) return false;
            if (aTarget != null) aTarget.ReturnValue(out loc, out si);
			
            switch (aMission)
            {
                case SpyItem.MissionType.ASSASSINATE:
                    if ((si.ToFaction() == Utility.Faction.COMMUNIST) && aIsMadSci) return false;  // MadSci can't be targeted by his ops
                    if (si.NameValue.StartsWith("Captured")) return false;
                    if (!IsNeutralOrEnemy(si)) return false;
                    return si.HasVulnerability(Vulnerability.ASSASSINATION);

                case SpyItem.MissionType.DISTRACT:
                    if ((si.ToFaction() == Utility.Faction.COMMUNIST) && aIsMadSci) return false;  // MadSci can't be targeted by his ops
                    if (si.NameValue.StartsWith("Captured")) return false;
                    if (!IsNeutralOrEnemy(si)) return false;
                    return si.HasVulnerability(Vulnerability.DISTRACTION);

                case SpyItem.MissionType.KIDNAP:
                    if ((si.ToFaction() == Utility.Faction.COMMUNIST) && aIsMadSci) return false; // MadSci can't be targeted by his ops
                    return TargetIsKidnapableByUs(si);

                // WRECK skips both the MadSci and the "Captured" checks and tests only side and
                // vulnerability.
                case SpyItem.MissionType.WRECK:
                    return TargetIsWreckableByUs(si);

                case SpyItem.MissionType.SEDUCE:
                    if ((si.ToFaction() == Utility.Faction.COMMUNIST) && aIsMadSci) return false; // MadSci can't be targeted by his ops
                    if (si.NameValue.StartsWith("Captured")) return false;

                    return TargetIsSeducableByUs(si);

                case SpyItem.MissionType.INVESTIGATE:
                    if ((si.ToFaction() == Utility.Faction.COMMUNIST) && aIsMadSci) return false; // MadSci can't be targeted by his ops
                    if (si.NameValue.StartsWith("Captured")) return false;

                    return TargetIsInvestigatableByUs(si);

                case SpyItem.MissionType.DEFEND:
                    // Objectives can be defended whatever their side.
                    return IsNeutralOrFriendly(si) || si.IsObjective();

                case SpyItem.MissionType.SUPPORT:
                    return TargetIsSupportableByUs(si, aIsMadSci);

                case SpyItem.MissionType.TRAVEL:
                    return (loc != null);

                case SpyItem.MissionType.NONE:
                    // NONE is valid only when the container gives neither a location nor a spy, or
                    // when there is no container at all.
                    return (loc == null) && (si == null);

                case SpyItem.MissionType.ORDER:
                    // Only one ordered ally is allowed at a time.
                    return !Utility.Work.mOrderedAlly;
            }
            return false;
        }

        /// <summary>
        /// FindAll returns an empty list rather than null, so this is true exactly when the
        /// vulnerability appears at least once.
        /// </summary>
        private bool HasVulnerability(Vulnerability aVulnerability)
	    {
	        var list = Vulnerables.FindAll(x => x == aVulnerability);
            return ((list == null) || (list.Count <= 0)) ? false : true;
	    }

		/// <summary>
		/// Six types count as attacks. SUPPORT, DEFEND, TRAVEL, ORDER and NONE do not.
		/// </summary>
		public static bool IsAttackMission(MissionType aMissionType)
		{
		    return ((aMissionType == MissionType.ASSASSINATE) || (aMissionType == MissionType.SEDUCE) ||
		            (aMissionType == MissionType.KIDNAP) || (aMissionType == MissionType.DISTRACT) || 
                    (aMissionType == MissionType.WRECK) || (aMissionType == MissionType.INVESTIGATE));
		}

        public bool IsAttackMission()
        {
            return IsAttackMission(mMission);
        }

        /// <summary>
        /// The same six types as IsAttackMission, plus SUPPORT.
        /// </summary>
        public static bool IsAttackOrSupportMission(MissionType aMissionType)
        {
            return ((aMissionType == MissionType.ASSASSINATE) || (aMissionType == MissionType.SEDUCE) || 
                (aMissionType == MissionType.KIDNAP) || (aMissionType == MissionType.DISTRACT) || 
                (aMissionType == MissionType.WRECK) || (aMissionType == MissionType.SUPPORT) || (aMissionType == MissionType.INVESTIGATE));
        }

        public bool IsAttackOrSupportMission()
        {
            return IsAttackOrSupportMission(mMission);
        }

        /// <summary>
        /// The target must be friendly, or communist when aIsMadSci is set, and must itself be on
        /// an attack or DEFEND mission. For example, a NATO spy cannot support a NATO spy whose
        /// mission is TRAVEL.
        /// </summary>
        public bool TargetIsSupportableByUs(SpyItem si, bool aIsMadSci)
        {
            if (!IsFriendly(si) && !((si.IsCommunist() && aIsMadSci))) return false;

            return ((IsAttackMission(si.MissionValue) || (si.MissionValue == MissionType.DEFEND)));
        }

        /// <summary>
        /// SEDUCTION_BY_BOTH accepts either gender. Otherwise the seducer's gender must match: a
        /// female spy against a target with only SEDUCTION_BY_MALE gives false.
        /// </summary>
        public bool TargetIsSeducableByUs(SpyItem aTargetSpy)
        {
            if (!IsNeutralOrEnemy(aTargetSpy)) return false;

			if (aTargetSpy.HasVulnerability(SpyItem.Vulnerability.SEDUCTION_BY_BOTH))
			{
			    return true;
			}
			if ((GenderValue == Gender.FEMALE) &&
                aTargetSpy.HasVulnerability(SpyItem.Vulnerability.SEDUCTION_BY_FEMALE))
			{
			    return true;
			}
		    if ((GenderValue == Gender.MALE) &&
		        aTargetSpy.HasVulnerability(SpyItem.Vulnerability.SEDUCTION_BY_MALE))
		    {
		        return true;
		    }
		    return false;
		}

        public bool TargetIsKidnapableByUs(SpyItem aTargetSpy)
        {
            if (!IsNeutralOrEnemy(aTargetSpy)) return false;
            return aTargetSpy.HasVulnerability(Vulnerability.KIDNAPPING);
        }

        public bool TargetIsWreckableByUs(SpyItem aTargetSpy)
        {
            if (!IsNeutralOrEnemy(aTargetSpy)) return false;
            return aTargetSpy.HasVulnerability(Vulnerability.WRECKING);
        }

        public bool TargetIsInvestigatableByUs(SpyItem aTargetSpy)
        {
            if (!IsNeutralOrEnemy(aTargetSpy)) return false;

            return aTargetSpy.HasVulnerability(SpyItem.Vulnerability.INVESTIGATION);
        }

	    /// <summary>
	    /// For a US/NATO spy, only US/NATO targets are friendly. For any other spy, the result is
	    /// true unless this spy is communist and the target is not communist. So an OTHER spy
	    /// counts everyone as friendly, and a SOVIET spy against a NATO target gives false.
	    /// </summary>
	    public bool IsFriendly(SpyItem aTarget)
		{
            if ((mSide == Utility.Side.NATO) || (mSide == Utility.Side.US))
            {
                return ((aTarget.SideValue == Utility.Side.NATO) || (aTarget.SideValue == Utility.Side.US));
            }
		    return ((mSide != Utility.Side.WARSAWPACT) && (mSide != Utility.Side.SOVIET)) ||
		           ((aTarget.SideValue == Utility.Side.WARSAWPACT) || (aTarget.SideValue == Utility.Side.SOVIET));
		}

        /// <summary>
        /// NONE and DEFEND also count as leading. Only SUPPORT, TRAVEL and ORDER do not.
        /// </summary>
        public bool IsMissionLeader()
        {
            // SUPPORT, TRAVEL and ORDER are not leading missions.
            return ((mMission == MissionType.NONE) || (mMission == MissionType.DEFEND) || (mMission == MissionType.KIDNAP) || (mMission == SpyItem.MissionType.SEDUCE) ||
                (mMission == MissionType.ASSASSINATE) || (mMission == MissionType.DISTRACT) || (mMission == MissionType.INVESTIGATE) || (mMission == MissionType.WRECK));
        }

        /// <summary>
        /// A null target gives false. A US/NATO spy sees every target that is not US/NATO. Any
        /// other spy sees a target unless both are communist. For example, SOVIET against OTHER
        /// gives true, and SOVIET against WARSAWPACT gives false.
        /// </summary>
        private bool IsNeutralOrEnemy(SpyItem aTarget)
        {
            if (aTarget == null) return false;
            if ((mSide == Utility.Side.NATO) || (mSide == Utility.Side.US))
            {
                return ((aTarget.SideValue != Utility.Side.NATO) && (aTarget.SideValue != Utility.Side.US));
            }
            return (((mSide != Utility.Side.WARSAWPACT) && (mSide != Utility.Side.SOVIET)) ||
                    ((aTarget.SideValue != Utility.Side.WARSAWPACT) && (aTarget.SideValue != Utility.Side.SOVIET)));
        }

        /// <summary>
        /// The mirror of IsNeutralOrEnemy. A US/NATO spy accepts any target that is not communist,
        /// a communist spy rejects US/NATO targets, and an OTHER spy accepts all targets.
        /// </summary>
        private bool IsNeutralOrFriendly(SpyItem aTarget)
        {
            if (aTarget == null) return false;
            if ((mSide == Utility.Side.NATO) || (mSide == Utility.Side.US))
            {
                return ((aTarget.SideValue != Utility.Side.WARSAWPACT) && (aTarget.SideValue != Utility.Side.SOVIET));
            }
            return (((mSide != Utility.Side.WARSAWPACT) && (mSide != Utility.Side.SOVIET)) ||
                    ((aTarget.SideValue != Utility.Side.NATO) && (aTarget.SideValue != Utility.Side.US)));
        }

        /// <summary>
        /// Target must name a destination location. An unknown name shows an error and leaves the
        /// spy in place. This only animates the sprite; mission, history and the actual relocation
        /// are handled by TeleportSpy. The location must have a team for this spy, because its
        /// field image is read.
        /// </summary>
        internal void MoveSpy(RectCanvas aCanvas, Location ourLoc, SpriteAnimatedSequenceList aSpyImages, List<ResultLine> aMessages)
        {
            Location destLoc = Utility.Work.Locations.GetByName(Target);
            if (destLoc == null)
            {
                ResultBox.ShowError("SpyItem.MoveSpy: Unknown dest '" + Target + "'");
                return;
            }

            Utility.Side iSide = GetIdentSide();
            string identName = GetIdentName();
            aMessages.Add(new ResultLine(identName + " (" + iSide + ")  travelled to  " + Target));

            // move this Spy from here to dest ...
            double x1, y1;
            // The animation starts from the sprite's current canvas position.
            aCanvas.GetShapePosition(ImageRect, out x1, out y1);

            // Each unit type, side and mission gets its own spot in the destination city,
            // converted to canvas coordinates.
            Point pDest = RectCanvas.AdjustPositionFromMap(destLoc.GetSpyAbsoluteLocationInCity(UnType, SideValue, MissionValue));
            FieldTeam theTeam = ourLoc.GetTeamBySpy(this);
            if (theTeam.FieldImageRect != null)
            {
                Shape s = aCanvas.FindShape(theTeam.FieldImageRect.TaggedName, true);
                if (s != null) aCanvas.RemoveShape(s);
            }


            logger.Debug("SpyItem.MoveSpy: Adding DoubleAnim to Name '" + ImageRect.Name + "', TaggedName '" + ImageRect.TaggedName + "'");
            // FillBehavior.Stop returns the animated property to its base value when the five
            // seconds end. The callers that drive aSpyImages are expected to place the sprite for
            // good afterwards.
            ImageRect.AddDoubleAnimation(x1, pDest.X, TimeSpan.FromSeconds(5), false, 1, Canvas.LeftProperty, FillBehavior.Stop);
            ImageRect.AddDoubleAnimation(y1, pDest.Y, TimeSpan.FromSeconds(5), false, 1, Canvas.TopProperty, FillBehavior.Stop);
            // Registers the sprite in aSpyImages in its initial state.
            aSpyImages.AddToItems(ImageRect, SpriteAnimatedProperty.AnimStates.INITIAL);
        }
		
		/// <summary>
		/// Does the actual relocation after the travel animation. Target is read before it is
		/// cleared, and the move is written to History at the current turn. The mission, target,
		/// readiness (back to 0 and 20) and DoAttack are reset before aTeleportRtn moves the spy
		/// between locations.
		/// </summary>
		internal void TeleportSpy(Location ourLoc, Action<Location, Location, SpyItem> aTeleportRtn, List<ResultLine> aMessages)
		{
            Location destLoc = Utility.Work.Locations.GetByName(Target);
            if (destLoc == null)
            {
                ResultBox.ShowError("SpyItem.TeleportSpy: Unknown dest '" + Target + "'");
                return;
            }

            History.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.MOVE, Utility.Work.mTurn, "Travelled to " + destLoc.Name, null));

            MissionValue = SpyItem.MissionType.NONE;
            Target = null;
            OffReadiness = 0;
            DefReadiness = 20;
            DoAttack = false;
            aTeleportRtn(ourLoc, destLoc, this);
        }

        /// <summary>
        /// Row 0 holds the crosshairs, the figure, the specialty, star and loyalty icons and the
        /// status mark, all in the centre column. Rows 1 to 3 hold the name, the HP and the
        /// readiness or location line. A basic picture keeps only row 0 and draws no text, marks or
        /// crosshairs.
        /// </summary>
        public static Grid CreateSpyStatGrid(SpyItem aSi, bool aIsTargeted, bool aBasicPic, bool aShowLocation, bool aHpOnly)
        {
            Grid result = new Grid();
            result.Height = (!aBasicPic) ? SpyStatHeight : (SpyStatHeight - (2*30));
            result.Width = SpyStatWidth;
            CreateStatRowsColumns(result, aBasicPic);

            // The crosshairs are added before the figure, so with equal ZIndex the figure is drawn
            // above them in the same cell.
            if (aIsTargeted && !aBasicPic)
            {
                Rectangle rCrossHairs = RectCanvas.CreateImageRectangle("pack://application:,,,/images/crosshairs.png", "pack://application:,,,/images/crosshairs.png", "chair");
                result.Children.Add(rCrossHairs);
                Grid.SetRow(rCrossHairs, 0);
                Grid.SetColumn(rCrossHairs, 1);
            }

            string figureName = aSi.GetIdentFigure();
            Utility.Side figureSide = aSi.GetIdentSide();

            int exp = aSi.GetIdentExperience();
            
            Rectangle rSpy = RectCanvas.CreateImageRectangle(GetSpyImage(figureName, figureSide, SpyItem.MissionType.NONE), aSi.NameValue, "spyfigure");
            result.Children.Add(rSpy);
            Grid.SetRow(rSpy, 0);
            Grid.SetColumn(rSpy, 1);

            string specStr = aSi.GetSpecialtyString();
            // The specialty icon is drawn only once the specialty is visible under the
            // identification rules.
            if ((specStr != "NONE") && (specStr != "UNKNOWN"))
            {
                AddSpecialtyIcon(result, aSi.Specialty, 0, 1);
            }
            // Stars appear only above level 1, and GetIdentExperience reports 1 while the level is
            // hidden.
            if (exp > 1) AddExpLevelIcon(result, exp, 0, 1);
            // AddLoyaltyIcon draws something only for spies whose faction changed, and only from
            // rule set 4.
            if (exp > 0) AddLoyaltyIcon(result, aSi.SideValue, aSi.OrigSideValue, 0, 1);

            if (!aBasicPic)
            {
                AddStatusMark(result, aSi);
                AddNameText(result, aSi);
                AddHpText(result, aSi, aHpOnly);

                TextBlock tb = new TextBlock();
                if (aShowLocation)
                {
                    Location loc = Utility.Work.Locations.GetSpyLocation(aSi.NameValue);
                    tb.Text = ((loc != null) && (loc.Name != null)) ? loc.Name : "unknown"; 
                }
                else
                {
                    // For example, offensive 50 and defensive 20 give "o50/d20%".
                    tb.Text = "o" + aSi.OffReadiness + "/d" + aSi.DefReadiness + "%";
                }
                tb.FontSize = 14;
                tb.FontWeight = FontWeights.Bold;
                tb.Foreground = new SolidColorBrush(Colors.Purple);
                tb.VerticalAlignment = VerticalAlignment.Top;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                result.Children.Add(tb);
                Grid.SetRow(tb, 3);
                Grid.SetColumn(tb, 0);
                Grid.SetColumnSpan(tb, 3);
            }
            return result;
        }

	    /// <summary>
	    /// Only levels 2 and 3 have star images. Any other value adds nothing.
	    /// </summary>
	    private static void AddExpLevelIcon(Grid gr, int aExpLevel, int aRow, int aCol)
	    {
	        Rectangle rect = null;
	        string uri = null;
	        string name = null;
	        if (aExpLevel == 2)
	        {
	            uri = "pack://application:,,,/images/misc/star2.png";
	            name = "star2";
	        }
	        else if (aExpLevel == 3)
	        {
	            uri = "pack://application:,,,/images/misc/star3.png";
	            name = "star3";
	        }
	        if (uri != null)
	        {
	            rect = RectCanvas.CreateImageRectangle(uri, uri, name);
	            rect.HorizontalAlignment = HorizontalAlignment.Right;
	            gr.Children.Add(rect);
	            Grid.SetRow(rect, aRow);
	            Grid.SetColumn(rect, aCol);
	        }
	    }

        /// <summary>
        /// Shows the original faction's figure at the bottom of the cell, and only when the current
        /// faction differs from the original one and the rule set is at least 4.
        /// </summary>
        private static void AddLoyaltyIcon(Grid gr, Utility.Side aSide, Utility.Side aOrigSide, int aRow, int aCol)
        {
            Rectangle rect = null;
            string uri = null;
            string name = null;

            Utility.Faction ourFaction = Utility.SideToFaction(aSide);
            Utility.Faction origFaction = Utility.SideToFaction(aOrigSide);

            if (ourFaction == origFaction) return;
            if (Utility.Work.Variations.RuleSetValue < 4) return;

            switch (origFaction)
            {
                case Utility.Faction.COMMUNIST:
                    uri = "pack://application:,,,/images/hotspots/bspy1.png";
                    name = "bspy";
                    break;

                case Utility.Faction.DEMOCRACY:
                    uri = "pack://application:,,,/images/hotspots/wspy1.png";
                    name = "wspy";
                    break;

                case Utility.Faction.OTHER:
                    uri = "pack://application:,,,/images/hotspots/gspy1.png";
                    name = "gspy";
                    break;
            }
            if (uri != null)
            {
                rect = RectCanvas.CreateImageRectangle(uri, uri, name);
                rect.VerticalAlignment = VerticalAlignment.Bottom;
                gr.Children.Add(rect);
                Grid.SetRow(rect, aRow);
                Grid.SetColumn(rect, aCol);
            }
        }

	    /// <summary>
	    /// ORDER, and any type not listed, adds no icon.
	    /// </summary>
	    private static void AddSpecialtyIcon(Grid gr, SpyItem.MissionType aSpecialty, int aRow, int aCol)
	    {
	        Rectangle rect = null;
	        string uri = null;
	        string name = null;
	        switch (aSpecialty)
	        {
	            case MissionType.ASSASSINATE:
	                uri = "pack://application:,,,/images/misc/assass30.png";
	                name = "specAs";
	                break;
	            case MissionType.INVESTIGATE:
	                uri = "pack://application:,,,/images/misc/magnify30.png";
	                name = "specInves";
	                break;
	            case MissionType.KIDNAP:
	                uri = "pack://application:,,,/images/misc/blind30.png";
	                name = "specKid";
	                break;
	            case MissionType.SEDUCE:
	                uri = "pack://application:,,,/images/misc/seduce30.png";
	                name = "specSeduce";
	                break;
	            case MissionType.WRECK:
	                uri = "pack://application:,,,/images/misc/wreck30.png";
	                name = "specWreck";
	                break;
	            case MissionType.ORDER:
	                break;
	        }

	        if (uri != null)
	        {
	            rect = RectCanvas.CreateImageRectangle(uri, uri, name);
	            gr.Children.Add(rect);
	            Grid.SetRow(rect, aRow);
	            Grid.SetColumn(rect, aCol);
	        }
	    }

	    /// <summary>
	    /// The colour uses absolute HitPoints, not the share of the maximum: below 33 is red, below
	    /// 66 is purple, and anything else is black. So 50 of 200 is shown purple.
	    /// </summary>
	    private static void AddHpText(Grid gr, SpyItem aSi, bool aHpOnly)
	    {
	        TextBlock tbHp = new TextBlock();
	        string hpStr = aSi.GetHpString(aHpOnly);
	        tbHp.Text = hpStr;
	        tbHp.FontSize = 12;
	        tbHp.FontWeight = FontWeights.Bold;
	        if (aSi.HitPoints < 33)
	        {
	            tbHp.Foreground = new SolidColorBrush(Colors.Red);
	        }
	        else if (aSi.HitPoints < 66)
	        {
	            tbHp.Foreground = new SolidColorBrush(Colors.Purple);
	        }
	        else
	        {
	            tbHp.Foreground = new SolidColorBrush(Colors.Black);
	        }
	        tbHp.VerticalAlignment = VerticalAlignment.Top;
	        tbHp.HorizontalAlignment = HorizontalAlignment.Center;
	        gr.Children.Add(tbHp);
	        Grid.SetRow(tbHp, 2);
	        Grid.SetColumn(tbHp, 0);
	        Grid.SetColumnSpan(tbHp, 3);
	    }

	    /// <summary>
	    /// For example, a level 2 spy shows "Name (L2)". A hidden or absent level shows "(L-)". The
	    /// text colour follows the identity-filtered side.
	    /// </summary>
	    private static void AddNameText(Grid gr, SpyItem aSi)
	    {
	        TextBlock tbName = new TextBlock();
            string nameStr = aSi.GetIdentName();
            string expStr = aSi.GetExperienceString();
            if ((expStr == "UNKNOWN") || (expStr == "NONE")) expStr = "-"; 
            tbName.Text = nameStr + " (L" + expStr + ")";
	        tbName.FontSize = 12;
	        tbName.FontWeight = FontWeights.Bold;
	        tbName.Foreground = Utility.GetSideBrush(aSi.GetIdentSide());
	        tbName.VerticalAlignment = VerticalAlignment.Top;
	        tbName.HorizontalAlignment = HorizontalAlignment.Center;
	        gr.Children.Add(tbName);
	        Grid.SetRow(tbName, 1);
	        Grid.SetColumn(tbName, 0);
	        Grid.SetColumnSpan(tbName, 3);
	    }

	    /// <summary>
	    /// Three columns of 10, 100 and 10, with a 105-high picture row. Four 15-high text rows are
	    /// added only for the full card.
	    /// </summary>
	    private static void CreateStatRowsColumns(Grid gr, bool aBasicPic)
	    {
	        RowDefinition rdr0 = new RowDefinition();
	        rdr0.Height = new GridLength(105);
	        ColumnDefinition cd0 = new ColumnDefinition();
	        int specWidth = 10;
	        cd0.Width = new GridLength(specWidth);
	        ColumnDefinition cd1 = new ColumnDefinition();
	        cd1.Width = new GridLength(SpyImageWidth);
	        ColumnDefinition cd2 = new ColumnDefinition();
	        cd2.Width = new GridLength(specWidth);

	        gr.RowDefinitions.Add(rdr0);
	        if (!aBasicPic)
	        {
	            RowDefinition rdr1 = new RowDefinition();
	            rdr1.Height = new GridLength(15);
	            RowDefinition rdr2 = new RowDefinition();
	            rdr2.Height = new GridLength(15);
	            RowDefinition rdr3 = new RowDefinition();
	            rdr3.Height = new GridLength(15);
	            RowDefinition rdr4 = new RowDefinition();
	            rdr4.Height = new GridLength(15);
	            gr.RowDefinitions.Add(rdr1);
	            gr.RowDefinitions.Add(rdr2);
	            gr.RowDefinitions.Add(rdr3);
	            gr.RowDefinitions.Add(rdr4);
	        }

	        gr.ColumnDefinitions.Add(cd0);
	        gr.ColumnDefinitions.Add(cd1);
	        gr.ColumnDefinitions.Add(cd2);
	    }

        private static void AddStatusMark(Grid gr, SpyItem aSi)
        {
            string markText;
            Brush brush = GetMarkColor(GetStatusMark(aSi), out markText);
            ApplyStatusMark(gr, brush, markText);
        }

	    /// <summary>
	    /// A large letter centred over the figure in row 0.
	    /// </summary>
	    private static void ApplyStatusMark(Grid gr, Brush markColor, string markText)
	    {
	        TextBlock tbMark = new TextBlock();
	        tbMark.Text = markText;
	        tbMark.FontSize = 64;
	        tbMark.FontWeight = FontWeights.Bold;
	        tbMark.Foreground = markColor;
	        tbMark.VerticalAlignment = VerticalAlignment.Center;
	        tbMark.HorizontalAlignment = HorizontalAlignment.Center;
	        gr.Children.Add(tbMark);
	        Grid.SetRow(tbMark, 0);
	        Grid.SetColumn(tbMark, 1);
	    }

        /// <summary>
        /// Outcome marks use red, seduction uses pink (or gray for neutral), and INEFFECTIVE shows
        /// "0" in dark red. NONE and any other value give empty text.
        /// </summary>
        private static Brush GetMarkColor(StatusMarks mark, out string aMarkText)
        {
            switch (mark)
            {
                case StatusMarks.KILLED:
                    aMarkText = "X";
                    return Brushes.Red;

                case StatusMarks.KIDNAPPED:
                    aMarkText = "K";
                    return Brushes.Red;

                case StatusMarks.WRECKED:
                    aMarkText = "W";
                    return Brushes.Red;

                case StatusMarks.INVESTIGATED:
                    aMarkText = "I";
                    return Brushes.Red;

                case StatusMarks.SEDUCED:
                    aMarkText = "S";
                    return Brushes.Pink;

                case StatusMarks.SEDUCED_NEUTRAL:
                    aMarkText = "S";
                    return Brushes.Gray;

                case StatusMarks.INEFFECTIVE:
                    aMarkText = "0";
                    return Brushes.DarkRed;
            }
            aMarkText = "";
            return Brushes.Black;
        }

        /// <summary>
        /// The first matching check wins: killed, then kidnapped, wrecked, seduced and
        /// seduced-neutral, and finally ineffective. A spy at 0 HP with a kidnap SUCCESS therefore
        /// shows "X".
        /// </summary>
        private static StatusMarks GetStatusMark(SpyItem aSi)
        {
            if (aSi.HitPoints < 1) return StatusMarks.KILLED;
            // Only SUCCESS exceeds GOTAWAY, so SHOT and GOTAWAY leave no mark.
            if (aSi.KidnapResultsValue > SpyItem.KidnapResults.GOTAWAY) return StatusMarks.KIDNAPPED;
            if (aSi.WreckResultsValue > SpyItem.WreckResults.GOTAWAY) return StatusMarks.WRECKED;
            if (aSi.SeductionResultsValue > SpyItem.SeductionResults.NEUTRAL) return StatusMarks.SEDUCED;  // not definitive, since it might have been to convert to defector
            if (aSi.SeductionResultsValue == SpyItem.SeductionResults.NEUTRAL) return StatusMarks.SEDUCED_NEUTRAL;

            // Checked only when no outcome mark applies. Zero offensive readiness marks attack and
            // SUPPORT missions only.
            if (aSi.OffReadiness < 1)
            {
                if ((aSi.IsAttackMission()) || (aSi.MissionValue == SpyItem.MissionType.SUPPORT))
                {
                    return StatusMarks.INEFFECTIVE;
                }
            }
            return StatusMarks.NONE;
        }

        public string GetGenderAbbrev()
        {
            return GetGenderAbbrev(GenderValue);
        }

        public static string GetGenderAbbrev(Gender aGenderValue)
        {
            return (aGenderValue == Gender.MALE) ? "M" : "F";
        }

        /// <summary>
        /// A fixed default for each side. OTHER and any unlisted side give MALE.
        /// </summary>
        public static Gender GetDefaultGender(Utility.Side aSide)
        {
            switch (aSide)
            {
                case Utility.Side.NATO: return Gender.FEMALE;
                case Utility.Side.US: return Gender.MALE;
                case Utility.Side.WARSAWPACT: return Gender.FEMALE;
                case Utility.Side.SOVIET: return Gender.MALE;
            }
            return Gender.MALE;
        }

        /// <summary>
        /// Round-trips the bitmap through PNG bytes. With CacheOption.OnLoad the pixels are read
        /// during EndInit, so the stream can be disposed right after. UriSource is set as well, so
        /// code that reads it, such as SetOurSpriteRect, finds a value.
        /// </summary>
        public static BitmapImage Bitmap2BitmapImage(Bitmap aBitmap, Uri aUriSource)
        {
            byte[] iconBytes;
            using (var stream = new System.IO.MemoryStream())
            {
                aBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                iconBytes = stream.ToArray();
            }

            BitmapImage image = new BitmapImage();
            using (var stream = new System.IO.MemoryStream(iconBytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.UriSource = new Uri(aUriSource.ToString());
                image.EndInit();
            }
            return image;
        }

        public static Bitmap ChangeBitmapColor(string aFileName, System.Drawing.Color aFrom, System.Drawing.Color aTo)
        {
            Bitmap b = new Bitmap(aFileName);
            return ChangeBitmapColor(b, aFrom, aTo);
        }

        /// <summary>
        /// Replaces every pixel whose Color is exactly equal to aFrom. It changes the bitmap in
        /// place and returns the same instance. Cost grows with width times height, since every
        /// pixel is read.
        /// </summary>
        public static Bitmap ChangeBitmapColor(Bitmap image, System.Drawing.Color aFrom, System.Drawing.Color aTo)
        {
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (image.GetPixel(x, y) == aFrom)
                    {
                        image.SetPixel(x, y, aTo);
                    }
                }
            }
            return image;
        }

        // true-colour needed for ColorMatrix and other functions
        public static Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            // The image is encoded as BMP into a memory stream. The outer new Bitmap copies the
            // decoded one, so the result no longer depends on the stream that the using block
            // disposes.
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                return new Bitmap(new Bitmap(outStream));
            }
        }

        /// <summary>
        /// Adds this sprite's tagged name to the names the caller keeps, and does nothing when
        /// there is no sprite.
        /// </summary>
        public void AddKeepNames(List<string> keepNames)
        {
            if (ImageRect != null) keepNames.Add(ImageRect.TaggedName);
        }

        /// <summary>
        /// The location drops the spy first, then the sprite is taken off the canvas when one
        /// exists.
        /// </summary>
        public void RemovedKilledSpy(RectCanvas aCanvas, Location ourLoc)
		{
			UIElementCollection lstShapes = aCanvas.Children;
			ourLoc.RemoveExistingSpy(this, aCanvas);

			// remove from graphic as well ....
			if (ImageRect != null) aCanvas.RemoveSasi(ImageRect);
		}
		
		/// <summary>
		/// Removes the first Rectangle named aPrefix + "_" + id, if any.
		/// </summary>
		public void RemoveSpySprite(RectCanvas gc, string aPrefix)
		{
			UIElementCollection lstShapes = gc.Children;
			
			Rectangle rc = FindSpyRectangle(gc, aPrefix, mId);
			if (rc != null) 
			{
				lstShapes.Remove(rc);
				return;
			}
		}
		
		/// <summary>
		/// Creates a standalone figure rectangle and places it at (aX, aY) on the canvas.
		/// </summary>
		public static void DrawSpy(RectCanvas aGc, string aFigureName, Utility.Side aSide, int aExpLevel, int aY, int aX)
		{
		    Rectangle rect = GetSpyRectangle(aFigureName, aSide, aX, aExpLevel);
		    aGc.Children.Add(rect);
		    Canvas.SetLeft(rect, aX);
		    Canvas.SetTop(rect, aY);

		    return;
		}

        public static Rectangle GetSpyRectangle(string aFigureName, Utility.Side aSide, int aId, int aExpLevel)
        {
            return RectCanvas.CreateImageRectangle(GetSpyImage(aFigureName, aSide, SpyItem.MissionType.NONE), aFigureName, "spy", aId);
        }

        /// <summary>
        /// Returns the first spy in the location whose "spy_" + id equals the rectangle's Name, or
        /// null when there is none.
        /// </summary>
        public static SpyItem  GetSpyFromSprite(Rectangle sprite, Location aLoc)
		{
			SpyItem result = null;

			foreach (SpyItem spy in aLoc.Spies)
			{
				if ("spy_" + spy.IdValue == sprite.Name)
				{
					result = spy;
					break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// The rectangle takes the bitmap's size and is filled with it. The Tag records the source
		/// file name. WPF Name values must be valid XAML names, which is why Set replaces spaces
		/// first. aBi.UriSource must be set, because its file name is read.
		/// </summary>
		public void SetOurSpriteRect(BitmapImage aBi, string aPrefix, int aId)
        {
            ImageBrush imgBrush = new ImageBrush();
			imgBrush.ImageSource = aBi;
				
			Rectangle rect = new Rectangle();
			rect.Name = aPrefix;
			rect.Tag = "SetOurSpriteRect '" + System.IO.Path.GetFileName(aBi.UriSource.ToString()) + "'";
			rect.Width = aBi.Width;
			rect.Height = aBi.Height;
			rect.Fill = imgBrush;

            ImageRect = new SpriteAnimatedSequenceImage(rect);
        }
	
		/// <summary>
		/// Same as the overload above, but with an explicit name and a different Tag text.
		/// </summary>
		public void SetOurSpriteRect(BitmapImage aBi, string aName)
		{
            ImageBrush imgBrush = new ImageBrush();
			imgBrush.ImageSource = aBi;

			Rectangle rect = new Rectangle();
			rect.Name = aName;
			rect.Tag = "SetOurSpriteRect(n) '" + System.IO.Path.GetFileName(aBi.UriSource.ToString()) + "'";
			rect.Width = aBi.Width;
			rect.Height = aBi.Height;
			rect.Fill = imgBrush;

            ImageRect = new SpriteAnimatedSequenceImage(rect);
		}

		/// <summary>
		/// Scans the canvas children for the first Rectangle named aPrefix + "_" + aSpyId, and
		/// returns null when none matches.
		/// </summary>
		public static Rectangle FindSpyRectangle(Canvas aCanvas, string aPrefix, int aSpyId)
		{
            UIElementCollection lstShapes = aCanvas.Children;

            string lookFor = aPrefix + "_" + aSpyId;
			
            foreach (object obj in lstShapes)
            {
				Rectangle r = obj as Rectangle;
				
				if ((r != null) && (r.Name == lookFor)) return r;
			}

			return null;
		}

        public static BitmapImage GetSpyImage(string aFigureName, Utility.Side aSide, MissionType aMission)
        {
            return new BitmapImage(new Uri(GetFigure(aFigureName, aSide, aMission)));
        }

		/// <summary>
		/// Falls back to the "genericmale" file for the same side when the figure name has no file.
		/// </summary>
		private static string GetFigure(string aFigureName, Utility.Side aSide, MissionType aMission)
        {
            string resultStr = Utility.Figures.GetFileByName(aFigureName, aSide);
            if (resultStr == null) resultStr = Utility.Figures.GetFileByName("genericmale", aSide);
            return resultStr;
        }

		/// <summary>
		/// Moves the sprite to the canvas position for AbsoluteLocation and sets its ZIndex to 3.
		/// </summary>
		public void AdjustPositionFromMap(RectCanvas aCanvas)
		{
            aCanvas.AdjustPositionFromMap(ImageRect, AbsoluteLocation);
			aCanvas.SetZIndex(ImageRect, 3);
		}
		
        public void SetMission(SpyItem.MissionType aMission, SpyItem target)
        {
            // Stores the target spy's real name, which later lookups by name depend on.
            SetMission(aMission, target.NameValue);
        }

        public void SetMission(MissionType aMission, string aTarget)
        {
            MissionValue = aMission;
            Target = aTarget;
        }

        //
        // Generate a one-line string for this spy item.
        //
        public string ToItemString()
        {
            // Unfiltered real name, gender, HP, resistance, side and mission, for debugging and
            // lists.
            return mName + " (" + this.GetGenderAbbrev() + ": " + HitPoints + " HP, " + Resistance + " Res)  - " + mSide + " --- " + ToMissionString();
        }
		
        // Generate a one-line string for this mission
        private string ToMissionString()
        {
            // TRAVEL shows its destination and NONE shows "None". Any other mission looks up the
            // target spy across all locations and shows its identity-filtered name, or "Unknown"
            // when it is not found.
            switch (mMission)
            {
                case SpyItem.MissionType.TRAVEL:
                    return "Travel to " + Target;
                case SpyItem.MissionType.NONE:
                    return "None";
                default:
                    SpyItem target = Utility.Work.Locations.GetSpyByName(Target);
                    string ident = target != null ? target.GetIdentName() : "Unknown";
                    return mMission + " " + ident;
            }
        }
	
		/// <summary>
		/// Maps the side to a faction via Utility.SideToFaction.
		/// </summary>
		public Utility.Faction ToFaction()
		{
			return Utility.SideToFaction(SideValue);
		}

        /// <summary>
        /// Spies not on the US side lose OrderedAlly when aResetOrder is set and, when aForceReset
        /// is set, lose their mission whatever it is. US spies are never force-reset and only have
        /// their target validated.
        /// </summary>
        public void ResetInvalidSpy(bool aForceReset, List<SpyItem> aLocalSpies, bool aResetOrder, bool aIsMadSci)
        {
            bool isInvalid = false;

            if (SideValue != Utility.Side.US)
            {
                if (aResetOrder) OrderedAlly = false;
                if (aForceReset)
                {
                    isInvalid = true;
                }
                else
                {
                    isInvalid = IsTargetOrTargetTargetInvalid(aLocalSpies, aIsMadSci);
                }
            }
            else
            {
                isInvalid = IsTargetOrTargetTargetInvalid(aLocalSpies, aIsMadSci); // only subversive missions
            }

            // DoAttack stays set only on attack or support missions.
            if (!IsAttackOrSupportMission()) DoAttack = false;
            // An invalid mission clears the mission, target, offensive readiness and DoAttack.
            // DefReadiness is kept.
            if (isInvalid)
            {
                MissionValue = MissionType.NONE;
                OffReadiness = 0;
                DoAttack = false;
                Target = "";
            }
        }

        /// <summary>
        /// Missions that are neither attack nor support are always valid, and a target missing from
        /// aLocalSpies is invalid. An attack is invalid against the same faction. A support target
        /// must be in a friendly faction (MadSci adds the opposite bloc), must be attacking, and
        /// its own target must be present and of another faction. For example, NATO supporting NATO
        /// against SOVIET gives DEMOCRACY against COMMUNIST, which is valid.
        /// </summary>
        private bool IsTargetOrTargetTargetInvalid(List<SpyItem> aLocalSpies, bool aIsMadSci)
        {
            if (!IsAttackOrSupportMission(MissionValue)) return false;

            SpyItem target = aLocalSpies.Find(x => x.NameValue == Target);
            if (target == null) return true;
            
            if (IsAttackMission())
		    {
				return (ToFaction() == target.ToFaction());  // can't attack "friendly"
		    }

            // support mission
			Utility.Faction ourFaction = ToFaction();
			Utility.Faction targFaction = target.ToFaction();
            List<Utility.Faction> friendlies = new List<Utility.Faction>();
            friendlies.Add(ourFaction);
            if (aIsMadSci)
            {
                if (ourFaction == Utility.Faction.DEMOCRACY) friendlies.Add(Utility.Faction.COMMUNIST);
                if (ourFaction == Utility.Faction.COMMUNIST) friendlies.Add(Utility.Faction.DEMOCRACY);
            }
            if (!friendlies.Contains(targFaction)) return true;

            if (!target.IsAttackMission()) return true; // can only support actual attacks 
        	SpyItem targTarget = aLocalSpies.Find(x => x.NameValue == target.Target);
			if ((target == null) || (targTarget == null)) return true;
            return (targTarget.ToFaction() == target.ToFaction());
        }

        /// <summary>
        /// UNDETECTED falls through to "Unidentified" together with UNIDENTIFIED.
        /// </summary>
        public string IdentLevelString()
        {
            switch (IdentLevel)
            {
                case SpyItem.IdentificationLevel.FULLY: return "Fully Identified";
                case SpyItem.IdentificationLevel.MOSTLY: return "Mostly Identified";
                case SpyItem.IdentificationLevel.MODERATELY: return "Moderately Identified";
                case SpyItem.IdentificationLevel.PARTIAL: return "Partially Identified";
            }
            return "Unidentified";
        }

        /// <summary>
        /// The rule set limits the pool. Rule sets 4 and 5 draw from 5 specialties, 3 from 4, 2
        /// from 3, and any other value from 2. Next(ix) gives 0 to ix-1, so rule set 2 picks
        /// ASSASSINATE, KIDNAP or SEDUCE.
        /// </summary>
        public static SpyItem.MissionType GetRandomSpecialty()
        {
            int ix = 5;
            switch (Utility.Work.Variations.RuleSetValue)
            {
                case 4:
                case 5: ix = 5; break;
                case 3: ix = 4; break;
                case 2: ix = 3; break;
                default: ix = 2; break;
            }

            int num = Utility.rnd.Next(ix);
            switch (num)
            {
                case 4: return MissionType.WRECK;
                case 3: return MissionType.INVESTIGATE;
                case 2: return MissionType.SEDUCE;
                case 1: return MissionType.KIDNAP;
                default: return MissionType.ASSASSINATE;
            }
        }

        /// <summary>
        /// Communists get a 2-point bonus. A communist at level 1 with 4 points reaches 6 and is
        /// ready, while a NATO spy with 4 points is not. Level 3 and any other level never promote.
        /// </summary>
        public bool IsReadyToPromote()
        {
            int test = ExpPoints;
            if (IsCommunist()) test += 2; // Communists can promote faster

            if (ExpLevel == 1) return (test >= EXP_TO_LEVEL2);
            if (ExpLevel == 2) return (test >= EXP_TO_LEVEL3);

            return false;
        }
	}
}
