/*
 * Evaluates a sum node that has one sign flag per term, the first term included. If any term
 * evaluates to a string, the node becomes a concatenation that ignores the signs; otherwise it
 * adds or subtracts the numeric values.
 */
using System.Linq;
using System.Numerics;
using System.Globalization;

using PABCSystem;
using PABCSystem_implementation______;

namespace ExprTester
{
    public class TestPlusExpr : TestCmplExpr
    {
        #region Конструкторы

        internal TestPlusExpr(TestExpr[] se, bool[] pn_tbl)
        {
            this.SubExprs = se;
            this.SignFlags = pn_tbl;
        }

        protected internal TestPlusExpr()
        {
        }
        #endregion

        #region Методы

        /// <summary>
        /// Решает простое выражение-сумму
        /// </summary>
        /// <returns>Решение простой суммы</returns>
        internal override object GetExpRes()
        {
            object[] res = SubExprs.ConvertAll(a => a.GetExpRes());
            // Null results are skipped, and doubles are written with a fresh NumberFormatInfo,
            // whose decimal separator is a dot whatever the current culture. Results of other
            // types add nothing, so "a", 1.5, null gives "a1.5".
            if (res.Any(a => a is string))
                return (res.Where(a => a != null).Select(
                    a =>
                    {
                        string res1 = "";
                        if (a is string) res1 = a as string;
                        else if (a is double) res1 = ((double)a).ToString(
                            new NumberFormatInfo());
                        return res1;
                    }
                    )).JoinIntoString("");
            else return res.ConvertAll(
                (a, i) =>
                {
                    // Null counts as 0; for example, 3 and 2 with flags [true, false] sum to 1.
                    return a == null ? 0 : (SignFlags[i] ? +1 : -1) * (double)a;
                }
                ).Sum();
        }

        /// <summary>
        /// Возвращает строку, описывающую выражение-сумму в программе
        /// </summary>
        /// <returns>строка, описывающая сложное выражение в программе</returns>
        public override string ToString()
        {
            string res = "";
            // Numeric sums print every term with its sign, as (+3-2); string sums join the terms
            // with plus and drop the signs.
            if (!ContainsString())
                res = string.Format(
                    "({0})", SubExprs.Select(
                    (a, i) => (SignFlags[i] ? '+' : '-') + a.ToString()
                    ).JoinIntoString(""));
            else
                //если содержит строки, то считаем конкатенацией
                res = string.Format(
                    "({0})", SubExprs.JoinIntoString("+"));
            return res;
        }
        #endregion
    }
}
