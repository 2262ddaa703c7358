/*
 * Six partial classes share one field layout, each typed to its own function node through owner.
 * The GetCalc methods of Length, Num, Ord, DeflyNum and Str build a new instance on each call and
 * set only owner, so the other fields start at their defaults and one enumeration never shares
 * state with another.
 */
using System;
using System.Collections.Generic;

namespace ExprParser_implementation______
{
    // The fields of the GetCalc sequences in FuncCalcIterators.cs, one for each function in the
    // order of OptConverter.FuncTypes: the parameters' actions (CalcBodyCommand), then the owner's
    // Calc.

    public partial class LengthCalcIterator
    {
        /// <summary>
        /// This is the only public field, so an object initializer can set it; the private fields
        /// below can be set only by code inside the class itself.
        /// </summary>
        public OptFunc_Length owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class NumCalcIterator
    {
        public OptFunc_Num owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class OrdCalcIterator
    {
        public OptFunc_Ord owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class DeflyNumCalcIterator
    {
        public OptFunc_DeflyNum owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class StrCalcIterator
    {
        public OptFunc_Str owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class CutStrCalcIterator
    {
        public OptFunc_CutStr owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }
}
