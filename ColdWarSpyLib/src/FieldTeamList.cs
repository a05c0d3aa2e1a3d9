/*
 * Keeps an ordered list of FieldTeam objects together with the index of a selected team. Lookups
 * by position, id, image-rect name or member name return null or -1 when nothing matches, rather
 * than throwing. Several methods filter or sort the list in place, and a few pass canvas or name
 * work on to each team. The object round-trips through XML using its two public properties: the
 * XML text is written to or read from a file, and a file read replaces the contents with new
 * FieldTeam objects built from the parsed ones.
 */
using System;
using System.IO;

using System.Xml.Serialization;
using System.Collections;

using Logger = NLog.Logger;
using LogManager = NLog.LogManager;
using Faction = ColdWarSpyLib.Utility.Faction;
using RectCanvas = WpfGameLib.RectCanvas;
using IdLibrary = WpfGameLib.IdLibrary;

using System.Collections.Generic;
using System.Text;

namespace ColdWarSpyLib
{
/// <summary>
/// mainly a wrapper for a list
/// </summary>
    [Serializable]
    public class FieldTeamList
    {
        // ------------------------ STATICS ---------------------------
        public static string CLASS_NAME = typeof(FieldTeamList).ToString();
        static Logger logger = LogManager.GetCurrentClassLogger();

        // ------------------------ FIELDS ---------------------------
        // ------ MEMBERS ------
        List<FieldTeam> mTheList = null;
        /// <summary>
        /// A value of -1 means nothing is selected, and Reset restores it. Set does not check the
        /// index against the list, so an out-of-range value simply makes GetCurrentItem return
        /// null.
        /// </summary>
        int mCurIdx = -1; // index of the current selection
        /// <summary>
        /// These two public read/write properties are what XmlSerializer writes and reads, so
        /// renaming them changes the XML format.
        /// </summary>
        public List<FieldTeam> TheListValue { get => mTheList; set => mTheList = value; }
        public int CurIdxValue { get => mCurIdx; set => mCurIdx = value; }

        // ------ FUNCTIONS ------
        [XmlIgnore]
        public FieldTeam this[int index]  // Indexer declaration
        {
            // The arguments of set and get are the same 
            // as the formal arguments of the indexer.
            get
            {
                // An index outside 0..Count-1 gives null instead of an
                // ArgumentOutOfRangeException, so callers must null-check the result.
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                // An out-of-range write is silently dropped, and the list never grows through the
                // indexer.
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value;
            }
        }
        //----------------------- CONSTRUCTORS -----------------------
        // need parameterless one for XML serialization
        public FieldTeamList()
        {
            // XmlSerializer calls this constructor before assigning the properties, so mTheList is
            // never null while deserialization runs.
            Reset();
        }
        public FieldTeamList(List<FieldTeam> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="aItem"></param>
        public FieldTeamList(FieldTeamList aItem)
        {
            Set(aItem);
        }
        public FieldTeamList(List<FieldTeam> members)
        {
            // Unlike the (list, index) constructor, this one leaves the selection at -1 and stores
            // a new FieldTeam built from each member rather than the caller's instances.
            Reset();
            foreach (FieldTeam m in members)
            {
                FieldTeam t = new FieldTeam(m);
                mTheList.Add(t);
            }
        }

        //---------------------- METHODS -------------------------

        public void Reset()
        {
            mTheList = new List<FieldTeam>();
            mCurIdx = -1;
        }
        public void Set(List<FieldTeam> aTheList, int aCurIdx)
        {
            // A fresh list is built, so later changes to aTheList do not affect this object. The
            // index is taken as given, without any bounds check.
            mTheList = new List<FieldTeam>();
            foreach (FieldTeam team in aTheList)
            {
                mTheList.Add(new FieldTeam(team));
            }
            mCurIdx = aCurIdx;
        }
        public void Set(FieldTeamList aFrom)
        {
            mTheList = new List<FieldTeam>();
            // Reads the other instance's private field directly. Entries are rebuilt through new
            // FieldTeam(team), so the two lists never hold the same FieldTeam objects.
            foreach (FieldTeam team in aFrom.mTheList)
            {
                mTheList.Add(new FieldTeam(team));
            }
            mCurIdx = aFrom.mCurIdx;
        }
        public void AddItem(FieldTeam item)
        {
            // The stored object is a new FieldTeam built from item, not item itself. AddRange at
            // the end of the class behaves differently and adds the caller's objects directly.
            FieldTeam addItem = new FieldTeam(item);
            mTheList.Add(addItem);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public FieldTeam GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[idx];
        }

        /// <summary>
        /// remove the team at the index.
        /// Return false if the index is out of range.
        /// </summary>
        /// <param name="aIdx"></param>
        /// <returns></returns>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            // The selection is shifted down so it keeps pointing at the same team. For example,
            // with mCurIdx 3, RemoveAt(1) makes it 2. When the selected team itself is removed,
            // the index stays where it was and now names the next team, or points past the end, in
            // which case GetCurrentItem returns null.
            if (aIdx < mCurIdx) mCurIdx--;
            return true;
        }

