/*
 * Holds the game's scheduled events as an ordered list of EventItem objects plus a current index,
 * and each turn runs the ones that fall due. CheckEvents walks the list once and calls
 * ProcessGameEvent for each uncompleted item whose turn equals Work.mTurn. ProcessGameEvent
 * dispatches on the event type to helpers that change the shared state in Work (locations, spies,
 * players, victory conditions) and append lines to a summary list. An item is marked completed
 * only when that call returns true. Some helpers schedule follow-up events by adding to this same
 * list, and map moves and removals go through two delegates that SetTeleportRtn must store before
 * such events run. The list and index round-trip through XmlSerializer via ToXML/FromXML and
 * WriteFile/ReadFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using NLog;
using CommonLib;
using WpfGameLib;
using static ColdWarSpyLib.Utility;
using static ColdWarSpyLib.Utility.Side;

namespace ColdWarSpyLib
{
    /// <summary>
    /// XmlSerializer writes only the public read/write properties TheListValue and CurIdxValue; the
    /// indexer is marked XmlIgnore and the private delegate fields are not serialized, so a freshly
    /// deserialized object has no delegates until SetTeleportRtn is called on it.
    /// </summary>
    [Serializable]
    public class EventList
    {
        /// <summary>
        /// AddItem appends at the end, and every Find/Get lookup below returns the first match in
        /// this order.
        /// </summary>
        private List<EventItem> mTheList;  // Items are in turn order. [0] has earliest turn number.
        /// <summary>
        /// Index of the current item, -1 after Reset; GetCurrentItem returns null when it is
        /// outside the list, and nothing in this class advances it.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// Called as (from, to, spy) to move a spy between map locations; MOVE_OBJECTIVE events and
        /// TransferCapturedSpies invoke it. It stays null until SetTeleportRtn is called.
        /// </summary>
        private Action<Location, Location, SpyItem> mTeleportRtn;
        /// <summary>
        /// Called as (location, spy) in RemoveObjective to take an objective off the map; also set
        /// only through SetTeleportRtn.
        /// </summary>
        private Action<Location, SpyItem> mRemoveRtn;

        public static string CLASS_NAME = typeof(EventList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        //********************************************************************************
        #region Properties
        public List<EventItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
        public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }
        #endregion Properties

        //********************************************************************************
        #region Constructions
        //--------------------------------------------------------------------------------
        public EventList()  // Constructor
        {
            // Starts with an empty list and no current item (index -1).
            Reset();
        }   // end of Constructor
        //--------------------------------------------------------------------------------
        public EventList(List<EventItem> aTheList, int aCurIdx)  // Constructor
        {
            // Set copies the caller's list, so later changes to that list don't affect this one;
            // the EventItem objects themselves are shared.
            Set(aTheList, aCurIdx);
        }   // end of Constructor 
        //--------------------------------------------------------------------------------
        public EventList(EventList aItem)  // Constructor
        {
            // Copies another EventList's list and index through Set(EventList).
            Set(aItem);
        }   // end of Constructor
        #endregion Constructions

        //================================================================================
        public void Reset()
        {
            // A new list rather than Clear, so a list previously handed out through TheListValue
            // keeps its contents.
            mTheList = new List<EventItem>();
            mCurIdx = -1;
        }   // end of Reset
        //--------------------------------------------------------------------------------
        public void Set(List<EventItem> aTheList, int aCurIdx)
        {
            // The List constructor copies references only: the two lists grow and shrink
            // independently but share the same EventItem objects. A null aTheList makes that
            // constructor throw ArgumentNullException.
            mTheList = new List<EventItem>(aTheList);
            mCurIdx = aCurIdx;
        }   // end of Set
        //--------------------------------------------------------------------------------
        public void Set(EventList aFrom)
        {
            // Reads the source's private fields directly; a null aFrom throws here, and in
            // ReadFile that exception lands in its catch block.
            mTheList = new List<EventItem>(aFrom.mTheList);
            mCurIdx = aFrom.mCurIdx;
        }   // end of Set
        //--------------------------------------------------------------------------------
        public void AddItem(EventItem item)
        {
            // Stores the object made by EventItem's copy constructor rather than the caller's
            // reference, and appends it at the end without any sorting by turn.
            EventItem newItem = new EventItem(item);
            mTheList.Add(newItem);
        }   // end of AddItem

        //--------------------------------------------------------------------------------
        public int GetCount()
        {
            return mTheList.Count;
        }   // end of GetCount
        //--------------------------------------------------------------------------------
        public EventItem GetItem(int idx)
        {
            // Only the upper bound is checked here; an index at or past Count gives null.
            if (idx >= mTheList.Count)
                return null;
            return mTheList[idx];
        }   // end of GetItem
        //--------------------------------------------------------------------------------
        public bool RemoveAt(int aIdx)
        {
            // An out-of-range index gives false instead of an exception. Later items shift down
            // one place and mCurIdx is left as it is, so it may then refer to a different item.
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }   // end of RemoveAt

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public EventItem this[int index]
        {
            get
            {
                // Out-of-range reads give null, as GetItem does for indexes past the end.
                if (index < 0 || index >= mTheList.Count)
                    return null;
                return mTheList[index];
            }   // end of get
            set
            {
                // Writes outside the current range are dropped without error; the indexer never
                // grows the list, so AddItem is the way to append.
                if (index < 0 || index >= mTheList.Count)
                    return;
                mTheList[index] = value;
            }   // end of set
        }   // end of this - an indexer

        //--------------------------------------------------------------------------------
        public IEnumerator GetEnumerator()
        {
            // Yields the live items, so adding to or removing from mTheList while a foreach over
            // this list runs makes the List enumerator throw InvalidOperationException.
            foreach (EventItem item in mTheList)
            {
                yield return item;
            }
        }   // end of GetEnumerator

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindEType(EventItem.EType aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].ETypeValue == aValue)
                    return x;
            }
            return -1;
        }   // end of FindEType
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetEType(EventItem.EType aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.ETypeValue == aValue)
                    return item;
            }
            return null;
        }   // end of GetEType

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindESide(Utility.Side aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].ESideValue == aValue)
                    return x;
            }
            return -1;
        }   // end of FindESide
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetESide(Utility.Side aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.ESideValue == aValue)
                    return item;
            }
            return null;
        }   // end of GetESide

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindCompleted(bool aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                // Passing false finds the first event that has not yet run.
                if (mTheList[x].CompletedValue == aValue)
                    return x;
            }
            return -1;
        }   // end of FindCompleted
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetCompleted(bool aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.CompletedValue == aValue)
                    return item;
            }
            return null;
        }   // end of GetCompleted

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindTurn(int aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                // Only exact turn equality matches; GetLocationWithKeyword shows a FindAll filter
                // over a span of turns.
                if (mTheList[x].TurnValue == aValue)
                    return x;
            }
            return -1;
        }   // end of FindTurn
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetTurn(int aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.TurnValue == aValue)
                    return item;
            }
            return null;
        }   // end of GetTurn

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindStringArg1(string aValue)
        {
            // String == is an ordinal, case-sensitive comparison, and a null aValue matches items
            // whose StringArg1Value is null; FindText and the Get variants behave the same way.
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].StringArg1Value == aValue)
                    return x;
            }
            return -1;
        }   // end of FindStringArg1
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetStringArg1(string aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.StringArg1Value == aValue)
                    return item;
            }
            return null;
        }   // end of GetStringArg1

        //--------------------------------------------------------------------------------
        // Returns the index (relative to 0) of the first match.
        // Returns -1 if there is no match.
        public int FindText(string aValue)
        {
            for (int x = 0; x < mTheList.Count; x++)
            {
                if (mTheList[x].TextValue == aValue)
                    return x;
            }
            return -1;
        }   // end of FindText
        //--------------------------------------------------------------------------------
        // Returns the first item matched if there is one.
        // Returns null if there is no match.
        public EventItem GetText(string aValue)
        {
            foreach (EventItem item in mTheList)
            {
                if (item.TextValue == aValue)
                    return item;
            }
            return null;
        }   // end of GetText

        //--------------------------------------------------------------------------------
        public EventItem GetCurrentItem()
        {
            // Both bounds are checked, so the -1 set by Reset and an index left past the end after
            // RemoveAt both give null.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
                return null;
            return mTheList[mCurIdx];
        }   // end of GetCurrentItem

        //================================================================================
        public static string ToStringP(EventList aValue)
        {
            // Static so it can be called with a null reference, which gives the text null instead
            // of a NullReferenceException.
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }   // end of ToStringP

        //--------------------------------------------------------------------------------
        public override string ToString()
        {
            // Gives only the count and the index, e.g. mTheList= (Cnt=3), mCurIdx=-1;
            // LogitDetailToString lists the items.
            return ("mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") + ", mCurIdx=" + mCurIdx);
        }   // end of ToString

        //--------------------------------------------------------------------------------
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When aLevel is not enabled the string comes back empty, and logger.Log is still
            // called with it.
            string log = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, log);
        }   // end of Logit

        //--------------------------------------------------------------------------------
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When the level is off, the empty string is returned before any item is formatted.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))  // Want logger.IsInfoEnabled etc
                return "";
            StringBuilder theStr = new StringBuilder();
            // SHALLOW gives one line with no trailing newline and no items. Any other depth starts
            // with a newline, lists each item four spaces further in under an [index]: header, and
            // ends with an end-marker line.
            if (aDepth == IdLibrary.LogDocDepth.SHALLOW)
            {
                theStr.Append(aIndent + aHeader + " EventList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return theStr.ToString();
            }
            theStr.AppendLine();
            theStr.AppendLine(aIndent + aHeader + " EventList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int x = 0; x < mTheList.Count; x++)
                theStr.AppendLine(mTheList[x].LogitDetailToString(aLevel, aIndent + "    ", "[" + x + "]:", aDepth));
            theStr.Append(aIndent + "    End of EventList");
            return theStr.ToString();
        }   // end of LogitDetailToString

        //--------------------------------------------------------------------------------
        // This dumps THIS out into an xml string, which is returned.
        // Normally the return value would be sent to WriteFile.
        public string ToXML()
        {
            try
            {   // The serializer object needs to know the type of object it is to serialize.
                // Serializes this object's public read/write members, here CurIdxValue and the
                // items held in TheListValue.
                XmlSerializer mySerializer = new XmlSerializer(typeof(EventList));
                using (StringWriter sw = new IdLibrary.Utf8StringWriter())
                {
                    // The Serialize method takes a TexWriter object and an object to be serialized.
                    // Since a StringWriter derives from TextWriter, then we can send it one of those.
                    mySerializer.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any serializer failure is logged, then rethrown wrapped in an Exception whose
                // message is ToXML, with the original as InnerException.
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }   // end of ToXML

        //--------------------------------------------------------------------------------
        // This takes a string (presumably from ToXML or ReadFile) and 
        // reads xml out of it into "this".
        public EventList FromXML(string xml)
        {
            // Returns a new object and leaves this instance untouched; ReadFile is what copies the
            // result into this with Set.
            EventList newList = null;
            // Null or empty input skips deserialization and returns null rather than throwing.
            if (xml != null && xml.Length> 0)
            {
                try
                {   // The serializer object needs to know the type of object it is to serialize.
                    XmlSerializer mySerializer = new XmlSerializer(typeof(EventList));
                    // XmlSerializer creates the result through the parameterless constructor, so
                    // the delegate fields of the new object are null.
                    newList = (EventList)mySerializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown wrapped, as in ToXML.
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return newList;
        }   // end of FromXML

        //--------------------------------------------------------------------------------
        // This dumps THIS out into the file.
        public bool WriteFile(string fileName)
        {
            // Every exception, whether from opening the file or the wrapped one from ToXML, is
            // logged at Info and reported as false. StreamWriter creates or truncates the file
            // before ToXML runs, so a serialization failure leaves an empty file.
            try
            {
                using System.IO.StreamWriter outFile = new System.IO.StreamWriter(fileName);
                outFile.Write(ToXML());
                // Close is explicit; the using declaration also disposes the writer when the try
                // block ends, and disposing a closed StreamWriter has no further effect.
                outFile.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }   // end of WriteFile

        //--------------------------------------------------------------------------------
        // This reads from the file and copies it into THIS.
        public bool ReadFile(string fileName)
        {
            // The whole file is read, deserialized into a new list, then copied into this with
            // Set. The delegates set by SetTeleportRtn survive because only the list and the index
            // are replaced.
            try
            {
                using System.IO.StreamReader inFile = new System.IO.StreamReader(fileName);
                string written = inFile.ReadToEnd();
                inFile.Close();
                // An empty file makes FromXML return null, Set then throws on it, and the catch
                // turns that into false.
                EventList theList = FromXML(written);
                Set(theList);
            }
            catch (Exception ex)
            {
                // A missing file, bad XML or a null result all end here and give false, with this
                // object unchanged because Set is the last step.
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }   // end of ReadFile

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Looks for an objective event of the given type and location.
        /// </summary>
        /// <param name="aEType">Target event type</param>
        /// <param name="aLocName">Event target location</param>
        /// <returns>First match if any, else null</returns>
        public EventItem GetObjectiveAtLocation(EventItem.EType aEType, string aLocName)
        {
            // Compares StringArg1Value, which ADDOBJECTIVE events use as the target location name,
            // and ignores whether the event is completed.
            foreach (EventItem item in mTheList)
            {
                if (item.ETypeValue == aEType && item.StringArg1Value == aLocName)
                    return item;
            }
            return null;
        }   // end of GetObjectiveAtLocation

        //********************************************************************************
        #region Test
        //--------------------------------------------------------------------------------
        public static bool Tester()
        {
            // A relative name, so the file lands in the process's current directory and is
            // overwritten on every run.
            string fileNameTry = "testEvent.xml";
            EventList list1, list2;
            try
            {
                logger.Info("");
                // The index is stored as given; it is not checked against the item count.
                list1 = new EventList(new List<EventItem>(), 2);
                EventItem item1 = EventItem.BuildSample(1);
                list1.AddItem(item1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 starts from a copy of list1's list, so adding to list2 leaves list1 with
                // its single item.
                list2 = new EventList(list1);
                EventItem item2 = EventItem.BuildSample(2);
                list2.AddItem(item2);
                EventItem item3 = EventItem.BuildSample(3);
                list2.AddItem(item3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.DEEP);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.DEEP);
                // UNKNOWN must match no sample item; finding one counts as a failure.
                int idx = list2.FindEType(EventItem.EType.UNKNOWN);
                if (idx >= 0)
                {
                    logger.Info("Tester: FindEType(-1) succeeded, returning false");
                    return false;
                }
                // Searching for the first item's own type is sure to find an index, which is then
                // removed to exercise RemoveAt.
                idx = list2.FindEType(list2[0].ETypeValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindEType(list2[0].ETypeValue) failed, returning false");
                    return false;
                }
                if (!list2.RemoveAt(idx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.SHALLOW);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                // Round trip: list2, now two items after the removal from three, is saved, then
                // read back into list1, replacing its one-item list.
                if (!list2.WriteFile(fileNameTry))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileNameTry + ") failed, returning false");
                    return false;
                }
                if (!list1.ReadFile(fileNameTry))
                {
                    logger.Info("Tester:8: ReadFile(" + fileNameTry + ") failed, returning false");
                    return false;
                }
                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + fileNameTry + ":", IdLibrary.LogDocDepth.DEEP);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        }   // end of Tester
        //--------------------------------------------------------------------------------
        public static EventList BuildSample(int aValue)
        {
            EventItem item;
            // A sample list always holds three items and a current index of 1. Samples 1 to 3 use
            // that number for every item, and any other value uses sample -1.
            EventList evList = new EventList(new List<EventItem>(), 1);
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                item = EventItem.BuildSample(aValue);
                evList.AddItem(item);
                item = EventItem.BuildSample(aValue);
                evList.AddItem(item);
                item = EventItem.BuildSample(aValue);
                evList.AddItem(item);
            }
            else
            {
                item = EventItem.BuildSample(-1);
                evList.AddItem(item);
                item = EventItem.BuildSample(-1);
                evList.AddItem(item);
                item = EventItem.BuildSample(-1);
                evList.AddItem(item);
            }
            return evList;
        }   // end of BuildSample
        //--------------------------------------------------------------------------------
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (EventItem item in mTheList)
            {
                // Stops at the first item whose UpdateSample fails; items already updated stay
                // updated.
                if (!item.UpdateSample())
                    return false;
            }
            return true;
        }   // end of UpdateSample
        #endregion Test

        //********************************************************************************
        #region Event Handling
        //================================================================================
        // If there is no ExplosiveEvent, return null.
        public EventItem GetExplosiveEvent()
        {
            // Matches on the prefix of the event text, not the spy name, and only among
            // ADDOBJECTIVE events; completed events still count.
            foreach (EventItem item in mTheList)
            {
                if (item.ETypeValue == EventItem.EType.ADDOBJECTIVE
                        && item.TextValue.StartsWith("Explosive"))
                {
                    return item;
                }
            }
            return null;
        }   // end of GetExplosiveEvent

        // If there is no defector event, return null.
        public EventItem GetDefectorEvent()
        {
            foreach (EventItem item in mTheList)
            {
                if (item.ETypeValue == EventItem.EType.ADDOBJECTIVE)
                {
                    // Matches either of the two fixed spy names on ADDOBJECTIVE events; the first
                    // such event in list order wins.
                    if (item.SpyValue.NameValue == "Lonely Annjulie"
                        || item.SpyValue.NameValue == "Defector Chapman")
                    {
                        return item;
                    }
                }
            }
            return null;
        }   // end of GetDefectorEvent

        //--------------------------------------------------------------------------------
        public void SetTeleportRtn(Action<Location, Location, SpyItem> aTeleportRtn,
            Action<Location, SpyItem> aRemoveRtn)
        {
            // Both delegates are replaced together, and passing null clears them. This must happen
            // before CheckEvents processes MOVE_OBJECTIVE or REMOVE_OBJECTIVE events or places the
            // objective that triggers TransferCapturedSpies, since those call the stored delegates
            // directly.
            mTeleportRtn = aTeleportRtn;
            mRemoveRtn = aRemoveRtn;
        }   // end of SetTeleportRtn

        //--------------------------------------------------------------------------------
        public void AddRandomSpyEvent(LocationList aList, Utility.Side aSide,
            string aHeader, int turn)
        {
            // The arrival city is picked first so the announcement text can name it.
            Location loc = aList.GetRandomCity(null);
            string headerStr = "";
            // Next(100) yields 0..99. 49 of the 100 values give FEMALE and 51 give MALE.
            SpyItem.Gender gend = (Utility.rnd.Next(100) > 50) ? SpyItem.Gender.FEMALE : SpyItem.Gender.MALE;
            string publicName, spyName, publicFigureName, figureName;
            SpyItem.IdentificationLevel ilev;
            if (gend == SpyItem.Gender.MALE)
            {
                publicName = RandomGame.GetRandomMaleName(aList, null);
                // The spy name is drawn with the public name excluded, so the two names differ.
                spyName = RandomGame.GetRandomMaleName(aList,
                    new List<string>() { publicName });
                // The public figure is the generic image for the gender, while figureName is a
                // random specific one.
                publicFigureName = "genericmale";
                figureName = RandomGame.GetRandomMaleFigureName();
            }
            else
            {
                publicName = RandomGame.GetRandomFemaleName(aList, null);
                spyName = RandomGame.GetRandomFemaleName(aList,
                    new List<string>() { publicName });
                publicFigureName = "genericfemale";
                figureName = RandomGame.GetRandomFemaleFigureName();
            }
            // For Soviet, Warsaw Pact and other sides, rule sets above 2 bring arrivals in
            // unidentified, while 1 and 2 bring them in mostly identified.
            int ruleSetValue = Work.Variations.RuleSetValue;
            switch (aSide)
            {
                // US arrivals are fully identified and NATO ones mostly, and both are announced
                // with the city name.
                case Utility.Side.US:
                    ilev = SpyItem.IdentificationLevel.FULLY;
                    headerStr = "A " + aSide + " " + aHeader + " has arrived in " + loc.Name + ".";
                    break;
                case Utility.Side.NATO:
                    ilev = SpyItem.IdentificationLevel.MOSTLY;
                    headerStr = "A " + aSide + " " + aHeader + " has arrived in " + loc.Name + ".";
                    break;
                // Soviet and Warsaw Pact arrivals get no announcement text.
                case Utility.Side.SOVIET:
                    if (ruleSetValue > 2)
                        ilev = SpyItem.IdentificationLevel.UNIDENTIFIED;
                    else
                        ilev = SpyItem.IdentificationLevel.MOSTLY;
                    headerStr = "";
                    break;
                case Utility.Side.WARSAWPACT:
                    if (ruleSetValue > 2)
                        ilev = SpyItem.IdentificationLevel.UNIDENTIFIED;
                    else
                        ilev = SpyItem.IdentificationLevel.MOSTLY;
                    headerStr = "";
                    break;
                // Any other side, such as OTHER from ReplaceOtherSpy, uses the rule-set level
                // unless aHeader is non-empty, which forces PARTIAL and an announcement. Example:
                // rule set 3 with an empty header gives UNIDENTIFIED and no text, while a
                // non-empty header gives PARTIAL and an arrival line naming the city.
                default:
                    if (ruleSetValue > 2)
                        ilev = SpyItem.IdentificationLevel.UNIDENTIFIED;
                    else
                        ilev = SpyItem.IdentificationLevel.MOSTLY;
                    ilev = (!string.IsNullOrEmpty(aHeader))
                        ? SpyItem.IdentificationLevel.PARTIAL : ilev;
                    headerStr = (!string.IsNullOrEmpty(aHeader))
                        ? "A " + aSide + " " + aHeader + " has arrived in " + loc.Name + "." : "";
                    break;
            }
            // Hands the spy's details, the target turn and this list to RandomGame.AddSpyEvent. By
            // argument order, the side is given as both current and original side, with experience
            // 1 and no mission.
            RandomGame.AddSpyEvent(aList, this, turn, spyName, publicName, figureName, publicFigureName, gend,
                aSide, aSide, 1, SpyItem.MissionType.NONE, ilev, loc.Name, headerStr, "");
        }   // end of AddRandomSpyEvent
        //--------------------------------------------------------------------------------
        public void CheckEvents(RectCanvas aCanvas, List<ResultLine> aMessages, PointSasiList aOngoingCraters,
            Window aWindow, Action<RectCanvas, EventItem, List<ResultLine>> aChoosePromoteSpy,
            Action<RectCanvas, EventItem, List<ResultLine>> aEvaluateSpy,
            Action<RectCanvas, EventItem, List<ResultLine>> aChooseTrainSpy)
        {
            // Count is read once, so events appended during this pass, such as surgery returns or
            // replacement spies, are not visited now. An index loop is used because processing
            // adds to mTheList, which would break a foreach over it.
            int cnt = mTheList.Count;
            for (int x = 0; x < cnt; x++)
            {
                EventItem item = mTheList[x];
                // An event runs here only on its exact turn. Example: an objective postponed from
                // turn 7 has TurnValue 8 and runs on turn 8.
                if (!item.CompletedValue && Work.mTurn == item.TurnValue)
                {
                    if (ProcessGameEvent(item, aCanvas, aOngoingCraters, aWindow,
                        aMessages, Work.mTurn, aChoosePromoteSpy, aEvaluateSpy, aChooseTrainSpy))
                    {
                        // A false result leaves the event pending; ProcessGameEvent returns false
                        // only after moving the event to a later turn.
                        item.CompletedValue = true;
                    }
                }
            }
        }   // end of CheckEvents

        //--------------------------------------------------------------------------------
        private bool ProcessGameEvent(EventItem ei, RectCanvas aCanvas,
            PointSasiList aOngoingCraters, Window aWindow, List<ResultLine> aSummaryMsgs,
            int aCurTurn, Action<RectCanvas, EventItem, List<ResultLine>> aChoosePromoteSpy,
            Action<RectCanvas, EventItem, List<ResultLine>> aEvaluateSpy,
            Action<RectCanvas, EventItem, List<ResultLine>> aChooseTrainSpy)
        {
            Location loc;
            SpyItem spy;
            string msg;
            // Colour of the final summary line: black unless a case sets dark red.
            System.Drawing.Brush hilite = System.Drawing.Brushes.Black;
            EventItem.EType eType = ei.ETypeValue;
            // Cases that break fall through to the final summary line built from ei.TextValue;
            // cases that return early add no line unless they add their own. Returning true marks
            // the event completed, even when an error box was shown.
            switch (eType)
            {
                case EventItem.EType.REPLACE_OTHER:
                    ReplaceOtherSpy(aCanvas);
                    break;

                case EventItem.EType.SURGERY:
                    RemoveForSurgery(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.DOUBLE_AGENT:
                    DoubleAgentBack(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.PROMOTE_SPY:
                    // The three choice callbacks come from the caller; this class only passes the
                    // canvas, the event and the message list through.
                    aChoosePromoteSpy(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.EVAL_MAJOR:
                    // Major and minor evaluations share one callback, which can read the type from
                    // ei.
                    aEvaluateSpy(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.EVAL_MINOR:
                    aEvaluateSpy(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.TRAIN_SPY:
                    aChooseTrainSpy(aCanvas, ei, aSummaryMsgs);
                    break;

                case EventItem.EType.DIAMOND:
                    // With no off-map list the error is shown and the event is still completed,
                    // with no summary line.
                    if (Work.Offmap == null)
                    {
                        ResultBox.ShowError("ProcessGameEvent: Can't find list 'Offmap'",
                            null, ResultBox.CenterState.SCREEN);
                        return true;
                    }
                    // The event's spy goes into the off-map list instead of onto a map location.
                    Work.Offmap.AddItem(ei.SpyValue);
                    break;

                case EventItem.EType.ADDSPY:
                    // Both handlers return their own result and add their own message, so the
                    // final summary line is skipped.
                    return HandleRandomSpyEvent(ei, aCanvas, aSummaryMsgs);

                case EventItem.EType.ADDCONDITIONAL:
                    return HandleConditionalSpyEvent(ei, aCanvas, aSummaryMsgs);

                case EventItem.EType.ADDOBJECTIVE:
                    // StringArg1Value names the target location; if none matches,
                    // GetAvailableEventLocation picks one for the event.
                    loc = Work.Locations.GetByName(ei.StringArg1Value);
                    if (loc == null)
                        loc = Work.Locations.GetAvailableEventLocation(ei, Work.Events);
                    if (loc == null)
                    {   // add a some off map objective - which doesn't involve Locations
                        // With no location at all, the objective is recorded as off-map and
                        // announced in red.
                        AddOffMapObjective(ei);
                        aSummaryMsgs.Add(new ResultLine(ei.TextValue, System.Drawing.Brushes.Red, ResultBox.CenterState.NONE));
                        return true;
                    }
                    SpyItem objective = loc.GetObjective();
                    spy = ei.SpyValue;
                    // A location holds one objective at a time: if it already has one and this spy
                    // is an objective, the event and its dependents wait one turn.
                    if (objective != null && spy.IsObjective())
                    {
                        foreach (EventItem item in mTheList)  // Skip ourselves
                        {
                            // Dependents are events whose ParentEventValue is this spy's name. An
                            // ADDOBJECTIVE for that same name is skipped because ei itself is
                            // bumped below. Example: ei on turn 7 and a dependent removal event on
                            // turn 15 become 8 and 16, keeping the eight-turn gap.
                            if (item.ParentEventValue == spy.NameValue)
                            {
                                if (item.SpyValue.NameValue != item.ParentEventValue
                                    || item.ETypeValue != EventItem.EType.ADDOBJECTIVE)
                                {
                                    item.TurnValue++;
                                }
                            }
                        }
                        ei.TurnValue++;
                        // false keeps the event uncompleted; with TurnValue now one higher,
                        // CheckEvents runs it again next turn.
                        return false;
                    }
                    // Places a new spy built from the event's template; spy and ei.SpyValue are
                    // the same object here.
                    loc.AddNewSpy(aCanvas, spy.NameValue, spy.PublicNameValue, ei.SpyValue.History,
                        spy.Vulnerables, spy.GenderValue, false, spy.SideValue, spy.OrigSideValue,
                        spy.ExpLevel, spy.Specialty, spy.UnType, spy.FigureName, spy.PublicFigureName,
                        spy.MaxHitPoints, spy.MaxResistance, spy.IdentLevel, Work.Locations);

                    // Each placed objective gets an undecided victory condition named after the
                    // spy, using the event's second int and string arguments.
                    Work.Victory.Items.Add(new VictoryConditionItem(
                        spy.NameValue, TriState.UNDECIDED, false, spy.FigureName,
                        spy.SideValue, ei.IntArg2Value, ei.StringArg2Value));
                    // Team sprites are rebuilt and the location is repositioned so the new spy
                    // shows on the canvas.
                    loc.ClearRefillTeamSprites(aCanvas);
                    loc.AdjustPositionFromMap(aCanvas);
                    hilite = System.Drawing.Brushes.DarkRed;
                    // One named objective also pulls captured US and NATO spies to its location.
                    if (spy.NameValue == "Power Woman")
                        TransferCapturedSpies(spy, aCanvas, loc);
                    break;

                case EventItem.EType.MOVE_OBJECTIVE:
                    // GetSpyByName also returns the spy's current location, which becomes the
                    // teleport source; a missing spy ends the event with no summary line.
                    spy = Work.Locations.GetSpyByName(ei.StringArg1Value, out loc);
                    if (spy == null)
                        return true;
                    // StringArg2Value is either a location name or random, which picks a location
                    // with no current or soon-planned objective.
                    Location tgtLocation = GetLocationWithKeyword(ei.StringArg2Value, aCurTurn);
                    if (tgtLocation == null)
                    {
                        ResultBox.ShowError("ProcessGameEvent: Can't find location '"
                                + ei.StringArg1Value + "'", null, ResultBox.CenterState.SCREEN);
                        return true;
                    }
                    hilite = System.Drawing.Brushes.DarkRed;
                    // Moves the spy through the delegate stored by SetTeleportRtn.
                    mTeleportRtn(loc, tgtLocation, spy);
                    break;

                case EventItem.EType.EXPOSE_SPY:
                    // StringArg1Value is a spy name or random, which picks among unidentified
                    // spies.
                    SpyItem exposedSpy = GetUnidentifiedSpy(ei.StringArg1Value);
                    if (exposedSpy == null)
                        return true;
                    // Raises identification to PARTIAL and returns the text for the summary in
                    // msg.
                    exposedSpy.ExposeSpy(SpyItem.IdentificationLevel.PARTIAL, aCanvas, out msg);
                    Location where = Work.Locations.GetSpyLocation(exposedSpy.NameValue);
                    // Without a message or a location the event completes with no summary line;
                    // otherwise its text is replaced so it names the city.
                    if (msg == null || where == null)
                        return true;
                    ei.TextValue = "In " + where.Name + ", " + msg;
                    break;

                case EventItem.EType.REMOVE_OBJECTIVE:
                    // Either outcome completes the event; true only adds the dark red summary
                    // line.
                    if (!RemoveObjective(ei, aCanvas, aWindow, aOngoingCraters, aSummaryMsgs))
                        return true;
                    hilite = System.Drawing.Brushes.DarkRed;
                    break;

                default:
                    // Unknown types show an error and are completed, so they are not retried.
                    ResultBox.ShowError("ProcessGameEvent: Type " + ei.ETypeValue
                        + " unrecognized", null, ResultBox.CenterState.SCREEN);
                    return true;
            }
            aSummaryMsgs.Add(new ResultLine(ei.TextValue, hilite, ResultBox.CenterState.NONE));
            return true;
        }   // end of ProcessGameEvent
        //--------------------------------------------------------------------------------
        private void DoubleAgentBack(RectCanvas aCanvas, EventItem aEi, List<ResultLine> aSummaryMsgs)
        {
            // Starts from all spies on the map and keeps only turned ones, whose current side
            // belongs to a different faction than their original side.
            List<SpyItem> theList = Work.Locations.GetAllSpies();
            // Walks backwards so RemoveAt does not shift an unvisited item into the slot just
            // checked.
            for (int x = theList.Count - 1; x >= 0; x--)
            {
                if (Utility.SideToFaction(theList[x].SideValue)
                        == Utility.SideToFaction(theList[x].OrigSideValue))
                {
                    theList.RemoveAt(x);
                    continue;
                }
            }
            // With no turned spy, the event has no effect beyond its own summary line.
            if (theList.Count < 1)
                return;

            SpyItem spy = theList[Utility.rnd.Next(theList.Count)];
            // Decrements the game-wide Work.mSeductionsThisGame counter by one.
            Work.mSeductionsThisGame--;
            // Returning US spies become fully identified and NATO ones mostly; other original
            // sides keep their current level.
            if (spy.OrigSideValue == US)
            {
                spy.IdentLevel = SpyItem.IdentificationLevel.FULLY;
            }
            else if (spy.OrigSideValue == NATO)
            {
                spy.IdentLevel = SpyItem.IdentificationLevel.MOSTLY;
            }
            // Built before the side is reset so it can name both the old side and the restored
            // one.
            aSummaryMsgs.Add(new ResultLine(spy.SideValue + " Agent " + spy.NameValue
                + " has been discovered to be a double agent, and resumes " + spy.OrigSideValue
                + " allegiance!", System.Drawing.Brushes.Red, ResultBox.CenterState.NONE));
            spy.SideValue = spy.OrigSideValue;  // Return to original side
            spy.MissionValue = SpyItem.MissionType.NONE;  // Change back at home
            // The mission target is cleared along with the mission.
            spy.Target = "";
            return;
        }   // end of DoubleAgentBack
        //--------------------------------------------------------------------------------
        private void RemoveForSurgery(RectCanvas aCanvas, EventItem aEi, List<ResultLine> aSummaryMsgs)
        {
            List<SpyItem> items;
            List<SpyItem> items2;
            // A US or NATO event draws from US and NATO spies; any other side draws from Soviet
            // and Warsaw Pact spies.
            if (aEi.ESideValue == NATO || aEi.ESideValue == US)
            {
                items = Work.Locations.GetAllSpiesOfSide(US);
                items2 = Work.Locations.GetAllSpiesOfSide(NATO);
            }
            else
            {
                items = Work.Locations.GetAllSpiesOfSide(SOVIET);
                items2 = Work.Locations.GetAllSpiesOfSide(WARSAWPACT);
            }
            // Keeps only spies at or below half their maximum hit points. Example: with a maximum
            // of 100, a spy at 50 stays and one at 51 is dropped.
            for (int x = items.Count - 1; x >= 0; x--)
            {
                if (items[x].HitPoints > 0.5 * items[x].MaxHitPoints)
                    items.RemoveAt(x);
            }
            for (int x = items2.Count - 1; x >= 0; x--)
            {
                if (items2[x].HitPoints > 0.5 * items2[x].MaxHitPoints)
                    items2.RemoveAt(x);
            }

            // No wounded spy in either pool means nothing happens.
            if (items.Count < 1 && items2.Count < 1)
                return;

            SpyItem spy;
            // The first pool (US or Soviet) is used whenever it has anyone; the second only when
            // the first is empty.
            if (items.Count > 0)
            {
                spy = items[0];
                if (items.Count > 1)
                    spy = items[Utility.rnd.Next(items.Count)];
            }
            else
            {
                spy = items2[0];
                if (items2.Count > 1)
                    spy = items2[Utility.rnd.Next(items2.Count)];
            }
            Location pLoc = Work.Locations.GetSpyLocation(spy.NameValue);
            // The spy leaves the map now and comes back later through the ADDSPY event built
            // below.
            spy.RemovedKilledSpy(aCanvas, pLoc);
            // Heals half the maximum, capped at the maximum. Example: 30 of 100 becomes 80.
            spy.HitPoints += spy.MaxHitPoints / 2;
            if (spy.HitPoints > spy.MaxHitPoints)
                spy.HitPoints = spy.MaxHitPoints;

            // Paris and the rumour text are the defaults; the switch replaces the city for each of
            // the four main sides.
            string location = "Paris";
            string msg = "Rumor has it an enemy spy has been released from the hospital.";  // Sov or WP
            // Only democratic spies get a named surgery notice now and a named release message
            // later; the others get the anonymous rumour.
            if (spy.IsDemocratic())
                aSummaryMsgs.Add(new ResultLine(spy.SideValue + " spy " + spy.NameValue
                    + " had to go in for surgery.", ResultBox.CenterState.NONE));
            switch (spy.SideValue)
            {
                case US:
                    location = "Washington";
                    break;
                case NATO:
                    location = "London";
                    break;
                case SOVIET:
                    location = "Moscow";
                    break;
                case WARSAWPACT:
                    location = "Warsaw";
                    break;
            }
            if (spy.IsDemocratic())
                msg = spy.SideValue + " spy " + spy.NameValue + " is released from hospital.";
            // The return is an ADDSPY event five turns after this one, at the city chosen above,
            // with the same parent event; HandleRandomSpyEvent places the spy when that turn
            // comes.
            EventItem returnEvent = new EventItem(EventItem.EType.ADDSPY, aEi.ESideValue, false,
                aEi.TurnValue + 5, location, "", aEi.TurnValue + 5,
                spy, msg, aEi.ParentEventValue);
            // OrigSideValue is set explicitly on the event's spy, so a turned spy returns with its
            // original allegiance recorded.
            returnEvent.SpyValue.OrigSideValue = spy.OrigSideValue;
            // AddItem stores a copy; CheckEvents has already read its count, so this event is not
            // visited in the current pass.
            AddItem(returnEvent);
        }   // end of RemoveForSurgery
        //--------------------------------------------------------------------------------
        private bool HandleRandomSpyEvent(EventItem ei, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            // Checks whether either named explosive spy is on the map and unidentified; both
            // lookups treat a missing spy as not unidentified.
            SpyItem annie = Work.Locations.GetSpyByName("Explosive Annie");
            bool annieUnidentified = annie == null
                ? false : annie.IdentLevel == SpyItem.IdentificationLevel.UNIDENTIFIED;
            SpyItem al = Work.Locations.GetSpyByName("Explosive Al");
            bool alUnidentified = (al != null) &&
                (al.IdentLevel == SpyItem.IdentificationLevel.UNIDENTIFIED);
            // Returning true completes the event, so the event for this one named spy is dropped
            // unless an explosive spy is still unidentified.
            if (!annieUnidentified && !alUnidentified && ei.SpyValue.NameValue == "Luden")
                return true;  // Try someone else next time
            // The arrival city comes from StringArg1Value; an unknown name shows an error and
            // completes the event.
            Location location = Work.Locations.GetByName(ei.StringArg1Value);
            if (location == null)
            {
                ResultBox.ShowError("ProcessGameEvent: Can't find location '"
                        + ei.StringArg1Value + "'", null, ResultBox.CenterState.SCREEN);
                return true;
            }
            int ruleSetValue = Work.Variations.RuleSetValue;
            // The arriving spy's side gets 100 added to its budget, if that side has a player.
            PlayerItem player = Work.Players.GetSide(ei.SpyValue.SideValue);
            if (player != null)
                player.AdjustBudget(100);
            aSummaryMsgs.Add(new ResultLine(ei.TextValue, ResultBox.CenterState.NONE));
            // Rule set 1 merges the allies: NATO arrivals become US and Warsaw Pact arrivals
            // become Soviet.
            if (ruleSetValue == 1) // OrigGame
            {
                if (ei.SpyValue.SideValue == NATO)
                    ei.SpyValue.SideValue = US;
                if (ei.SpyValue.SideValue == WARSAWPACT)
                    ei.SpyValue.SideValue = SOVIET;
            }
            SpyItem.IdentificationLevel ilev;
            if (ruleSetValue > 2)
                ilev = SpyItem.IdentificationLevel.UNIDENTIFIED;
            else
                ilev = SpyItem.IdentificationLevel.MOSTLY;
            // Only unidentified spies change: with rule set 3 or higher they stay unidentified,
            // otherwise they become MOSTLY. Spies already at another level keep it.
            if (ei.SpyValue.IdentLevel == SpyItem.IdentificationLevel.UNIDENTIFIED)
                ei.SpyValue.IdentLevel = ilev;
            // Places a new spy from the template's fields rather than moving an existing one.
            location.AddNewSpy(aCanvas, ei.SpyValue.NameValue, ei.SpyValue.PublicNameValue,
                ei.SpyValue.History, ei.SpyValue.Vulnerables, ei.SpyValue.GenderValue,
                false, ei.SpyValue.SideValue, ei.SpyValue.OrigSideValue, ei.SpyValue.ExpLevel,
                ei.SpyValue.Specialty, ei.SpyValue.UnType, ei.SpyValue.FigureName,
                ei.SpyValue.PublicFigureName, ei.SpyValue.MaxHitPoints, ei.SpyValue.MaxResistance,
                ei.SpyValue.IdentLevel, Work.Locations);
            location.ClearRefillTeamSprites(aCanvas);
            location.AdjustPositionFromMap(aCanvas);
            return true;
        }   // end of HandleRandomSpyEvent
        //--------------------------------------------------------------------------------
        private bool HandleConditionalSpyEvent(EventItem ei, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            // Both lists come from fresh GetAllSpies results, filtered by current side.
            List<SpyItem> US_Items = Work.Locations.GetAllSpies()
                .FindAll(x => x.SideValue == Side.US);
            List<SpyItem> NATO_Items = Work.Locations.GetAllSpies()
                .FindAll(x => x.SideValue == Side.NATO);

            // NATO spies count half, with integer division. Example: 10 US and 5 NATO give 10 + 2
            // = 12, so NATO gets the new spy; a total of 20 or more adds no spy and the event is
            // still completed.
            int totalSpies = US_Items.Count + NATO_Items.Count / 2;
            Utility.Side side = Utility.Side.UNKNOWN;
            if (totalSpies < 12)
                side = Utility.Side.US;
            else if (totalSpies < 20)
                side = Utility.Side.NATO;
            else
                return true;

            Location moscow = Work.Locations.GetByName("Moscow");
            // The Moscow location, possibly null, is passed to GetRandomCity; a null result shows
            // an error and completes the event.
            Location randomLocation = Work.Locations.GetRandomCity(moscow);
            if (randomLocation == null)
            {
                ResultBox.ShowError("HandleConditionalSpyEvent: Can't find random city", null,
                    ResultBox.CenterState.SCREEN);
                return true;  // Mark it as having been completed
            }
            if (side == Side.US)
                aSummaryMsgs.Add(new ResultLine("A new US spy has arrived in "
                    + randomLocation.Name + ".", ResultBox.CenterState.NONE));
            else
                aSummaryMsgs.Add(new ResultLine("A new NATO spy has arrived in "
                    + randomLocation.Name + ".", ResultBox.CenterState.NONE));

            // Creates a random spy of the chosen side at experience 1 in that city for the current
            // turn, with an identification level from RandomGame.VariationIdent.
            RandomGame.CreateRandomSpy(Work.Locations, side, 1, null, randomLocation.Name,
                Work.mTurn, RandomGame.VariationIdent(SpyItem.IdentificationLevel.FULLY), true);
            randomLocation.ClearRefillTeamSprites(aCanvas);
            randomLocation.AdjustPositionFromMap(aCanvas);
            return true;
        }   // end of HandleConditionalSpyEvent
        //--------------------------------------------------------------------------------
        private void AddOffMapObjective(EventItem ei)
        {
            // Each offmap keyword names a fixed objective with its own figure and side, and its
            // victory condition uses the event's second int and string arguments as an on-map
            // objective does. Any other keyword only shows an error.
            if (ei.StringArg1Value == "offmap")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Defector Chapman",
                    TriState.UNDECIDED, false, "woman11", SOVIET, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            if (ei.StringArg1Value == "offmap2")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Explosive Annie",
                    TriState.UNDECIDED, false, "woman11", SOVIET, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            if (ei.StringArg1Value == "offmap3")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Lonely Annjulie",
                    TriState.UNDECIDED, false, "woman11", WARSAWPACT, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            if (ei.StringArg1Value == "offmap4")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Explosive Al",
                    TriState.UNDECIDED, false, "man05", SOVIET, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            if (ei.StringArg1Value == "offmap5")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Your Son",
                    TriState.UNDECIDED, false, "man05", US, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            if (ei.StringArg1Value == "offmap6")
            {
                Work.Victory.Items.Add(new VictoryConditionItem("Royal Agent",
                    TriState.UNDECIDED, false, "man05", NATO, ei.IntArg2Value,
                    ei.StringArg2Value));
                return;
            }
            ResultBox.ShowError("AddOffmapObjective: Can't find location '"
                    + ei.StringArg1Value + "'", null, ResultBox.CenterState.SCREEN);
        }   // end of AddOffMapObjective
        //--------------------------------------------------------------------------------
        private void ReplaceOtherSpy(RectCanvas aCanvas)
        {
            // Candidates are spies on the neutral side that are truly neutral, are not objectives,
            // are not one of the two named explosive spies and are not captives renamed by
            // TransferCapturedSpies.
            List<SpyItem> otherItems = Work.Locations.GetAllSpies()
                .FindAll(x => x.SideValue == Side.OTHER);
            List<SpyItem> spyItems = new List<SpyItem>();
            foreach (SpyItem spy in otherItems)
            {
                if (spy.NameValue != "Explosive Annie"
                    && !spy.NameValue.StartsWith("Captured ")
                    && spy.NameValue != "Explosive Al"
                    && spy.TrueNeutral()
                    && !spy.IsObjective())
                        spyItems.Add(spy);
            }

            // With no candidate nothing changes and no replacement is scheduled.
            if (spyItems.Count > 0)
            {
                SpyItem spy = spyItems[Utility.rnd.Next(spyItems.Count)];
                Location pLoc = Work.Locations.GetSpyLocation(spy.NameValue);
                // One candidate leaves the map now. A fresh neutral arrival is scheduled for next
                // turn through AddRandomSpyEvent with an empty header, so it comes in without an
                // announcement.
                spy.RemovedKilledSpy(aCanvas, pLoc);

                AddRandomSpyEvent(Work.Locations, Side.OTHER, "", Work.mTurn + 1);
                logger.Info("ReplaceOtherSpy: Add neutral Spy on turn " + (Work.mTurn + 1));
            }
        }   // end of ReplaceOtherSpy
        //--------------------------------------------------------------------------------
        private bool RemoveObjective(EventItem ei, RectCanvas aCanvas,
            Window aWindow, PointSasiList aOngoingCraters, List<ResultLine> aSummaryMsgs)
        {
            // Returns true when the objective was handled, which lets ProcessGameEvent add a dark
            // red summary line; false completes the event with no line.
            SpyItem spy = Work.Locations.GetSpyByName(ei.StringArg1Value, out Location location);
            // If either explosive spy is still on the map when its time runs out, Work.YouDied is
            // set and the method returns at once, before any victory condition is touched.
            if (ei.StringArg1Value == "Explosive Annie" || ei.StringArg1Value == "Explosive Al")
            {
                if (spy != null)
                {
                    Work.YouDied = true;
                    return true;
                }
            }

            // A missing spy is accepted only for these four names, whose victory condition can
            // exist without a spy on the map; any other missing spy ends here.
            if (spy == null
                && ei.StringArg1Value != "Explosive Annie" && ei.StringArg1Value != "Explosive Al"
                && ei.StringArg1Value != "Your Son" && ei.StringArg1Value != "Royal Agent")
            {
                return false;
            }

            string spyName;
            if (spy != null)
            {
                // Removes the spy through the delegate stored by SetTeleportRtn; for off-map
                // objectives the event's name is used instead.
                mRemoveRtn(location, spy);
                spyName = spy.NameValue;
            }
            else
                spyName = ei.StringArg1Value;

            // Without a victory condition named after the objective, nothing more happens and
            // false is returned.
            VictoryConditionItem found = Work.Victory.GetVciFromItems(spyName);
            if (found != null)
            {
                // The condition is marked timed out before any name-specific effect runs.
                found.MarkTimedOut();
                if (spyName == "War Protest")
                {   // insert 2 good guys instead
                    Location wash = Work.Locations.GetByName("Washington");
                    if (wash == null)
                    {
                        ResultBox.ShowError("RemoveObjective: Can't find location '"
                                + ei.StringArg1Value + "'", null, ResultBox.CenterState.SCREEN);
                        return false;
                    }
                    List<SpyItem.Vulnerability> vuln =
                        RandomGame.GetStandardVulnerabilities(SpyItem.UnitType.AGENT, null,
                            SpyItem.Gender.MALE);
                    // By AddNewSpy's argument order, each replacement has current side SOVIET,
                    // original side US, PARTIAL identification, fixed figures, experience, hit
                    // points and resistance, and a random public name.
                    wash.AddNewSpy(aCanvas, "George-ski",
                        RandomGame.GetRandomMaleName(Work.Locations, null), new SpyHistoryList(), vuln,
                        SpyItem.Gender.MALE, false, SOVIET, US, 2,
                        SpyItem.MissionType.NONE, SpyItem.UnitType.AGENT, "man01", "genericmale",
                         100, 150, SpyItem.IdentificationLevel.PARTIAL, Work.Locations);

                    vuln = RandomGame.GetStandardVulnerabilities(SpyItem.UnitType.AGENT, null,
                        SpyItem.Gender.FEMALE);
                    wash.AddNewSpy(aCanvas, "Paula-ov",
                        RandomGame.GetRandomFemaleName(Work.Locations, null), new SpyHistoryList(), vuln,
                        SpyItem.Gender.FEMALE, false, SOVIET, US, 1,
                        SpyItem.MissionType.NONE, SpyItem.UnitType.AGENT, "woman01", "genericfemale",
                        100, 150, SpyItem.IdentificationLevel.PARTIAL, Work.Locations);
                }
                else if (spyName == "Defector Chapman")
                {
                    if (spy != null)
                    {
                        // Counts the defector for the Soviet side through VictoryUpdate, but only
                        // while the spy is still on the map.
                        Work.Victory.VictoryUpdate(SOVIET, spy, false, false, true, false, false, aSummaryMsgs);
                    }
                }
                else if (spyName == "Lonely Annjulie")
                { }  // No new spy
                else if (spyName == "Explosive Annie")
                {
                    bool isDemocratic = spy != null ? spy.IsDemocratic() : false;
                    if (spy != null
                        && !isDemocratic
                        && spy.IdentLevel == SpyItem.IdentificationLevel.UNIDENTIFIED)
                    {
                        Work.YouDied = true;
                        return false;
                    }
                    // Empty text makes the summary line added by ProcessGameEvent blank.
                    ei.TextValue = "";
                }
                else if (spyName == "Tax Protest")
                {
                    // Washington must exist for this protest even though no spy is placed there.
                    if (Work.Locations.GetByName("Washington") == null)
                    {
                        ResultBox.ShowError("RemoveObjective: Can't find location '"
                                + ei.StringArg1Value + "'", null, ResultBox.CenterState.SCREEN);
                        return false;
                    }
                    // Lays off one random non-objective US spy, if there is one, and cuts the US
                    // budget by 100; the event text is rewritten to report both.
                    SpyItem laidOffSpy = EliminateRandomSpy(US, aCanvas);
                    PlayerItem player = Work.Players.GetSide(US);
                    if (player != null)
                        player.AdjustBudget(-100);
                    ei.TextValue = "Protest reduced our funding"
                            + (laidOffSpy == null ? "." : ", so spy " + laidOffSpy.NameValue + " was laid off.");
                }
                else if (spyName == "Budget Opposition Meeting")
                {
                    SpyItem laidOffSpy = EliminateRandomSpy(US, aCanvas);
                    PlayerItem player = Work.Players.GetSide(US);
                    if (player != null)
                        player.AdjustBudget(-100);
                    ei.TextValue = "Opposition reduced our funding"
                            + (laidOffSpy == null ? "." : ", so spy " + laidOffSpy.NameValue + " was laid off.");
                }
                else if (spyName == "Soviet Armor"
                    && Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) == null)
                {
                    // Reached only when NO_LOCATION_OWNER is not set; with it set, the objective
                    // just times out. The flag sprite is redrawn after the owner changes.
                    Location helsinki = Work.Locations.GetByName("Helsinki");
                    if (helsinki != null)
                    {
                        helsinki.Owner = SOVIET;
                        helsinki.UpdateFlagSprite(aCanvas);
                        ei.TextValue = "Uninvestigated Soviet Armor invades Finland. "
                                + "Helsinki now Soviet-owned.";
                    }
                }
                else if (spyName == "Power Woman")
                {
                    Location berlin = Work.Locations.GetByName("Berlin");
                    if (berlin != null)
                    {
                        // Berlin's captives are executed through the location's own routine.
                        berlin.ExecutePowerCaptives(aCanvas, true);
                    }
                }
                else if (spyName == "Mad Scientist")
                {
                    // Kills every spy in the city, clears out the dead with summary lines, then
                    // passes aOngoingCraters and the window to ReplaceImageWithBomb.
                    Location where = Work.Locations.GetByName("Oslo");
                    if (where != null)
                    {
                        where.KillAllSpies();
                        where.CleanOutDead(aCanvas, aSummaryMsgs);
                        where.ReplaceImageWithBomb(aCanvas, aOngoingCraters, aWindow);
                    }
                }
                else if (spyName == "Warsaw Pact Armor"
                    && Work.GetVType(VariationItem.VType.NO_LOCATION_OWNER) == null)
                {
                    Location athens = Work.Locations.GetByName("Athens");
                    if (athens != null)
                    {
                        athens.Owner = WARSAWPACT;
                        athens.UpdateFlagSprite(aCanvas);
                        ei.TextValue = "Uninvestigated Warsaw Pact Armor invades Greece. "
                                + "Athens now WP-owned.";
                    }
                }
                // Names with no branch of their own, and branches that finish normally, return
                // true.
                return true;
            }
            return false;
        }   // end of RemoveObjective
        //--------------------------------------------------------------------------------
        private SpyItem EliminateRandomSpy(Utility.Side aSide, RectCanvas aCanvas)
        {
            // Only non-objective spies of the side can be picked. Returns null when there are
            // none, otherwise the removed spy so callers can name it.
            List<SpyItem> items = Work.Locations.GetAllSpies()
                .FindAll(x => x.SideValue == aSide && !x.IsObjective());
            if (items.Count < 1)
                return null;
            SpyItem spy;
            // A single candidate is taken directly, without a random draw.
            if (items.Count == 1)
                spy = items[0];
            else
                spy = items[Utility.rnd.Next(items.Count)];
            Location pLoc = Work.Locations.GetSpyLocation(spy.NameValue);
            spy.RemovedKilledSpy(aCanvas, pLoc);
            return spy;
        }   // end of EliminateRandomSpy
        //--------------------------------------------------------------------------------
        private void TransferCapturedSpies(SpyItem spy, RectCanvas aCanvas, Location aLoc)
        {
            // Takes captives from the US and NATO non-objective spies and moves them to aLoc as
            // neutral captives.
            List<SpyItem> allSpies = Work.Locations.GetAllSpies();
            List<SpyItem> usItems = allSpies
                .Where(x => x.SideValue == Side.US && !x.IsObjective()).ToList();
            List<SpyItem> spyItems = new List<SpyItem>();
            List<SpyItem> natoItems = allSpies
                .Where(x => x.SideValue == Side.NATO && !x.IsObjective()).ToList();
            // The count per side is Utility.Clamp applied to 1, 0 and the pool size minus 2; each
            // draw removes the spy from its pool so no spy is taken twice.
            int captiveCount = Utility.Clamp(1, 0, usItems.Count - 2);
            for (int y = 0; y < captiveCount; y++)
            {
                int x = Utility.rnd.Next(usItems.Count);
                spyItems.Add(usItems[x]);
                usItems.RemoveAt(x);
            }
            captiveCount = Utility.Clamp(1, 0, natoItems.Count - 2);
            for (int y = 0; y < captiveCount; y++)
            {
                int x = Utility.rnd.Next(natoItems.Count);
                spyItems.Add(natoItems[x]);
                natoItems.RemoveAt(x);
            }
            foreach (SpyItem captive in spyItems)
            {
                // The source location is looked up by the spy's current name, before the rename
                // below.
                Location capLoc = Work.Locations.GetSpyLocation(captive.NameValue);
                mTeleportRtn(capLoc, aLoc, captive);
                // The Captured prefix and the OTHER side mark the spy as a captive;
                // ReplaceOtherSpy skips names with this prefix.
                captive.NameValue = "Captured " + captive.NameValue;
                captive.SideValue = Side.OTHER;
                // The sprite is refreshed according to the captive's mission.
                aLoc.SetSpyImageAccordingtoMission(captive, aCanvas);
            }
            return;
        }   // end of TransferCapturedSpies
        //--------------------------------------------------------------------------------
        private SpyItem GetUnidentifiedSpy(string aName)
        {
            // random picks among the spies GetUnidentifiedSpies returns, using
            // Utility.RollExpanded for the index; any other value is a plain name lookup, whatever
            // that spy's identification.
            if (aName == "random")
            {
                SpyList uspies = Work.Locations.GetUnidentifiedSpies();
                if (uspies == null || uspies.GetCount() < 1)
                    return null;
                int idx = Utility.RollExpanded(uspies.GetCount());
                return uspies.TheListValue[idx];
            }
            return Work.Locations.GetSpyByName(aName, out Location where);
        }   // end of GetUnidentifiedSpy
        //--------------------------------------------------------------------------------
        private Location GetLocationWithKeyword(string aValue, int aCurTurn)
        {
            if (aValue == "random")
            {
                // A candidate has no objective now and no pending ADDOBJECTIVE aimed at it from
                // this turn up to seven turns ahead. Example: on turn 10, a pending one for turn
                // 17 excludes the city and one for turn 18 does not.
                List<Location> possibleLocations = new List<Location>();
                foreach (Location loc in Work.Locations.Items)
                {
                    bool planned = mTheList.FindAll(x => x.ETypeValue == EventItem.EType.ADDOBJECTIVE
                        && x.StringArg1Value == loc.Name
                        && !x.CompletedValue
                        && x.TurnValue >= aCurTurn
                        && x.TurnValue < aCurTurn + 8).Count > 0;  // less than 8 turns
                    if (loc.GetObjective() == null && !planned)
                        possibleLocations.Add(loc);
                }
                // Maps a draw from 0 to Count*100-1 down to an index. Example: 3 candidates give
                // Next(300), 0 to 299, and dividing by 100 gives 0, 1 or 2.
                int idx = (Utility.rnd.Next(possibleLocations.Count * 100)) / 100;
                return possibleLocations[idx];
            }
            // Any value other than random is taken as a location name and may give null.
            return Work.Locations.GetByName(aValue);
        }   // end of GetLocationWithKeyword
        //--------------------------------------------------------------------------------
        public int GetTurnsLeftForObjective(SpyItem aObjective)
        {
            // 99 stands for no deadline: the spy is null, is not an objective, or has no removal
            // event.
            if (aObjective == null || !aObjective.IsObjective())
                return 99;
            // Looks in Work.Events, the shared game list, rather than this instance, and matches
            // the event by its spy's name.
            EventItem remEvent = Work.Events.GetObjectiveEvent(
                EventItem.EType.REMOVE_OBJECTIVE, aObjective.NameValue);
            if (remEvent == null)
                return 99;
            // Example: a removal on turn 15 with Work.mTurn at 12 gives 3; the result is zero or
            // negative once that turn is reached.
            return remEvent.TurnValue - Work.mTurn;
        }   // end of GetTurnsLeftForObjective
        //--------------------------------------------------------------------------------
        private EventItem GetObjectiveEvent(EventItem.EType aType, string aNameValue)
        {
            // Matches on the event spy's name, unlike GetObjectiveAtLocation, which matches the
            // location argument; events without a spy are skipped.
            foreach (EventItem item in mTheList)
            {
                if (item.ETypeValue == aType)
                {
                    SpyItem spy = item.SpyValue;
                    if (spy != null && spy.NameValue == aNameValue)
                        return item;
                }
            }
            return null;
        }   // end of GetObjectiveEvent
        //--------------------------------------------------------------------------------
        internal EventItem GetPublicPrivateName(string aName)
        {
            // Either the real name or the public name can match; the first event in list order
            // wins.
            foreach (EventItem item in mTheList)
            {
                if (item.SpyValue != null)
                {
                    if (item.SpyValue.NameValue == aName
                        || item.SpyValue.PublicNameValue == aName)
                        return item;
                }
            }
            return null;
        }   // end of GetPublicPrivateName

        public List<string> GetAllNames()
        {
            // Collects each event spy's real and public names once each, in order of first
            // appearance; events without a spy are skipped.
            List<string> result = new List<string>();
            foreach (EventItem item in mTheList)
            {
                if (item.SpyValue != null)
                {
                    if (!result.Contains(item.SpyValue.NameValue))
                        result.Add(item.SpyValue.NameValue);
                    if (!result.Contains(item.SpyValue.PublicNameValue))
                        result.Add(item.SpyValue.PublicNameValue);
                }
            }
            return result;
        }   // end of GetAllNames
        #endregion Event Handling
    }   // end of class EventList
}   // end of namespace ColdWarSpyLib
