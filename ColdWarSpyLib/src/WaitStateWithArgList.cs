/*
 * Keeps an ordered queue of pending wait states and a record of those already taken off it.
 * Callers read the front item with GetFirstItem and move it to the completed list with
 * MoveFirstItemToCompleted. PrependList puts new items ahead of the pending ones. The constructors
 * and PrependList skip null arguments, so they never add null to the lists.
 */
using System.Collections.Generic;

namespace ColdWarSpyLib
{
    public class WaitStateWithArgList //To begin with, this only handles WaitStateWithArgs
    {
        #region Fields
        //--------
        public List<WaitStateWithArg> CurrentItems;
        /// <summary>
        /// Grows only through MoveFirstItemToCompleted, in the order items were completed.
        /// </summary>
        public List<WaitStateWithArg> CompletedItems;
        #endregion
        #region Constructors
        //--------
        public WaitStateWithArgList()
        {
            // Clear creates new lists instead of emptying the old ones, so a list a caller held
            // earlier keeps its contents.
            Clear();
        }
        /// <summary>
        /// Takes up to six items, added in argument order, with null arguments skipped.
        /// </summary>
        public WaitStateWithArgList(WaitStateWithArg aArg1, WaitStateWithArg aArg2 = null,
                                WaitStateWithArg aArg3 = null, WaitStateWithArg aArg4 = null, 
                                WaitStateWithArg aArg5 = null, WaitStateWithArg aArg6 = null)
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();

            if (aArg1 != null) { CurrentItems.Add(aArg1); }
            if (aArg2 != null) { CurrentItems.Add(aArg2); }
            if (aArg3 != null) { CurrentItems.Add(aArg3); }
            if (aArg4 != null) { CurrentItems.Add(aArg4); }
            if (aArg5 != null) { CurrentItems.Add(aArg5); }
            if (aArg6 != null) { CurrentItems.Add(aArg6); }
        }
        public WaitStateWithArgList(List<WaitStateWithArg> aArgs)
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();
            foreach (WaitStateWithArg arg in aArgs)
            {
                if (arg != null)
                {
                    CurrentItems.Add(arg);
                }
            }
        }
        #endregion
        #region Public Methods
        //--------
        public override string ToString()
        {
            return "wswaL: CurrentItems=" + CurrentItems.Count + ", CompletedItems=" + CompletedItems.Count;
        }
        /// <summary>
        /// Inserts from the last argument to the first at index 0, so the arguments reach the front
        /// in their given order. Example: with pending [X], PrependList(A, B) gives [A, B, X].
        /// </summary>
        public void PrependList(WaitStateWithArg aArg1, WaitStateWithArg aArg2 = null,
                                        WaitStateWithArg aArg3 = null, WaitStateWithArg aArg4 = null, 
                                        WaitStateWithArg aArg5 = null)
        {
            if (aArg5 != null) { CurrentItems.Insert(0, aArg5); }
            if (aArg4 != null) { CurrentItems.Insert(0, aArg4); }
            if (aArg3 != null) { CurrentItems.Insert(0, aArg3); }
            if (aArg2 != null) { CurrentItems.Insert(0, aArg2); }
            if (aArg1 != null) { CurrentItems.Insert(0, aArg1); }
        }
        /// <summary>
        /// Returns null when nothing is pending; otherwise the front item leaves the pending list
        /// and is appended to the completed list.
        /// </summary>
        public WaitStateWithArg MoveFirstItemToCompleted()
        {
            if(CurrentItems.Count < 1)
            {
                return null;
            }
            WaitStateWithArg ret = CurrentItems[0];
            CurrentItems.RemoveAt(0);
            CompletedItems.Add(ret);
            return ret;
        }
        public WaitStateWithArg GetFirstItem()
        {
            // Also accepts a null pending list, returning null instead of throwing.
            if(CurrentItems == null || CurrentItems.Count < 1)
            {
                return null;
            }
            return CurrentItems[0];
        }
        public int GetCount()
        {
            return CurrentItems?.Count ?? 0;
        }
        public void Clear()
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();
        }
        #endregion
    }
}