        /// <summary>
        /// This non-generic enumerator lets foreach run over the object directly. Each item comes
        /// back typed as object and is cast by the foreach variable type.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (object item in mTheList)
            {
                yield return item;
            }
            yield break;
        }

        public int FindId(int aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                FieldTeam fieldTeam = mTheList[i];
                // Only the first team with a matching id is found, and -1 means no match.
                if (fieldTeam.mId == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// keep only attacks with fewer than 4 members from the faction
        /// (or from OTHER for madSci), excluding DISTRACTs
        /// </summary>
        /// <param name="aFaction"></param>
        /// <param name="aIsMadSci"></param>
        public void ReduceToFactionAttack(Faction aFaction, bool aIsMadSci)
        {
            // The loop walks backward so RemoveAt does not shift any entry that has not been
            // checked yet. A team survives only if all four tests pass: its leader's faction
            // matches, the leader is on an attack mission, that mission is not DISTRACT, and the
            // team has at most 3 members.
            for (int i = mTheList.Count - 1; i >= 0; i--)
            {
                SpyItem leader = mTheList[i].GetLeader();
                bool notFaction = leader.ToFaction() != aFaction;
                if (aIsMadSci)
                {
                    // For madSci the faction test is replaced, not combined: only leaders of
                    // Faction.OTHER pass, whatever aFaction is.
                    notFaction = leader.ToFaction() != Faction.OTHER;
                }
                if (notFaction || !leader.IsAttackMission() || leader.MissionValue == SpyItem.MissionType.DISTRACT
                    || mTheList[i].mMembers.Count >= 4)
                {
                    mTheList.RemoveAt(i);
                }
            }
        }
        public void SortByAscendingCount()
        {
            foreach (FieldTeam team in mTheList)
            {
                // Score is overwritten with the member count as a side effect. It plays no part in
                // the comparison, which reads mMembers.Count directly.
                team.Score = team.mMembers.Count;
            }
            // List.Sort is not stable, so teams with equal member counts may change their relative
            // order. mCurIdx is left unchanged by the sort.
            mTheList.Sort(CompareAscendingCount);
        }
        int CompareAscendingCount(FieldTeam x1, FieldTeam y1)
        {
            // Subtraction gives a negative, zero or positive value. For example, 2 members against
            // 5 gives -3, so the smaller team sorts first.
            return x1.mMembers.Count - y1.mMembers.Count;
        }
        public FieldTeam GetId(int aValue)
        {
            foreach (FieldTeam fieldTeam in mTheList)
            {
                if (fieldTeam.mId == aValue)
                {
                    return fieldTeam;
                }
            }

            return null;
        }
        public int FindName(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                FieldTeam fieldTeam = mTheList[i];
                // With the null-conditional, a team that has no FieldImageRect compares as null.
                // So FindName(null) matches the first team without a rect, or the first whose rect
                // has a null Name.
                if (fieldTeam.FieldImageRect?.Name == aValue)
                {
                    return i;
                }
            }
            return -1;
        }
        public FieldTeam GetName(string aValue)
        {
            foreach (FieldTeam team in mTheList)
            {
                // This uses the same matching as FindName, but returns the team instead of its
                // index.
                if (team.FieldImageRect?.Name == aValue)
                {
                    return team;
                }
            }

            return null;
        }

        public FieldTeam GetCurrentItem()
        {
            // Returns null both when nothing is selected (-1) and when the stored index no longer
            // fits the list.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[mCurIdx];
        }
        public static string ToStringP(SpyList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }
        public override string ToString()
        {
            return "mTheList= "
                + 
                (mTheList == null ? "null" : ("(Cnt=" + mTheList.Count + ")"))
                + ", mCurIdx=" + mCurIdx
                ;
        }
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader, WpfGameLib.IdLibrary.LogDocDepth aDepth)
        {
            string details = LogitDetailToString(aLevel,  aIndent,  aHeader,  aDepth);
            logger.Log(aLevel, details);
        }
        public string LogitDetailToString(NLog.LogLevel aLevel, string aIndent, string aHeader,
            IdLibrary.LogDocDepth aDepth)
        {
            // When the logger would discard this level, an empty string is returned and the text
            // is never built.
            if (!WpfGameLib.IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }

            StringBuilder rStr = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.ONELINE)
            {
                rStr.Append(
                    aIndent
                    + aHeader + " SpyList"
                    + ". CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":"
                    + "");
                return rStr.ToString();
            }
            else
            {
                rStr.AppendLine();

                rStr.AppendLine(
                    aIndent
                    + aHeader + " SpyList"
                    + ". CurIdx=" + mCurIdx + ", item count=" + mTheList.Count 
                    + " (" + aDepth + "):"
                    + "");
                // Each team is logged one level less detailed than the list itself: TREE stays
                // TREE, MEMBERS becomes BRIEF, and BRIEF becomes ONELINE. Any other depth writes
                // the text unknown for every team. With aIndent "  ", team 0 gets an indent of "
                // " and the header "[0]:".
                for (int idx = 0; idx < mTheList.Count; idx++)
                {
                    string s;
                    switch (aDepth)
                    {
                        case IdLibrary.LogDocDepth.TREE:
                            s = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:", aDepth);
                            break;
                        case IdLibrary.LogDocDepth.MEMBERS:
                            s = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:", IdLibrary.LogDocDepth.BRIEF);
                            break;
                        case IdLibrary.LogDocDepth.BRIEF:
                            s = mTheList[idx].LogitDetailToString(aLevel, aIndent + "    ", "[" + idx + "]:", IdLibrary.LogDocDepth.ONELINE);
                            break;
                        default:
                            s = "unknown";
                            break;
                    }
                    rStr.AppendLine(s);
                }
                rStr.Append(aIndent + "    End of SpyList");
            }
            return rStr.ToString();
        }
        public string ToXML()
        {
            try
            {
                // The indexer is marked XmlIgnore, so only TheListValue and CurIdxValue reach the
                // XML. Any exception is logged and then rethrown wrapped, with ToXML as its
                // message.
                XmlSerializer serializer = new XmlSerializer(typeof(FieldTeamList));
                using (StringWriter textWriter = new WpfGameLib.IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }
        public FieldTeamList FromXML(string xml)
        {
            FieldTeamList l;
            // Null or empty input returns null without throwing, while malformed XML throws a
            // wrapped exception. The result is a new object, and this instance is not changed.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FieldTeamList));
                    using (StringReader textReader = new StringReader(xml))
                    {
                        l = (FieldTeamList)serializer.Deserialize(textReader);
                    }
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            else
            {
                l = null;
            }
            return l;
        }
        /// <summary>
        /// The StreamWriter creates the file or overwrites an existing one. Any failure, including
        /// a wrapped exception from ToXML, is logged at Info level and reported only as false.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        public bool ReadFile(string fileName)
        {
            try
            {
                using StreamReader file = new StreamReader(fileName);
                string xml = file.ReadToEnd();
                file.Close();
                FieldTeamList fromFile = FromXML(xml);
                // An empty file makes FromXML return null, and a parse failure throws; either way
                // ReadFile returns false before Set, so the list is left as it was.
                if (fromFile == null) return false;
                // Set rebuilds the list from the parsed teams and copies the saved selection
                // index.
                Set(fromFile);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// add names of the leader to keepnames
        /// </summary>
        /// <param name="keepNames"></param>
        public void AddKeepNames(List<String> keepNames)
        {
            foreach (FieldTeam x in mTheList)
            {
                // Each team adds its own names to the shared keepNames list, so a name can appear
                // there more than once.
                x.AddKeepNames(keepNames);
            }
        }

        public void RemoveSpy(SpyItem aSpy, RectCanvas aCanvas)
        {
            // The loop runs backward because teams can be removed. Every team whose members
            // include the spy's name is updated, not just the first one, and any team left with no
            // members is dropped from the list.
            for (int i = mTheList.Count - 1; i >= 0; i--)
            {
                FieldTeam x = mTheList[i];
                if (x.MembersHasSpyName(aSpy.NameValue))
                {
                    x.RemoveSpy(aCanvas, aSpy);
                    if (x.mMembers.Count < 1)
                    {
                        mTheList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// get the spylist item with this fieldImageRect TaggedName
        /// </summary>
        /// <param name="aName"></param>
        /// <returns></returns>
        public FieldTeam GetTeamByImageRectName(string aName)
        {
            foreach (FieldTeam m in mTheList)
            {
                // This matches on TaggedName, whereas FindName and GetName match on Name.
                if (m.FieldImageRect?.TaggedName == aName)
                {
                    return m;
                }
            }
            return null;
        }
        public FieldTeam GetTeamById(int aId)
        {
            foreach (FieldTeam m in mTheList)
            {
                if (m.mId == aId)
                {
                    return m;
                }
            }
            return null;
        }
        public FieldTeam GetTeamWithMember(string aName)
        {
            foreach (FieldTeam m in mTheList)
            {
                if (m.MembersHasSpyName(aName))
                {
                    return m;
                }
            }
            return null;
        }

        public void AdjustPositionFromMap(RectCanvas aCanvas)
        {
            foreach (FieldTeam m in mTheList)
            {
                m.AdjustPositionFromMap(aCanvas);
            }
        }

        /// <summary>
        /// is the spy a target?
        /// </summary>
        /// <param name="aSpy"></param>
        /// <returns></returns>
        public bool SpyIsTarget(SpyItem aSpy)
        {
            foreach (FieldTeam t in mTheList)
            {
                // The mission test reads the team's own mMission, but the target comes from the
                // team's leader.
                if (SpyItem.IsAttackMission(t.mMission) && t.GetLeader().Target == aSpy.NameValue)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddRange(List<FieldTeam> aTeams)
        {
            // A null argument is ignored. Unlike AddItem, the caller's FieldTeam objects are
            // stored as they are, so later changes to them show up in this list.
            if (aTeams == null)
            {
                return;
            }
            foreach (var t in aTeams)
            {
                mTheList.Add(t);
            }
        }
        //===========================

    }
}
