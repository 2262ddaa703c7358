/*
 * Evaluates a product of factors left to right: the first factor is taken as is, and each later
 * one is multiplied or divided according to its SignFlags entry. If any factor yields a string,
 * the result is that string repeated a rounded number of times, computed from the numeric factors.
 */
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using System.Text;

using PABCSystem;
using PABCSystem_implementation______;

namespace ExprTester
{
    public class TestMltExpr : TestCmplExpr
    {
        #region Конструкторы

        internal TestMltExpr(TestExpr[] se, bool[] pn_tbl)
        {
            this.SubExprs = se;
            this.SignFlags = pn_tbl;
        }

        protected internal TestMltExpr()
        {
        }
        #endregion

        #region Методы

        /// <summary>
        /// Решает простое выражение-мульт
        /// </summary>
        /// <returns>Решение простого выражения-мульт</returns>
        internal override object GetExpRes()
        {
            IEnumerable<object> res =
                SubExprs.ConvertAll(a => a.GetExpRes());
            if (res.Any(a => a is string))
            {
                // Only the first string is repeated; any other strings are dropped along with it.
                string st = res.First(a => a is string) as string;
                // Each factor keeps the operator before it (the first factor multiplies), so the
                // flags stay with their factors once the string is removed.
                bool[] flags = res.Select((a, i) => i == 0 || SignFlags[i - 1]).Where((f, i) => !(res.ElementAt(i) is string)).ToArray();
                // Flags are built before this filter because they index the unfiltered results.
                // For example, factors 3, "ab", 2 with SignFlags [false, true] give flags [true,
                // false, true]; the string's flag leaves with it, and c becomes 3 * 2 = 6.
                res = res.Where(a => !(a is string));
                if (res.Any(a => a == null))
                {
                    // A null factor turns the whole result into an empty string.
                    return "";
                }

                double c = 1;

                res.ForEach((a, i) =>
                {
                    if (flags[i])
                        c *= (double)a;
                    else
                        c /= (double)a;
                });

                if (c < -0.5)
                    throw new OkException();

                if (double.IsNaN(c) || double.IsInfinity(c)) throw new OkException();

                // Adding 0.5 before the truncating BigInteger conversion rounds to the nearest
                // whole number: c = 2.6 gives 3 copies, and c = -0.3 gives none.
                var times = new BigInteger(c + 0.5);
                if (times >= 10000)
                    throw new OkException();

                var length = times * st.Length;

                // The product is compared as a BigInteger, so it cannot overflow before the int
                // cast.
                if (length >= int.MaxValue)
                    throw new OkException();

                StringBuilder sb = new StringBuilder((int)length);

                int to = (int)times;
                for (int i = 1; i <= to; i++)
                    sb.Append(st);

                return sb.ToString();
            }
            else
            {
                var first = res.First();

                // Here a null factor counts as 0. SignFlags[i] belongs to factor i + 1, because
                // the index starts at the second factor.
                double c = first != null ? (double)first : 0;

                res.Skip(1).ForEach((a, i) =>
                {
                    if (SignFlags[i])
                        c *= a != null ? (double)a : 0;
                    else
                        c /= a != null ? (double)a : 0;
                });
                return c;
            }
        }

        /// <summary>
        /// Возвращает строку, описывающую выражение-мульт в программе
        /// </summary>
        /// <returns>строка, описывающая выражение-мульт в программе</returns>
        public override string ToString()
        {
            return string.Format("({0}{1})", SubExprs[0],
                SubExprs.Skip(1).Select((a, i) => (SignFlags[i] ? '*' : '/') + a.ToString()).JoinIntoString(""));
        }
        #endregion
    }
}
