/*
 * Holds one entry of a spy's history: an action type, the turn it happened on, a description and a
 * tbd string, with helpers to copy, log, convert to and from XML, and save to or load from a file.
 * The constructors all go through Reset or one of the Set overloads. ToXML and FromXML use
 * XmlSerializer on the four public properties. WriteFile and ReadFile wrap those two calls around
 * a file and turn any exception into a false result. Tester and BuildSample run that build, log,
 * write and read path from start to end.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.IO;

using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// XmlSerializer writes only the public read/write properties TypeValue, TurnValue,
    /// DescriptionValue and tbdValue; it does not write the static CLASS_NAME or the logger.
    /// </summary>
    [Serializable()]
    public class SpyHistoryItem
    {
        #region Variables
        public enum ActionType
        {
            CREATE,
            MOVE,
            ACTION,
            CONVERSATION,
            HasBeenTargeted
        };
        private ActionType mType;
        public ActionType TypeValue { get { return mType; } set { mType = value; } }
        private int mTurn;
        public int TurnValue { get { return mTurn; } set { mTurn = value; } }
        private string mDescription;
        public string DescriptionValue { get { return mDescription; } set { mDescription = value; } }
        private string mtbd;
        public string tbdValue { get { return mtbd; } set { mtbd = value; } }

        public static string CLASS_NAME = typeof(SpyHistoryItem).ToString();
        #endregion

        #region Constructors
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and runs it first when it
        /// deserializes, so any property missing from the XML keeps its Reset value.
        /// </summary>
        public SpyHistoryItem()
        {
            Reset();
        }

        /// <summary>
        /// atbd defaults to null. XmlSerializer leaves a null string out of the XML, so after a
        /// write and read that value comes back as "unused" from Reset.
        /// </summary>
        public SpyHistoryItem(ActionType aType, int aTurn, string aDescription, string atbd = null)
        {
            Set(aType, aTurn, aDescription, atbd);
        }

        /// <summary>
        /// Copies each field, so the new item can change without affecting aItem; a null aItem
        /// throws inside Set.
        /// </summary>
        public SpyHistoryItem(SpyHistoryItem aItem)
        {
            Set(aItem);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Turn -1 and the text "unused" mark an item that has not been filled in; the type falls
        /// back to CREATE.
        /// </summary>
        public void Reset()
        {
            mType = ActionType.CREATE;
            mTurn = -1;
            mDescription = "unused";
            mtbd = "unused";
        }
        public void Set(ActionType aType, int aTurn, string aDescription, string atbd)
        {
            mType = aType;
            mTurn = aTurn;
            mDescription = aDescription;
            mtbd = atbd;
        }
        public void Set(SpyHistoryItem aFrom)
        {
            mType = aFrom.mType;
            mTurn = aFrom.mTurn;
            mDescription = aFrom.mDescription;
            mtbd = aFrom.mtbd;
        }

        public static string ToStringP(SpyHistoryItem aValue)
        {
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }
        #endregion

        #region Detail Methods
        public override string ToString()
        {
            return "" +
                "mType=" + mType +
                ", mTurn=" + mTurn +
                ", mDescription='" + mDescription + "'" +
                ", mtbd='" + mtbd + "'";
        }
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            String s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        /// <summary>
        /// Returns an empty string at once when IdLibrary.WithinLoggerLevel is false for aLevel, so
        /// nothing is built for a level that is turned off.
        /// </summary>
        public String LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return "";
            StringBuilder s = new StringBuilder();
            // Infinite depth gives one line with no trailing newline, which SpyHistoryList uses
            // for compact rows; every other depth gives the four-line block below.
            if (aDepth == LogDocDepth.infinite)
            {
                s.Append(aIndent + aHeader + " " + ToString());
                return s.ToString();
            }
            s.AppendLine(aIndent + aHeader + " SpyHistoryItem (" + aDepth + "):");
            s.AppendLine(aIndent + "    mType=" + mType +
                                ", mTurn=" + mTurn +
                                ", mDescription='" + mDescription + "'");
            s.AppendLine(aIndent + "    mtbd='" + mtbd + "'");
            s.AppendLine(aIndent + "    End of SpyHistoryItem");
            return s.ToString();
        }

        /// <summary>
        /// Serialization errors are logged and then rethrown inside an Exception with the message
        /// "ToXML", so callers must catch it, as WriteFile does.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(SpyHistoryItem));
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
        /// Leaves this object unchanged: it returns a new item, or null for null or empty text, and
        /// the caller copies that result in with Set.
        /// </summary>
        public SpyHistoryItem FromXML(string xml)
        {
            SpyHistoryItem fi = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SpyHistoryItem));
                    StringReader read = new StringReader(xml);
                    fi = (SpyHistoryItem)serializer.Deserialize(read);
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
        /// Overwrites fileName with this item's XML; a failure, including ToXML's rethrown
        /// exception, is logged at Info and returned as false.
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
                // An empty file makes FromXML return null, and Set(null) then throws; the catch
                // turns that into false. Because Set runs only after a successful parse, the
                // fields stay as they were on any failure.
                SpyHistoryItem fi2 = FromXML(xml);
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
        /// Returns true when each step runs without an exception. It does not compare the item read
        /// back with the one written. It writes testSpyHistory.xml to the working directory.
        /// </summary>
        public static bool Tester()
        {
            string fileName = "testSpyHistory.xml";
            logger.Info("");
            logger.Info("Tester:1:");
            SpyHistoryItem fi1;
            SpyHistoryItem fi2;
            SpyHistoryItem fi3;
            try
            {
                fi1 = new SpyHistoryItem();
                fi2 = SpyHistoryItem.BuildSample(1);
                fi3 = new SpyHistoryItem(fi2);
                fi3.TypeValue = ActionType.MOVE;
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info("");
                fi2.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.simple);
                fi3.Logit(NLog.LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.infinite);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("");
                if (!fi2.WriteFile(fileName))
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                // fi1 starts from Reset, and a successful read gives it sample 1's values: CREATE,
                // turn 1, "aaa", "aaa".
                if (!fi1.ReadFile(fileName))
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }
                fi1.Logit(NLog.LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.simple);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        } // Tester

        /// <summary>
        /// Values 1, 2 and 3 give fixed items; any other value gives a Reset item.
        /// </summary>
        public static SpyHistoryItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");

            if (aValue == 1)
            {
                return new SpyHistoryItem(ActionType.CREATE, 1, "aaa", "aaa");
            }
            else if (aValue == 2)
            {
                return new SpyHistoryItem(ActionType.ACTION, 2, "bbb", "bbb");
            }
            else if (aValue == 3)
            {
                return new SpyHistoryItem(ActionType.MOVE, 3, "ccc", "ccc");
            }
            return new SpyHistoryItem();
        } // BuildSample

        /// <summary>
        /// Always returns true; SpyHistoryList.UpdateSample calls it on each item.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mType = CREATE");
            mType = ActionType.CREATE;
            return true;
        }
        #endregion
    }
} // NameSpace
