using PABCSystem;
using PABCSystem_implementation______;

namespace ExprTester
{
    public class TestFuncExpr : TestCmplExpr
    {
        internal string name = "";

        #region Конструкторы

        internal TestFuncExpr(string name, TestExpr[] se)
        {
            this.SubExprs = se;
            this.name = name;
        }

        protected internal TestFuncExpr()
        {
        }
        #endregion

        #region Методы

        /// <summary>
        /// Решает простое выражение-функцию
        /// </summary>
        /// <returns>Решение простого выражения-функции</returns>
        internal override object GetExpRes()
        {
            // Arguments are evaluated, but the call itself always yields null, so parent sums
            // treat it as 0.
            SubExprs.ConvertAll(a => a.GetExpRes());
            return null;
        }

        /// <summary>
        /// Возвращает строку, описывающую выражение-функцию в программе
        /// </summary>
        /// <returns>строка, описывающая выражение-функцию в программе</returns>
        public override string ToString()
        {
            // Prints as name(arg1,arg2), with arguments joined by commas and no surrounding
            // parentheses.
            return string.Format("{0}({1})", name, SubExprs.JoinIntoString(","));
        }
        #endregion
    }
}
