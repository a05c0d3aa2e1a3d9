using CommonLib;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Xml.Serialization;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Holds the spies in list order. The order matters because IsLeadBySide treats index 0 as the
    /// leader, which is the order GetTeam builds. XML carries the public read-write properties
    /// TheListValue and CurIdxValue. The TheListValue setter stores the given list without copying
    /// it, unlike Set.
    /// </summary>
    [Serializable]
    public class SpyList
    {
        // Class name string for logging.
        public static string CLASS_NAME = typeof(SpyList).ToString();

        // Logger instance for logging purposes.
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Backing fields for list properties and current index.
        private List<SpyItem> mTheList;
        /// <summary>
        /// -1 means no selection. Nothing here keeps the value within range when it is set or when
        /// items are removed; GetCurrentItem returns null when it is out of range.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// Gets or sets the underlying list.
        /// </summary>
        public List<SpyItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
        /// <summary>
        /// Gets or sets the current index.
        /// </summary>
        public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

        /// <summary>
        /// Indexer for safe access to SpyItem elements.
        /// </summary>
        /// <param name="index">Index in list.</param>
        /// <returns>SpyItem at index or null if out-of-range.</returns>
        [XmlIgnore]
        public SpyItem this[int index]
        {
            // Out-of-range reads return null rather than throwing, the same rule as GetItem.
            get
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }

                return mTheList[index];
            }
            // An out-of-range write is dropped without notice, so the indexer cannot append;
            // AddItem does that. The value is stored as given, not copied.
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }

                mTheList[index] = value;
            }
        }

        /// <summary>
        /// Parameterless constructor for XML and general use. Initializes members.
        /// </summary>
        public SpyList()
        {
            Reset();
        }

        /// <summary>
        /// Constructor that sets from provided list and index.
        /// </summary>
        public SpyList(List<SpyItem> aTheList, int aCurIdx)
        {
            // The list is deep-copied and the index is taken as given, with no range check.
            // aTheList must not be null.
            Set(aTheList, aCurIdx);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public SpyList(SpyList aItem)
        {
            // aItem must not be null. Its items are copied, so the two lists share no SpyItem.
            Set(aItem);
        }

        /// <summary>
        /// Constructor that copies a List of SpyItem.
        /// </summary>
        /// <param name="members">List to copy.</param>
        public SpyList(List<SpyItem> members)
        {
            // Initializes the internal member list before copying the contents.
            Reset();

            // Iterates over each object in the supplied collection and adds a deep-copy of
            // the element to ensure that the new list holds independent instances.
            foreach (var member in members)
            {
                // mCurIdx stays -1 from Reset, so the copy starts with no selection.
                mTheList.Add(new SpyItem(member));
            }
        }

        /// <summary>
        /// Resets internal state to an empty list and no current selection.
        /// </summary>
        public void Reset()
        {
            // Recreate the internal SpyItem storage list so it is empty.
            mTheList = new List<SpyItem>();

            // Reset the current selection index so no item is considered selected.
            mCurIdx = -1;
        }

        /// <summary>
        /// Replaces internal state using the provided list and index.
        /// The provided list is deep-copied.
        /// </summary>
        public void Set(List<SpyItem> aTheList, int aCurIdx)
        {
            // Replace the backing list with a fresh empty list, then copy items.
            mTheList = new List<SpyItem>();

            // Deep-copy each SpyItem from the source list into this instance.
            foreach (SpyItem item in aTheList)
            {
                mTheList.Add(new SpyItem(item));
            }

            // Set the current selection index from the provided parameter.
            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// Replaces internal state with a deep copy of the provided SpyList.
        /// </summary>
        public void Set(SpyList aFrom)
        {
            // Replace backing store with a new list and copy items from aFrom.
            mTheList = new List<SpyItem>();

            // Deep-copy each SpyItem from the source list into this instance.
            foreach (SpyItem item in aFrom.mTheList)
            {
                // aFrom must not be null; ReadFile returns before Set when FromXML returns null.
                mTheList.Add(new SpyItem(item));
            }

            // Copy the current selection index from the source object.
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Convenience method to add a SpyItem (stores a copy).
        /// </summary>
        /// <param name="item">SpyItem to add.</param>
        public void AddItem(SpyItem item)
        {
            // Create a deep copy of the provided item so the list owns its own instance.
            SpyItem temp = new SpyItem(item);

            // Add the copied item to the backing list.
            mTheList.Add(temp);
        }

        /// <summary>
        /// Returns the count of items in the list.
        /// </summary>
        public int GetCount()
        {
            // Return the number of items currently stored.
            return mTheList.Count;
        }

        /// <summary>
        /// Gets the item at <paramref name="idx"/> or null if out-of-range.
        /// </summary>
        public SpyItem GetItem(int idx)
        {
            // Check bounds and return item if valid.
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[idx];
        }

        /// <summary>
        /// Removes the item at the specified index from the list.
        /// </summary>
        /// <param name="aIdx">Index of item to remove.</param>
        /// <returns>True if removal succeeded, false if index was invalid.</returns>
        public bool RemoveAt(int aIdx)
        {
            // Return false when index is out of range.
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }

            // Remove the item and return success.
            mTheList.RemoveAt(aIdx);
            // Later items shift down one place and mCurIdx is not changed, so a selection after
            // aIdx now points to the following spy.
            return true;
        }

        /// <summary>
        /// Enumerates items in the list.
        /// </summary>
        /// <returns>An enumerator over the internal list.</returns>
        public IEnumerator GetEnumerator()
        {
            // Yield each item in the internal list sequentially.
            foreach (var spyItem in mTheList)
            {
                // The iterator is lazy and walks the live list, so adding or removing items during
                // a foreach throws InvalidOperationException. Because the enumerator is
                // non-generic, the loop variable is object unless a type is named.
                yield return spyItem;
            }
        }

        /// <summary>
        /// Searches for the first item with the matching Id value.
        /// </summary>
        /// <param name="aValue">Id value to find.</param>
        /// <returns>Index of match or -1 if not found.</returns>
        public int FindId(int aValue)
        {
            // Iterate by index and compare the Id property.
            for (int ii = 0; ii < mTheList.Count; ii++)
            {
                // With duplicate Ids the first in list order wins; GetId follows the same rule.
                if (mTheList[ii].IdValue == aValue)
                {
                    return ii;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the first item with the matching Id value.
        /// </summary>
        /// <param name="aValue">Id value to find.</param>
        /// <returns>Matching SpyItem or null.</returns>
        public SpyItem GetId(int aValue)
        {
            // Return the first item whose Id matches aValue.
            foreach (var spyItem in mTheList)
            {
                if (spyItem.IdValue == aValue)
                {
                    return spyItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first item with matching Name and returns its index.
        /// </summary>
        /// <param name="aValue">Name to find (case-sensitive exact match).</param>
        /// <returns>Index of match or -1.</returns>
        public int FindName(string aValue)
        {
            // Iterate by index and compare the Name property.
            for (int ii = 0; ii < mTheList.Count; ii++)
            {
                // String == is an ordinal comparison, so case matters, and a null aValue matches
                // the first spy whose name is null.
                if (mTheList[ii].NameValue == aValue)
                {
                    return ii;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the item matching the Name.
        /// </summary>
        /// <param name="aValue">Name to find.</param>
        /// <returns>Matching SpyItem or null.</returns>
        public SpyItem GetName(string aValue)
        {
            // Return the first item whose Name matches aValue.
            foreach (var spyItem in mTheList)
            {
                if (spyItem.NameValue == aValue)
                {
                    return spyItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the current item using current index, or null if invalid.
        /// </summary>
        public SpyItem GetCurrentItem()
        {
            // Validate current index before returning.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[mCurIdx];
        }

        /// <summary>
        /// Null-safe wrapper for log messages; it returns "null" instead of throwing.
        /// </summary>
        public static string ToStringP(SpyList aValue)
        {
            // Handle null instance for logging
            if (aValue == null)
            {
                return "null";
            }

            // Delegate to ToString
            return aValue.ToString();
        }

        /// <summary>
        /// Custom ToString that logs counts and current index.
        /// </summary>
        public override string ToString()
        {
            // Include list count and current index in the string output.
            return "mTheList= " + ((mTheList == null) ? "null" : ("(Cnt=" + mTheList.Count + ")"))
                + ", mCurIdx=" + mCurIdx;
        }


        /// <summary>
        /// Logs the list at a given level and indentation.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            string msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }

        /// <summary>
        /// Produces a verbose string representation for logging details.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // First check the log level, if this logging won't show, bail out early...
            if (!WithinLoggerLevel(logger, aLevel))
            {
                // An empty string is returned when the level is filtered out, so Logit passes an
                // empty message that NLog also drops.
                return "";
            }

            // Start building the detailed text for this object...
            StringBuilder dt = new StringBuilder();
            // Single-line depth writes only the header line and lists no items.
            if (aDepth == LogDocDepth.SINGLE_LINE_VALUES)
            {
                dt.Append(aIndent + aHeader
                    + " SpyList. CurIdx=" + mCurIdx
                    + ", item count=" + mTheList.Count
                    + ":");
                // At this point, return out, since we are doing the single line depth type...
                return dt.ToString();
            }

            // Do other logging...
            dt.AppendLine();
            dt.AppendLine(aIndent + aHeader
                + " SpyList. CurIdx=" + mCurIdx
                + ", item count=" + mTheList.Count
                + " (" + aDepth + "):");

            // Go through the individual values...
            for (int ndx = 0; ndx < mTheList.Count; ndx++)
            {
                string s;
                // Change the Depth here as appropriate...
                switch (aDepth)
                {
                    // Each depth steps one level down for its items. DESCEND_TO_CHILDREN logs them
                    // as PARENT_ONLY, PARENT_ONLY logs them as single lines, and
                    // SPECIAL_SAVE_FOR_RESULTS passes the depth through unchanged.
                    case LogDocDepth.SPECIAL_SAVE_FOR_RESULTS:
                        s = mTheList[ndx].LogitDetailToString(aLevel, aIndent + "    ", "[" + ndx + "]:", aDepth);
                        break;
                    case LogDocDepth.PARENT_ONLY:
                        s = mTheList[ndx].LogitDetailToString(aLevel, aIndent + "    ", "[" + ndx + "]:",
                            LogDocDepth.SINGLE_LINE_VALUES);
                        break;
                    case LogDocDepth.DESCEND_TO_CHILDREN:
                        s = mTheList[ndx].LogitDetailToString(aLevel, aIndent + "    ", "[" + ndx + "]:",
                            LogDocDepth.PARENT_ONLY);
                        break;
                    // Any other depth gives one "unknown" line per item.
                    default:
                        s = "unknown";
                        break;
                }

                // Grab the detail from this list item and add it...
                dt.AppendLine(s);
            }

            // Trailer, useful for long printouts...
            dt.Append(aIndent + "    End of SpyList");

            return dt.ToString();
        }

        /// <summary>
        /// Serializes the current object to XML string.
        /// </summary>
        /// <returns>XML string.</returns>
        /// <exception cref="Exception">Wraps underlying exceptions.</exception>
        public string ToXML()
        {
            // Serialize this instance to an XML string using UTF-8 encoding.
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(SpyList));

                using (StringWriter textWriter = new Utf8StringWriter())
                {
                    x.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                // Log and rethrow as a new exception with contextual info.
                logger.Error("ToXML: Exception '" + e + "'");
                // The wrapper keeps the original exception as InnerException, and WriteFile turns
                // it into a false result.
                throw new Exception("ToXML", e);
            }
        }

        /// <summary>
        /// Deserializes an XML string into a SpyList instance.
        /// </summary>
        /// <param name="xml">XML text.</param>
        /// <returns>Deserialized SpyList or null.</returns>
        /// <exception cref="Exception">Wraps underlying exceptions.</exception>
        public SpyList FromXML(string xml)
        {
            // This does not read or change this instance; the result is a new SpyList. Null or
            // empty text returns null without throwing.
            SpyList retval = null;

            // Validate input before attempting deserialization.
            if (null == xml || 0 >= xml.Length)
            {
                return retval;
            }

            // Deserialize the provided XML string into a SpyList object.
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(SpyList));
                retval = (SpyList)x.Deserialize(new StringReader(xml));
            }
            catch (Exception e)
            {
                // Log and rethrow wrapped exception for callers.
                logger.Error("FromXML: Got exception '" + e + "'");
                throw new Exception("FromXML", e);
            }

            return retval;
        }

        /// <summary>
        /// Writes the XML representation of this instance to a file.
        /// </summary>
        /// <param name="fileName">Filename to write.</param>
        /// <returns>True when write succeeds; false on error.</returns>
        public bool WriteFile(string fileName)
        {
            // Attempt to write the serialized XML to the provided file path.
            try
            {
                // The StreamWriter creates or truncates the file before ToXML runs, so a
                // serialization failure leaves the file empty and returns false.
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            }
            catch (Exception e)
            {
                // Log the exception and return failure to caller.
                logger.Info("WriteFile: Got exception '" + e + "'");
                // Failures are logged at Info and reported only through the return value.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads XML from a file and populates the instance.
        /// </summary>
        /// <param name="fileName">File to read from.</param>
        /// <returns>True when read and deserialize succeed; false on error.</returns>
        public bool ReadFile(string fileName)
        {
            // Read the file and deserialize its XML into the instance.
            try
            {
                using StreamReader sr = new StreamReader(fileName);
                string s = sr.ReadToEnd();
                sr.Close();

                SpyList loadedList = FromXML(s);

                // FromXML returns null for an empty file, and ReadFile then returns false with the
                // list unchanged. On success the list and CurIdx are replaced by copies of the
                // loaded ones.
                if (loadedList == null) return false;
                Set(loadedList);
            }
            catch (Exception e)
            {
                // Log the exception and return failure to caller.
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if any spy in the list can seduce the given target.
        /// </summary>
        public bool CanSeduce(SpyItem aTarget)
        {
            // Iterate all spies and check their seduction capability against the target.
            foreach (SpyItem spyItem in mTheList)
            {
                // An empty list returns false.
                if (spyItem.TargetIsSeducableByUs(aTarget))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts spies whose mission is TRAVEL.
        /// </summary>
        public int TravelCount()
        {
            // Count spies whose current mission is TRAVEL using a predicate.
            return mTheList.FindAll(x => x.MissionValue == SpyItem.MissionType.TRAVEL).Count;
        }

        /// <summary>
        /// Counts spies whose name is not "James".
        /// </summary>
        public int DetectedCount()
        {
            // Count spies whose Name is not "James".
            return mTheList.FindAll(x => x.NameValue != "James").Count;
        }

        /// <summary>
        /// Returns the spies that belong to the given faction and optionally includes objective spies.
        /// </summary>
        /// <param name="aFaction">Faction to filter by.</param>
        /// <param name="aIncludeObjective">Whether to include objective spies.</param>
        /// <returns>List of matching SpyItem objects.</returns>
        public List<SpyItem> GetFactionSpies(Utility.Faction aFaction, bool aIncludeObjective)
        {
            // Build and return a list of spies that belong to the specified faction,
            // optionally filtering out objective spies based on the caller's request.
            var theList = new List<SpyItem>();

            // Iterate each spy and test its side -> faction mapping.
            foreach (SpyItem si in mTheList)
            {
                // The faction is derived from the side through Utility.SideToFaction, while
                // GetSpiesByFaction asks the spy itself through IsDemocratic and IsCommunist.
                Utility.Faction tempFaction = Utility.SideToFaction(si.SideValue);
                if (tempFaction == aFaction)
                {
                    // If objective spies are not included, skip objectives.
                    bool objs = si.IsObjective();
                    // Objectives of the faction are kept only when aIncludeObjective is true.
                    if (objs && !aIncludeObjective)
                    {
                        continue;
                    }
                    theList.Add(si);
                }
            }

            // Return the built faction-filtered list.
            return theList;
        }

        /// <summary>
        /// Clears a spy's mission if its target no longer exists in the list.
        /// </summary>
        public void ClearMissingTarget(SpyItem si)
        {
            // Clear mission data if the referenced target no longer exists in the list.
            if (si == null)
            {
                return;
            }
            // A TRAVEL target is a location name, the value SpiesGoingToDest compares with
            // Location.Name, so looking it up among spy names would end every journey. NONE has no
            // target to check.
            if (si.MissionValue == SpyItem.MissionType.NONE
                || si.MissionValue == SpyItem.MissionType.TRAVEL)
            {
                return;
            }

            // Validate the named target still exists in the spy list.
            if (GetSpyByName(si.Target) == null)
            {
                // Clear mission so orphan references don't persist.
                si.MissionValue = SpyItem.MissionType.NONE;
                // Only the mission and readiness are reset; the Target string is kept.
                si.OffReadiness = 0;
            }
        }

        /// <summary>
        /// Clears missions for all spies that target the provided spy.
        /// </summary>
        public void ClearMissionsWithThisTarget(SpyItem aSi)
        {
            // Clear mission data for any spy that references the target by name.
            foreach (SpyItem si in mTheList)
            {
                // aSi must not be null. Matching is by name only, so spies of any side and any
                // mission, including SUPPORT, are cleared, and their Target string is kept.
                if (si.Target == aSi.NameValue)
                {
                    si.MissionValue = SpyItem.MissionType.NONE;
                    si.OffReadiness = 0;
                }
            }
        }

        public bool IsLeadBySide(Utility.Side aSide)
        {
            // Validate leader presence (first index) and side match.
            if (mTheList.Count < 1)
            {
                return false;
            }

            // The first spy in list order is taken as the leader, matching the order GetTeam
            // builds. An empty list has no leader.
            return mTheList[0].SideValue == aSide;
        }

        /// <summary>
        /// Determines whether at least one spy has an offense readiness >= minOffense.
        /// </summary>
        public bool AtLeastOneOffense(int aMinOffense)
        {
            // Search for any spy with offense readiness at or above threshold.
            foreach (SpyItem si in mTheList)
            {
                // An empty list returns false for any threshold.
                if (si.OffReadiness >= aMinOffense)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a team consisting of the leader plus any support spies.
        /// </summary>
        public SpyList GetTeam(SpyItem aLeader)
        {
            // Construct a team list consisting of the leader followed by any support spies.
            SpyList theTeam = new SpyList();
            theTeam.mTheList.Add(aLeader);

            // Team members are the same instances as in this list, not copies, so changes made
            // through the team change these spies too. The leader is always first, even if it is
            // not in this list. aLeader must not be null once this list holds any spy, because its
            // NameValue is read for each one.
            foreach (SpyItem s in mTheList)
            {
                if (s.MissionValue == SpyItem.MissionType.SUPPORT
                    && s.Target == aLeader.NameValue)
                {
                    theTeam.mTheList.Add(s);
                }
            }

            return theTeam;
        }

        /// <summary>
        /// Returns the next available spy for the given side that has no mission.
        /// </summary>
        public SpyItem GetNextAvailableSpy(Utility.Side aSide)
        {
            // Find the first spy on this side that is available (no mission, not TrueNeutral).
            foreach (SpyItem s in mTheList)
            {
                // The first match in list order is returned, so earlier spies are picked first.
                if (s.SideValue == aSide
                    && !s.TrueNeutral()
                    && s.MissionValue == SpyItem.MissionType.NONE)
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets all spies in the collection to the specified mission and target.
        /// </summary>
        public void SetAllToMission(SpyItem.MissionType aMission, string aTarget)
        {
            // Apply the same mission and target to every spy in the list.
            foreach (SpyItem s in mTheList)
            {
                // Every spy gets the same target, with no check against its side or current
                // mission.
                s.SetMission(aMission, aTarget);
            }
        }

        /// <summary>
        /// Method to set all spies to Do Attack. Only use this when this
        /// list contains just a subset of all possible spies.
        /// </summary>
        public void SetAllToDoAttack(bool aDoAttack)
        {
            // Set the DoAttack flag for each spy in the list.
            foreach (SpyItem si in mTheList)
            {
                si.DoAttack = aDoAttack;
            }
        }

        /// <summary>
        /// Returns the spies of the given faction that are traveling to a specific destination.
        /// </summary>
        /// <param name="dest">Destination location to match.</param>
        /// <returns>List of traveling spies for the faction going to the destination.</returns>
        public List<SpyItem> SpiesGoingToDest(Location dest, Utility.Faction aFac)
        {
            // Select spies that are traveling to the target location and belong to the given faction.
            var retval = new List<SpyItem>();

            foreach (SpyItem si in mTheList)
            {
                // The faction comes from ToFaction, so spies of every side in that faction match.
                // dest must not be null.
                if ((si.ToFaction() == aFac)
                    && (si.MissionValue == SpyItem.MissionType.TRAVEL)
                    && (si.Target == dest.Name))
                {
                    retval.Add(si);
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the traveling spies with target = dest and with the given side.
        /// </summary>
        public List<SpyItem> SpiesGoingToDest(Location dest, Utility.Side aSide)
        {
            // Find all spies on the specified side that are currently traveling to the destination.
            var retval = new List<SpyItem>();

            foreach (SpyItem si in mTheList)
            {
                // Unlike the faction overload, this matches one exact side. dest must not be null.
                if ((si.SideValue == aSide)
                    && (si.MissionValue == SpyItem.MissionType.TRAVEL)
                    && (si.Target == dest.Name))
                {
                    retval.Add(si);
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the leaders for the specified side (those with attack missions).
        /// </summary>
        /// <param name="aSide">Side to query leaders for.</param>
        /// <returns>SpyList of leader spies for the side.</returns>
        public SpyList GetLeaders(Utility.Side aSide)
        {
            // Build a team of leaders (spies with attack mission) on the specified side.
            SpyList sl = new SpyList();
            // Like the other filters here, the returned SpyList holds references to these spies,
            // while AddItem and Set store copies.
            foreach (SpyItem si in mTheList)
            {
                if (si.SideValue == aSide)
                {
                    // Attack missions are attributed to team leaders
                    if (si.IsAttackMission())
                    {
                        sl.mTheList.Add(si);
                    }
                }
            }

            return sl;
        }

        /// <summary>
        /// Gets spies filtered by side, optionally including ordered allies, and only normal unit types.
        /// </summary>
        /// <param name="aSide">Side to filter by.</param>
        /// <param name="aIncludeOrdered">Include spies ordered as allies.</param>
        /// <returns>SpyList matching the criteria.</returns>
        public SpyList GetSpiesBySide(Utility.Side aSide, bool aIncludeOrdered)
        {
            // Filter normal spies by side and optional ordered-ally inclusion.
            SpyList sl = new SpyList();
            foreach (SpyItem si in mTheList)
            {
                if (si.UnType == SpyItem.UnitType.AGENT)
                {
                    // Ordered allies are skipped before the side test, so aIncludeOrdered only
                    // matters for spies of type AGENT.
                    if (!aIncludeOrdered && si.OrderedAlly)
                    {
                        continue;
                    }

                    if (si.SideValue == aSide)
                    {
                        sl.mTheList.Add(si);
                    }
                }
            }

            return sl;
        }

        /// <summary>
        /// Gets objective spies by alignment.
        /// </summary>
        /// <param name="aFaction">Nullable faction to filter by.</param>
        /// <returns>SpyList of matching objectives.</returns>
        public SpyList GetObjectivesByFaction(Utility.Faction? aFaction)
        {
            // Build a list of objective spies, optionally filtered to a faction.
            SpyList sl = new SpyList();
            foreach (SpyItem si in mTheList)
            {
                // Skip normal spies.
                if (si.UnType == SpyItem.UnitType.AGENT)
                {
                    continue;
                }

                // Filter relative to requested faction.
                if (aFaction == null)
                {
                    // A null faction returns every non-AGENT spy, regardless of alignment.
                    sl.mTheList.Add(si);
                }
                else
                {
                    switch (aFaction)
                    {
                        case Utility.Faction.DEMOCRACY:
                            if (si.IsDemocratic())
                            {
                                sl.mTheList.Add(si);
                            }
                            break;

                        case Utility.Faction.COMMUNIST:
                            if (si.IsCommunist())
                            {
                                sl.mTheList.Add(si);
                            }
                            break;

                        // Any faction value other than the two named ones is treated like OTHER.
                        default:
                        case Utility.Faction.OTHER:
                            // None-aligned objectives: not democratic nor communist.
                            if (!si.IsCommunist() && !si.IsDemocratic())
                            {
                                sl.mTheList.Add(si);
                            }
                            break;
                    }
                }
            }

            return sl;
        }

        /// <summary>
        /// Returns the first objective spy found in the list or null.
        /// </summary>
        public SpyItem GetObjective()
        {
            // Return the first spy that is flagged as an objective.
            foreach (SpyItem si in mTheList)
            {
                // Returns the first objective in list order, or null when there is none.
                if (si.IsObjective())
                {
                    return si;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a random spy from the list.
        /// </summary>
        /// <returns>A single random spy.</returns>
        public SpyItem GetRandomSpy()
        {
            // Assign random scores to each spy and sort by score ascending.
            foreach (SpyItem si in mTheList)
            {
                // Assign random score to each spy.
                si.Score = Utility.rnd.Next(100);
            }

            // Sort by ascending score to pick a low score first.
            mTheList.Sort(CompareScore);

            // Return the item with the lowest score as a pseudo-random selection.
            if (mTheList.Count > 0)
            {
                // The Sort call above reorders the stored list itself, not a copy. After this
                // method, indexes from FindId or FindName, mCurIdx and the spy that IsLeadBySide
                // reads at index 0 may all refer to different spies.
                return mTheList[0];
            }
            return null;
        }

        /// <summary>
        /// Compare function to support sorting spies by Score ascending.
        /// </summary>
        /// <param name="x">First spy.</param>
        /// <param name="y">Second spy.</param>
        /// <returns>Score difference used by comparer.</returns>
        private int CompareScore(SpyItem x, SpyItem y)
        {
            // Scores come from rnd.Next(100), so both lie in 0..99 and the difference stays within
            // -99..99 with no overflow. For example, scores 30 and 75 give -45, which puts the spy
            // scored 30 first. Equal scores give 0, and List.Sort is not stable, so the order of
            // tied spies is unspecified.
            return x.Score - y.Score;
        }

        /// <summary>
        /// Gets a spy list by faction (non-objective).
        /// </summary>
        /// <param name="aFaction">Faction to filter.</param>
        /// <returns>Filtered SpyList.</returns>
        public SpyList GetSpiesByFaction(Utility.Faction aFaction)
        {
            // Filter non-objective spies by faction alignment.
            SpyList sl = new SpyList();
            foreach (SpyItem si in mTheList)
            {
                switch (aFaction)
                {
                    case Utility.Faction.DEMOCRACY:
                        if (si.IsDemocratic() && (si.UnType == SpyItem.UnitType.AGENT))
                        {
                            sl.mTheList.Add(si);
                        }
                        break;

                    case Utility.Faction.COMMUNIST:
                        if (si.IsCommunist() && (si.UnType == SpyItem.UnitType.AGENT))
                        {
                            sl.mTheList.Add(si);
                        }
                        break;

                    default:
                    case Utility.Faction.OTHER:
                        // None-aligned spies are neither democratic nor communist.
                        if (!si.IsCommunist() && !si.IsDemocratic())
                        {
                            sl.mTheList.Add(si);
                        }
                        break;
                }
            }

            return sl;
        }

        /// <summary>
        /// Removes all travelling spies from this list.
        /// </summary>
        internal void RemoveTravelling()
        {
            // Walking from the end keeps the indexes still to be visited valid when an item is
            // removed.
            for (int ii = mTheList.Count - 1; ii >= 0; ii--)
            {
                if (mTheList[ii].MissionValue == SpyItem.MissionType.TRAVEL)
                {
                    mTheList.RemoveAt(ii);
                }
            }
        }

        /// <summary>
        /// Marks all spies as not busy.
        /// </summary>
        public void SetSpiesNotBusy()
        {
            // Clear the busy flag for all spies in the list.
            foreach (SpyItem si in mTheList)
            {
                // 0 is the not-busy value for every spy.
                si.IsBusy = 0;
            }
        }

        /// <summary>
        /// Determines whether the provided spy is the target of any spy in this list.
        /// </summary>
        /// <param name="aTarget">Target spy.</param>
        /// <returns>True when found as a target.</returns>
        public bool IsTarget(SpyItem aTarget)
        {
            // Ensure the provided target is not null before checking membership in the list.
            if (aTarget == null)
            {
                return false;
            }

            // Iterate all spies and check whether any have a Target matching the provided name.
            foreach (SpyItem si in mTheList)
            {
                // A SUPPORT target names the leader being supported, as GetTeam reads it, so a
                // supporter does not make its leader count as a target.
                if ((si.Target == aTarget.NameValue)
                    && (si.MissionValue != SpyItem.MissionType.SUPPORT))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Determines whether the given spy is targeted by an enemy spy.
        /// </summary>
        /// <param name="aTarget">Target spy.</param>
        /// <returns>True when another faction has found this spy as a target.</returns>
        public bool IsTargetByEnemy(SpyItem aTarget)
        {
            // Check whether an enemy (different faction) spy has this item as a target.
            if (aTarget == null)
            {
                return false;
            }

            foreach (SpyItem si in mTheList)
            {
                // Skip if this spy is the same alignment (friendly) as the target.
                if (si.ToFaction() == aTarget.ToFaction())
                {
                    // aTarget's own entry shares its faction and is skipped here, so it never
                    // counts as targeting itself.
                    continue;
                }

                // Its an enemy spy, check their Target property with our `aTarget` spy's name
                // to determine if they have this item as their target..
                if ((si.Target == aTarget.NameValue)
                    && (si.MissionValue != SpyItem.MissionType.SUPPORT))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a SpyItem by its real name or null if not found.
        /// </summary>
        /// <param name="aName">Name to find.</param>
        /// <returns>Matching spy or null.</returns>
        public SpyItem GetSpyByName(string aName)
        {
            // Find the first spy matching the provided internal name.
            return mTheList.Find(x => x.NameValue == aName);
        }

        /// <summary>
        /// Gets a SpyItem by public name or null.
        /// </summary>
        public SpyItem GetSpyByPublicName(string aName)
        {
            // Find the first spy matching the provided public (displayed) name.
            return mTheList.Find(x => x.PublicNameValue == aName);
        }

        /// <summary>
        /// Gets a SpyItem whose ImageRect TaggedName equals aName or null.
        /// </summary>
        public SpyItem GetSpyByImageRectName(string aName)
        {
            // Find the first spy whose ImageRect TaggedName matches the provided key.
            return mTheList.Find(x => x.ImageRect?.TaggedName == aName);
        }

        /// <summary>
        /// Gets a SpyItem by UnitType enum value.
        /// </summary>
        public SpyItem GetSpyByUnitType(SpyItem.UnitType aUnType)
        {
            // Find spy with matching unit type.
            return mTheList.Find(x => x.UnType == aUnType);
        }

        /// <summary>
        /// Moves spies with TRAVEL missions using movement rules and may produce messages.
        /// </summary>
        /// <param name="gc">Canvas where spy sprites reside.</param>
        /// <param name="ourLoc">Location mapping for travel calculations.</param>
        /// <param name="aSpyImages">Image sequence list for animating spy movement.</param>
        /// <param name="aMessages">Output list for ResultLine messages produced by movement logic.</param>
        public void MoveSpies(RectCanvas gc, Location ourLoc,
            SpriteAnimatedSequenceList aSpyImages, List<ResultLine> aMessages)
        {
            // Iterate spies and move any with a TRAVEL mission.
            for (int ii = mTheList.Count - 1; ii >= 0; ii--)
            {
                SpyItem si = mTheList[ii];
                if (si.MissionValue == SpyItem.MissionType.TRAVEL)
                {
                    // Delegate to SpyItem.MoveSpy which adjusts sprite position and may emit messages.
                    si.MoveSpy(gc, ourLoc, aSpyImages, aMessages);
                }
            }
        }

        /// <summary>
        /// Resets invalid spies or invalid targeting.
        /// </summary>
        public void ResetInvalidSpies(bool aForceReset, bool aResetOrder, bool aIsMadSci)
        {
            // Each call receives the live list. Walking from the end keeps the indexes still to be
            // visited valid if an item at or after ii is removed during the call.
            for (int ii = mTheList.Count - 1; ii >= 0; ii--)
            {
                mTheList[ii].ResetInvalidSpy(aForceReset, mTheList, aResetOrder, aIsMadSci);
            }
        }

        /// <summary>
        /// Teleports spies whose mission is TRAVEL to their destination (used for setup scenarios).
        /// </summary>
        /// <param name="ourLoc">Location lookup helper.</param>
        /// <param name="aTeleportRtn">Action invoked for each teleported spy.</param>
        /// <param name="aMessages">Output list for ResultLine messages.</param>
        public void TeleportSpies(Canvas gc, Location ourLoc,
            Action<Location, Location, SpyItem> aTeleportRtn,
            Action<Location, SpyItem> aResetImageRtn,
            List<ResultLine> aMessages)
        {
            // Iterate spies and teleport any with TRAVEL missions to their destination.
            for (int ii = mTheList.Count - 1; ii >= 0; ii--)
            {
                // Only TRAVEL spies are passed on. aTeleportRtn and aMessages go to TeleportSpy
                // for each of them.
                SpyItem si = mTheList[ii];

                if (si.MissionValue == SpyItem.MissionType.TRAVEL)
                {
                    // Log the teleport event for diagnostics.
                    logger.Info("SpyList.TeleportSpies: '" + si.NameValue
                        + "' TRAVEL to " + si.Target);

                    // Delegate teleportation to the helper on SpyItem.
                    si.TeleportSpy(ourLoc, aTeleportRtn, aMessages);
                }
            }
        }

        /// <summary>
        /// Adjusts positions of spy sprites on the given canvas.
        /// </summary>
        internal void AdjustPositionFromMap(RectCanvas aCanvas)
        {
            // Iterate all spies and request each to adjust its sprite position.
            foreach (SpyItem s in mTheList)
            {
                s.AdjustPositionFromMap(aCanvas);
            }
        }

        /// <summary>
        /// Returns a human-readable summary string containing counts by side.
        /// </summary>
        /// <returns>Summary string.</returns>
        public string GetSummary()
        {
            // Tally spies by side to build a summary string.
            int us = 0, nato = 0, ukos = 0, sov = 0, wp = 0;
            foreach (SpyItem s in mTheList)
            {
                switch (s.SideValue)
                {
                    case Utility.Side.US:
                        us++;
                        break;
                    case Utility.Side.NATO:
                        nato++;
                        break;
                    case Utility.Side.SOVIET:
                        sov++;
                        break;
                    case Utility.Side.WARSAWPACT:
                        wp++;
                        break;

                    // OTHER, UNKNOWN and any side not named above are all counted under "Other", so
                    // every spy is counted once.
                    default:
                    case Utility.Side.OTHER:
                    case Utility.Side.UNKNOWN:
                        ukos++;
                        break;
                }
            }

            // Build the final summary string describing counts by side.
            StringBuilder sb = new StringBuilder();
            // Parts appear in the fixed order U.S., NATO, Other, Soviet, WP, and sides with no
            // spies are left out. For example, 2 US and 1 Soviet give "Spy Summary:   U.S.: 2,
            // Soviet: 1".
            if (us > 0)
            {
                sb.Append(sb.Length > 0 ? ", U.S.: " + us : "U.S.: " + us);
            }
            if (nato > 0)
            {
                sb.Append(sb.Length > 0 ? ", NATO: " + nato : "NATO: " + nato);
            }
            if (ukos > 0)
            {
                sb.Append(sb.Length > 0 ? ", Other: " + ukos : "Other: " + ukos);
            }
            if (sov > 0)
            {
                sb.Append(sb.Length > 0 ? ", Soviet: " + sov : "Soviet: " + sov);
            }
            if (wp > 0)
            {
                sb.Append(sb.Length > 0 ? ", WP: " + wp : "WP: " + wp);
            }
            // Only an empty list reaches this, because every spy is counted above, and it gives
            // "Spy Summary:   None".
            if (sb.Length < 1)
            {
                sb.Append("None");
            }

            return "Spy Summary:   " + sb.ToString();
        }

    }
}
