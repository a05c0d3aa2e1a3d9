/*
 * Pairs a current wait state with an optional argument object and a next state that starts at
 * END_CHECKS.
 */
using System;

namespace ColdWarSpyLib {
    public class WaitStateWithArg {
        public Utility.WaitState CurrentState { get; set; }
        public Utility.WaitState NextState { get; set; }
        public Object OtherArg { get; set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public WaitStateWithArg(Utility.WaitState aCurrentState, object aArg = null) {
            CurrentState = aCurrentState;
            NextState = Utility.WaitState.END_CHECKS;
            OtherArg = aArg;
        }

        public override string ToString() {
            // The text only reports whether OtherArg is set or null, never its value.
            return $@"wsa: CurrentState={CurrentState}, GameSquareArg=, OtherArg={(OtherArg!=null? "set" : "null")}";
        }
    };
}
