/*
 * Holds the battles of one chain and, for pruning, finds which battles across a complex match one
 * another. Prune walks its own battles. For each still-unmarked battle, GetComplexIndexes gathers
 * every unmarked matching battle from that position onward through later lists. Prune then marks
 * them all DELETE, marks one KEEP and records it for the caller. Marks are the shared state: a
 * battle already marked is neither used as a starting point nor gathered again, so each match set
 * is handled once.
 */
using NLog;
using System.Collections.Generic;
using System.Text;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace BattlegroupLib
{
    public class BattleGroupList
    {
        public List<BattleGroup> mItems;
        public BattleGroupList()
        {
            mItems = new List<BattleGroup>();
        }

        public override string ToString()
        {
            return "[" + mItems.Count + " BattleGroup]";
        }

        internal void SetAllSpiesBusy(int aValue)
        {
            foreach (BattleGroup item in mItems)
            {
                item.SetAllSpiesBusy(aValue);
            }
        }

        internal void SetAllAttackingSpiesBusy(int aValue)
        {
            foreach (BattleGroup item in mItems)
            {
                item.SetAllAttackingSpiesBusy(aValue);
            }
        }

        /// <summary>
        /// aComplex is the complex's full list of lists, and aComplexIndex is this list's position
        /// in it. Matches arrive in list-then-position order, so ComplexIndex &gt;= maxC always
        /// holds and the kept entry is the one with the largest ListIndex, the earliest on ties.
        /// For (0,2), (1,1), (2,5) it takes (0,2), skips (1,1), then takes (2,5).
        /// </summary>
        internal void Prune(ref BattleGroupComplexIndex highestL, int aComplexIndex, List<BattleGroupList> aComplex, List<BattleGroupComplexIndex> idxL2)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                List<BattleGroupComplexIndex> idxL2b = GetComplexIndexes(aComplexIndex, i, aComplex);
                int maxC = -1;
                int maxL = -1;
                foreach (var idx in idxL2b)
                {
                    // Every match, including the one kept below, is marked DELETE first, which
                    // also keeps it out of later searches.
                    idx.Bg.Mark = BattleGroup.MarkType.DELETE;
                    if (idx.ComplexIndex >= maxC && idx.ListIndex > maxL)
                    {
                        maxC = idx.ComplexIndex;
                        maxL = idx.ListIndex;
                        highestL = idx;
                    }
                }
                // Both stay -1 when nothing was gathered, for example when the battle at i was
                // already marked.
                if (maxC >= 0 && maxL >= 0)
                {
                    aComplex[maxC].SetMark(maxL, BattleGroup.MarkType.KEEP);
                    idxL2.Add(highestL);
                }

            }
        }
        private void SetMark(int maxL, BattleGroup.MarkType aMarkType)
        {
            mItems[maxL].Mark = aMarkType;
        }

        /// <summary>
        /// Returns an empty list when the starting position is out of range or its battle is
        /// already marked. Otherwise it scans from that position in the starting list and from 0 in
        /// each later list, collecting unmarked battles that match it.
        /// </summary>
        private List<BattleGroupComplexIndex> GetComplexIndexes(int aStartingComplexIdx, int aStartingListIdx, List<BattleGroupList> aComplex)
        {
            List<BattleGroupComplexIndex> outL = new List<BattleGroupComplexIndex>();
            if (aComplex.Count <= aStartingComplexIdx)
                return outL;
            if (aComplex[aStartingComplexIdx].GetCount() <= aStartingListIdx)
                return outL;
            BattleGroup bgMaster = aComplex[aStartingComplexIdx].GetItem(aStartingListIdx);
            if (bgMaster.Mark != BattleGroup.MarkType.UNKNOWN)
                return outL;
            for (int i = aStartingComplexIdx; i < aComplex.Count; i++)
            {
                int firstListIdx = 0;
                // Positions before the start in the first list were the starting points of earlier
                // calls from Prune.
                if (i == aStartingComplexIdx)
                {
                    firstListIdx = aStartingListIdx;
                }
                BattleGroupList bgLMain = aComplex[i];
                for (int j = firstListIdx; j < bgLMain.GetCount(); j++)
                {
                    BattleGroup bgCmp = bgLMain.GetItem(j);
                    if (bgCmp.Mark == BattleGroup.MarkType.UNKNOWN && bgCmp.Matches(bgMaster))
                    {
                        outL.Add(new BattleGroupComplexIndex(i, j, bgCmp));
                    }
                }
            }
            return outL;

        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {

            string output = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, output);
        }

        /// <summary>
        /// AOSNF yields only the header. Other depths append each battle, with ALL passed
        /// unchanged, AOS lowered to AOSN and AOSN lowered to AOSNF. An empty string means the
        /// level is disabled.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            if (aDepth == LogDocDepth.AOSNF)
            {
                sb.Append(aIndent + aHeader + " BattleGroupList. item count=" + mItems.Count + ":");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " BattleGroupList. item count=" + mItems.Count + " (" + aDepth + "):");
            for (int i = 0; i < mItems.Count; i++)
            {
                switch (aDepth)
                {
                    case LogDocDepth.ALL:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth));
                        break;
                    case LogDocDepth.AOS:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.AOSN));
                        break;
                    case LogDocDepth.AOSN:
                        sb.AppendLine(mItems[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.AOSNF));
                        break;
                    default:
                        sb.AppendLine("unknown");
                        break;
                }
            }
            sb.Append(aIndent + "    End of BattleGroupList");

            return sb.ToString();
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside the list; GetComplexIndexes guards
        /// against this with GetCount first.
        /// </summary>
        public BattleGroup GetItem(int aStartingListIdx)
        {
            if (aStartingListIdx < 0 || aStartingListIdx >= mItems.Count)
                return null;
            return mItems[aStartingListIdx];
        }

        /// <summary>
        /// Gives 0 when mItems is null.
        /// </summary>
        public int GetCount()
        {
            return mItems?.Count ?? 0;
        }


        private static Logger logger = LogManager.GetCurrentClassLogger();
    }







}
