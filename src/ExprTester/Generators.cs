using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExprTester
{
    public class PlusExprSequence : IEnumerable<TestExpr>
    {
        public PlusExprSequence()
        {
            Initialize();
        }

        public void Initialize()
        {
        }

        public IEnumerator<TestExpr> GetEnumerator()
        {
            for (int i = 2; i <= 2; i++)
            {
                // Operands are drawn from depth maxDepth - 1, so each level of nesting reduces
                // the budget by one; the flag array has one entry per operand (i entries), unlike
                // the multiplication sequence, which uses i - 1.
                foreach (TestExpr[] a in TestExpr.GetMultipleExprs(i, allowString, maxDepth - 1))
                {
                    foreach (bool[] k in Program.EnmrBoolArr(i))
                    {
                        TestPlusExpr test = new TestPlusExpr(a, k);
                        yield return test;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool allowString;
        public int maxDepth;
    }

    public class MultExprSequence : IEnumerable<TestExpr>
    {
        public MultExprSequence()
        {
            Initialize();
        }

        public void Initialize()
        {
        }

        public IEnumerator<TestExpr> GetEnumerator()
        {
            // The loop bound makes i always 2, so each sequence yields only two-operand
            // expressions.
            for (int i = 2; i <= 2; i++)
            {
                foreach (TestExpr[] a in TestExpr.GetMultipleExprs(i, allowString, maxDepth - 1))
                {
                    // With text allowed, an operand list holding more than one string-containing
                    // expression is skipped entirely, so only zero or one such operand reaches the
                    // checks below.
                    if (allowString && a.Count(TestExpr.IsStringExpr) > 1) continue;
                    // If any operand contains a string, every one of the i - 1 operator flags is
                    // fixed to true instead of enumerating all 2^(i-1) combinations; for i = 2
                    // that is one expression instead of two.
                    if (a.Any(TestExpr.IsStringExpr))
                    {
                        yield return new TestMltExpr(a, PABCSystem.PABCSystem.ArrFill<bool>(i - 1, true));
                    }
                    else foreach (bool[] k in Program.EnmrBoolArr(i - 1))
                    {
                        var test = new TestMltExpr(a, k);
                        yield return test;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool allowString;
        public int maxDepth;
    }

    public class PowExprSequence : IEnumerable<TestExpr>
    {
        public PowExprSequence()
        {
            Initialize();
        }

        public void Initialize()
        {
        }

        public IEnumerator<TestExpr> GetEnumerator()
        {
            for (int i = 2; i <= 2; i++)
            {
                // Text is never allowed for power operands, whatever the other sequences use.
                foreach (TestExpr[] a in TestExpr.GetMultipleExprs(i, false, maxDepth - 1))
                {
                    TestPowExpr test = new TestPowExpr(a);
                    yield return test;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int maxDepth;
    }

    public class FuncExprSequence : IEnumerable<TestExpr>
    {
        public FuncExprSequence()
        {
            Initialize();
        }

        public void Initialize()
        {
        }

        public IEnumerator<TestExpr> GetEnumerator()
        {
            // j starts at 1, since GetMultipleExprs has no position for zero operands, so function
            // calls with one and two arguments are produced.
            for (int j = 1; j <= 2; j++)
            {
                foreach (TestExpr[] a in TestExpr.GetMultipleExprs(j, allowString, maxDepth - 1))
                {
                    TestFuncExpr test = new TestFuncExpr("", a);
                    yield return test;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool allowString;
        public int maxDepth;
    }

}
