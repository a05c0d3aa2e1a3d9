/*
 * Keeps an ordered list of FigureItem objects together with a current index and a header string,
 * and offers linear lookups by each string field of an item. AddItem, both Set overloads and the
 * constructors that use them store new copies of the items they receive. The getters, the indexer
 * and the Find and Get lookups hand back the stored objects themselves, so editing a returned item
 * changes the list. Out-of-range indices give null or false rather than an exception. XML and file
 * handling follow FigureItem: ToXML and FromXML use XmlSerializer, and ReadFile copies a parsed
 * list into this one through Set. GetFileByName maps a Utility.Side to one of a named item's file
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// XmlSerializer writes TheListValue, CurIdxValue and HeaderValue; the indexer is excluded, and
    /// the parameterless constructor supplies the starting state through Reset.
    /// </summary>
    [Serializable]
    public class FigureList
    {
        /// <summary>
        /// Reset and every constructor leave this non-null, but the TheListValue setter can store
        /// null. Only ToString checks for null; every other member that reads Count or iterates
        /// needs a list.
        /// </summary>
        private List<FigureItem> mTheList;
        /// <summary>
        /// -1 means no current item. It is never checked against the list size, and AddItem and
        /// RemoveAt do not adjust it, so it can point past the end or at a different item after a
        /// removal.
        /// </summary>
        private int              mCurIdx;
        /// <summary>
        /// Appears only in ToString, in the log output and in the XML; no lookup reads it.
        /// </summary>
        private string           mHeader;

        /// <summary>
        /// Unlike Set, this setter keeps the caller's list object itself, so later changes to that
        /// list show up here.
        /// </summary>
        public List<FigureItem> TheListValue
        {
            get
            {
                return mTheList;
            }
            set
            {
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
                mCurIdx = value;
            }
        }

        public string HeaderValue
        {
            get
            {
                return mHeader;
            }
            set
            {
                mHeader = value;
            }
        }

        /// <summary>
        /// typeof(...).ToString() gives "ColdWarSpyLib.FigureList".
        /// </summary>
        static public string CLASS_NAME = typeof(FigureList).ToString();
        /// <summary>
        /// Shared by all instances, and consulted by LogitDetailToString to decide whether to build
        /// output.
        /// </summary>
        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    #region overloads

        //--------------------------------------------------------------------
        // Prevent nullpointer exception on LogitList display
        //--------------------------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public FigureItem this[int index]
        {
            get
            {
                // Reading an index outside 0..Count-1 gives null instead of an
                // ArgumentOutOfRangeException.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return null;
                }
                else
                { 
                    return mTheList[index];
                }
            }
            set
            {
                // An out-of-range write is silently dropped. Because index == Count is rejected,
                // this cannot append; AddItem is the way to add. An in-range write stores value
                // itself, not a copy.
                if ((index < 0) || (index >= mTheList.Count))
                {
                    return;
                }
                else
                { 
                    mTheList[index] = value;
                }
            }

        } // end of this

        #endregion

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureList()
        {
            // Gives an empty list, index -1 and header "unused".
            Reset();

        } // end of Constructor

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureList(
                    List<FigureItem>  aTheList, 
                    int               aCurIdx,
                    string            aHeader)
        {
            // aTheList must not be null, because Set iterates it. Its items are copied, so the
            // caller's list and items stay separate.
            Set(aTheList,aCurIdx, aHeader);

        } // end of Constructor

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureList(FigureList aItem)
        {
            Set(aItem);

        } // end of Constructor

        //--------------------------------------------------------------------
        // Reset
        //--------------------------------------------------------------------
        public void Reset()
        {
            // A new list object, so any list previously handed out through TheListValue is no
            // longer attached to this object.
            mTheList    = new List<FigureItem>();
            mCurIdx     = -1;
            mHeader     = "unused";

        } // end of Reset

        //--------------------------------------------------------------------
        // Set
        //--------------------------------------------------------------------
        public void Set(List<FigureItem>  aTheList, 
                        int               aCurIdx,
                        string            aHeader)
        {
            // Copy input list one item at a time
            mTheList = new List<FigureItem>();
            // Each item is copied through FigureItem's copy constructor. A null entry throws
            // there, leaving mTheList holding only the items copied before it.
            foreach(FigureItem dupItem in aTheList)
            {
                mTheList.Add(new FigureItem(dupItem));
            }

            // Stored as given, even if it lies outside the list.
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        } // end of Set

        //--------------------------------------------------------------------
        // Set
        //--------------------------------------------------------------------
        public void Set(FigureList aFrom)
        {
            // The list is replaced before aFrom is read, so aFrom must not be null; ReadFile
            // returns before Set when the file holds no list.
            mTheList = new List<FigureItem>();
            // Because mTheList is replaced first, calling list.Set(list) reads the new empty list
            // here. The list ends with zero items and keeps its own index and header.
            foreach(FigureItem dupItem in aFrom.mTheList)
            {
                mTheList.Add(new FigureItem(dupItem));
            }

            // Index and header are copied as values, so the source can be discarded afterward, as
            // ReadFile does with its temporary list.
            mCurIdx = aFrom.mCurIdx;
            mHeader = aFrom.mHeader;
        } // end of Set

        //------------------------------------------------------
        // AddItem
        //------------------------------------------------------
        public void AddItem(FigureItem item)
        {
            // The copy means later edits to item do not affect the list. A null item throws in the
            // copy constructor. The new item goes at the end and mCurIdx is not changed.
            FigureItem insertItem = new FigureItem(item);
            mTheList.Add(insertItem);

        } // end of AddItem

        //------------------------------------------------------
        // GetCount
        //------------------------------------------------------
        public int GetCount()
        {
            // Requires mTheList to be non-null.
            return(mTheList.Count);

        } // end of GetCount

        //------------------------------------------------------
        // GetItem
        //------------------------------------------------------
        public FigureItem GetItem(int idx)
        {
            // Same range rule as the indexer getter; returns the stored object, not a copy.
            if(idx < 0 || idx >= mTheList.Count)
            {
                return(null);
            }
            return(mTheList[idx]);

        } // end of GetItem

        //------------------------------------------------------
        // RemoveAt
        //------------------------------------------------------
        public bool RemoveAt(int aIdx)
        {
            // Later items shift down by one. mCurIdx is not adjusted, so with three items, CurIdx
            // 1 and RemoveAt(0), index 1 now names the former third item.
            if(aIdx < 0 || aIdx >= mTheList.Count)
            {
                return(false);
            }

            // Remove item
            mTheList.RemoveAt(aIdx);
            return(true);

        } // end of RemoveAt

        //------------------------------------------------------
        // GetEnumerator
        //------------------------------------------------------
        public IEnumerator GetEnumerator()
        {
            // Lets foreach run over a FigureList directly; foreach (FigureItem f in list) casts
            // each object. Adding or removing items while enumerating makes List's enumerator
            // throw InvalidOperationException.
            foreach(var figure in mTheList)
            {
                yield return figure;
            }

        } // end of GetEnumerator

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindName(string aValue)
        {
            // Returns the index of the first item whose name equals aValue (ordinal,
            // case-sensitive), or -1. A null aValue matches items whose name is null.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].NameValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetName(string aValue)
        {
            // Same match rule as FindName, but returns the first matching object itself, or null
            // when nothing matches.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.NameValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindGender(string aValue)
        {
            // First index whose gender equals aValue exactly, or -1.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].GenderValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetGender(string aValue)
        {
            // First item with an exactly equal gender, returned by reference, or null.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.GenderValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindUsFile(string aValue)
        {
            // First index whose US file string equals aValue, or -1.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].UsFileValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetUsFile(string aValue)
        {
            // First item with an equal US file string, returned by reference, or null.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.UsFileValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindNatoFile(string aValue)
        {
            // First index whose NATO file string equals aValue, or -1.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].NatoFileValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetNatoFile(string aValue)
        {
            // First item with an equal NATO file string, returned by reference, or null.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.NatoFileValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindSovFile(string aValue)
        {
            // First index whose Soviet file string equals aValue, or -1.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].SovFileValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetSovFile(string aValue)
        {
            // First item with an equal Soviet file string, returned by reference, or null.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.SovFileValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // FindField
        //------------------------------------------------------
        public int FindWpFile(string aValue)
        {
            // First index whose WP file string equals aValue, or -1.
            for(int i=0; i< mTheList.Count; i++)
            {
                if(mTheList[i].WpFileValue == aValue)
                {
                    return i;
                }
            }
            return(-1);

        } // end of FindField

        //------------------------------------------------------
        // GetField
        //------------------------------------------------------
        public FigureItem GetWpFile(string aValue)
        {
            // First item with an equal WP file string, returned by reference, or null.
            foreach(FigureItem figure in mTheList)
            {
                if(figure.WpFileValue == aValue)
                {
                    return(figure);
                }
            }

            // Otherwise
            return(null);

        } // end of GetField

        //------------------------------------------------------
        // GetCurrentItem
        //------------------------------------------------------
        public FigureItem GetCurrentItem()
        {
            // Returns null for -1 after Reset, and also for a stale index. For example, Tester's
            // list1 has CurIdx 2 and a single item, so this returns null there.
            if(mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return(null);
            }
            return(mTheList[mCurIdx]);

        } // end of GetCurrentItem

        //------------------------------------------------------
        // ToString
        // Important: You need this static ToStringP version
        //              so that null can be handled properly.
        //------------------------------------------------------
        static public string ToStringP(FigureList aValue)
        {
            // Static so that a null list prints "null" instead of throwing.
            if(aValue == null)
            {
                return "null";
            }

            // Return the regular string
            return aValue.ToString();

        } // end of ToString

        //------------------------------------------------------
        // ToString
        //------------------------------------------------------
        override public string ToString()
        {
            // Shows only the item count, not the items. Tester's one-item list1 prints "mTheList=
            // (Cnt=1), mCurIdx=2, mHeader='bbb'".
            return("mTheList= "     + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count + ")") + 
                    ", mCurIdx="    + mCurIdx + 
                    ", mHeader='"   + mHeader + "'");
 
        } // end of ToString

        //--------------------------------------------------------------------
        // Logit 
        //--------------------------------------------------------------------
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Builds the text and logs it at aLevel; an empty string comes back when that level is
            // disabled.
            string buffer = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, buffer);

        } // end of Logit

        //--------------------------------------------------------------------
        // LogitDetailToString 
        //--------------------------------------------------------------------
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Skip if disabled
            if (!WpfGameLib.IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                // Skipping here also skips the per-item calls, which would each make the same
                // level check.
                return("");
            }

            //.....................................
            StringBuilder returnBuff = new StringBuilder();

            // Short detail
            if(aDepth == LogDocDepth.SHORT)
            {
                // SHORT gives one summary line with no item lines and no header value.
                returnBuff.Append(aIndent + aHeader 
                                + " FigureList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return(returnBuff.ToString());
            }

            // Otherwise
            returnBuff.AppendLine();
            // A blank line comes first, then the summary line with the depth name, then one entry
            // per item indented four more spaces and labelled "[i]:".
            returnBuff.AppendLine(aIndent + aHeader 
                                + " FigureList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");

            // Each item is logged one step shallower than the list. NONE stays NONE (multi-line);
            // MEDIUM passes BRIEF, which FigureItem also prints multi-line; BRIEF passes SHORT,
            // one line per item. Any other depth prints "unknown" for each item.
            for(int i=0; i<mTheList.Count; i++)
            {
                string outLine;
                switch(aDepth)
                {
                    case LogDocDepth.NONE:
                        outLine = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
                        break;

                    case LogDocDepth.MEDIUM:
                        outLine = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.BRIEF);
                        break;

                    case LogDocDepth.BRIEF:
                        outLine = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.SHORT);
                        break;

                    default:
                        outLine = "unknown";
                        break;
                } // end of switch
                // Multi-line item text already ends in a newline, so at NONE and MEDIUM a blank
                // line follows each item.
                returnBuff.AppendLine(outLine);
            } // end of for

            // The header value comes after all items, indented eight spaces.
            returnBuff.AppendLine(aIndent + "        mHeader='" + mHeader + "'");
            // Append, not AppendLine, so the block has no trailing newline.
            returnBuff.Append(aIndent + "    End of FigureList");

            return(returnBuff.ToString());

        } // end of LogitDetailToString

        //-------------------------------------------------------------------
        // Write myself to XML
        //-------------------------------------------------------------------
        public string ToXML()
        {
            // Errors are logged and rethrown as an Exception with message "ToXML"; WriteFile turns
            // that into false.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FigureList));
                using (var writer = new Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                } // using
            } // try

            catch (System.Exception ex)
            {
                logger.Error("ToXML: Exception '"+ex+"'");
                throw new Exception("ToXML",ex);
            } // catch

        } // end of ToXML

        //-------------------------------------------------------------------
        // Set values from XML
        //-------------------------------------------------------------------
        public FigureList FromXML(String xml)
        {
            // Creates a separate list and leaves this one untouched; null or empty input returns
            // null rather than throwing.
            FigureList tmpClass = null;

            // See if really reading from xml
            if(xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FigureList));
                    // The serializer builds the object through the parameterless constructor, so
                    // values absent from the XML keep Reset's defaults.
                    tmpClass = (FigureList) serializer.Deserialize(new StringReader(xml));
                } // try

                catch (System.Exception ex)
                {
                    logger.Error("FromXML: Got exception '"+ex+"'");
                    throw new Exception("FromXML",ex);
                } // catch
            } // if

            return(tmpClass);

        } // end of FromXML

        //--------------------------------------------------------------------
        // Write to file
        //--------------------------------------------------------------------
        public bool WriteFile(string fileName)
        {
            // Creates or overwrites fileName. Any failure, including one from ToXML, is logged at
            // Info level and reported as false.
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            } // end of try

            catch (System.Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return(false);
            } // end of catch

            return(true);

        } // end of WriteFile

        //--------------------------------------------------------------------
        // Read from file
        //--------------------------------------------------------------------
        public bool ReadFile(string fileName)
        {
            // Opening or parse errors are logged at Info level and give false. Since Set runs only
            // after a successful parse, this list is unchanged whenever false is returned.
            try
            {
                //..........................................................
                using StreamReader sr = new StreamReader(fileName);
                // An empty file makes FromXML return null, and ReadFile returns false before Set,
                // so the list is left as it was.
                string xml = sr.ReadToEnd();
                sr.Close();

                //.......................................
                FigureList tmpClass = FromXML(xml);
                if (tmpClass == null) return(false);

                // Copy to myself
                this.Set(tmpClass);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return(false);
            } // end of catch
            return(true);

        } // end of ReadFile

        //-------------------------------------------------------------------
        // Tester
        //-------------------------------------------------------------------
        public static bool Tester()
        {
            //...............................................................
            string fileType = "Figure";
            // Gives "testFigure.xml", the same relative file FigureItem.Tester writes, so the two
            // testers overwrite each other's output.
            string fileName = "test" + fileType + ".xml";
            FigureItem  item, item2, item3;
            FigureList  list1, list2;
            int foundAt;


            //........................................
            try
            {
                logger.Info("");
                // Starts with no items, CurIdx 2 and header "bbb"; after the AddItem call it holds
                // one 'aaa' item.
                list1 = new FigureList(new List<FigureItem>(), 2, "bbb");
                item  = FigureItem.BuildSample(1);
                list1.AddItem(item);

                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 copies list1 and then gains two items, so it holds 'aaa', 'bbb' and 'ccc'
                // with CurIdx 2 and header "bbb", while list1 still has one item.
                list2 = new FigureList(list1);
                item2 = FigureItem.BuildSample(2);
                list2.AddItem(item2);
                item3 = FigureItem.BuildSample(3);
                list2.AddItem(item3);

                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.NONE);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            } // end of catch

            //........................................
            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.NONE);

                // No item is named "unused" (that is only Reset's default header), so a match here
                // means FindName is wrong.
                foundAt = list2.FindName("unused");
                if(foundAt >= 0)
                {
                    logger.Info("Tester: FindName(unused) succeeded, returning false");
                    return false;
                }

                
                // list2[0] is 'aaa', found at 0 and removed, leaving 'bbb' and 'ccc'. CurIdx stays
                // 2, which is now past the end.
                foundAt = list2.FindName(list2[0].NameValue);
                if(foundAt < 0)
                {
                    logger.Info("Tester:5: FindName(list2[0].NameValue) failed, returning false");
                    return false;
                }
                if(!list2.RemoveAt(foundAt))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + foundAt + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.SHORT);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            } // end of catch

            //........................................
            try
            {
                // list2's two items are written and then read into list1. This replaces list1's
                // single item with the two read back, along with CurIdx 2 and header "bbb".
                if(!list2.WriteFile(fileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                if(!list1.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }
                list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":", LogDocDepth.NONE);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            } // end of catch
            return true;

        } // end of Tester

        //-------------------------------------------------------------------
        // BuildSample
        //-------------------------------------------------------------------
        public static FigureList BuildSample(int aValue)
        {
            // Every sample has header "aaa" and CurIdx 1. The empty list1 means the constructor
            // copies nothing, and items are then added as copies.
            List<FigureItem>    list1   = new List<FigureItem>();
            int                 curIdx  = 1;
            string              header  = "aaa";

            //........................................
            FigureList returnValue = new FigureList(list1, curIdx, header);

            //........................................
            if(aValue == 1 || aValue == 2 || aValue == 3)
            {
                FigureItem item;

                // Values 1 to 3 give three identical items, so Find and Get lookups on this sample
                // return index 0 or the first item.
                item = FigureItem.BuildSample(aValue);
                returnValue.AddItem(item);

                item = FigureItem.BuildSample(aValue);
                returnValue.AddItem(item);

                item = FigureItem.BuildSample(aValue);
                returnValue.AddItem(item);

            } // end of if
            else
            {
                FigureItem item;

                // Any other value gives three items with all fields empty, through
                // FigureItem.BuildSample's fallback.
                item = FigureItem.BuildSample(-1);
                returnValue.AddItem(item);

                item = FigureItem.BuildSample(-1);
                returnValue.AddItem(item);

                item = FigureItem.BuildSample(-1);
                returnValue.AddItem(item);
            } // end of else

            // All done
            return(returnValue);

        } // end of BuildSample

        //------------------------------------------------------------------------------
        // UpdateSample
        //------------------------------------------------------------------------------
        public bool UpdateSample()
        {
            // Renames every item to "bbb". FigureItem.UpdateSample returns only true, so the loop
            // always finishes and the method returns true.
            logger.Trace("UpdateSample:1:");

            foreach(FigureItem item in mTheList)
            {
                if(!item.UpdateSample())
                {
                    return false;
                }
            } // end of foreach
            return true;

        } // end of UpdateSample

        //------------------------------------------------------------------------------
        // GetFileByName
        //------------------------------------------------------------------------------
        public string GetFileByName(string aValue, Utility.Side aSide)
        {
            // Takes the first item whose name equals aValue exactly; with duplicate names, later
            // items are never reached.
            FigureItem item =  mTheList.Find(x => x.NameValue == aValue);

            // An unknown name gives null, not an empty string, so callers must check before using
            // the result as a path.
            if(item == null)
            {
                 return null;
            }

            // Each known side picks its own file field. Any other Side value falls to the default
            // branch and gets the item's "other" file string.
            switch(aSide)
            {
                case Utility.Side.NATO:
                    return item.NatoFileValue;

                case Utility.Side.US:
                    return item.UsFileValue;

                case Utility.Side.SOVIET:
                    return item.SovFileValue;

                case Utility.Side.WARSAWPACT:
                    return item.WpFileValue;

                default:
                    return item.OtherFileValue;

            } // end of switch

        } // end of GetFileByName

    } // end of FigureList class
} // end of ColdWarSpyLib namespace
