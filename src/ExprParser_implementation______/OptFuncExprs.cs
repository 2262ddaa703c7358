/*
 * Function nodes of the optimized tree, split by result kind. The two abstract bases hold the
 * parameter nodes and the name, check the parameter count against GetTps when built from
 * parameters, give out the parameters' computing actions in order, and save or load the parameter
 * array. Each concrete function computes res in Calc from par[0].GetRes(), so the parameter's
 * actions must run before Calc. The loading constructors read only the parameter array and skip
 * the count check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExprParser;
using PABCSystem;

namespace ExprParser_implementation______
{
    /// <summary>
    /// Gives DeflyNum the value of a text that is no number.
    /// </summary>
    public delegate double DeflyNumHandler(string s);

    /// <summary>
    /// A function whose result is text. Its own Save writes 5 and its number in
    /// OptConverter.FuncTypes order, then this one writes the parameters.
    /// </summary>
    public abstract class OptSFuncExpr : OptSExprBase, IOptFuncExpr
    {
        /// <summary>
        /// MapChildren replaces this array as a whole, so the reference may change after
        /// construction.
        /// </summary>
        public OptExprBase[] par;
        public string name;

        /// <summary>
        /// CheckParamCount uses only its length, one entry per parameter.
        /// </summary>
        public abstract Type[] GetTps();

        /// <summary>
        /// This runs from the protected constructor before a derived constructor's body, so an
        /// override can rely on par and name but not on fields the derived class sets.
        /// </summary>
        public virtual void CheckParams()
        {
            CheckParamsBase();
        }

        public void CheckParamsBase()
        {
            CheckParamCount(name, par, GetTps());
        }

        /// <summary>
        /// The parameter count must match the types the function takes.
        /// </summary>
        internal static void CheckParamCount(string name, OptExprBase[] par, Type[] tps)
        {
            // Only the counts are compared: Length(1, 2) has one type and two parameters and
            // throws "Length takes 1 parameters, not 2".
            if (par.Length != tps.Length) throw new InnerException($"{name} takes {tps.Length} parameters, not {par.Length}");
        }

        public IEnumerable<Action> CalcBodyCommand()
        {
            // SelectMany is lazy: each parameter's GetCalc is called only when the sequence is
            // enumerated, and all of par[0]'s actions come before par[1]'s. par is read now, so a
            // later MapChildren does not change this sequence.
            return par.SelectMany(p => p.GetCalc());
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            // Each parameter is replaced, in a new array, by what f returns for it.
            par = par.ConvertAll(f);
        }

        public override void Save(BinaryWriter bw)
        {
            // Str writes 5 and then its own code 5 before calling this, so the parameter array
            // follows those two bytes.
            SaveArr(bw, par);
        }

        protected OptSFuncExpr()
        {
        }

        protected OptSFuncExpr(OptExprBase[] par, string name)
        {
            this.par = par;
            this.name = name;
            CheckParams();
        }

        protected OptSFuncExpr(BinaryReader br, string name, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            // This reads nothing but the parameter array and does not call CheckParams, so the
            // count is taken as stored.
            this.name = name;
            par = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
        }
    }

    /// <summary>
    /// A function whose result is a number; saved as OptSFuncExpr is.
    /// </summary>
    public abstract class OptNFuncExpr : OptNExprBase, IOptFuncExpr
    {
        public OptExprBase[] par;
        public string name;

        public abstract Type[] GetTps();

        public void CheckParamsBase()
        {
            OptSFuncExpr.CheckParamCount(name, par, GetTps());
        }

        public IEnumerable<Action> CalcBodyCommand()
        {
            return par.SelectMany(p => p.GetCalc());
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            par = par.ConvertAll(f);
        }

        public override void Save(BinaryWriter bw)
        {
            // Length, Num, Ord and DeflyNum write 5 and their codes 1 to 4 before calling this, so
            // the stream holds 5, the code, then the parameter array.
            SaveArr(bw, par);
        }

        protected OptNFuncExpr(OptExprBase[] par, string name)
        {
            this.par = par;
            this.name = name;
            // The check is called directly, with no virtual hook as in OptSFuncExpr, so a number
            // function cannot replace it.
            CheckParamsBase();
        }

        protected OptNFuncExpr(BinaryReader br, string name, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            this.name = name;
            par = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
        }
    }

    /// <summary>
    /// The length of the parameter as text.
    /// </summary>
    public class OptFunc_Length : OptNFuncExpr
    {
        public override Type[] GetTps()
        {
            return new Type[] { typeof(string) };
        }

        public void Calc()
        {
            // Any value is first turned into text: the number 1.5 becomes "1.5", so the result is
            // 3.
            res = OptExprBase.ObjToStr(par[0].GetRes()).Length;
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new LengthCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)5);
            bw.Write((byte)1);
            base.Save(bw);
        }

        public OptFunc_Length(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "Length", n_vars, s_vars, o_vars)
        {
        }

        public OptFunc_Length(OptExprBase[] par) : base(par, "Length")
        {
        }
    }

    /// <summary>
    /// The parameter as a number (NaN for text that is no number).
    /// </summary>
    public class OptFunc_Num : OptNFuncExpr
    {
        public override Type[] GetTps()
        {
            return new Type[] { typeof(object) };
        }

        public void Calc()
        {
            // For example, the text "-2.5" gives -2.5.
            res = OptExprBase.ObjToNum(par[0].GetRes());
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new NumCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)5);
            bw.Write((byte)2);
            base.Save(bw);
        }

        public OptFunc_Num(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "Num", n_vars, s_vars, o_vars)
        {
        }

        public OptFunc_Num(OptExprBase[] par) : base(par, "Num")
        {
        }
    }

    /// <summary>
    /// The code of the first character of the parameter as text; NaN for "".
    /// </summary>
    public class OptFunc_Ord : OptNFuncExpr
    {
        public override Type[] GetTps()
        {
            return new Type[] { typeof(string) };
        }

        public void Calc()
        {
            var s = OptExprBase.ObjToStr(par[0].GetRes());
            // The char converts to its numeric code, so "b" gives 98. The empty check comes first
            // because s[0] would throw on "".
            res = s == "" ? double.NaN : s[0];
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new OrdCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)5);
            bw.Write((byte)3);
            base.Save(bw);
        }

        public OptFunc_Ord(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "Ord", n_vars, s_vars, o_vars)
        {
        }

        public OptFunc_Ord(OptExprBase[] par) : base(par, "Ord")
        {
        }
    }

    /// <summary>
    /// Like Num, but text that is no number gets the value the handler gives, 0 without one. A
    /// loaded DeflyNum has no handler.
    /// </summary>
    public class OptFunc_DeflyNum : OptNFuncExpr
    {
        /// <summary>
        /// Save does not write this handler, and the loading constructor does not set it.
        /// </summary>
        public DeflyNumHandler handler;

        public override Type[] GetTps()
        {
            return new Type[] { typeof(object) };
        }

        public void Calc()
        {
            var v = par[0].GetRes();
            // Only a string that fails invariant-culture float parsing reaches the handler: with s
            // => s.Length + 6, "x" gives 7, and with no handler the result is 0. "4" parses and
            // goes to ObjToNum as 4, and non-string values never reach the handler.
            // NumberStyles.Float allows signs, a decimal point and an exponent but no thousands
            // separators, so "1,000" goes to the handler.
            if (v is string s && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) res = handler?.Invoke(s) ?? 0;
            else res = OptExprBase.ObjToNum(v);
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new DeflyNumCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)5);
            bw.Write((byte)4);
            base.Save(bw);
        }

        public OptFunc_DeflyNum(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "DeflyNum", n_vars, s_vars, o_vars)
        {
        }

        public OptFunc_DeflyNum(OptExprBase[] par, DeflyNumHandler handler) : base(par, "DeflyNum")
        {
            // This is set after the base constructor has already checked the parameter count.
            this.handler = handler;
        }
    }

    /// <summary>
    /// The parameter as text.
    /// </summary>
    public class OptFunc_Str : OptSFuncExpr
    {
        public override Type[] GetTps()
        {
            return new Type[] { typeof(object) };
        }

        public void Calc()
        {
            // For example, the number 0.25 gives "0.25".
            res = OptExprBase.ObjToStr(par[0].GetRes());
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new StrCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)5);
            bw.Write((byte)5);
            base.Save(bw);
        }

        public OptFunc_Str(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "Str", n_vars, s_vars, o_vars)
        {
        }

        public OptFunc_Str(OptExprBase[] par) : base(par, "Str")
        {
        }
    }
}
