using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WpfGameLib;
using static WpfGameLib.IdLibrary;
using NLog;

namespace ColdWarSpyLib
{
    /// <summary>
    ///   Implements the serializable list wrapper item.
    /// </summary>
    [Serializable]
    public class
    PlayerList
    {
        /// <summary>
        /// The name of this class.
        /// </summary>
        /// <remarks>For debug/error messages.</remarks>
        public static string    CLASS_NAME = typeof(PlayerList).ToString();
        /// <summary>
        /// Our logger instance.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The list of items.
        /// </summary>
        List<PlayerItem>    mTheList;

        /// <summary>
        /// Gets or sets the item list.
        /// </summary>
        /// <value>The list.</value>
        public List<PlayerItem> TheListValue {
            get { return mTheList; }
            // This stores the given reference without copying it. A null here makes every method
            // that reads Count throw. XmlSerializer fills the list through this public property,
            // along with CurIdxValue and HeaderValue.
            set { mTheList = value; }
        }

        /// <summary>
        /// The index of the current item.
        /// </summary>
        int mCurIdx;

        /// <summary>
        /// Gets or sets the current index.
        /// </summary>
        /// <value>The current index.</value>
        public int CurIdxValue {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// User data for the list.
        /// </summary>
        string mHeader;

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        public string HeaderValue {
            get { return mHeader; }
            set { mHeader = value; }
        }

        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <param name="index">Index in the list.</param>
        /// <returns>The item at index, or null if the index is invalid.</returns>
        [XmlIgnore]
        public PlayerItem this[int index] {
            get
            {
                if (index < 0 || index >= mTheList.Count) return null;
                return mTheList[index];
            }
            set
            {
                // An out-of-range index is ignored without any error. Use AddItem to grow the
                // list.
                if (index < 0 || index >= mTheList.Count) return;
                mTheList[index] = value;
            }
        }


        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PlayerList"/> class.
        /// </summary>
        public
        PlayerList()
        {
            // XmlSerializer needs this public parameterless constructor. Reset leaves an empty
            // list with no current item.
            Reset();
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <seealso cref="PlayerList"/> class.
        /// </summary>
        /// <param name="aTheList">A list of items</param>
        /// <param name="aCurIdx">The index of the current item.</param>
        /// <param name="aHeader">Header for list.</param>
        public
        PlayerList(List<PlayerItem> aTheList, 
                        int aCurIdx, string aHeader)
        {
            // The list is rebuilt item by item through the PlayerItem(PlayerItem) constructor, so
            // this instance never holds the caller's list object. A null list throws
            // NullReferenceException, and aCurIdx is stored without a range check.
            Set(aTheList, aCurIdx, aHeader);
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <seealso cref="PlayerList"/> class.
        /// </summary>
        /// <param name="aItem">Item we are copying values from.</param>
        public
        PlayerList(PlayerList aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void
        Reset()
        {
            mTheList = new List<PlayerItem>();
            // -1 means no current item, so GetCurrentItem returns null until the index is set.
            mCurIdx = -1;
            mHeader = "unused";
        }

        /// <summary>
        /// Sets the specified list of items header.
        /// </summary>
        /// <param name="aTheList">A list of items.</param>
        /// <param name="aCurIdx">The index of the current item.</param>
        /// <param name="aHeader">Header for list.</param>
        public void
        Set(List<PlayerItem> aTheList, 
                        int aCurIdx, string aHeader)
        {
            // A new list is built rather than cleared, so a list handed out earlier through
            // TheListValue keeps its old entries.
            mTheList = new List<PlayerItem>();
            foreach(PlayerItem item in aTheList)
            {
                mTheList.Add(new PlayerItem(item));
            }

            // The index is kept even when it is outside the list. GetCurrentItem then returns null
            // instead of throwing.
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        }

        /// <summary>
        /// Sets the specified list from thelist.
        /// </summary>
        /// <param name="aFrom">From storage.</param>
        public void
        Set(PlayerList aFrom)
        {
            // aFrom must not be null. Its items are rebuilt one by one, so later changes to either
            // list do not add or remove entries in the other.
            mTheList =  new List<PlayerItem>();
            foreach(PlayerItem item in aFrom.mTheList)
            {
                mTheList.Add(new PlayerItem(item));
            }

            mCurIdx   = aFrom.mCurIdx;
            mHeader   = aFrom.mHeader;
        }

        /// <summary>
        /// Adds the item to the list.
        /// </summary>
        /// <param name="aItem">Item to add to list.</param>
        public void
        AddItem(PlayerItem aItem)
        {
            // The caller's item is not stored itself. Changing aItem after this call does not
            // change the list entry.
            PlayerItem  item = new PlayerItem(aItem);
            mTheList.Add(item);
        }

        /// <summary>
        /// Gets the number of elements
        /// in the list.
        /// </summary>
        /// <returns>Item count</returns>
        public int
        GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Gets the item by index.
        /// </summary>
        /// <returns>The <see cref="PlayerItem"/> item at index or null.</returns>
        /// <param name="aIdx">Index in list of the desired item.</param>
        public PlayerItem
        GetItem(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) return null;
            return mTheList[aIdx];
        }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <returns><c>true</c>, if at was removed, <c>false</c> otherwise.</returns>
        /// <param name="aIdx">Index in the list to remove.</param>
        public bool
        RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }
    
        /// <summary>
        /// Gets an enumerator of the list.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public System.Collections.IEnumerator
        GetEnumerator()
        {
            // Items come back typed as object, so a foreach over a PlayerList must cast them to
            // PlayerItem.
            foreach (Object s in mTheList) {
                yield return s;
            }
        }

        /// <summary>
        /// Finds the side.
        /// </summary>
        /// <returns>Index of the item in the list or -1</returns>
        /// <param name="aValue">A value.</param>
        public int
        FindSide(Utility.Side aValue)
        {
            // With duplicate sides only the first match is returned. The Find and Get pairs below
            // follow the same rule for budget and savings.
            for (int s = 0; s < mTheList.Count; s++)
            {
                if (mTheList[s].SideValue == aValue)
                    return s;
            }
            return -1;
        }

        public PlayerItem
        GetSide(Utility.Side aValue)
        {
            foreach (PlayerItem s in mTheList)
            {
                if (s.SideValue == aValue)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Finds the budget.
        /// </summary>
        /// <returns>Index of the item in the list or -1</returns>
        /// <param name="aValue">A value.</param>
        public int
        FindBudget(int aValue)
        {
            for (int s = 0; s < mTheList.Count; s++)
            {
                if (mTheList[s].BudgetValue == aValue)
                    return s;
            }
            return -1;
        }
        public PlayerItem
        GetBudget(int aValue)
        {
            foreach (PlayerItem s in mTheList)
            {
                if (s.BudgetValue == aValue)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Finds the savings.
        /// </summary>
        /// <returns>Index of the item in the list or -1</returns>
        /// <param name="aValue">A value.</param>
        public int
        FindSavings(int aValue)
        {
            for (int s = 0; s < mTheList.Count; s++)
            {
                if (mTheList[s].SavingsValue == aValue)
                    return s;
            }
            return -1;
        }

        /// <summary>
        /// Gets the savings.
        /// </summary>
        /// <returns>The savings.</returns>
        /// <param name="aValue">A value.</param>
        public PlayerItem 
        GetSavings(int aValue)
        {
            foreach (PlayerItem s in mTheList)
            {
                if (s.SavingsValue == aValue)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Gets the current item (index).
        /// </summary>
        /// <returns>The current item, or null if
        /// invalid.</returns>
        public PlayerItem
        GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count) return null;
            return mTheList[mCurIdx];
        }

        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        /// <returns>The as a <see cref="string"/>.</returns>
        /// <param name="aValue">The value to convert.</param>
        public static string
        ToStringP(PlayerList  aValue)
        {
            // This handles a null list, which the instance ToString cannot do.
            if (aValue == null) return "null";
            return aValue.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="PlayerList"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="PlayerList"/>.</returns>
        public override string
        ToString()
        {
            return "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")")
                + ", mCurIdx=" + mCurIdx
                + ", mHeader='" + mHeader + "'";
        }

        /// <summary>
        /// Document list.
        /// </summary>
        /// <remarks>The type of aHeader should be a string.</remarks>
        public void
        Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            String  msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }

        /// <summary>
        /// Logit to a string.
        /// </summary>
        public string
        LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // This returns "" when aLevel is below the logger's threshold, which skips building
            // text nobody will see.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // ONELINE writes only the summary line and no items.
            if (aDepth == LogDocDepth.ONELINE)
            {
                sb.Append(aIndent + aHeader +
                    " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            }
            else
            {
                sb.AppendLine();
                sb.AppendLine(aIndent + aHeader +
                    " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count 
                     + " (" + aDepth + "):");

                // Each item is written one detail level lower than the list: NORMAL becomes TERSE
                // and TERSE becomes ONELINE, while VERBOSE is passed on unchanged.
                for(int i = 0; i < mTheList.Count; i++)
                {
                    String  temp;
                    switch(aDepth)
                    {
                    // Any depth without a case here, including ONELINE, which cannot reach this
                    // branch, writes "unknown" for each item.
                    default:
                                temp = "unknown";
                                break;
                    case LogDocDepth.VERBOSE:
                                temp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                                        "[" + i + "]:", aDepth);
                                break;
                    case LogDocDepth.NORMAL:
                                temp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                                        "[" + i + "]:",
                                                                        LogDocDepth.TERSE);
                                break;
                    case LogDocDepth.TERSE:
                                temp = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ",
                                                                        "[" + i + "]:",
                                                                        LogDocDepth.ONELINE);
                                break;
                    }
                    sb.AppendLine(temp);
                }

                sb.AppendLine(aIndent + "        mHeader='" + mHeader + "'");
                sb.Append(aIndent + "    End of PlayerList");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serialize this to XML
        /// </summary>
        /// <returns>The XML string.</returns>
        public string
        ToXML()
        {
            try
            {
                var serializer 
                        = new System.Xml.Serialization.XmlSerializer(typeof(PlayerList));

                using (StringWriter writer = new Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The original exception is kept as InnerException so callers can see why
                // serialization failed.
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Deserialize this from XML.
        /// </summary>
        /// <returns>Instance of this item</returns>
        /// <param name="xml">This item serialized as an Xml string.</param>
        public PlayerList
        FromXML(string xml)
        {
          // FromXML does not change this instance. It returns a new list, or null for null or
          // empty input.
          PlayerList item = null;
          if (xml != null && xml.Length > 0)
          {
            try
            {
                var serializer = new XmlSerializer(typeof(PlayerList));
                item = (PlayerList)serializer.Deserialize(new StringReader(xml));
            }
            catch (Exception ex)
            {
                logger.Error("FromXML: Got exception '" + ex + "'");
                throw new Exception("FromXML", ex);
            }
          }

          return item;
        }

        /// <summary>
        /// Writes a file.
        /// </summary>
        /// <returns><c>true</c>, if file was written, <c>false</c> otherwise.</returns>
        /// <param name="fileName">File name.</param>
        public bool
        WriteFile(string fileName)
        {
            try
            {
                // StreamWriter(fileName) replaces any existing file. Errors are logged at Info and
                // reported only through the false return.
                using StreamWriter   streamWriter = new StreamWriter(fileName);
                streamWriter.Write(ToXML());
                streamWriter.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a file.
        /// </summary>
        /// <returns><c>true</c>, if file was read, <c>false</c> otherwise.</returns>
        /// <param name="fileName">File name.</param>
        public bool
        ReadFile(string fileName)
        {
            try
            {
                using StreamReader    streamReader = new StreamReader(fileName);
                string              xml = streamReader.ReadToEnd();
                streamReader.Close();

                // An empty file makes FromXML return null, and ReadFile returns false before Set,
                // so the list is left as it was.
                var                 temp = FromXML(xml);
                if (temp == null) return false;
                Set(temp);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests our ability to read/write file and convert to/from XML.
        /// </summary>
        /// <returns><c>true</c>, if read/write/convert was managed, <c>false</c> otherwise.</returns>
        public static bool
        Tester()
        {
            // This is a relative path, so the file lands in the current working directory.
            string          fileName = "testPlayer.xml";
            PlayerItem      item, item2, item3;
            PlayerList      list1, list2;

            try
            {
                logger.Info("");
                // CurIdx 2 with one item has no current item. This exercises the out-of-range
                // index case.
                list1 = new PlayerList(new List<PlayerItem>(), 2, "bbb");
                item = PlayerItem.BuildSample(1);
                list1.AddItem(item);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 starts as a copy of list1, so list1 keeps one item while list2 grows to
                // three.
                list2 = new PlayerList(list1);
                item2 = PlayerItem.BuildSample(2);
                list2.AddItem(item2);
                item3 = PlayerItem.BuildSample(3);
                list2.AddItem(item3);
                list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.VERBOSE);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.VERBOSE);

                // This check assumes no sample item uses Side.UNKNOWN. A match counts as a
                // failure.
                int   idx = list2.FindSide(Utility.Side.UNKNOWN);
                if (idx >= 0)
                {
                    logger.Info("Tester: FindSide(Utility.Side.UNKNOWN) succeeded, returning false");
                    return false;
                }

                // This removes the first item whose side matches list2[0]'s side. Since that is
                // index 0, list2 drops to two items.
                idx = list2.FindSide(list2[0].SideValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindSide(list2[0].SideValue) failed, returning false");
                    return false;
                }

                if (!list2.RemoveAt(idx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }

                list2.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.ONELINE);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                if (!list2.WriteFile(fileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                // Reading into list1 replaces its single item with list2's two items, showing that
                // ReadFile overwrites rather than appends.
                if (!list1.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }

                list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.VERBOSE);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new sample list.
        /// </summary>
        /// <returns>A sample list.<see cref="PlayerList"/></returns>
        /// <param name="aValue">Some integer value to use when building the sample.</param>
        public static PlayerList
        BuildSample(int aValue)
        {
          PlayerItem      player;
          // CurIdx 1 makes the second of the three sample items the current one.
          PlayerList    item = new PlayerList(new List<PlayerItem>(), 1, "aaa");

          // Values 1 to 3 give three items built from the same sample value. Any other value uses
          // sample -1.
          if (aValue == 1 || aValue == 2 || aValue == 3)
          {
            player = PlayerItem.BuildSample(aValue);
            item.AddItem(player);

            player = PlayerItem.BuildSample(aValue);
            item.AddItem(player);

            player = PlayerItem.BuildSample(aValue);
            item.AddItem(player);
          }
          else
          {
            // build DEFAULT
            player = PlayerItem.BuildSample(-1);
            item.AddItem(player);

            player = PlayerItem.BuildSample(-1);
            item.AddItem(player);

            player = PlayerItem.BuildSample(-1);
            item.AddItem(player);
          }

          return item;
        }

        /// <summary>
        /// Updates to sample.
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public bool
        UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (var item in mTheList)
            {
                // This stops at the first item that fails. Items before it have already been
                // updated, and items after it have not.
                if (!item.UpdateSample()) return false;
            }
            return true;
        }

        /// <summary>
        /// Calculates the player budget.
        /// </summary>
        public void
        CreateBudget(LocationList aList)
        {
           // Each player is processed once, in list order.
           foreach(PlayerItem item in mTheList)
           {
               item.CreateBudget(aList);
           }
        }

        /// <summary>
        /// Create playerItems.
        /// </summary>
        /// <returns>The players.PlayerList</returns>
        public static PlayerList
        CreatePlayers()
        {
            // Each side gets one entry, in this order, with both numeric arguments 0. No current
            // item is set.
            PlayerList  list = new PlayerList();
            list.AddItem(new PlayerItem(Utility.Side.US, 0, 0));
            list.AddItem(new PlayerItem(Utility.Side.NATO, 0, 0));
            list.AddItem(new PlayerItem(Utility.Side.WARSAWPACT, 0, 0));
            list.AddItem(new PlayerItem(Utility.Side.SOVIET, 0, 0));
            list.AddItem(new PlayerItem(Utility.Side.OTHER, 0, 0));

            return list;
        }

    /// <summary>
    /// Gives each player logics for buying or building spy networks.
    /// </summary>
    /// <param name="aList">Location list.</param>
    public void
    UpkeepBuySpy(LocationList aList, EventList aEvents)
    {
      // Each player acts once, in list order, and all of them share the same location and event
      // lists.
      foreach(PlayerItem item in mTheList)
      {
        item.UpkeepBuySpy(aList, aEvents);
      }
    }
    }

}
