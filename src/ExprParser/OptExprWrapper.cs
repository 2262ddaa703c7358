using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExprParser_implementation______;

namespace ExprParser
{
    /// <summary>
    /// A compiled expression with its variables: number, text and object values go into the
    /// arrays that its variable nodes read, in the order of the names.
    /// </summary>
    public abstract class OptExprWrapper
    {
        public string[] n_vars_names, s_vars_names, o_vars_names;
        public double[] n_vars;
        public string[] s_vars;
        public object[] o_vars;
        public Action MainCalcProc;
        public OptExprBase Main;

        /// <summary>
        /// Compiles e; a variable named in neither list is an object variable. conv, when given,
        /// may change the tree before its variables are bound.
        /// </summary>
        public static OptExprWrapper FromExpr(Expr e, IEnumerable<string> n_vars_names, IEnumerable<string> s_vars_names, Func<OptExprBase, OptExprBase> conv = null)
        {
            return OptConverter.GetOptExprWrapper(e, n_vars_names.ToList(), s_vars_names.ToList(), conv);
        }

        /// <summary>
        /// Computes the result (a double, a string, or null) for the values given.
        /// </summary>
        public object Calc(double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Array.Copy(n_vars, this.n_vars, this.n_vars.Length);
            Array.Copy(s_vars, this.s_vars, this.s_vars.Length);
            Array.Copy(o_vars, this.o_vars, this.o_vars.Length);
            MainCalcProc?.Invoke();
            return Main.GetRes();
        }

        public void Save(BinaryWriter bw)
        {
            foreach (var names in new[] { n_vars_names, s_vars_names, o_vars_names })
            {
                bw.Write(names.Length);
                foreach (var name in names) bw.Write(name);
            }
            Main.Save(bw);
        }

        public static OptExprWrapper Load(BinaryReader br)
        {
            var names = PABCSystem.PABCSystem.ArrGen(3, i => PABCSystem.PABCSystem.ArrGen(br.ReadInt32(), j => br.ReadString()));
            var n_vars = new double[names[0].Length];
            var s_vars = new string[names[1].Length];
            var o_vars = new object[names[2].Length];
            var e = OptExprBase.Load(br, n_vars, s_vars, o_vars);
            OptExprWrapper ret;
            if (e is OptNExprBase) ret = new OptNExprWrapper(e as OptNExprBase);
            else if (e is OptSExprBase) ret = new OptSExprWrapper(e as OptSExprBase);
            else ret = new OptOExprWrapper(e as OptOExprBase);
            ret.n_vars_names = names[0];
            ret.s_vars_names = names[1];
            ret.o_vars_names = names[2];
            ret.n_vars = n_vars;
            ret.s_vars = s_vars;
            ret.o_vars = o_vars;
            ret.MainCalcProc = Delegate.Combine(e.GetCalc().ToArray()) as Action;
            return ret;
        }
    }

    public class OptNExprWrapper : OptExprWrapper
    {
        public OptNExprWrapper(OptNExprBase e)
        {
            Main = e;
        }
    }

    public class OptSExprWrapper : OptExprWrapper
    {
        public OptSExprWrapper(OptSExprBase e)
        {
            Main = e;
        }
    }

    public class OptOExprWrapper : OptExprWrapper
    {
        public OptOExprWrapper(OptOExprBase e)
        {
            Main = e;
        }
    }
}
