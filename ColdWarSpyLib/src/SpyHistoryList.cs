/*
 * Keeps an ordered list of SpyHistoryItem entries and a current index. It also offers lookups by
 * each item field, logging, XML and file round trips, and helpers that build sample lists or new
 * lists. The constructors, both Set overloads and AddItem store copies made with the
 * SpyHistoryItem copy constructor. The indexer, GetItem and the Get* lookups return the stored
 * objects themselves, so changes made through them reach the list. AddItem and RemoveAt do not
 * change CurIdx; GetCurrentItem checks it against the count instead. Logging passes each row to
 * SpyHistoryItem.LogitDetailToString at a depth chosen from the list's depth.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;


using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    [Serializable()]
    public class SpyHistoryList
    {
        #region Variables
        private List<SpyHistoryItem> mTheList;
        public List<SpyHistoryItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
        private int mCurIdx;
        public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

        /// <summary>
        /// An out-of-range read returns null and an out-of-range write is ignored, instead of
        /// throwing; a write stores the given object itself, not a copy.
        /// </summary>
        [XmlIgnoreAttribute]
        public SpyHistoryItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count) return null;
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count) return;
                mTheList[index] = value;
            }
        }

        public static string CLASS_NAME = typeof(SpyHistoryList).ToString();
        #endregion

        #region Constructors
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public SpyHistoryList()
        {
            Reset();
        }

        /// <summary>
        /// Copies each item from aTheList, so the caller's list and items stay separate from this
        /// one; a null aTheList throws in the foreach. aCurIdx is stored without being checked
        /// against the count.
        /// </summary>
        public SpyHistoryList(List<SpyHistoryItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }

        public SpyHistoryList(SpyHistoryList aItem)
        {
            Set(aItem);
        }
        #endregion

        #region Methods
        public void Reset()
        {
            mTheList = new List<SpyHistoryItem>();
            // -1 means there is no current item, so GetCurrentItem returns null.
            mCurIdx = -1;
        }

        public void Set(List<SpyHistoryItem> aTheList, int aCurIdx)
        {
            mTheList = new List<SpyHistoryItem>();
            foreach (SpyHistoryItem fi2 in aTheList)
            {
                mTheList.Add(new SpyHistoryItem(fi2));
            }
            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// Makes the same deep copy as the other overload, including the source's CurIdx as it
        /// stands, even if it is out of range.
        /// </summary>
        public void Set(SpyHistoryList aFrom)
        {
            mTheList = new List<SpyHistoryItem>();
            foreach (SpyHistoryItem fi2 in aFrom.mTheList)
            {
                mTheList.Add(new SpyHistoryItem(fi2));
            }
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Adds a copy, so later changes to item do not reach the list; the new entry goes at index
        /// GetCount()-1.
        /// </summary>
        public void AddItem(SpyHistoryItem item)
        {
            SpyHistoryItem fi2 = new SpyHistoryItem(item);
            mTheList.Add(fi2);
        }
        public int GetCount()
        { return mTheList.Count; }

        public SpyHistoryItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count) return null;
            return mTheList[idx];
        }

        /// <summary>
        /// Moves later items down one place but leaves CurIdx as it is. Example: with CurIdx 2 over
        /// three items, RemoveAt(0) leaves CurIdx 2 past the end of two items, so GetCurrentItem
        /// returns null.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Lets a foreach run over the list directly; it gives the stored items as object, in list
        /// order. Changing the list during the loop makes the List enumerator throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (SpyHistoryItem fi in mTheList)
            {
                yield return fi;
            }
        }

        /// <summary>
        /// Each Find* method returns the index of the first match, or -1 if there is none; its Get*
        /// twin returns that first item, or null. A search never reaches a duplicate after the
        /// first match.
        /// </summary>
        public int FindType(SpyHistoryItem.ActionType aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].TypeValue == aValue) return i;
            }
            return -1;
        }

        public SpyHistoryItem GetType(SpyHistoryItem.ActionType aValue)
        {
            foreach (SpyHistoryItem fi in mTheList)
            {
                if (fi.TypeValue == aValue) return fi;
            }
            return null;
        }

        public int FindTurn(int aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].TurnValue == aValue) return i;
            }
            return -1;
        }

        public SpyHistoryItem GetTurn(int aValue)
        {
            foreach (SpyHistoryItem fi in mTheList)
            {
                if (fi.TurnValue == aValue) return fi;
            }
            return null;
        }

        /// <summary>
        /// Uses string ==, an exact, case-sensitive match; a null aValue matches items whose
        /// description is null.
        /// </summary>
        public int FindDescription(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].DescriptionValue == aValue) return i;
            }
            return -1;
        }

        public SpyHistoryItem GetDescription(string aValue)
        {
            foreach (SpyHistoryItem fi in mTheList)
            {
                if (fi.DescriptionValue == aValue) return fi;
            }
            return null;
        }

        public int Findtbd(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].tbdValue == aValue) return i;
            }
            return -1;
        }

        public SpyHistoryItem Gettbd(string aValue)
        {
            foreach (SpyHistoryItem fi in mTheList)
            {
                if (fi.tbdValue == aValue) return fi;
            }
            return null;
        }

        /// <summary>
        /// Returns null whenever CurIdx is out of range, including the -1 of a new list or one from
        /// CreateNew.
        /// </summary>
        public SpyHistoryItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count) return null;
            return mTheList[mCurIdx];
        }

        public static string ToStringP(SpyHistoryList aValue)
        {
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }
        #endregion

        #region Detail Methods
        /// <summary>
        /// Gives only the item count, not the items; a list set to null through TheListValue prints
        /// as null.
        /// </summary>
        public override string ToString()
        {
            return "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") +
                ", mCurIdx=" + mCurIdx;
        }
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            String s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        public String LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder s = new StringBuilder();
            // Infinite depth writes only the header line, with no item rows.
            if (aDepth == LogDocDepth.infinite)
            {
                s.Append(aIndent + aHeader + " SpyHistoryList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return s.ToString();
            }
            s.AppendLine();
            s.AppendLine(aIndent + aHeader + " SpyHistoryList. CurIdx=" + mCurIdx +
                ", item count=" + mTheList.Count + " (" + aDepth + "):");
            // Maps the list's depth to each item's depth: simple stays simple, aggregation becomes
            // associated, and associated becomes infinite, the one-line form. Any other depth
            // prints the word unknown for each item.
            for (int i = 0; i < mTheList.Count; i++)
            {
                string x;
                switch (aDepth)
                {
                    case LogDocDepth.simple:
                        x = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;
                    case LogDocDepth.aggregation:
                        x = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.associated);
                        break;
                    case LogDocDepth.associated:
                        x = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.infinite);
                        break;
                    default:
                        x = "unknown";
                        break;
                }
                s.AppendLine(x);
            }
            // Uses Append, not AppendLine, so the returned text ends without a newline.
            s.Append(aIndent + "    End of SpyHistoryList");
            return s.ToString();
        }

        public string ToXML()
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(SpyHistoryList));
                using (StringWriter writer = new Utf8StringWriter())
                {
                    s.Serialize(writer, this);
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
        /// Works like SpyHistoryItem.FromXML: it leaves this list unchanged, returns a new list or
        /// null for null or empty text, and rethrows parse errors inside a new Exception.
        /// </summary>
        public SpyHistoryList FromXML(string xml)
        {
            SpyHistoryList fi = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SpyHistoryList));
                    StringReader read = new StringReader(xml);
                    fi = (SpyHistoryList)serializer.Deserialize(read);
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return fi;
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Overwrites fileName with this list's XML; any failure is logged at Info and returned as
        /// false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter wr = new StreamWriter(fileName);
                wr.Write(ToXML());
                wr.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        } // WriteFile

        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader read = new StreamReader(fileName);
                String xml = read.ReadToEnd();
                read.Close();
                // An empty file gives null here, and ReadFile returns false with the list
                // unchanged. On success, both the items and CurIdx are replaced.
                SpyHistoryList fi2 = FromXML(xml);
                if (fi2 == null) return false;
                Set(fi2);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        } // ReadFile

        /// <summary>
        /// Builds list1 and list2, logs them, removes an item, then writes list2 and reads it back
        /// into list1. It uses the same file name as SpyHistoryItem.Tester, so each test overwrites
        /// the file the other one wrote.
        /// </summary>
        public static bool Tester()
        {
            string fileName = "testSpyHistory.xml";

            SpyHistoryItem fi1;
            SpyHistoryItem fi2;
            SpyHistoryItem fi3;
            SpyHistoryList list1;
            SpyHistoryList list2;

            try
            {
                logger.Info("");
                // list1 has CurIdx 2 over a single item, so GetCurrentItem on it returns null.
                list1 = new SpyHistoryList(new List<SpyHistoryItem>(), 2);
                fi1 = SpyHistoryItem.BuildSample(1);
                list1.AddItem(fi1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");


                // list2 starts as a deep copy of list1, so adding to list2 leaves list1 with one
                // item. Afterwards list2 holds CREATE turn 1, ACTION turn 2 and MOVE turn 3.
                list2 = new SpyHistoryList(list1);
                fi2 = SpyHistoryItem.BuildSample(2);
                list2.AddItem(fi2);
                fi3 = SpyHistoryItem.BuildSample(3);
                list2.AddItem(fi3);
                list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.simple);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.simple);
                int idx = list2.FindType(SpyHistoryItem.ActionType.ACTION);
                if (idx >= 0)
                {
                    logger.Info("Tester: FindType(-1) succeeded, returning false");
                    return false;
                }

                // On an empty list, list2[0] is null and reading TypeValue throws, which the catch
                // reports as false. Otherwise FindType returns the first match of that type, which
                // is index 0.
                idx = list2.FindType(list2[0].TypeValue);
                if (idx < 0)
                {
                    logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false");
                    return false;
                }
                if (!list2.RemoveAt(idx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + idx + ") failed, returning false");
                    return false;
                }
                list2.Logit(NLog.LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.infinite);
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
                // On success, list1 is replaced by what list2 held when it was written, including
                // CurIdx 2, which the list2 constructor copied from list1.
                if (!list1.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }
                list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.simple);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        } // Tester

        /// <summary>
        /// Gets the turn number of the last move.
        /// NOTE: A return of -1 means there have been no moves (yet).
        /// </summary>
        internal int GetLastMove()
        {
            // Returns the largest turn among MOVE items, not the turn of the last MOVE in list
            // order. Example: MOVE turn 3, ACTION turn 7 and MOVE turn 5 give 5. With no MOVE
            // items, the starting value -1 is returned.
            var moves = mTheList.FindAll(x => x.TypeValue == SpyHistoryItem.ActionType.MOVE);
            int result = -1;
            foreach (var item in moves)
            {
                if (item.TurnValue > result) result = item.TurnValue;
            }
            return result;
        } // GetLastMove

        public static SpyHistoryList BuildSample(int aValue)
        {
            SpyHistoryItem fi;
            // Sample lists use CurIdx 1, so GetCurrentItem returns the second of the three items.
            SpyHistoryList list = new SpyHistoryList(new List<SpyHistoryItem>(), 1);

            // Values 1 to 3 give three equal copies of that sample item. Any other value gives
            // three Reset items, each with type CREATE, turn -1 and "unused" text.
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                fi = SpyHistoryItem.BuildSample(aValue);
                list.AddItem(fi);
                fi = SpyHistoryItem.BuildSample(aValue);
                list.AddItem(fi);
                fi = SpyHistoryItem.BuildSample(aValue);
                list.AddItem(fi);
            }
            else
            {
                fi = SpyHistoryItem.BuildSample(-1);
                list.AddItem(fi);
                fi = SpyHistoryItem.BuildSample(-1);
                list.AddItem(fi);
                fi = SpyHistoryItem.BuildSample(-1);
                list.AddItem(fi);
            }
            return list;
        } // BuildSample

        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // Stops at the first item that returns false. SpyHistoryItem.UpdateSample always
            // returns true, so every item ends with type CREATE and the result is true.
            foreach (SpyHistoryItem fi in mTheList)
            {
                if (!fi.UpdateSample()) return false;
            }
            return true;
        }

        /// <summary>
        /// The result holds one CREATE item for aTurn, with the description "Created" and a null
        /// tbd. CurIdx is -1 from Reset, so GetCurrentItem returns null until CurIdx is set.
        /// </summary>
        public static SpyHistoryList CreateNew(int aTurn)
        {
            SpyHistoryList result = new SpyHistoryList();
            result.AddItem(new SpyHistoryItem(SpyHistoryItem.ActionType.CREATE, aTurn, "Created", null));
            return result;
        } // CreateNew()
        #endregion
    }
} // NameSpace
