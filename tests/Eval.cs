using System.Collections.Generic;
using System.Linq;
using ExprParser;

namespace ExprParser.Tests
{
    static class Eval
    {
        /// <summary>
        /// Parses, compiles and computes text: a double value makes a number variable, a string a
        /// text variable, except under a name that starts with "o", which makes an object one.
        /// </summary>
        public static object Run(string text, params (string name, object val)[] vars)
        {
            return Calc(Compile(text, vars), vars);
        }

        public static OptExprWrapper Compile(string text, params (string name, object val)[] vars)
        {
            var typed = vars.Where(v => !v.name.StartsWith("o")).ToArray();
            return OptExprWrapper.FromExpr(Expr.FromString(text), typed.Where(v => v.val is double).Select(v => v.name), typed.Where(v => v.val is string).Select(v => v.name));
        }

        public static object Calc(OptExprWrapper w, params (string name, object val)[] vars)
        {
            var all = vars.ToDictionary(v => v.name, v => v.val);
            return w.Calc(w.n_vars_names.Select(n => (double)all[n]).ToArray(), w.s_vars_names.Select(n => (string)all[n]).ToArray(),
                w.o_vars_names.Select(n => all.GetValueOrDefault(n)).ToArray());
        }
    }
}
