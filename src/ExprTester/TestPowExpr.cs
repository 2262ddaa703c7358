/*
 * Evaluates a power node: the first sub-expression is the base, and the product of all the others
 * is the exponent, with null results taken as 0.
 */
using System;
using System.Linq;

using PABCSystem;
using PABCSystem_implementation______;

namespace ExprTester
{
    public class TestPowExpr : TestCmplExpr
    {
        #region Конструкторы

        internal TestPowExpr(TestExpr[] se)
        {
            this.SubExprs = se;
        }

        protected internal TestPowExpr()
        {
        }
        #endregion

        #region Методы

        /// <summary>
        /// Решает простое выражение-степень
        /// </summary>
        /// <returns>Решение простого выражения-степень</returns>
        internal override object GetExpRes()
        {
            object[] res = SubExprs.ConvertAll(a => a.GetExpRes());
            // Starting at 1 leaves the base unchanged when there is only one sub-expression;
            // sub-expressions 2, 3, 2 give 2 raised to 6, which is 64, printed as (2^(3*2)).
            double ds = 1;
            foreach (var x in res.Skip(1))
                ds *= x != null ? (double)x : 0;
            return Math.Pow(res[0] != null ? (double)res[0] : 0, ds);
        }

        /// <summary>
        /// Возвращает строку, описывающую выражение-степень в программе
        /// </summary>
        /// <returns>строка, описывающая выражение-степень в программе</returns>
        public override string ToString()
        {
            return string.Format("({0}^({1}))", SubExprs[0], SubExprs.Skip(1).JoinIntoString("*"));
        }
        #endregion
    }
}
