/*
 * Holds the game's locations as one list and answers queries across all of them. Each query hands
 * the per-location lookup to Location and returns the first hit in list order. The list is saved
 * and loaded as XML: ReadFile deserializes into a temporary instance, then deep-copies its
 * locations in through Set, and Fill builds their canvas sprites. Turn actions such as moving,
 * teleporting and resetting spies are sent to every location in turn. MoveSpies gathers all their
 * animations into one sequence that reports through the wait-state callback stored by Init or
 * copied by the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;


using CommonLib;
using WpfGameLib;

namespace ColdWarSpyLib
{
	[Serializable()]
	public class LocationList
	{
  public List<Location> Items { get; set; }
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Callback handed to the animation sequence in MoveSpies. XmlSerializer writes only public
		/// members, so this is not saved, and a deserialized instance starts with it null until
		/// Init is called.
		/// </summary>
		private Action<Object> mHandleWaitState;

  /// <summary>
  /// XmlSerializer needs this parameterless constructor, and it leaves an empty location list.
  /// </summary>
  public LocationList()
  {
   mHandleWaitState = null;
			Reset();
  }

  /// <summary>
  /// Deep copy: each Location is rebuilt with its own copy constructor, but the callback is shared.
  /// A null source gives an empty list with no callback.
  /// </summary>
  public LocationList(LocationList aFrom)
  {
   if (aFrom != null) { mHandleWaitState = aFrom.mHandleWaitState; } else { mHandleWaitState = null; }
   Items = new List<Location>();
   if (aFrom != null && aFrom.Items.Count > 0)
   {
    foreach (Location l in aFrom.Items) { Items.Add(new Location(l)); }
   }
  }

  public void Init(Action<Object> aHandleWaitState)
  {
   mHandleWaitState = aHandleWaitState;
  }

 	/// <summary>
 	/// Removes only the first location with a matching name, so later duplicates stay. Returning
 	/// right after Remove also means the loop never goes on over the changed list.
 	/// </summary>
 	public void RemoveLocation(string aLocName)
		{
			for(int i=0; i<Items.Count; i++)
			{
				Location lc = Items[i];
				if(lc.Name == aLocName)
				{
					Items.Remove(lc);
					return;
				}
			}
		}

  /// <summary>
  /// The keep list starts with two fixed names, and each location adds its own. The canvas then
  /// drops every child whose name is not on the list.
  /// </summary>
  public void RemoveUnusedFromCanvas(RectCanvas aCanvas)
  {
   List<string> lKeepList = new List<string>(new string [] { "background", "id1" });
   foreach (Location l in Items) { l.AddKeepNames(lKeepList); }
   aCanvas.RemoveUnusedChildren(lKeepList);
  }

		public void MakeLocationsSpyless()
		{
			foreach(Location lc in Items)
			{
				lc.MakeSpyless();
			}
		}

  /// <summary>
  /// Resolves the spy and the target by name across all locations: a TRAVEL target is a location,
  /// and every other mission targets another spy. Any failed lookup or invalid mission shows an
  /// error and leaves the spy's mission unchanged.
  /// </summary>
  private void SetSpyMission(string aSpyName, SpyItem.MissionType aMission, string aTarget)
  {
			SpyItem sp = GetSpyByName(aSpyName);
			if(sp == null) 
			{
    ResultBox.ShowError("SetSpyMission: Can't find spy '" + aSpyName + "'");
				return;
			}

			TargetContainer tgt;
			if(aMission == SpyItem.MissionType.TRAVEL)
			{
				Location lc = GetByName(aTarget);
				if(lc == null)
 			{
     ResultBox.ShowError("SetSpyMission: Can't find location '" + aTarget + "'");
 				return;
 			}
				tgt = new TargetContainer(lc);
			}
			else
			{
				SpyItem tsp = GetSpyByName(aTarget);
				if(tsp == null)
 			{
     ResultBox.ShowError("SetSpyMission: Can't find target '" + aTarget + "'");
 				return;
 			}
				tgt = new TargetContainer(tsp);
			}

   // Only a location target can carry a mad scientist, so for spy targets this is false.
   bool hasMadScientist = tgt.mLocation != null && tgt.mLocation.HasMadScientist();
   if (sp.IsMissionValid(aMission, tgt, hasMadScientist))
   {
    if (aMission == SpyItem.MissionType.TRAVEL) { sp.SetMission(aMission, tgt.mLocation.Name); }
				else { sp.SetMission(aMission, tgt.mSpy); }
   }
   else
   {
    ResultBox.ShowError("SetSpyMission: Invalid mission " + aMission + " on target '" + aTarget + "'");
   }
  }

  public Location GetSpyLocation(string aName)
  {
			foreach(Location lc in Items)
			{
				if(lc.GetSpyByName(aName) != null) return lc;
			}
			return null;
  }

  /// <summary>
  /// Picks a random location other than aLoc, compared by name, or null if none is left.
  /// </summary>
  public Location GetRandomCity(Location aLoc)
  {
   List<Location> ll = new List<Location>();
   foreach (Location lc in Items)
   {
    if (aLoc == null || lc.Name != aLoc.Name) { ll.Add(lc); }
   }
   int lct = ll.Count;
   if (lct < 1) { return null; }
   // Example with three candidates: Next(300) gives 0..299, so 250 / 100 is index 2, and each
   // index gets 100 of the 300 values.
   int ind = (Utility.rnd.Next(100 * lct) / 100);   //  to get 2 decimal places of randomness
   return ll[ind];
  }

		public void Reset()
		{
			Items = new List<Location>();
		}

		/// <summary>
		/// Replaces the list with deep copies of the source's locations. A null or empty source
		/// leaves an empty list.
		/// </summary>
		private void Set(LocationList fi)
		{
			Items = new List<Location>();
			if(fi == null || fi.Items == null || fi.Items.Count < 1) return;
			foreach(Location lc in fi.Items)
			{
				Items.Add(new Location(lc));
			}
		}

		/// <summary>
		/// Any serialization error is logged, then rethrown wrapped in a new exception.
		/// </summary>
		public string ToXML()
		{
			try
			{
    XmlSerializer ser = new XmlSerializer(typeof(LocationList));
    using (StringWriter writer = new WpfGameLib.IdLibrary.Utf8StringWriter())
   {
     ser.Serialize(writer, this);
     return writer.ToString();
    }
   }
   catch (Exception ex)
   {
    logger.Error("ToXML: Exception '" + ex + "'");
    throw new Exception("ToXML", ex);
   }
  }

		/// <summary>
		/// Returns a new instance and does not touch this one. Null or empty input returns null.
		/// </summary>
		public LocationList FromXML(string xml)
		{
			LocationList fi = null;
			if(xml != null && xml.Length > 0)
			{
				try
				{
     XmlSerializer ser = new XmlSerializer(typeof(LocationList));
     using (StringReader sr = new StringReader(xml))
     {
      fi = (LocationList)ser.Deserialize(sr);
     }
    }
    catch (Exception ex)
    {
     logger.Error("FromXML: Got exception '" + ex + "'");
					throw new Exception("FromXML", ex);
				}
			}
			return fi;
		}


		/// <summary>
		/// Failures, including the wrapped ToXML exception, are logged at Info level and reported
		/// as false instead of being thrown.
		/// </summary>
		public bool WriteFile(string fileName)
		{
			try
			{
    using (StreamWriter writer = new StreamWriter(fileName))
    {  writer.Write(ToXML());  }
   }
   catch (Exception ex)
   {
					logger.Info("WriteFile: Got exception '" + ex + "'");
					return false;
				}
			return true;
		}

		/// <summary>
		/// An empty file gives null from FromXML, so Set leaves an empty list and the result is
		/// still true. Errors while reading or parsing return false before Set runs, so Items stays
		/// as it was.
		/// </summary>
		public bool ReadFile(string fileName)
		{
			try
			{
    using (StreamReader reader = new StreamReader(fileName))
    {
     string xml = reader.ReadToEnd();
     LocationList fi = FromXML(xml);
     Set(fi);
					}
				}
    catch (Exception ex)
    {
     logger.Info("ReadFile: Got exception '" + ex + "'");
     return false;
    }
			return true;
		}

  public bool ReadFill(string aFilename, RectCanvas gc, Action<Object> aHandleWaitState)
  {
   if (!ReadFile(aFilename)) { return false; }

   return Fill(gc, aHandleWaitState);
  }

  /// <summary>
  /// Stops at the first location whose sprite fails and returns false, so earlier locations stay
  /// filled. The callback goes to the global Utility.Work.Locations, which need not be this
  /// instance.
  /// </summary>
  public bool Fill(RectCanvas gc, Action<Object> aHandleWaitState)
		{
   Utility.Work.Locations.Init(aHandleWaitState);
   foreach (Location lc in Items) { if (!lc.FillSprite(gc, aHandleWaitState)) { return false; } }

   return true;
		}

  public List<SpyItem> GetAllSpies()
  {
   List<SpyItem> spies = new List<SpyItem>();
			foreach(Location lc in Items)
			{
				spies.AddRange(lc.Spies.TheListValue);
			}
			return spies;
  }

  /// <summary>
  /// Keeps only units of the given side whose type is AGENT.
  /// </summary>
  public List<SpyItem> GetAllSpiesOfSide(Utility.Side aSide)
  {
   List<SpyItem> spies = new List<SpyItem>();
   foreach (Location lc in Items)
   {
    spies.AddRange(lc.Spies.TheListValue.FindAll(x => x.SideValue == aSide && x.UnType == SpyItem.UnitType.AGENT));
   }
   return spies;
  }

  /// <summary>
  /// Every location adds its moves to one shared sequence, built with a TELEPORTSPYLIST wait state.
  /// If there are no moves, nothing is started and false is returned; otherwise the animations
  /// begin on the canvas.
  /// </summary>
  public bool MoveSpies(RectCanvas gc, List<ResultLine> aMessages)
		{
    var lwsa = new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.TELEPORTSPYLIST, null), null, null, null, null, null);
    var lMoves = new SpriteAnimatedSequenceList(mHandleWaitState, lwsa);
    foreach (Location lc in Items) { lc.MoveSpies(gc, lMoves, aMessages); }
    logger.Info("LocationList.MoveSpies:1: moves.Count=" + lMoves.Count);
    if (lMoves.Count < 1) { return false; }
    lMoves.BeginDoubleAnimations(gc);
    return true;
  }


  //  Adjust all spies to the same state.
  public void ResetInvalidSpies(bool aForceReset, bool aResetOrder)
		{
			foreach(Location lc in Items)
    { lc.ResetInvalidSpies(aForceReset, aResetOrder); }
  }

		public void TeleportSpies(RectCanvas gc, Action<Location, Location, SpyItem> aTeleportRtn, Action<Location, SpyItem> aResetImageRtn, List<ResultLine> aMessages)
		{
			foreach(Location lc in Items)
			{
    lc.TeleportSpies(gc, aTeleportRtn, aResetImageRtn, aMessages);
			}
		}

  public void AdjustPositionFromMap(RectCanvas aCanvas)
		{
			foreach(Location lc in Items)
			{
    lc.AdjustPositionFromMap(aCanvas);
			}
		}

  public SpyItem GetSpyByImageRectName(string aName)
		{
			foreach(Location lc in Items)
			{
				SpyItem sp = lc.GetSpyByImageRectName(aName);
				if(sp != null)
				{
					return sp;
				}
			}
			return null;
		}

	/// <summary>
	/// The out location is set to null when no team matches.
	/// </summary>
	public FieldTeam GetTeamByImageRectName(string aName, out Location aTeamLoc)
  {
			foreach(Location lc in Items)
			{
    FieldTeam ft = lc.GetTeamByImageRectName(aName);
				if(ft != null)
				{
					aTeamLoc = lc;
					return ft;
				}
			}
			aTeamLoc = null;
			return null;
		}

  /// <summary>
  /// Matches through the image rect's TaggedName, the same key GetTeamByImageRectName uses.
  /// </summary>
  public Location GetLocationByTeamImageRect(SpriteAnimatedSequenceImage aRect)
  {
			foreach(Location lc in Items)
			{
    if(lc.GetTeamByImageRectName(aRect.TaggedName) != null) { return lc; }
			}
			return null;
  }

  public FieldTeam GetTeamById(int aId)
		{
			foreach(Location lc in Items)
			{
				FieldTeam ft = lc.GetTeamById(aId);
				if(ft != null) return ft;
			}
			return null;
		}

  public Location GetLocationByTeamId(int aId)
  {
			foreach(Location lc in Items)
			{
				if(lc.GetTeamById(aId) != null) return lc;
			}
			return null;
  }

		public Location GetByName(string aName)
		{
			foreach(Location lc in Items)
			{
				if(lc.Name == aName) return lc;
			}
			return null;
		}

		public Location GetByTaggedName(string aName)
		{
			foreach(Location lc in Items)
			{
    if (lc.ImageRect != null && lc.ImageRect.TaggedName == aName) { return lc; }
			}
			return null;
		}

		public Location GetByFlagTaggedName(string aName)
		{
			foreach(Location lc in Items)
			{
    if (lc.FlagImageRect != null && lc.FlagImageRect.TaggedName == aName) { return lc; }
			}
			return null;
		}

		public SpyItem GetSpyByName(string aName)
		{
			foreach(Location lc in Items)
			{
				SpyItem sp = lc.GetSpyByName(aName);
				if(sp != null) return sp;
			}
			return null;
		}

  /// <summary>
  /// Collects every spy in every location whose name begins with aValue, in list order.
  /// </summary>
  public List<SpyItem> GetSpiesStartingWith(string aValue) {
   List<SpyItem> ls = new List<SpyItem>();
   foreach (Location lc in Items) {
    foreach (SpyItem sp in lc.Spies) {
     if (sp.NameValue.StartsWith(aValue)) { ls.Add(sp); }
    }
   }
   return ls;
  }

  public SpyItem GetSpyByPublicName(string aName)
		{
			foreach(Location lc in Items)
			{
				SpyItem sp = lc.GetSpyByPublicName(aName);
				if(sp != null) return sp;
			}
			return null;
		}

		public SpyItem GetSpyByName(string aName, out Location aLoc)
		{
			foreach(Location lc in Items)
			{
				SpyItem sp = lc.GetSpyByName(aName);
				if(sp != null)
				{
					aLoc = lc;
					return sp;
				}
			}
			aLoc = null;
			return null;
		}


		/// <summary>
		/// Concatenates each location's unidentified spies into one new SpyList.
		/// </summary>
		public SpyList GetUnidentifiedSpies()
		{
			var usl = new SpyList();
			foreach(Location lc in Items)
			{
				var tsl = lc.GetUnidentifiedSpies();
				if(tsl.GetCount() > 0)
				{
					usl.TheListValue.AddRange(tsl.TheListValue);
				}
			}
			return usl;
		}

  /// <summary>
  /// Assigns a real city to an add-objective or remove-objective event whose first string argument
  /// ends with "city". It works out the turn span the objective will be active, then chooses at
  /// random among locations with no current objective and no scheduled objective overlapping that
  /// span. Other event types, or no free city, give null.
  /// </summary>
  public Location GetAvailableEventLocation(EventItem aEi, EventList aEvents)
  {
   if (!aEi.StringArg1Value.EndsWith("city")) { return null; }   //   Not a city to adjust;
   int lTEnd, lTStart;
   if (aEi.ETypeValue == EventItem.EType.ADDOBJECTIVE) {
    // For an add event the span runs from its own turn to the matching remove, or to the last turn
    // if there is none.
    lTStart = aEi.TurnValue;
    // An add event runs from its own turn to the matching remove, or to the last turn if there is
    // none. A remove event runs from the matching add, or from turn 1.
    EventItem lEi = aEvents.GetObjectiveAtLocation(EventItem.EType.REMOVE_OBJECTIVE, aEi.SpyValue.NameValue);
    if (lEi == null) { lTEnd = Utility.Work.mLastTurn; } else { lTEnd = lEi.TurnValue; }
   } else if (aEi.ETypeValue == EventItem.EType.REMOVE_OBJECTIVE) {
    lTEnd = aEi.TurnValue;
    EventItem lEi = aEvents.GetObjectiveAtLocation(EventItem.EType.ADDOBJECTIVE, aEi.StringArg1Value);
    if (lEi == null) { lTStart = 1; } else { lTStart = lEi.TurnValue; }
   } else {
    return null;
   }

   List<Location> ll = new List<Location>();
   ll.AddRange(Items);
   // Iterates backwards so that RemoveAt never shifts indices still to be visited.
   for (int i = ll.Count - 1; i >= 0; i--) {
    Location lc = ll[i];
    //  Remove locations with objectives in place.
    if (lc.GetObjective() != null) {
     ll.RemoveAt(i);
     continue;
    }
    //  Remove any locations with objectives setup during this timeframe.
    EventItem lEi = aEvents.GetObjectiveAtLocation(EventItem.EType.ADDOBJECTIVE, lc.Name);
    if (lEi == null) { continue; }  //  No objective;
    int lTofStart = lEi.TurnValue; //  Objective time.
    EventItem lEiof = aEvents.GetObjectiveAtLocation(EventItem.EType.REMOVE_OBJECTIVE, lc.Name);
    int lTofEnd;
    if (lEiof == null) { lTofEnd = Utility.Work.mLastTurn; } else { lTofEnd = lEiof.TurnValue; }
    //  Now test if there are overlaps.
    if (lTStart < lTofStart && lTEnd < lTofStart) { continue; }
    if (lTStart > lTofEnd && lTEnd > lTofEnd) { continue; }
    ll.RemoveAt(i);
    //  This city is unusable.
   }

   if (ll.Count < 1) { return null; }  //   All user cities are unavailable during this time frame.
   Location lcr = ll[Utility.rnd.Next(ll.Count)];
   string lSave = aEi.StringArg1Value;
   //  Change the event list to match it.
   foreach (EventItem lEi1 in aEvents) {
    if (lEi1.StringArg1Value == lSave) { lEi1.StringArg1Value = lcr.Name; }
   }
   aEi.TextValue += " in " + lcr.Name;
   return lcr;
  }
		
	}
	

}
