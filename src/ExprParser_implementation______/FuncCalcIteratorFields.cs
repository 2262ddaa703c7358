using System;
using System.Collections.Generic;

namespace ExprParser_implementation______
{
    // The fields of the GetCalc sequences in FuncCalcIterators.cs, one for each function in the
    // order of OptConverter.FuncTypes: the parameters' actions (CalcBodyCommand), then the owner's
    // Calc.

    public partial class BodyCalcIterator1
    {
        public OptFunc_Length owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class BodyCalcIterator2
    {
        public OptFunc_Num owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class BodyCalcIterator3
    {
        public OptFunc_Ord owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class BodyCalcIterator4
    {
        public OptFunc_DeflyNum owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class BodyCalcIterator5
    {
        public OptFunc_Str owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }

    public partial class BodyCalcIterator6
    {
        public OptFunc_CutStr owner;
        int state;
        Action current, bodyAction, ownAction;
        IEnumerable<Action> bodyCalc, bodySequence;
        IEnumerator<Action> bodyEnumerator;
    }
}
