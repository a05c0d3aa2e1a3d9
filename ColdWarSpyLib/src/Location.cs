/*
 * Models one city on the game map: its owner, the agents present, and the sprites for the city,
 * its owner flag, an objective countdown and its field teams. FillSprite creates those sprites on
 * a RectCanvas, regroups the agents into field teams through ClearRefillTeamSprites, then places
 * everything with AdjustPositionFromMap for the current map scale. Turn logic works on the Spies
 * list: agents are added, moved, teleported and scored, and CleanOutDead drops those whose hit
 * points fell to zero, crediting the opposing side in the victory tally. Name, owner, agents,
 * positions and Score round-trip through XmlSerializer; sprites and teams are skipped and rebuilt
 * after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using WpfGameLib;
using CommonLib;
using System.Windows.Media;
using System.Windows.Shapes;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
	// a named location with a single owner in the city map
	[System.Serializable]
	public class Location
	{
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Callback handed in by FillSprite and carried over by Set; it is private, so
		/// XmlSerializer never writes it.
		/// </summary>
		private Action<object> mHandleWaitState;

		public string Name { get; set; }
        public Utility.Side Owner { get; set; }
        public SpyList Spies { get; set; }
        public System.Windows.Point AbsoluteLocation { get; set; }
        /// <summary>
        /// Set does not copy this value; it recomputes it from AbsoluteLocation as (X-100, Y+100),
        /// so a value read from XML is replaced.
        /// </summary>
        public System.Windows.Point FlagAbsoluteLocation { get; set; } // always 100 pixels to the left and down
        /// <summary>
        /// Also recomputed by Set, as (X+210, Y+100).
        /// </summary>
        public System.Windows.Point CountdownAbsoluteLocation { get; set; } // always 210 pixels to the right and 100 down

        [XmlIgnore]
        public SpriteAnimatedSequenceImage ImageRect;
        [XmlIgnore]
        public SpriteAnimatedSequenceImage FlagImageRect;
        [XmlIgnore]
        public SpriteAnimatedSequenceImage CountdownImageRect;

        /// <summary>
        /// Never serialized; Set and ClearRefillTeamSprites rebuild it from Spies through
        /// FieldTeam.BuildFieldTeams.
        /// </summary>
        [XmlIgnore]
        public FieldTeamList mTeams;
        /// <summary>
        /// Overwritten from scratch by SetScore or SetMoveScore; being a public field, it is
        /// written to and read from XML.
        /// </summary>
        public int Score;

        public Location()
        {
			mHandleWaitState = null;
			Name = "";
            Owner = Utility.Side.OTHER;
            ImageRect = null;
            FlagImageRect = null;
			Spies = new SpyList();
            mTeams = new FieldTeamList();
        }

		/// <summary>
		/// Relies on Set for every member, so CountdownImageRect keeps its default of null and
		/// Score its default of 0.
		/// </summary>
		public Location(Location aLoc)
		{
			Set(aLoc);
		}

		// set Location values
		public void Set(Location aLoc)
		{
			// The three sprite references below are shared with aLoc, not duplicated, so removing
			// a sprite from the canvas affects both objects. CountdownImageRect and Score are not
			// copied.
			mHandleWaitState = aLoc.mHandleWaitState;
			Name = aLoc.Name;
			Owner = aLoc.Owner;
			ImageRect = aLoc.ImageRect;
			FlagImageRect = aLoc.FlagImageRect;
			// A new SpyList built from the source list, so adding or removing agents here leaves
			// aLoc's list unchanged.
			Spies = new SpyList(aLoc.Spies);
			AbsoluteLocation = new Point(aLoc.AbsoluteLocation.X, aLoc.AbsoluteLocation.Y);
			FlagAbsoluteLocation = new Point(aLoc.AbsoluteLocation.X - 100, aLoc.AbsoluteLocation.Y + 100);
			CountdownAbsoluteLocation = new Point(aLoc.AbsoluteLocation.X + 210, aLoc.AbsoluteLocation.Y + 100);
			// Teams come from aLoc's agents rather than its team list, so team ids and sprites
			// must be set again by ClearRefillTeamSprites.
			mTeams = FieldTeam.BuildFieldTeams(aLoc);
		}


		// ToString
		public override string ToString()
		{
			// A missing image gives width and height 0 and the text "null" in place of its
			// details.
			int iw = ImageRect != null ? (int)ImageRect.GetWidth() : 0;
			int ih = ImageRect != null ? (int)ImageRect.GetHeight() : 0;
			string iname = ImageRect != null ? "Name=" + ImageRect.Name + " [W" + iw + ", H" + ih + "]" : "null";
			return "Name='" + Name + "', Owner='" + Owner + "', ImageRect=" + iname;
		}

        // return summary of this
        public string GetSummary(bool aIncludeSpies)
        {
            // The " (owned by …)" part is dropped while the NO_LOCATION_OWNER variation is active,
            // and the agent summary is appended only when aIncludeSpies is true.
            return Name + (Utility.Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) != null ? "" : " (owned by " + Owner + ")") + (aIncludeSpies ? "   " + Spies.GetSummary() : "");
        }

        // go through the rectangles, and update locations on the canvas based on current scale
        public void AdjustPositionFromMap(RectCanvas aCanvas)
        {
            // ImageRect is passed without a null check, so this expects FillSprite to have created
            // it.
            aCanvas.AdjustPositionFromMap(ImageRect, AbsoluteLocation);
            // No flag sprite exists under the NO_LOCATION_OWNER variation, so it is skipped here,
            // matching FillSprite.
            if (Utility.Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) == null)
            {
                aCanvas.AdjustPositionFromMap(FlagImageRect, FlagAbsoluteLocation);
            }
            if (CountdownImageRect != null)
            {
                aCanvas.AdjustPositionFromMap(CountdownImageRect, CountdownAbsoluteLocation);
            }
            if (mTeams != null)
            {
                mTeams.AdjustPositionFromMap(aCanvas);
            }
        }

        /// <summary>
        /// Handles every agent whose HitPoints is zero or below, including those that KillAllSpies
        /// set to 0.
        /// </summary>
        public void CleanOutDead(RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            // Walks from the last index down, so entries removed during the loop only shift
            // indexes that have already been visited.
            for (int i = Spies.TheListValue.Count - 1; i >= 0; --i)
            {
                SpyItem spyitem = Spies.TheListValue[i];
                if (spyitem.HitPoints <= 0)
                {
                    // Any agent whose mission targets the dead one goes back to no mission and no
                    // target before the dead one is removed.
                    foreach (var siitem in Spies.TheListValue)
                    {
                        if (siitem.Target == spyitem.NameValue)
                        {
                            siitem.MissionValue = SpyItem.MissionType.NONE;
                            siitem.Target = null;
                        }
                    }
                    Utility.Side vside = spyitem.SideValue;
                    // This agent is credited as if on the SOVIET side, so the victory point goes
                    // to that side's enemy and not to the enemy of its recorded side.
                    if (spyitem.NameValue == "Explosive Annie") vside = Utility.Side.SOVIET;
                    vside = Utility.GetEnemySide(vside);
                    Utility.Work.Victory.VictoryUpdate(vside, spyitem, true, false, false, false, false, aSummaryMsgs);
                    spyitem.RemovedKilledSpy(aCanvas, this);
                    if (spyitem.NameValue == "Power Woman")
                    {
                        // kill actual prisoners
                        ExecutePowerCaptives(aCanvas, false);
                        // Captives removed before her shrink the list; entries above i were visited.
                        i = Math.Min(i, Spies.TheListValue.Count);
                    }
                }
            } // check for removed spies
        }

        /// <summary>
        /// Removes every agent whose name starts with "Captured", counting down from the end, and
        /// reports the count only when at least one was removed. aIsTimeout only chooses the
        /// wording: true means the captor left, false means she died.
        /// </summary>
        public void ExecutePowerCaptives(RectCanvas aCanvas, bool aIsTimeout)
        {
            int ctr = 0;
            for (int i = Spies.GetCount() - 1; i >= 0; i--)
            {
                SpyItem si = Spies[i];
                if (si.NameValue.StartsWith("Captured"))
                {
                    si.RemovedKilledSpy(aCanvas, this);
                    ++ctr;
				}
            }
            if (ctr > 0)
            {
                if (aIsTimeout)
                {
                    List<string> errs = new List<string>() { "Unfortunately, Power Woman killed " + ctr + " captives", "before leaving."};
                    ResultBox.ShowError(errs);
                }
                else
                {
                    List<string> errs = new List<string>() { "Unfortunately, " + ctr + " captives were killed by a bomb", "set to go off on Power Woman's death." };
                    ResultBox.ShowError(errs);
                }
            }
        }

        /// <summary>
        /// Appends the tagged names of each sprite that exists here, then asks the field teams to
        /// append their own.
        /// </summary>
        public void AddKeepNames(List<string> keepNames)
        {
            if (ImageRect != null)
            {
                keepNames.Add(ImageRect.TaggedName);
            }
            if (FlagImageRect != null)
            {
                keepNames.Add(FlagImageRect.TaggedName);
            }
			if (CountdownImageRect != null)
			{
				keepNames.Add(CountdownImageRect.TaggedName);
			}
			mTeams.AddKeepNames(keepNames);
        }

        // remove all spies
        public void RemoveAllSpies(RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            // Same removal as CleanOutDead but without the hit-point test or the special names:
            // every agent is removed and each one credits its side's enemy.
            for (int i = Spies.TheListValue.Count - 1; i >= 0; --i)
            {
                SpyItem spyitem = Spies.TheListValue[i];
                foreach (var siitem in Spies.TheListValue)
                {
                    if (siitem.Target == spyitem.NameValue)
                    {
                        siitem.MissionValue = SpyItem.MissionType.NONE;
                        siitem.Target = null;
                    }
                }
                Utility.Side vside = Utility.GetEnemySide(spyitem.SideValue);
                Utility.Work.Victory.VictoryUpdate(vside, spyitem, true, false, false, false, false, aSummaryMsgs);
                spyitem.RemovedKilledSpy(aCanvas, this);
            }
        }

		/// <summary>
		/// Builds and appends a brand-new agent. aUseDefaultGender is not read by this method.
		/// </summary>
		public void AddNewSpy(RectCanvas aCanvas, string aSpyName, string aSpyPublicName, SpyHistoryList aHistory, List<SpyItem.Vulnerability> aVulnerables, SpyItem.Gender aGender, bool aUseDefaultGender, Utility.Side aSide, Utility.Side aOrigSide,
			 int aExpLevel, SpyItem.MissionType aSpecialty, SpyItem.UnitType aUnType, string aFigureName, string aPublicFigureName, int aMaxHp, int aMaxResist, SpyItem.IdentificationLevel aIdentLevel, LocationList aLocList)
		{
			// The id comes from the whole location list, not just this city.
			int id = SpyItem.GetNextSpyId(aLocList);
            // The figure and side shown depend on aIdentLevel, so an agent that is not fully
            // identified can be drawn, and placed, as its apparent side.
            string ifigname = SpyItem.GetIdentFigure(aFigureName, aIdentLevel, aGender);
            Utility.Side iside = SpyItem.GetIdentFigureSide(aSide, aIdentLevel, aGender);
            var bimg = SpyItem.GetSpyImage(ifigname, iside, SpyItem.MissionType.NONE);

            // Uses the apparent side iside and mission NONE, so a new agent stands in its apparent
            // side's slot in the city.
            System.Windows.Point pt = GetSpyAbsoluteLocationInCity(aUnType, iside, SpyItem.MissionType.NONE);
			
			SpyItem si = new SpyItem(aCanvas, id, aSpyName, aSpyPublicName, aHistory, aVulnerables, aGender,
				aSpecialty, aExpLevel, 0, aUnType, aFigureName, ifigname, pt,
				aSide, aOrigSide,
				SpyItem.MissionType.NONE, null, 
				bimg, aMaxHp, aMaxResist, aIdentLevel, 0, 20, SpyItem.SeductionResults.FAIL,
				SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
			Spies.TheListValue.Add(si);
		}

        /// <summary>
        /// Returns the first SOVIET or WARSAWPACT agent in list order, or null when there is none.
        /// </summary>
        public SpyItem GetEnemy()
        {
            foreach (SpyItem si in Spies)
            {
                if (si.SideValue == Utility.Side.SOVIET || si.SideValue == Utility.Side.WARSAWPACT)
                {
                    return si;
                }
            }
            return null;
        }


        // return the diplomat if at this location
        public SpyItem HasDiplomatTarget()
        {
            return HasObjectiveTarget("Diplomat");
        }

        /// <summary>
        /// Only the agent that GetSpyByUnitType returns for OBJECTIVE is checked; null comes back
        /// when there is no objective or its name differs from aName.
        /// </summary>
        public SpyItem HasObjectiveTarget(string aName)
        {
            SpyItem obj = Spies.GetSpyByUnitType(SpyItem.UnitType.OBJECTIVE);
            if (obj != null && obj.NameValue == aName)
            {
                return obj;
            }
            return null;
        }

		public SpyItem GetObjective()
		{
			return Spies.GetObjective();
		}

		public void MoveSpies(RectCanvas gc, SpriteAnimatedSequenceList aSpyImages, List<ResultLine> aMessages)
		{
			Spies.MoveSpies(gc, this, aSpyImages, aMessages);
		}

		public void ResetInvalidSpies(bool aForceReset, bool aResetOrder)
		{
			Spies.ResetInvalidSpies(aForceReset, aResetOrder, HasMadScientist());
		}

		public bool HasMadScientist()
		{
			var obj = GetObjective();
			// With no objective the null-conditional yields null, which is not equal to the
			// string, so the result is false.
			return obj?.NameValue  == "Mad Scientist";
		}

        /// <summary>
        /// Empties the agent and team lists.
        /// </summary>
        internal void MakeSpyless()
        {
            Spies.Reset();
            mTeams.Reset();
        }

        /// <summary>
        /// An agent counts as available only when it is on aSide and its mission is NONE.
        /// </summary>
        public List<SpyItem> GetAvailableSpiesBySide(Utility.Side aSide)
        {
            List<SpyItem> retval = new List<SpyItem>();
            foreach (var si in Spies.TheListValue)
            {
                if (si.SideValue == aSide && si.MissionValue == SpyItem.MissionType.NONE)
                {
                    retval.Add(si);
                }
            }
            return retval;
        }
        public  SpyList GetUnidentifiedSpies()
        {
            // The new list holds the same agent objects, those identified below PARTIAL.
            SpyList retval = new SpyList();
            foreach (var si in Spies.TheListValue)
            {
                if (si.IdentLevel < SpyItem.IdentificationLevel.PARTIAL)
                {
                    retval.TheListValue.Add(si);
                }
            }
            return retval;
        }

		public void TeleportSpies(RectCanvas gc, Action<Location, Location, SpyItem> aTeleportRtn, Action<Location, SpyItem> aResetImageRtn,
			List<ResultLine> aMessages)
        {
            // Travelling teams are removed from the end backwards, sprites first, so RemoveAt does
            // not shift teams that are still to be checked. Only then are the agents themselves
            // teleported.
            for (int i = mTeams.GetCount() - 1; i >= 0; --i)
            {
                if (mTeams[i].mMission == SpyItem.MissionType.TRAVEL)
                {
                    mTeams[i].RemoveSprites(gc, false);
                    mTeams.RemoveAt(i);
                }
            }
			Spies.TeleportSpies(gc, this, aTeleportRtn, aResetImageRtn, aMessages);
		}

		public void AddExistingSpy(RectCanvas aCanvas, SpyItem aSpy, bool aUseDefaultGender)
		{
			// A null agent only raises an error box and is not added.
			if (aSpy == null)
			{
				ResultBox.ShowError("AddExistingSpy: null spy");
				return;
			}
			// The gender is worked out here, but the image and position come from the
			// three-argument overload below.
			var gender = aUseDefaultGender ? SpyItem.GetDefaultGender(aSpy.SideValue) : aSpy.GenderValue;
			SetSpyImageAccordingtoMission(aSpy, gender, aCanvas);
			Spies.TheListValue.Add(aSpy);
		}

		/// <summary>
		/// Uses the agent's true figure and side with mission NONE, and repaints a matching canvas
		/// shape in place so the change is seen without rebuilding the sprite.
		/// </summary>
		public void SetSpyImageAccordingtoMission(SpyItem aSpy, RectCanvas aCanvas)
		{
			var side = aSpy.SideValue;
			var img = SpyItem.GetSpyImage(aSpy.FigureName, side, SpyItem.MissionType.NONE);
			aSpy.SetImageSource(img);
			var shape = aCanvas.FindShape( aSpy.ImageRect.TaggedName, true);
			if (shape != null)
			{
				ImageBrush brush = new ImageBrush() { ImageSource = img };
				shape.Fill = brush;
			}
			SetSpyLocationInCity(aSpy, aCanvas);
		}

        /// <summary>
        /// Unlike the two-argument overload, this one draws the identification-adjusted figure and
        /// side. aDefaultGender is not read.
        /// </summary>
        public void SetSpyImageAccordingtoMission(SpyItem aSpy, SpyItem.Gender aDefaultGender, RectCanvas aCanvas)
        {
            var fig = aSpy.GetIdentFigure();
            Utility.Side side = aSpy.GetIdentFigureSide();
            var img = SpyItem.GetSpyImage(fig, side, SpyItem.MissionType.NONE);
            aSpy.SetImageSource(img);
            SetSpyLocationInCity(aSpy, aCanvas);
        }
        public void SetSpyLocationInCity(SpyItem aSpy, RectCanvas aCanvas)
        {
            // Places the agent from its true side and current mission, then converts that map
            // point to canvas coordinates.
            aSpy.AbsoluteLocation = GetSpyAbsoluteLocationInCity(aSpy.UnType, aSpy.SideValue, aSpy.MissionValue);
            aSpy.AdjustPositionFromMap(aCanvas);
        }

        /// <summary>
        /// Removes the agent from its team, then from the list, then clears any missions that still
        /// target it, so no mission is left pointing at an agent that has gone.
        /// </summary>
        public void RemoveExistingSpy(SpyItem aSpy, RectCanvas aCanvas)
        {
            mTeams.RemoveSpy(aSpy, aCanvas);
			Spies.TheListValue.Remove(aSpy);
            Spies.ClearMissionsWithThisTarget(aSpy);
        }

        /// <summary>
        /// Offsets from the city origin for each team slot id given out by ClearRefillTeamSprites.
        /// Example: objective id 20 gives (X+150, Y+50), first non-communist id 2 gives (X-298,
        /// Y-53), first communist id 10 gives (X-61, Y+191).
        /// </summary>
        public Point GetTeamAbsoluteLocationByCity(int aIdx)
        {
            // matches teams of order of locations as they appear in map.
            switch (aIdx)
            {
                case StartObjId: return new Point(AbsoluteLocation.X + 150, AbsoluteLocation.Y + 50);
                case StartObjId + 1: return new Point(AbsoluteLocation.X - 220, AbsoluteLocation.Y + 50);
                case 2: return new Point(AbsoluteLocation.X - 298, AbsoluteLocation.Y - 53);
                case 3: return new Point(AbsoluteLocation.X - 157, AbsoluteLocation.Y - 53);
                case 4: return new Point(AbsoluteLocation.X - 12, AbsoluteLocation.Y - 53);
                case 5: return new Point(AbsoluteLocation.X - 435, AbsoluteLocation.Y - 53);
                case 6: return new Point(AbsoluteLocation.X + 126, AbsoluteLocation.Y - 53);
                case 7: return new Point(AbsoluteLocation.X - 397, AbsoluteLocation.Y - 155);
                case 8: return new Point(AbsoluteLocation.X - 256, AbsoluteLocation.Y - 155);
                case 9: return new Point(AbsoluteLocation.X - 115, AbsoluteLocation.Y - 155);
                case 10: return new Point(AbsoluteLocation.X - 61, AbsoluteLocation.Y + 191);
                case 11: return new Point(AbsoluteLocation.X + 80, AbsoluteLocation.Y + 191);
                case 12: return new Point(AbsoluteLocation.X + 221, AbsoluteLocation.Y + 191);
                case 13: return new Point(AbsoluteLocation.X - 202, AbsoluteLocation.Y + 191);
                case 14: return new Point(AbsoluteLocation.X + 363, AbsoluteLocation.Y + 191);
                case 15: return new Point(AbsoluteLocation.X + 40, AbsoluteLocation.Y + 293);
                case 16: return new Point(AbsoluteLocation.X + 181, AbsoluteLocation.Y + 293);
                case 17: return new Point(AbsoluteLocation.X + 322, AbsoluteLocation.Y + 293);
            }
            // Any id without a slot, such as 0, 1 or 18, falls back to the city origin.
            return new Point(AbsoluteLocation.X, AbsoluteLocation.Y);
        }

        // where an agent stands within this city
        public Point GetSpyAbsoluteLocationInCity(SpyItem.UnitType aUnType, Utility.Side aSide, SpyItem.MissionType aMissionType)
        {
            // Dereferences ImageRect, so FillLocSprite must have run first. Example: a 200×160
            // image at (500,300) gives the centre (600,380).
            Point cent = new Point(AbsoluteLocation.X + (ImageRect.GetWidth() / 2.0), AbsoluteLocation.Y + (ImageRect.GetHeight() / 2.0));
            Point pt;
            int plus = 30;
            int minus = -90;
            if (SpyItem.IsObjective(aUnType))
            {
                // Objectives sit 60 left and 90 above the centre: (540,290) in the example.
                pt = new Point( (int)cent.X - 60, (int)cent.Y + minus);
            }
            else
            {
                switch (aSide)
                {
                    default: pt = new Point((int)cent.X - 60, (int)cent.Y + plus); break;
                    // A US agent with no mission moves 25 further left than one on a mission:
                    // (455,410) against (480,410) in the example.
                    case Utility.Side.US: pt = new Point((int)cent.X - (aMissionType != SpyItem.MissionType.NONE ? 120 : 145), (int)cent.Y + plus); break;
                    case Utility.Side.NATO: pt = new Point((int)cent.X - 95, (int)cent.Y + plus); break;
                    case Utility.Side.WARSAWPACT: pt = new Point((int)cent.X - 25, (int)cent.Y + plus); break;
                    case Utility.Side.SOVIET: pt = new Point((int)cent.X + 10, (int)cent.Y + plus); break;
                }
            }
            return pt;
        }

        public bool ContainsSpyOfSide(Utility.Side aSide, bool aIncludeOrdered)
        {
            // aIncludeOrdered is passed on to the list, which decides whether agents with orders
            // count.
            return Spies.GetSpiesBySide(aSide, aIncludeOrdered).GetCount() > 0;
        }

        public void SetSpiesNotBusy()
        {
            Spies.SetSpiesNotBusy();
        }


        public SpyItem GetSpyByName(string aName)
        {
            return Spies.GetSpyByName(aName);
        }

        public SpyItem GetSpyByPublicName(string aName)
        {
            return Spies.GetSpyByPublicName(aName);
        }

        public SpyItem GetSpyByImageRectName(string aName)
        {
            return Spies.GetSpyByImageRectName(aName);
        }

        public FieldTeam GetTeamByImageRectName(string aName)
        {
            return mTeams.GetTeamByImageRectName(aName);
        }

        public FieldTeam GetTeamById(int aId)
        {
            return mTeams.GetTeamById(aId);
        }

        public FieldTeam GetTeamBySpy(SpyItem aSpy)
        {
            return mTeams.GetTeamWithMember(aSpy.NameValue);
        }

        // improve readiness and offense of the spies here
        public void ImproveReadiness()
        {
            foreach (SpyItem spy in Spies)
            {
                // && binds tighter than ||, so a SUPPORT agent gains offence even while busy,
                // while an attack-mission agent gains it only when IsBusy is below 1.
                if (spy.IsBusy < 1 && spy.IsAttackMission() || spy.MissionValue == SpyItem.MissionType.SUPPORT)
                {
                    // Offence rises by 20 and is capped at 80, so 70 becomes 80 and not 90.
                    spy.OffReadiness += 20;
                    if (spy.OffReadiness > 80)
                    {
                        spy.OffReadiness = 80;
                    }
                }
                // Defence rises for every agent, busy or not, by 20 with a cap of 60.
                spy.DefReadiness += 20;
                if (spy.DefReadiness > 60)
                {
                    spy.DefReadiness = 60;
                }
            }
        }

		// to and from file
		public string ToXML()
		{
			try
			{
				// Writes the public read/write properties and public fields that are not marked
				// XmlIgnore: name, owner, agents, the three points and Score.
				XmlSerializer sr = new XmlSerializer(typeof(Location));
				using (var writer = new Utf8StringWriter())
				{
					sr.Serialize(writer, this);
					return writer.ToString();
				}
			}
			catch (Exception e)
			{
				logger.Error("ToXML: Exception '" + e + "'");
				// Failures are logged and rethrown wrapped, so callers see the serializer error as
				// InnerException.
				throw new Exception("ToXML", e);
			}

		}

		/// <summary>
		/// Does not touch this instance; it returns a new Location, or null when xml is null or
		/// empty.
		/// </summary>
		public Location FromXML(string xml)
		{
			Location ret = null;
			if (xml != null && xml.Length > 0)
			{
				try {
					XmlSerializer sr = new XmlSerializer(typeof(Location));
					// The serializer builds the object with the parameterless constructor, so
					// every XmlIgnore member keeps that constructor's value.
					ret = (Location)sr.Deserialize(new StringReader(xml));
				}
				catch (Exception e) {
					logger.Error("FromXML: Got exception '" + e + "'");
					throw new Exception("FromXML", e);
				} // try reader stuff to catch problems
			}
			return ret;
		}

		public bool WriteFile(string fileName)
		{
			// return true if worked
			try
			{
				using StreamWriter wrt = new StreamWriter(fileName);
				// StreamWriter replaces any existing file. Any failure, including one from ToXML,
				// is logged at Info and reported as false.
				wrt.Write(ToXML());
				wrt.Close();
				return true;
			}
			catch (Exception e)
			{
				logger.Info("WriteFile: Got exception '" + e + "'");
				// not finding file is not a reason to throw exception
				return false;
			}
		}

		public bool ReadFile(string fileName)
		{
			// return true if worked
			try
			{
				using StreamReader rdr = new StreamReader(fileName);
				string s = rdr.ReadToEnd();
				rdr.Close();
				// An empty file makes FromXML return null. Set then throws on the null, the catch
				// below handles it, and false is returned.
				Location p = FromXML(s);
				// Copies the loaded values into this object through Set, which also resets the
				// flag and countdown points and rebuilds the teams. Sprites are left as loaded, so
				// FillSprite has to run again.
				Set(p);
				// note: if you change mHandleWait state by adding new controls they won't show (mHandleWait not read)
				return true;
			}
			catch (Exception e)
			{
				logger.Info("ReadFile: Got exception '" + e + "'");
                // not finding file is not a reason to throw exception
                return false;
			}
		}

		// methods to read and write to the map


		public const int StartObjId = 20;
		/// <summary>
		/// Team slot ids handed out by ClearRefillTeamSprites: non-communist teams count up from 2
		/// and communist teams up from 10, each matching a case in GetTeamAbsoluteLocationByCity.
		/// </summary>
		public const int StartDemoId = 2;
		public const int StartCommId = 10;

        /// <summary>
        /// Returns false only when the city or flag image cannot be built. Failures while adding a
        /// sprite to the canvas are only logged.
        /// </summary>
        public bool FillSprite(RectCanvas aCanvas, Action<object> aHandleWaitState)
		{
			if (!FillLocSprite())
			{
				return false;
			}
            // The countdown is rebuilt before the flag is filled, so it reflects the objective's
            // turns left at this call.
            UpdateCountdownSprite(aCanvas);

            if (!FillLocFlagSprite())
            {
                return false;
            }

            mHandleWaitState = aHandleWaitState;
			string errMsg;
			if (!ImageRect.AddAnimationToCanvas(aCanvas, "loc" + Name, 0, 0, 2, out errMsg)) // default z-order 2
			{
				logger.Info("Loc.FillSprite: AddRect got err: "+errMsg);
			}
            if (Utility.Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) == null)
            {
                if (!FlagImageRect.AddAnimationToCanvas(aCanvas, "flag", 0, 0, 2, out errMsg)) // default z-order 2
                {
                    logger.Info("Loc.FillSprite: AddRect(flag) got err: " + errMsg);
                }
            }
			if (CountdownImageRect != null)
			{
				if (!CountdownImageRect.AddAnimationToCanvas(aCanvas, "count", 0, 0, 2, out errMsg)) // default z-order 2
				{
					logger.Info("Loc.FillSprite: AddRect(count) got err: " + errMsg);
				}
			}
			// remove and refill SpySprites since the city it's at has changed
			ClearRefillTeamSprites(aCanvas);
			AdjustPositionFromMap(aCanvas);
			return true;
        }

		// clear out and refill team sprites
		public void ClearRefillTeamSprites(RectCanvas aCanvas)
		{
			// The new teams are built from the current agents and compared with the old ones
			// before they replace them.
			FieldTeamList newteams = FieldTeam.BuildFieldTeams(this);
			// With no teams before or after there are no sprites to touch, so ids and positions
			// are left alone.
			if (newteams.GetCount() < 1 && mTeams.GetCount() < 1)
			{
				return;
			}
			foreach (FieldTeam team in mTeams)
			{
				// same loc but the occupant has changed - remove unless spy here
				team.FillExistingSprite(aCanvas, this, newteams, mTeams);
			}
			mTeams = newteams;
			// new, so all moved
			foreach (FieldTeam team in mTeams)
			{
				team.FillNewSprite(aCanvas, this, mTeams);
			}

			// Counters restart on every call, so ids follow the current order of mTeams.
			int democtr = StartDemoId;
			int commctr = StartCommId;
			int objid = StartObjId;
			bool hasms = HasMadScientist();
			for (int i=0; i<mTeams.GetCount(); ++i)
			{
				FieldTeam curTeam = mTeams[i];
				if (curTeam.IsObjective())
				{
					curTeam.mId = objid;
				}
				else if (curTeam.IsDemocratic() || (curTeam.IsCommunist() && hasms))
				{
					curTeam.mId = democtr++;
				}
				else
				{
					curTeam.mId = commctr++;
				}

				curTeam.AbsoluteLocation = GetTeamAbsoluteLocationByCity(curTeam.mId);
				// Agents are placed relative to the team, so the team point must be set before
				// this call.
				curTeam.SetSpyLocationsInTeam();
				if (curTeam.IsDemocratic())
				{
					curTeam.SetMissionLine(aCanvas, this, mTeams);
				}
			}
			// now that spies are set, team location is set.
		}

        /// <summary>
        /// Builds the city sprite only once; later calls return true at once. An unknown name
        /// throws inside GetLocationImage rather than returning false.
        /// </summary>
        public bool FillLocSprite()
        {
            if (ImageRect != null)
            {
                return true;
            }
			string tag;
            BitmapImage bimg = GetLocationImage(Name, out tag);
            if (bimg == null)
            {
                return false;
            }
            Rectangle r = RectCanvas.CreateImageRectangle(bimg, tag, Name);
            ImageRect = new SpriteAnimatedSequenceImage(r);
            return true;
        }
        /// <summary>
        /// Rebuilds the flag from the current Owner. FlagImageRect is used right after the refill,
        /// so this needs the NO_LOCATION_OWNER variation to be off.
        /// </summary>
        public void UpdateFlagSprite(RectCanvas aCanvas)
        {
            aCanvas.RemoveSasi(FlagImageRect);
            FlagImageRect = null;
            FillLocFlagSprite();
            string errMsg;
            if (!FlagImageRect.AddAnimationToCanvas(aCanvas, "flag", 0, 0, 2, out errMsg)) // default z-order 2
            {
                logger.Info("Loc.UpdateFlagSprite: AddRect(flag) got err: " + errMsg);
            }
            aCanvas.AdjustPositionFromMap(FlagImageRect, FlagAbsoluteLocation);
        }
        public bool FillLocFlagSprite()
        {
            if (FlagImageRect != null)
            {
                return true;
            }
            // Under the NO_LOCATION_OWNER variation no flag is made, yet this still counts as
            // success, so FillSprite goes on.
            if (Utility.Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) != null)
            {
                return true;
            }
            string tag;
            BitmapImage bimg = GetLocationFlagImage(Owner, out tag);
            if (bimg == null)
            {
                return false;
            }
            Rectangle r = RectCanvas.CreateImageRectangle(bimg, tag, Name + "_flag");
            FlagImageRect = new SpriteAnimatedSequenceImage(r);
            return true;
        }
		/// <summary>
		/// Always returns true; CountdownImageRect stays null when there is no objective or when
		/// more than 4 turns are left.
		/// </summary>
		public bool FillLocCountdownSprite()
		{
			if (CountdownImageRect != null)
			{
				return true;
			}
			var curObj = GetObjective();
			if (curObj == null)
			{
				return true;
			}
			string tag;
			BitmapImage bimg = GetLocationCountdownImage(Utility.Work.Events.GetTurnsLeftForObjective(curObj), out tag);
			if (bimg == null)
			{
				return true;
			}
			Rectangle r = RectCanvas.CreateImageRectangle(bimg, tag, Name+"_count");
			CountdownImageRect = new SpriteAnimatedSequenceImage(r);
			return true;
		}
		/// <summary>
		/// Drops the old countdown sprite and builds one for the current turns left. When none is
		/// needed, the field is left null and nothing is added.
		/// </summary>
		public void UpdateCountdownSprite(RectCanvas aCanvas)
		{
			aCanvas.RemoveSasi(CountdownImageRect);
			CountdownImageRect = null;
			FillLocCountdownSprite();
			if (CountdownImageRect == null)
				return;
			string errMsg;
			if (!CountdownImageRect.AddAnimationToCanvas(aCanvas, CountdownImageRect.Name, 0, 0, 2, out errMsg)) // default z-order 2
			{
				logger.Info("Loc.UpdateCountdownSprite: AddRect(flag) got err: " + errMsg);
			}
			aCanvas.AdjustPositionFromMap(CountdownImageRect, CountdownAbsoluteLocation);
		}

		/// <summary>
		/// Maps a city name to its picture in the application's resources. The file name also comes
		/// back as the sprite tag, and any other name throws ApplicationException.
		/// </summary>
		static private BitmapImage GetLocationImage(string name, out string aTag)
		{
			var iurl = "pack://application:,,,/images/Locations/";
			aTag = "null";
			switch (name)
			{
				case "Iceland":  aTag = "icelandCave.png"; break;
				case "London": aTag = "londonBigBen.png"; break;
				case "Dublin": aTag = "dublinClover.png"; break;
				case "Paris": aTag = "parisEiffel.png"; break;
				case "Helsinki": aTag = "helsinkiSki.png"; break;
				case "Leningrad": aTag = "leningradStatue.png"; break;
				case "Sarajevo": aTag = "sarajevoMosque.png"; break;
				case "Bucharest": aTag = "bucharestCastle.png"; break;
				case "Berlin": aTag = "berlinBrandenburg.png"; break;
				case "Zurich": aTag = "zurichMatterhorn.png"; break;
				case "Athens": aTag = "athensParthenon.png"; break;
				case "Rome": aTag = "romeColosseum.png"; break;
				case "MonteCarlo": aTag = "monteCarlo.png"; break;
				case "Oslo": aTag = "osloViking.png"; break;
				case "Madrid": aTag = "madridBull.png"; break;
				case "Moscow": aTag = "moscowKremlin.png"; break;
				case "Washington": aTag = "dcCarrier.png"; break;
				case "Warsaw": aTag = "warsawPoland.png"; break;
				case "Stockholm": aTag = "stockholmIkea.png"; break;
				default: throw new ApplicationException("GetLocationImage: unknown name '" + name + "'");
			}
			return new BitmapImage(new Uri(iurl + aTag));
		}

		static private BitmapImage GetLocationFlagImage(Utility.Side aSide, out string aTag)
		{
			var iurl = "pack://application:,,,/images/Misc/";
			aTag = "null";
			switch (aSide)
			{
				case Utility.Side.NATO: aTag = "natoflag.png"; break;
				case Utility.Side.OTHER: aTag = "otherflag.png"; break;
				case Utility.Side.US: aTag = "usflag.png"; break;
				case Utility.Side.SOVIET: aTag = "ussrflag.png"; break;
				// WARSAWPACT and any side not listed above all get the same flag.
				default: aTag = "wpflag.png"; break;
			}
			return new BitmapImage(new Uri(iurl + aTag));
		}

		static private BitmapImage GetLocationCountdownImage(int aTurnsLeft, out string aTag)
		{
			var iurl = "pack://application:,,,/images/Misc/";
			aTag = "null";
			// Above 4 turns there is no image, so no countdown is shown. For example, 3 selects
			// count3.png, while 0 or any negative number falls to count0.png.
			if (aTurnsLeft > 4)
			{
				return null;
			}
			switch (aTurnsLeft)
			{
				case 4: aTag = "count4.png"; break;
				case 3: aTag = "count3.png"; break;
				case 2: aTag = "count2.png"; break;
				case 1: aTag = "count1.png"; break;
				default: aTag = "count0.png"; break;
			}
			return new BitmapImage(new Uri(iurl + aTag));
		}

		/// <summary>
		/// Weights the agents present: 80 for an objective, 20 for each US agent and 15 for each
		/// NATO agent, plus 10 for each communist and 5 for each unaligned agent. Example: an
		/// objective, 2 US and 1 NATO give 80+40+15 = 135 before the faction terms.
		/// </summary>
		public void SetScore()
        {
            Score = 0;
			var obj = Spies.GetObjective();
			if (obj != null)
			{
				Score += 80;
			}
			var uscnt = Spies.GetSpiesBySide(Utility.Side.US, true).GetCount();
			Score += uscnt * 20;
			var ncnt = Spies.GetSpiesBySide(Utility.Side.NATO, true).GetCount();
			Score += ncnt * 15;
			Score += Spies.GetSpiesByFaction(Utility.Faction.COMMUNIST).GetCount() * 10;
			Score += Spies.GetSpiesByFaction(Utility.Faction.OTHER).GetCount() * 5;
        }

		/// <summary>
		/// aNumSpies is not read. Agents who are travelling are left out of the counts below.
		/// </summary>
		public void SetMoveScore(Utility.Side aSide, int aNumSpies)
		{
			Score = 0;
			int demscore = 0;
			int commscore = 0;
			var usspies = Spies.GetSpiesBySide(Utility.Side.US, true);
			usspies.RemoveTravelling();
			var natospies = Spies.GetSpiesBySide(Utility.Side.NATO, true);
			// Checked on the NATO list before travelling agents are removed, so a travelling James
			// still counts.
			var hasJames = natospies.GetSpyByName("James") != null;
			natospies.RemoveTravelling();
			var wpspies = Spies.GetSpiesBySide(Utility.Side.WARSAWPACT, true);
			wpspies.RemoveTravelling();
			var sovspies = Spies.GetSpiesBySide(Utility.Side.SOVIET, true);
			sovspies.RemoveTravelling();
			var fact = Utility.SideToFaction(aSide);
			// Whichever side moves, demscore ends up as the strength of its opponents and
			// commscore as its own strength, at 15 per agent. With no faction, every agent counts
			// in demscore and commscore stays 0.
			if (fact == Utility.Faction.COMMUNIST)
			{
				commscore = (sovspies.GetCount() * 15) + (wpspies.GetCount() * 15);
				demscore = (usspies.GetCount() * 15) + (natospies.GetCount() * 15);
			}
			else if (fact == Utility.Faction.DEMOCRACY)
			{
				demscore = (sovspies.GetCount() * 15) + (wpspies.GetCount() * 15);
				commscore = (usspies.GetCount() * 15) + (natospies.GetCount() * 15);
			}
			else
			{
				demscore = (sovspies.GetCount() * 15) + (wpspies.GetCount() * 15);
				demscore += (usspies.GetCount() * 15) + (natospies.GetCount() * 15);
			}
			// More than three opposing agents (over 45) means no score if the mover has none here,
			// or has at most one (under 16) while James is present.
			if (demscore > 45)
			{
				if (commscore < 1 || (hasJames && commscore < 16))
				{
					Score = 0;
					return;
				}
			}
			int diff = demscore - commscore;
			// Integer division truncates. Example, communist mover: 3 US against 2 SOVIET gives 45
			// against 30, so Score is 7.
			Score += (diff / 2);
			var obj = Spies.GetObjective();
			if (obj != null)
			{
				// The objective is worth 40 unless the mover's side is at least 15 behind, then
				// 80. In the example 30+15 is not above 45, so 80 is added, giving 87 before the
				// random part.
				if ((commscore + 15) > demscore)
				{
					Score += 40;
				}
				else
				{
					Score += 80;
				}
			}
			Score += Utility.rnd.Next(20); // random +0-19
		}

		/// <summary>
		/// Only zeroes hit points; the agents are removed later, when CleanOutDead finds HitPoints
		/// at or below zero.
		/// </summary>
		internal void KillAllSpies()
		{
			foreach(SpyItem si in Spies)
			{
				si.HitPoints = 0;
			}
		}

		/// <summary>
		/// Swaps the city picture for a crater animation placed 100 right and 100 down from the
		/// city origin, then removes this location by name from the shared location list.
		/// </summary>
		internal void ReplaceImageWithBomb(RectCanvas aCanvas, PointSasiList aOngoingCraters, Window aWindow)
		{
			Utility.SoundManager.StartSound("sirenlow");
			aCanvas.RemoveSasi(ImageRect);
			string errmsg;
			var crat = new SpriteAnimatedSequenceImage("Images/craterSheet.png", "Images/crater1a.png", "crater", 4, 8, TimeSpan.FromSeconds(4), 100, -1, true);
			var atpt = new Point(AbsoluteLocation.X + 100, AbsoluteLocation.Y + 100);
			aOngoingCraters.AddPointSasi(aCanvas, atpt, crat, crat.Name, out errmsg);
			Utility.Work.Locations.RemoveLocation(Name);
		}
	}
}
