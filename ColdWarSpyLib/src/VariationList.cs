/*
 * Keeps an ordered list of game variation items together with a current index, a game number and a
 * rule set, and turns those numbers into game setup and intro text. Every way of filling the list
 * through Set, the copy constructor or AddItem stores objects made by VariationItem's copy
 * constructor rather than the caller's objects. The four public properties are what XmlSerializer
 * writes and reads, so ToXML/FromXML and WriteFile/ReadFile round-trip exactly that state. A
 * separate plain-text settings file holds GN= and RS= lines: ReadGameSettings loads them,
 * CreateVariationsByGameNumber maps them to variation items, and GameIntroScreen and
 * WriteGameSettings use the same two numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// After the parameterless constructor the list is empty, not null, and the index, game number
    /// and rule set are all -1; XmlSerializer also creates instances through that constructor
    /// before it assigns the properties.
    /// </summary>
    [Serializable()]
    public class VariationList
    {
        // Constants
        public static string CLASS_NAME = typeof(VariationList).ToString();

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Name of the game settings file
        /// </summary>
        private const string SettingsFile = @"settings.txt";

        // Fields
        private List<VariationItem> mTheList;
        /// <summary>
        /// Position of the current item in mTheList, -1 for none; it is not checked when set or
        /// when items are removed, so GetCurrentItem tests it on every call.
        /// </summary>
        private int mCurIdx;
        /// <summary>
        /// Values 1 to 4 select the tutorial texts and turn-limit variations; GameIntroScreen
        /// treats 5 or more as the full game.
        /// </summary>
        private int mGameNumber;
        /// <summary>
        /// Values 1 to 3 select the rule-set variations and messages; any other value means normal
        /// rules.
        /// </summary>
        private int mRuleSet;

        // Properties
        /// <summary>
        /// DO NOT USE direct, use indexer.
        /// Provided for XML serilization
        /// </summary>
        public List<VariationItem> TheListValue
        { 
            get
            {
                return mTheList;
            }
            set
            {
                // Stores the caller's list object itself, with no copying, unlike Set, so later
                // changes to that list show up in this instance.
                mTheList = value;
            }
        }

        public int CurIdxValue 
        {
            get
            {
                return mCurIdx;
            }
            set
            {
                // No range check; a value outside the list makes GetCurrentItem return null rather
                // than fail.
                mCurIdx = value;
            }
        }

        public int GameNumberValue
        {
            get { return mGameNumber; }
            set { mGameNumber = value; }
        }

        public int RuleSetValue
        {
            get { return mRuleSet; }
            set { mRuleSet = value; }
        }

        /// <summary>
        /// Gets or sets item by index.
        /// 
        /// Get: Return item n, or null if index out of bounds
        /// 
        /// Set: Ignores attempt to set index out of bounds.
        /// Otherwise, replaces the item at that index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [XmlIgnore]
        public VariationItem this[int index]
        {
            get
            {
                // Both bounds are tested, so any index, negative ones included, yields null
                // instead of an ArgumentOutOfRangeException.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                // An out-of-range set is dropped silently; this indexer never grows the list,
                // AddItem does that.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return;
                }
                // Stores value as given, without the copy that AddItem makes.
                mTheList[index] = value;
            }
        }

        // Constructors
        public VariationList()
        {
            // Reset makes mTheList non-null so every Count-based method works on a fresh instance.
            Reset();
        }

        public VariationList(List<VariationItem> aTheList, int aCurIdx, int aGameNumber, int aRuleSet)
        {
            Set(aTheList, aCurIdx, aGameNumber, aRuleSet);
        }

        public VariationList(VariationList aItem)
        {
            // Gives a separate list holding new item objects plus the same three numbers as aItem.
            Set(aItem);
        }

        // Methods
        /// <summary>
        /// Sets a list to empty (but not null), curIdx to -1
        /// item index -1, game number -1, rule set -1 
        /// </summary>
        public void Reset()
        {
            mTheList = new List<VariationItem>();
            mCurIdx = -1;
            mGameNumber = -1;
            mRuleSet = -1;
        }

        /// <summary>
        /// Sets a list with the provided parameters. Handles null list members
        /// </summary>
        /// <param name="aTheList"></param>
        /// <param name="aCurIdx"></param>
        public void Set(List<VariationItem> aTheList, int aCurIdx, int aGameNumber, int aRuleSet)
        {
            // Each source item goes through VariationItem's copy constructor, so the caller keeps
            // sole use of its own item objects; aTheList itself must not be null, since the
            // foreach would throw on it.
            mTheList = new List<VariationItem>();
            foreach (VariationItem itm in aTheList)
            {
                mTheList.Add(new VariationItem(itm));
            }
            mCurIdx = aCurIdx;
            mGameNumber = aGameNumber;
            mRuleSet = aRuleSet;
        }

        /// <summary>
        /// Sets a list from aFrom
        /// </summary>
        /// <param name="aFrom"></param>
        public void Set(VariationList aFrom)
        {
            // Reads aFrom's private fields directly and overwrites all four fields here; the copy
            // constructor and ReadFile both rely on this to take over another instance's state.
            mTheList = new List<VariationItem>();
            foreach (VariationItem itm in aFrom.mTheList)
            {
                mTheList.Add(new VariationItem(itm));
            }
            mCurIdx = aFrom.mCurIdx;
            mGameNumber = aFrom.mGameNumber;
            mRuleSet = aFrom.mRuleSet;
        }

        /// <summary>
        /// Adds item at tail of list. Makes a copy
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(VariationItem item)
        {
            // calls copy constructor
            VariationItem cpy = new VariationItem(item);
            // The copy, not item, is stored, so the list holds its own object; there is no
            // duplicate check and the same item may be added any number of times.
            mTheList.Add(cpy);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public VariationItem GetItem(int idx)
        {
            // Callers must pass an idx of 0 or more: only the upper bound returns null here, a
            // negative idx goes straight to the List indexer.
            if (idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Removes item by position. Returns false if index out of bounds.
        /// </summary>
        /// <param name="aIdx"></param>
        /// <returns></returns>
        public bool RemoveAt(int aIdx)
        {
            // mCurIdx is left as it is, so removing an item before the current one shifts which
            // item it names. Example: items A, B, C with mCurIdx 1 (B); RemoveAt(0) leaves B, C
            // and index 1 now gives C.
            if ((aIdx < 0) || (aIdx >= mTheList.Count))
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// IEnumerator for VariationList. provides IEnumerator over the contents of the list
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            // The class does not implement IEnumerable, but C# foreach finds this public
            // GetEnumerator by pattern, and a loop variable typed VariationItem gets each object
            // cast back; changing mTheList during such a loop makes the List enumerator throw
            // InvalidOperationException.
            foreach (object item in mTheList)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Returns index of first instance of aValue in list, -1 if not found.
        /// uses Value field in list.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public int FindType(VariationItem.VType aValue)
        {
            int i;
            // Linear scan where the first match wins; with several items of one VType only the
            // lowest index is returned.
            for (i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].TypeValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns first instance of aValue in list, null if not found.
        /// uses Value field in list.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public VariationItem GetType(VariationItem.VType aValue)
        {
            // Returns the stored item itself, not a copy, so changes made to it alter this list's
            // contents.
            foreach (VariationItem item in mTheList)
            {
                if (item.TypeValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns index of first instance of aValue in list, -1 if not found.
        /// uses GetString field in list.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public int FindTbd(string aValue)
        {
            int i;
            for (i = 0; i < mTheList.Count; i++)
            {
                // The == here is ordinal, case-sensitive string equality, and a null aValue
                // matches an item whose TbdValue is null.
                if (mTheList[i].TbdValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns first instance of aValue in list, null if not found.
        /// uses GetString field in list.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public VariationItem GetTbd(string aValue)
        {
            foreach (VariationItem item in mTheList)
            {
                // Same matching rule as FindTbd, but the stored item itself is returned.
                if (item.TbdValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns current item, null if not set (or -1 or out of bounds)
        /// </summary>
        /// <returns></returns>
        public VariationItem GetCurrentItem()
        {
            // Guards both the -1 left by Reset and an index made stale by RemoveAt or by setting
            // CurIdxValue.
            if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count))
            {
                return null;
            }
            return mTheList[mCurIdx];
        }

        /// <summary>
        /// handles null string case
        /// </summary>
        /// <returns></returns>
        public static string ToStringP(VariationList aValue)
        {
            // Lets callers print a possibly null reference without testing it first.
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }

        /// <summary>
        /// simplest string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the item count, not item contents. Example from Tester: "mTheList=
            // (Cnt=1), mCurIdx=2, mGameNumber=2, mRuleSet=2".
            return "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") +
                    ", mCurIdx=" + mCurIdx + 
                    ", mGameNumber=" + mGameNumber +
                    ", mRuleSet=" + mRuleSet;
        }

        /// <summary>
        /// Low level debug log, indented 1 level extra for each item
        /// </summary>
        /// <param name="level">Logging level to test</param>
        /// <param name="indent">current indent</param>
        /// <param name="header">header notation</param>
        /// <param name="aDepth">Controls logging depth using LogDocDepth constants</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // When the logger level test fails the built text is an empty string.
            string toBeEmbedded = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, toBeEmbedded);
        }

        /// <summary>
        /// Low level debug log, indented 1 level extra for each item
        /// </summary>
        /// <param name="level">Logging level to test</param>
        /// <param name="indent">current indent</param>
        /// <param name="header">header notation</param>
        /// <param name="aDepth">Controls logging depth using LogDocDepth constants</param>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // check if log turned on
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                // Skips all string building when the level is not enabled.
                return "";
            }
            StringBuilder textBld = new StringBuilder();

            // FULL gives only a one-line header with the count, with no leading newline and no
            // item lines.
            if (aDepth == LogDocDepth.FULL)
            {
                textBld.Append(aIndent + aHeader + " VariationList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return textBld.ToString();
            }

            textBld.AppendLine();
            // Example: indent "", header "H", depth LITE and two items give a blank line, "H
            // VariationList. CurIdx=0, item count=2 (LITE):", one line per item indented four
            // spaces with headers "[0]:" and "[1]:", then "        mGameNumber=..." and "    End
            // of VariationList"; the rule set is not printed.
            textBld.AppendLine(aIndent + aHeader + " VariationList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int i=0; i<mTheList.Count; i++)
            {
                string item;
                // Item depth mapping: LITE is passed through, MED becomes SPARSE and SPARSE
                // becomes FULL; any other depth prints "unknown" for each item.
                switch (aDepth)
                {
                    case LogDocDepth.LITE:
                        item = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case LogDocDepth.MED:
                        item = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.SPARSE);
                        break;
                    case LogDocDepth.SPARSE:
                        item = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.FULL);
                        break;
                    default:
                        item = "unknown";
                        break;
                }
                textBld.AppendLine(item);
            }
            textBld.AppendLine(aIndent + "        mGameNumber=" + mGameNumber);
            textBld.Append(aIndent + "    End of VariationList");

            return textBld.ToString();
        }

        /// <summary>
        /// Converts current instance to an XML string. If error, a message is logged and
        /// an exception re-thrown
        /// <returns>XML string for instance</returns>
        /// </summary>
        public string ToXML()
        {
            try
            {
                // XmlSerializer writes the public read/write properties TheListValue, CurIdxValue,
                // GameNumberValue and RuleSetValue; the indexer is marked XmlIgnore and static
                // members are not serialized.
                XmlSerializer serializer = new XmlSerializer(typeof(VariationList));
                using (StringWriter textWriter = new Utf8StringWriter())
                {
                    serializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch(Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The original exception is kept as InnerException; WriteFile catches this and
                // turns it into a false return.
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Converts xml to new instance of VariationList. If error, a message is logged and
        /// an exception re-thrown
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public VariationList FromXML (string xml)
        {
            // Never reads this and returns a new object; null or empty text gives null without
            // throwing, which ReadFile relies on.
            VariationList vList = null;

            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(VariationList));
                    // Malformed XML makes Deserialize throw InvalidOperationException, which is
                    // logged and rethrown wrapped.
                    vList = (VariationList)deserializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }

            return vList;
        }

        /// <summary>
        /// Writes the contents of the file at the file name.
        /// if there is an exception, log a message and return
        /// false, otherwise return true.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter writer = new StreamWriter(fileName);
                // A StreamWriter given only a path overwrites an existing file, and the file is
                // already opened before ToXML runs, so a failing ToXML can leave it empty.
                writer.Write(ToXML());
                // Close here and the using declaration both end the writer; the second disposal
                // does nothing further.
                writer.Close();
            }
            catch(Exception ex)
            {
                // Failures to open the file and failures in ToXML both end here as a false return,
                // logged at Info level.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// reads from file name, copying to existing class instance
        /// if there is an exception, log a message and return
        /// false, otherwise return true.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader reader = new StreamReader(fileName);
                string xmlString = reader.ReadToEnd();
                reader.Close();
                // An empty file makes FromXML return null, and ReadFile returns false before Set,
                // so the list is left as it was.
                VariationList newInstance = FromXML(xmlString);
                if (newInstance == null) return false;
                // Copies the deserialized items and all three numbers into this instance, so
                // existing references to this object see the new state.
                this.Set(newInstance);
            }
            catch(Exception ex)
            {
                // A missing file or malformed XML both land here; this instance is unchanged
                // because Set runs only after a successful parse.
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests build of variation list, serialization, flow the whole thing again
        /// </summary>
        /// <returns></returns>
        public static bool Tester()
        {
            // Relative name, so the file is created in the process's current working directory and
            // overwritten on every run.
            string testFileName = @"testVariation.xml";
            VariationItem vi1, vi2, vi3;
            VariationList list1, list2;
            int idx;

            try
            {
                logger.Info("");
                // list1 starts with no items and with index, game number and rule set all 2.
                list1 = new VariationList(new List<VariationItem>(), 2, 2, 2);
                vi1 = VariationItem.BuildSample(1);
                list1.AddItem(vi1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
                // list2 copies list1's one item and its numbers, then gets two more items, giving
                // three.
                list2 = new VariationList(list1);
                vi2 = VariationItem.BuildSample(2);
                list2.AddItem(vi2);
                vi3 = VariationItem.BuildSample(3);
                list2.AddItem(vi3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.LITE);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.LITE);

                // The test expects no sample item built from 1 to 3 to have VType NONE; a match
                // counts as failure.
                idx = list2.FindType(VariationItem.VType.NONE);
                if (idx >= 0)
                {
                    logger.Info("Tester: FindType(-1) succeeded, returning false");
                    return false;
                }
                // Searching for the first item's own type must give index 0, since FindType
                // returns the lowest match.
                idx = list2.FindType(list2[0].TypeValue);   // return the first in list, at index 0
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false");
                    return false;
                }
                // After this removal list2 holds two items while its CurIdx stays 2, so
                // GetCurrentItem on it would return null.
                if (!list2.RemoveAt(idx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.FULL);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                // Round trip: list2 is written out and read back into list1, replacing list1's
                // single item with list2's two items and list2's numbers.
                if (!list2.WriteFile(testFileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + testFileName + ") failed, returning false");
                    return false;
                }
                if (!list1.ReadFile(testFileName))
                {
                    logger.Info("Tester:8: ReadFile(" + testFileName + ") failed, returning false");
                    return false;
                }
                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + testFileName + ":", LogDocDepth.LITE);
            }
            catch(Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Build a full 3 item list using the given value int he BuildSample command
        /// </summary>
        /// <returns></returns>
        public static VariationList BuildSample(int aValue)
        {
            VariationItem vi;
            // Index, game number and rule set are 1 in every sample list.
            VariationList vl = new VariationList(new List<VariationItem>(), 1, 1, 1);

            // Each accepted value gives three items built from that same number; every other
            // value, 0 included, goes to the -1 branch.
            if ((aValue == 1) || (aValue == 2) || (aValue == 3))
            {
                vi = VariationItem.BuildSample(aValue);
                vl.AddItem(vi);
                vi = VariationItem.BuildSample(aValue);
                vl.AddItem(vi);
                vi = VariationItem.BuildSample(aValue);
                vl.AddItem(vi);
            }
            else    // make NONE items
            {
                vi = VariationItem.BuildSample(-1);
                vl.AddItem(vi);
                vi = VariationItem.BuildSample(-1);
                vl.AddItem(vi);
                vi = VariationItem.BuildSample(-1);
                vl.AddItem(vi);
            }

            return vl;
        }

        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (VariationItem vi in mTheList)
            {
                // Stops at the first failure; items before it have already been updated and items
                // after it are left untouched.
                if (!vi.UpdateSample())             // non standard file read or other failure
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Logic to produce 2nd screen messages for an introduction to the game
        /// </summary>
        /// <returns></returns>
        public List<string> GameIntroScreen()
        {
            List<string> retList;
            // Game numbers of 5 or more get the "Full Game" title; everything below, including 0
            // and the -1 left by Reset, gets "Tutorial #" followed by the raw number.
            if (mGameNumber >= 5)
            {
                retList = new List<string>();
                retList.Add("Full Game");
                retList.Add("");
            }
            else
            {
                retList = new List<string>();
                retList.Add("Tutorial #" + mGameNumber);
                retList.Add("");
            }

            // Games 1 to 4 each get fixed tutorial text with the turn count written into the text;
            // only the final branch reads mRuleSet.
            if (mGameNumber == 1)
            {
                retList.Add("This introductory game has things reduced to a minimum.");
                retList.Add("Your spies are in white, and the bad guys in black. Everyone is identified.");
                retList.Add("Objectives are to the right of locations, and earn you victory points.");
                retList.Add("");
                retList.Add("Set up mission teams by selecting one of your spies, selecting an Assassinate or");
                retList.Add("Seduce mission, and a target to do it on. Then click on another spy and do");
                retList.Add("a Support mission for the first. Enemy spies that aren't busy will attempt");
                retList.Add("to interfere, so assassinate them too.");
                retList.Add("");
                retList.Add("Missions take a few turns to plan. When the box around the team is green, click");
                retList.Add("on the team and then click the 'Commence' button. Spies attack at end of turn.");
                retList.Add("");
                retList.Add("You can scroll around the map by moving your mouse near the edges, but the Hot Spot");
                retList.Add("buttons at the top will take you directly to points of interest.");
                retList.Add("");
                retList.Add("After 10 turns, the game ends, and your score depends on how successful your");
                retList.Add("missions were vs losses. More features will be added next game.");
            }
            else if (mGameNumber == 2)
            {
                retList.Add("Some additional things have been added. It is no longer just you and the Soviets.");
                retList.Add("There are 5 sides: US, Soviets, NATO, Warsaw Pact, and Other. US spies are in white");
                retList.Add("or brown, and are controlled by you. NATO spies are in blue or green, and are your");
                retList.Add("computer-controlled allies. You can order 1 per turn directly, the rest use their best");
                retList.Add("judgment to help you.");
                retList.Add("");
                retList.Add("Warsaw Pact spies are in red or purple, and are the Soviet's computer-controlled allies,");
                retList.Add("and thus your enemies too. 'Other' spies are in gray or silver, and represent various");
                retList.Add("persons of interest not affiliated with the main factions. At this point, you can ignore them.");
                retList.Add("");
                retList.Add("Less information is available now on enemy spies, particularly you don't see their missions");
                retList.Add("any more. The fog of war is creeping in, and will get worse.");
                retList.Add("");
                retList.Add("The Kidnap mission has been added. It is a little harder than Assassinate but gives an extra");
                retList.Add("victory point. Some objectives need to be kidnapped. The Distraction mission is like");
                retList.Add("Assassination but is only 1 round of combat. It allows you to keep an enemy agent busy");
                retList.Add("while suffering fewer bullet holes.");
                retList.Add("");
                retList.Add("After 15 turns, the game ends, and your score depends on how successful your");
                retList.Add("missions were vs losses. More features will be added next game.");
            }
            else if (mGameNumber == 3)
            {
                retList.Add("Unidentified spies are marked with a ? figure. They could be Soviet, Warsaw Pact, or Other.");
                retList.Add("They will be revealed when they attack you.");
                retList.Add("");
                retList.Add("An alternative is the new Investigate mission, which if successful will reveal their identity.");
                retList.Add("Some objectives may require investigation as well.");
                retList.Add("");
                retList.Add("Your and enemy spies can have specialties now. This means they are extra skilled for that particular mission.");
                retList.Add("Play to their strengths. Objectives have a countdown timer to their left when time is running out.");
                retList.Add("");
                retList.Add("With the increasing number of hostiles and possible hostiles, you will need to get into the");
                retList.Add("enemy's head. The Communists need about 4 turns to set up a mission, just like you. They also");
                retList.Add("need 1 turn to realize your spies have left a location.");
                retList.Add("");
                retList.Add("This means you can move a spy to a location with enemies, sit a few turns while they set up");
                retList.Add("their hit, and dart off to another location before the shooting starts. Meanwhile your");
                retList.Add("other spies are setting up a hit on the KGB Leader... The art of timing pays off.");
                retList.Add("");
                retList.Add("Also, a spy that has just started a mission cannot commence it, and cannot interfere with");
                retList.Add("a mission until they have at least 21% readiness. Recent arrivals are marked with that on");
                retList.Add("the help message, and you can ignore them for the moment if needed.");
                retList.Add("");
                retList.Add("Not all 'Other' spies are neutral. Some have a specific objective, and they are marked with a");
                retList.Add("red tie. Depending on their objective, they may help or hurt you.");
                retList.Add("");
                retList.Add("After 25 turns, the game ends, and your score depends on how successful your");
                retList.Add("missions were vs losses.");
            }
            else if (mGameNumber == 4)
            {
                retList.Add("Locations now have owners. To the left of each location is the flag for the owning side.");
                retList.Add("");
                retList.Add("Missions at those locations are affected positively if the agents are of that side's faction,");
                retList.Add("negatively if they are of the opposing faction.");
                retList.Add("");
                retList.Add("Beware that missions at Washington and Moscow are doubly affected, making eliminating the");
                retList.Add("KGB Leader even more dangerous.");
                retList.Add("");
                retList.Add("The wreck mission has been added, allowing missions against buildings and other");
                retList.Add("inanimate objects. It works much like a kidnap mission.");
                retList.Add("");
                retList.Add("After 25 turns, the game ends, and your score depends on how successful your");
                retList.Add("missions were vs losses.");
            }
            else
            {
                // Reached for game numbers of 5 and up and also for numbers below 1; the closing
                // line combines the turn limit from Utility.Work.mLastTurn with the rule-set
                // sentence chosen here.
                string ruleSetMsg;
                switch (mRuleSet)
                {
                    case 1:
                        ruleSetMsg = @"Rule Set 1 applies.";
                        break;
                    case 2:
                        ruleSetMsg = @"Rule Set 2 applies.";
                        break;
                    case 3:
                        ruleSetMsg = @"Rule Set 3 applies.";
                        // Only rule set 3 adds lines of its own, and they land before the closing
                        // turn sentence, which is appended after the switch.
                        retList.Add("Note: Wreck missions need to be performed by your NATO allies.");
                        retList.Add("");
                        break;
                    default:
                        ruleSetMsg = @"Normal rules apply.";
                        break;
                }
                retList.Add(@"This is a " + Utility.Work.mLastTurn + @" turn game. " + ruleSetMsg);
            }

            return retList;
        }

        /// <summary>
        /// Creates a list of variations from the game number and rule set in the settings file
        /// </summary>
        /// <returns></returns>
        public static VariationList CreateVariationsByGameNumber()
        {
            // Starts from an empty list with -1 numbers; ReadGameSettings then sets both numbers,
            // falling back to 1 and 1.
            VariationList retVls = new VariationList();

            retVls.ReadGameSettings();

            // Rule-set items are added first and the turn-limit item last, so the order is fixed:
            // GN=2 with RS=3 gives NO_LOCATION_OWNER then TURN15, and no settings file gives
            // NO_SPY_HIDE, NO_LOCATION_OWNER, TURN10.
            switch (retVls.RuleSetValue)
            {
                // NO_SPY_HIDE, NO_LOCATION_OWNER
                case 1:
                    retVls.AddItem(new VariationItem(VariationItem.VType.NO_SPY_HIDE));
                    retVls.AddItem(new VariationItem(VariationItem.VType.NO_LOCATION_OWNER));
                    break;
                // NO_SPY_UNIDENTIFIED, NO_LOCATION_OWNER
                case 2:
                    retVls.AddItem(new VariationItem(VariationItem.VType.NO_SPY_UNIDENTIFIED));
                    retVls.AddItem(new VariationItem(VariationItem.VType.NO_LOCATION_OWNER));
                    break;
                // NO_LOCATION_OWNER
                case 3:
                    retVls.AddItem(new VariationItem(VariationItem.VType.NO_LOCATION_OWNER));
                    break;
                default:
                    break;
            }

            // Games 3 and 4 both map to TURN25; game 5 and any number not listed add no turn item.
            switch (retVls.GameNumberValue)
            {
                // TURN10
                case 1:
                    retVls.AddItem(new VariationItem(VariationItem.VType.TURN10));
                    break;
                // TURN15 
                case 2:
                    retVls.AddItem(new VariationItem(VariationItem.VType.TURN15));
                    break;
                // TURN25
                case 3:
                    retVls.AddItem(new VariationItem(VariationItem.VType.TURN25));
                    break;
                // TURN25
                case 4:
                    retVls.AddItem(new VariationItem(VariationItem.VType.TURN25));
                    break;
                // default is 100 turns, no variation for TURN100
                case 5:
                default:
                    break;
            }

            // mCurIdx stays -1, so GetCurrentItem returns null on the result until CurIdxValue is
            // set.
            return retVls;
        }

        public VariationItem GetVType(VariationItem.VType aVType)
        {
            // Same first-match lookup as GetType(VType), under a name that does not read like
            // object.GetType.
            return GetType(aVType);
        }

        public bool ReadGameSettings()
        {
            // Relative path, resolved against the current working directory; read errors such as a
            // locked file are not caught here and reach the caller.
            string[] retStrings = (File.Exists(SettingsFile)) ? File.ReadAllLines(SettingsFile) : null;

            // A missing or empty file sets game 1 and rule set 1.
            if ((retStrings == null) || (retStrings.Length < 1))
            {
                GameNumberValue = 1;
                RuleSetValue = 1;
                return true;
            }

            List<string> strs = new List<string>();
            foreach (string s in retStrings)
            {
                // Lines starting with # are comments, as WriteGameSettings writes them; a # after
                // leading spaces is not treated as one.
                if (!s.StartsWith("#"))
                {
                    strs.Add(s);
                }
            }

            // Matching is by case-sensitive prefix and the first match wins, so any line beginning
            // with GN counts.
            string gameNumber = strs.Find(x => x.StartsWith("GN"));
            if (gameNumber == null)
            {
                GameNumberValue = 1;
                RuleSetValue = 1;
                return true;
            }

            string[] kvp = gameNumber.Split('=');
            // Exactly one '=' is required; "GN=3=4" or "GN 3" falls back to both defaults.
            if (kvp.Length != 2)
            {
                GameNumberValue = 1;
                RuleSetValue = 1;
                return true;
            }
            int val;
            // A non-numeric value such as "GN=x" sets game 1 but still goes on to read the rule
            // set.
            if (Int32.TryParse(kvp[1], out val))
            {
                GameNumberValue = val;
            }
            else   // default
            {
                GameNumberValue = 1;
            }

            string ruleSet = strs.Find(x => x.StartsWith("RS"));
            // A missing or malformed RS line resets both numbers and discards a GN value already
            // parsed; a file holding only GN=3 yields game 1, rule set 1.
            if (ruleSet == null)
            {
                GameNumberValue = 1;
                RuleSetValue = 1;
                return true;
            }

            kvp = ruleSet.Split('=');
            if (kvp.Length != 2)
            {
                GameNumberValue = 1;
                RuleSetValue = 1;
                return true;
            }
            // Only an unparsable RS value keeps the parsed game number, setting rule set 1 alone.
            if (Int32.TryParse(kvp[1], out val))
            {
                RuleSetValue = val;
            }
            else   // default
            {
                RuleSetValue = 1;
            }

            // Every path that returns gives true, so callers cannot tell defaults from values
            // read.
            return true;
        }

        public bool WriteGameSettings()
        {
            // Writes the line format ReadGameSettings parses: # comment lines plus GN= and RS=
            // with the current numbers.
            List<string> saveL = new List<string>() {
                "# Just delete file to restart sequence",
                "# GameNumber",
                "GN=" + GameNumberValue.ToString(),
                "# RuleSet",
                "RS=" + RuleSetValue.ToString() };

            try
            {
                // WriteAllLines replaces any existing file with these lines.
                File.WriteAllLines(SettingsFile, saveL);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("WriteGameSettings(" + SettingsFile + "): got ex: " + ex);
                return false;
            }
        }
    }
}
