/*
 * Holds the state of the action sequences that the operator nodes' GetCalc methods return. Each
 * GetCalc creates a new instance with an object initializer that sets owner to the node, which is
 * why owner is public and the other fields are private. Six of the classes walk an operand array:
 * they keep the array, its enumerator, the current operand and that operand's own action sequence.
 * The element type follows the owner's operands, so the number sum and number product use
 * OptNExprBase. BaseAndPositiveCalcIterator instead keeps separate fields for the two single
 * children of a text repeat.
 */
using System;
using System.Collections.Generic;

namespace ExprParser
{
    // The fields of the GetCalc sequences in CalcIterators.cs: owner is the node whose
    // children's actions, then own Calc, they yield.

    public partial class PositiveCalcIterator
    {
        /// <summary>
        /// Set by OptSPlusExpr.GetCalc. Each GetCalc call builds a new instance, so separate calls
        /// never share enumeration state.
        /// </summary>
        public OptSPlusExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptExprBase> items;
        IEnumerator<OptExprBase> itemEnumerator;
        OptExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class OptExprCalcEnumerator
    {
        public OptOPlusExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptExprBase> items;
        IEnumerator<OptExprBase> itemEnumerator;
        OptExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class OptNExprCalcEnumerator
    {
        public OptNPlusExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptNExprBase> items;
        IEnumerator<OptNExprBase> itemEnumerator;
        OptNExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class OptExprSignedCalcEnumerator
    {
        public OptOMltExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptExprBase> items;
        IEnumerator<OptExprBase> itemEnumerator;
        OptExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class PositiveOptCalcIterator
    {
        public OptOPowExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptExprBase> items;
        IEnumerator<OptExprBase> itemEnumerator;
        OptExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class OptNExprSignedCalcEnumerator
    {
        public OptNMltExpr owner;
        int state;
        Action current, calcAction, ownAction;
        IEnumerable<OptNExprBase> items;
        IEnumerator<OptNExprBase> itemEnumerator;
        OptNExprBase item;
        IEnumerable<Action> itemCalc, calcSequence;
        IEnumerator<Action> calcEnumerator;
    }

    public partial class BaseAndPositiveCalcIterator
    {
        /// <summary>
        /// OptSMltExpr has a single Base and a single Positive rather than operand arrays. That is
        /// why this class keeps base and positive sequence fields and has no item fields.
        /// </summary>
        public OptSMltExpr owner;
        int state;
        Action current, baseAction, positiveAction, ownAction;
        IEnumerable<Action> baseCalc, baseSequence, positiveCalc, positiveSequence;
        IEnumerator<Action> baseEnumerator, positiveEnumerator;
    }
}
