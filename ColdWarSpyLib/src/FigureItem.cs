/*
 * Holds one figure's name, gender and five per-side file strings, and moves them between objects,
 * log text, XML and disk. Every constructor goes through Reset or one of the two Set overloads, so
 * all seven fields are assigned on creation. ToXML and FromXML use XmlSerializer over the public
 * properties. WriteFile stores ToXML's text, and ReadFile parses with FromXML and then copies the
 * result into this instance with Set, so the existing object is filled in rather than replaced.
 * Tester and BuildSample run these paths with fixed sample values.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// XmlSerializer reads and writes the public read/write properties below, not the private
    /// fields, and it needs the parameterless constructor to create instances.
    /// </summary>
    [Serializable]
    public class FigureItem
    {
        /// <summary>
        /// Key that FigureList's FindName, GetName and GetFileByName match against with an exact,
        /// case-sensitive comparison.
        /// </summary>
        private string mName;
        private string mGender;
        /// <summary>
        /// These five strings are picked by FigureList.GetFileByName: US gives mUsFile, NATO gives
        /// mNatoFile, SOVIET gives mSovFile, WARSAWPACT gives mWpFile, and any other side gives
        /// mOtherFile.
        /// </summary>
        private string mUsFile;
        private string mNatoFile;
        private string mSovFile;
        private string mWpFile;
        private string mOtherFile;

        /// <summary>
        /// The setters store whatever they are given, null included. A null prints as empty quotes
        /// in ToString, because string concatenation treats null as "".
        /// </summary>
        public string NameValue
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        public string GenderValue
        {
            get
            {
                return mGender;
            }
            set
            {
                mGender = value;
            }
        }

        public string UsFileValue
        {
            get
            {
                return mUsFile;
            }
            set
            {
                mUsFile = value;
            }
        }

        public string NatoFileValue
        {
            get
            {
                return mNatoFile;
            }
            set
            {
                mNatoFile = value;
            }
        }

        public string SovFileValue
        {
            get
            {
                return mSovFile;
            }
            set
            {
                mSovFile = value;
            }
        }

        public string WpFileValue
        {
            get
            {
                return mWpFile;
            }
            set
            {
                mWpFile = value;
            }
        }

        public string OtherFileValue
        {
            get
            {
                return mOtherFile;
            }
            set
            {
                mOtherFile = value;
            }
        }

        /// <summary>
        /// typeof(...).ToString() gives the namespace-qualified name, "ColdWarSpyLib.FigureItem".
        /// </summary>
        static public string CLASS_NAME = typeof(FigureItem).ToString();
        /// <summary>
        /// One logger shared by every instance; WithinLoggerLevel tests this logger's level.
        /// </summary>
        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureItem()
        {
            // Starting from Reset means a default item holds empty strings, not nulls, in every
            // field.
            Reset();
        }

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureItem(
                string aName,
                string aGender,
                string aUsFile,
                string aNatoFile,
                string aSovFile,
                string aWpFile,
                string aOtherFile)
        {
            // Stores the arguments as given, with no checks, the same as calling Set on an
            // existing item.
            Set(aName,aGender,aUsFile,aNatoFile,aSovFile,aWpFile,aOtherFile);
        }

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        public FigureItem(FigureItem aItem)
        {
            // Copies the seven string references; strings are immutable, so later changes to aItem
            // do not reach this item. A null aItem throws NullReferenceException inside Set.
            Set(aItem);
        }

        //--------------------------------------------------------------------
        // Reset
        //--------------------------------------------------------------------
        public void Reset()
        {
            // Empty strings, not null, so ToString and the log output show '' for every field of a
            // reset item.
            mName       = "";
            mGender     = "";
            mUsFile     = "";
            mNatoFile   = "";
            mSovFile    = "";
            mWpFile     = "";
            mOtherFile  = "";

        } // end of Reset

        //--------------------------------------------------------------------
        // Set
        //--------------------------------------------------------------------
        public void Set(string aName,
                        string aGender,
                        string aUsFile,
                        string aNatoFile,
                        string aSovFile,
                        string aWpFile,
                        string aOtherFile)
        {
            // No null or empty checks, so any of these may become null here.
            mName       = aName;
            mGender     = aGender;
            mUsFile     = aUsFile;
            mNatoFile   = aNatoFile;
            mSovFile    = aSovFile;
            mWpFile     = aWpFile;
            mOtherFile  = aOtherFile;

        } // end of Set

        //--------------------------------------------------------------------
        // Set from
        //--------------------------------------------------------------------
        public void Set(FigureItem aFrom)
        {
            // Reads aFrom's private fields directly, which C# allows within the same class. A null
            // aFrom throws on the first assignment, before any field of this item is changed.
            mName       = aFrom.mName;
            mGender     = aFrom.mGender;
            mUsFile     = aFrom.mUsFile;
            mNatoFile   = aFrom.mNatoFile;
            mSovFile    = aFrom.mSovFile;
            mWpFile     = aFrom.mWpFile;
            mOtherFile  = aFrom.mOtherFile;

        } // end of Set

        //------------------------------------------------------
        // ToString
        // Important: You need this static ToStringP version
        //              so that null can be handled properly.
        //------------------------------------------------------
        static public string ToStringP(FigureItem aValue)
        {
            // Being static, this can be called with a null reference and prints "null" instead of
            // throwing as aValue.ToString() would.
            if(aValue == null)
            {
                return "null";
            }

            // Return the regular string
            return aValue.ToString();

        } // end of ToStringP

        //------------------------------------------------------
        // ToString
        //------------------------------------------------------
        override public string ToString()
        {
            // One line with every field quoted; BuildSample(1) gives "mName='aaa', mGender='aaa',
            // mUsFile='aaa', ..." with all seven set to 'aaa'.
            return  "mName='"       + mName         + "'" + 
                    ", mGender='"   + mGender       + "'" + 
                    ", mUsFile='"   + mUsFile       + "'" + 
                    ", mNatoFile='" + mNatoFile     + "'" + 
                    ", mSovFile='"  + mSovFile      + "'" + 
                    ", mWpFile='"   + mWpFile       + "'" + 
                    ", mOtherFile='"+ mOtherFile    + "'";

        } // end of ToString

        //--------------------------------------------------------------------
        // Logit 
        //--------------------------------------------------------------------
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            // Builds the text first and then logs it at the same level aLevel that was used to
            // decide whether to build it.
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
                // Returning early avoids building the string when the logger would drop the
                // message.
                return "";
            }

            //.....................................
            StringBuilder returnBuff = new StringBuilder();

            // Short detail
            if (aDepth == LogDocDepth.SHORT)
            {
                // SHORT gives a single line with no trailing newline: indent, header, a space,
                // then ToString's field list.
                returnBuff.Append(aIndent + aHeader + " " + ToString());
                return returnBuff.ToString();
            }

            // Otherwise
            returnBuff.AppendLine(aIndent + aHeader + " FigureItem (" + aDepth + "):");
            // Every depth other than SHORT (NONE, BRIEF, MEDIUM and any other) takes this
            // multi-line form, with fields grouped three per line and indented four spaces past
            // aIndent. FigureList relies on this when it passes BRIEF for its MEDIUM depth.
            returnBuff.AppendLine(aIndent + "    "
                                + "mName='" + mName + "'"
                                + ", mGender='" + mGender + "'"
                                + ", mUsFile='" + mUsFile + "'");
            returnBuff.AppendLine(aIndent + "    "
                                + "mNatoFile='" + mNatoFile + "'"
                                + ", mSovFile='" + mSovFile + "'"
                                + ", mWpFile='" + mWpFile + "'");
            returnBuff.AppendLine(aIndent + "    "
                                + "mOtherFile='" + mOtherFile + "'");
            // Each line, including this closing one, ends with a newline from AppendLine, so the
            // returned text ends in a newline.
            returnBuff.AppendLine(aIndent + "    End of FigureItem");

            return returnBuff.ToString();

        } // end of LogitDetailToString

        //-------------------------------------------------------------------
        // Write myself to XML
        //-------------------------------------------------------------------
        public string ToXML()
        {
            // A serializer failure is logged and rethrown as a new Exception with message "ToXML"
            // and the original as InnerException; WriteFile catches it and returns false.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FigureItem));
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
        public FigureItem FromXML(String xml)
        {
            // Does not read or change this instance; it returns a new item, or null when xml is
            // null or empty. ReadFile is what copies the result into this object.
            FigureItem tmpClass = null;

            // See if really reading from xml
            if(xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FigureItem));
                    tmpClass = (FigureItem) serializer.Deserialize(new System.IO.StringReader(xml));
                } // try

                catch (System.Exception ex)
                {
                    logger.Error("FromXML: Got exception '"+ex+"'");
                    // Malformed XML reaches the caller as an Exception with message "FromXML",
                    // wrapping the serializer's exception.
                    throw new Exception("FromXML",ex);
                } // catch
            } // if

            return tmpClass;

        } // end of FromXML

        //--------------------------------------------------------------------
        // Write to file
        //--------------------------------------------------------------------
        public bool WriteFile(string fileName)
        {
            // StreamWriter creates the file or overwrites it. Failures while opening, in ToXML, or
            // while writing are logged at Info level and reported only as false.
            try
            {
                using StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            } // end of try

            catch (System.Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            } // end of catch

            return true;

        } // end of WriteFile

        //--------------------------------------------------------------------
        // Read from file
        //--------------------------------------------------------------------
        public bool ReadFile(string fileName)
        {
            // A missing or unreadable file, or XML that does not parse, is logged at Info level
            // and gives false. The fields change only when Set finishes after a successful parse.
            try
            {
                //..........................................................
                using StreamReader sr = new StreamReader(fileName);
                // An empty file gives "" here, so FromXML returns null. Set(null) then throws
                // inside this try before assigning any field, so the method returns false with
                // this item unchanged.
                string xml = sr.ReadToEnd();
                sr.Close();

                //.......................................
                FigureItem tmpClass = FromXML(xml);

                // Copy to myself
                this.Set(tmpClass);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            } // end of catch
            return true;

        } // end of ReadFile

        //-------------------------------------------------------------------
        // Tester
        //-------------------------------------------------------------------
        public static bool Tester()
        {
            //...............................................................
            string fileType = "Figure";
            // A relative name, "testFigure.xml", so it resolves against the current working
            // directory. FigureList.Tester writes the same name, so whichever tester runs last
            // owns the file.
            string fileName = "test" + fileType + ".xml";
            FigureItem fi1, fi2, fi3;
            logger.Info("");

            //........................................
            logger.Info("Tester:1:");
            try
            {
                // fi3 copies fi2 and is then renamed to "bbb"; fi2 keeps "aaa" because the copy
                // constructor does not share state.
                fi1 = new FigureItem();
                fi2 = BuildSample(1);
                fi3 = new FigureItem(fi2);
                fi3.NameValue = "bbb";
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            } // end of catch

            //........................................
            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
                logger.Info("");
                // NONE produces the multi-line block; the SHORT call below produces the one-line
                // form, so both layouts appear in the log.
                fi2.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.NONE);
                fi3.Logit(NLog.LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.SHORT);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            } // end of catch

            //........................................
            try
            {
                logger.Info("");
                // Round trip: fi2 (all 'aaa') is written, then read into the empty fi1. The log of
                // fi1 should then show 'aaa' in every field.
                if(!fi2.WriteFile(fileName))
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                if(!fi1.ReadFile(fileName))
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false" );
                    return false;
                }
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.NONE);
            } // end of try

            catch (System.Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            } // end of catch
            logger.Info("Tester: tests completed successfully");
            return true;

        } // end of Tester

        //-------------------------------------------------------------------
        // BuildSample
        //-------------------------------------------------------------------
        public static FigureItem BuildSample(int aValue)
        {
            // Values 1, 2 and 3 fill all seven fields with "aaa", "bbb" or "ccc"; any other value,
            // such as -1, gives an item of empty strings.
            logger.Info("BuildSample: aValue='"+aValue+"'");

            FigureItem returnValue;
            if(aValue == 1) 
            {
                string aName        = "aaa";
                string aGender      = "aaa";
                string aUsFile      = "aaa";
                string aNatoFile    = "aaa";
                string aSovFile     = "aaa";
                string aWpFile      = "aaa";
                string aOtherFile   = "aaa";
                returnValue = new FigureItem(aName,aGender,aUsFile,aNatoFile,aSovFile,aWpFile,aOtherFile);
            }
            else if(aValue == 2) 
            {
                string aName        = "bbb";
                string aGender      = "bbb";
                string aUsFile      = "bbb";
                string aNatoFile    = "bbb";
                string aSovFile     = "bbb";
                string aWpFile      = "bbb";
                string aOtherFile   = "bbb";
                returnValue = new FigureItem(aName,aGender,aUsFile,aNatoFile,aSovFile,aWpFile,aOtherFile);
            }
            else if(aValue == 3) 
            {
                string aName        = "ccc";
                string aGender      = "ccc";
                string aUsFile      = "ccc";
                string aNatoFile    = "ccc";
                string aSovFile     = "ccc";
                string aWpFile      = "ccc";
                string aOtherFile   = "ccc";
                returnValue = new FigureItem(aName,aGender,aUsFile,aNatoFile,aSovFile,aWpFile,aOtherFile);
            }
            else
            {
                // Falls back to the Reset defaults, all fields "".
                returnValue = new FigureItem();
            }

            // All done
            return returnValue;

        } // end of BuildSample

        //------------------------------------------------------------------------------
        // UpdateSample
        //------------------------------------------------------------------------------
        public bool UpdateSample()
        {
            // Changes only the name, and always returns true; FigureList.UpdateSample depends on
            // that return value.
            logger.Info("UpdateSample:1: mName = bbb");
            mName = "bbb";
            return true;

        } // end of UpdateSample
    } // end of FigureItem class

} // end of ColdWarSpyLib namespace
