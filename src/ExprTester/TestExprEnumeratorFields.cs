using System.Collections.Generic;

namespace ExprTester
{
    // The fields of the sequences in TestExprEnumerators.cs.

    public partial class TestExprArrayEnumerator
    {
        /// <summary>How many operands a tuple has; at least one.</summary>
        public int paramCount;
        /// <summary>Whether the operands may hold text (GetAnyExprs' AllowString).</summary>
        public bool allowString;
        /// <summary>The depth of the operands (GetAnyExprs' recl).</summary>
        public int maxDepth;
        int state, count, index, depth;
        bool useString;
        TestExpr[] paramList, paramValues, current;
        IEnumerator<TestExpr>[] paramEnumerators;
    }

    public partial class RandomConstExprEnumerator
    {
        public bool withStringValues;
        int state, i, j;
        bool useStringValues;
        TestExpr numberConst, stringConst, current;
    }

    public partial class RandomVarExprEnumerator
    {
        public bool withStringValues;
        int state, i, j;
        bool useStringValues;
        string name, stringValue;
        double numberValue;
        TestExpr emptyVar, numberVarOn, numberVarOff, stringVarOn, stringVarOff, current;
    }
}
