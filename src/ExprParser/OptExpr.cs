/*
 * Defines the compiled expression tree: the node interface, a base class whose default passes
 * recurse through MapChildren, and the literal and variable leaves. Computed results live in a res
 * field typed double, string or object by the three intermediate bases, while bound variables read
 * their array slot on each GetRes. Save writes a kind byte per node and Load dispatches on that
 * byte. Load rebuilds variables against arrays passed in by the caller, so the loaded tree reads
 * those arrays. Fold runs a node's actions once when all of its children are literals and replaces
 * the node with a literal of the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PABCSystem;
using ExprParser_implementation______;

namespace ExprParser
{
    public interface IOptExpr
    {
        /// <summary>
        /// The names of the variables not bound yet, each once, less those already listed in
        /// n_names, s_names or o_names (null: none).
        /// </summary>
        IEnumerable<string> GetVarNames(IEnumerable<string> n_names, IEnumerable<string> s_names, IEnumerable<string> o_names);

        /// <summary>
        /// Binds each variable to its slot in the array of the kind its name is listed under.
        /// </summary>
        OptExprBase FixVarExprs(double[] n_vars, string[] s_vars, object[] o_vars, string[] n_names, string[] s_names, string[] o_names);

        /// <summary>
        /// Returns the node to use in this node's place, which may be a new node such as a folded
        /// literal. Callers must keep the return value.
        /// </summary>
        OptExprBase Optimize();

        OptExprBase Openup();

        /// <summary>
        /// The children's actions, then the node's own Calc: one pass computes the tree bottom-up.
        /// </summary>
        IEnumerable<Action> GetCalc();
    }

    public interface IOptPlusExpr : IOptExpr
    {
    }

    public interface IOptMltExpr : IOptExpr
    {
    }

    public interface IOptPowExpr : IOptExpr
    {
    }

    public interface IOptFuncExpr : IOptExpr
    {
    }

    /// <summary>
    /// A compiled node. Each node keeps its result, which GetRes returns; literals and variables
    /// yield no actions.
    /// </summary>
    public abstract class OptExprBase : IOptExpr
    {
        /// <summary>
        /// For an operator node, res is current only after the actions from GetCalc have run.
        /// Literals set res in their constructor, and bound variables read their slot on every
        /// call.
        /// </summary>
        public abstract object GetRes();

        /// <summary>
        /// Writes a kind byte, then the node's data, for Load.
        /// </summary>
        public abstract void Save(BinaryWriter bw);

        /// <summary>
        /// Replaces each child by f(child), in order; a leaf has none.
        /// </summary>
        protected internal virtual void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
        }

        internal List<OptExprBase> Children()
        {
            var ret = new List<OptExprBase>();
            // Passes MapChildren an identity function, so no child is replaced and each child is
            // only recorded, in the order MapChildren visits them. A leaf gives an empty list.
            MapChildren(c => { ret.Add(c); return c; });
            return ret;
        }

        public virtual IEnumerable<string> GetVarNames(IEnumerable<string> n_names, IEnumerable<string> s_names, IEnumerable<string> o_names)
        {
            // Each child applies the exclusion lists itself. Distinct then drops a name that
            // occurs under several children.
            return Children().SelectMany(c => c.GetVarNames(n_names, s_names, o_names)).Distinct();
        }

        public virtual OptExprBase FixVarExprs(double[] n_vars, string[] s_vars, object[] o_vars, string[] n_names, string[] s_names, string[] o_names)
        {
            // Children are replaced by the nodes they return, but this node itself stays. A leaf
            // that must become a different node, such as UnOptVarExpr, overrides this method.
            MapChildren(c => c.FixVarExprs(n_vars, s_vars, o_vars, n_names, s_names, o_names));
            return this;
        }

        public virtual OptExprBase Optimize()
        {
            // Children are optimized first, so Fold sees their folded literals. In (1+2)*x, the
            // inner sum has already become 3.
            MapChildren(c => c.Optimize());
            return Fold();
        }

        public virtual OptExprBase Openup()
        {
            MapChildren(c => c.Openup());
            return this;
        }

        public virtual IEnumerable<Action> GetCalc()
        {
            return Enumerable.Empty<Action>();
        }

        /// <summary>
        /// A node whose operands are all literals is computed now and becomes a literal.
        /// </summary>
        internal OptExprBase Fold()
        {
            var ch = Children();
            // A leaf has no children and returns itself. A node with any variable child is also
            // left as it is. For a number sum of literals 2 and 3, the actions run, res becomes 5,
            // and an OptNLiteralExpr(5) replaces the sum.
            if (ch.Count == 0 || !ch.All(c => c is OptNLiteralExpr || c is OptSLiteralExpr || c is OptNullLiteralExpr)) return this;
            // Literals yield no actions, so in practice only the node's own Calc runs here and
            // sets res.
            foreach (var a in GetCalc()) a();
            switch (GetRes())
            {
                case double d: return new OptNLiteralExpr(d);
                case string s: return new OptSLiteralExpr(s);
                // A null result, or any result that is neither a double nor a string, becomes the
                // null literal.
                default: return new OptNullLiteralExpr();
            }
        }

        /// <summary>
        /// A number as is, text parsed invariantly (NaN when it is no number), null 0.
        /// </summary>
        public static double ObjToNum(object o)
        {
            // For example, "1e3" gives 1000 and "abc" gives NaN.
            if (o is string s) return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN;
            // An object that isn't IConvertible makes Convert throw.
            return Convert.ToDouble(o, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text as is, a number in invariant form, null "".
        /// </summary>
        public static string ObjToStr(object o)
        {
            return o as string ?? Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        protected static void SaveArr(BinaryWriter bw, OptExprBase[] a)
        {
            // The count comes first, so LoadArr knows how many nodes to read.
            bw.Write(a.Length);
            foreach (var x in a) x.Save(bw);
        }

        protected internal static T[] LoadArr<T>(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) where T : OptExprBase
        {
            // Reads the count, then that many nodes. The cast throws when a stored node isn't a T,
            // for example a text node in a number-sum array.
            return PABCSystem.PABCSystem.ArrGen(br.ReadInt32(), i => (T)Load(br, n_vars, s_vars, o_vars));
        }

        /// <summary>
        /// Reads a node written by Save, binding its variables to the arrays given.
        /// </summary>
        public static OptExprBase Load(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            // These kind bytes must match those written by each Save override. Kind 5 is followed
            // by a second byte that selects the function.
            var kind = br.ReadByte();
            switch (kind)
            {
                case 0: return new OptNullLiteralExpr();
                case 1: return new OptNLiteralExpr(br.ReadDouble());
                case 2: return new OptSLiteralExpr(br.ReadString());
                // Only the slot index is stored, so the variable reads whichever array the caller
                // passes to Load.
                case 3: return new OptNVarExpr(n_vars, br.ReadInt32());
                case 4: return new OptSVarExpr(s_vars, br.ReadInt32());
                case 5:
                    switch (br.ReadByte())
                    {
                        case 1: return new OptFunc_Length(br, n_vars, s_vars, o_vars);
                        case 2: return new OptFunc_Num(br, n_vars, s_vars, o_vars);
                        case 3: return new OptFunc_Ord(br, n_vars, s_vars, o_vars);
                        case 4: return new OptFunc_DeflyNum(br, n_vars, s_vars, o_vars);
                        case 5: return new OptFunc_Str(br, n_vars, s_vars, o_vars);
                        case 6: return new OptFunc_CutStr(br, n_vars, s_vars, o_vars);
                    }
                    // An unknown function byte leaves the switch and reaches the throw below,
                    // which reports kind 5.
                    break;
                case 6: return new OptOVarExpr(o_vars, br.ReadInt32());
                case 7: return new OptNPlusExpr(br, n_vars, s_vars, o_vars);
                case 8: return new OptSPlusExpr(br, n_vars, s_vars, o_vars);
                case 9: return new OptOPlusExpr(br, n_vars, s_vars, o_vars);
                case 10: return new OptNMltExpr(br, n_vars, s_vars, o_vars);
                case 11: return new OptSMltExpr(br, n_vars, s_vars, o_vars);
                case 12: return new OptOMltExpr(br, n_vars, s_vars, o_vars);
                case 13: return new OptOPowExpr(br, n_vars, s_vars, o_vars);
                // An unbound variable is stored by name and can be bound after loading.
                case 14: return new UnOptVarExpr(br.ReadString());
            }
            throw new InvalidDataException($"Unknown node kind {kind}");
        }
    }

    public abstract class OptNExprBase : OptExprBase
    {
        public double res;

        public override object GetRes()
        {
            return res;
        }
    }

    public abstract class OptSExprBase : OptExprBase
    {
        public string res;

        public override object GetRes()
        {
            return res;
        }
    }

    public abstract class OptOExprBase : OptExprBase
    {
        public object res;

        public override object GetRes()
        {
            return res;
        }
    }

    public class OptNLiteralExpr : OptNExprBase
    {
        public OptNLiteralExpr(double val)
        {
            res = val;
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)1);
            bw.Write(res);
        }
    }

    public class OptSLiteralExpr : OptSExprBase
    {
        public OptSLiteralExpr(string val)
        {
            res = val;
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)2);
            bw.Write(res);
        }
    }

    public class OptNullLiteralExpr : OptOExprBase
    {
        public override void Save(BinaryWriter bw)
        {
            // The null literal has no data, so Load reads only this byte.
            bw.Write((byte)0);
        }
    }

    /// <summary>
    /// A variable that is not bound yet; FixVarExprs turns it into a bound one.
    /// </summary>
    public class UnOptVarExpr : OptOExprBase
    {
        public string name;

        public UnOptVarExpr(string name)
        {
            this.name = name;
        }

        public override IEnumerable<string> GetVarNames(IEnumerable<string> n_names, IEnumerable<string> s_names, IEnumerable<string> o_names)
        {
            // A name listed under any kind is already bound elsewhere and is left out. A null list
            // is skipped.
            if (new[] { n_names, s_names, o_names }.Any(l => l != null && l.Contains(name))) return new string[0];
            return new[] { name };
        }

        public override OptExprBase FixVarExprs(double[] n_vars, string[] s_vars, object[] o_vars, string[] n_names, string[] s_names, string[] o_names)
        {
            int i;
            // The number list is checked first, then the text list. A name found in both becomes a
            // number variable.
            if ((i = Array.IndexOf(n_names, name)) >= 0) return new OptNVarExpr(n_vars, i);
            if ((i = Array.IndexOf(s_names, name)) >= 0) return new OptSVarExpr(s_vars, i);
            return new OptOVarExpr(o_vars, Array.IndexOf(o_names, name));
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)14);
            bw.Write(name);
        }
    }

    /// <summary>
    /// A number variable: reads its slot of the wrapper's array.
    /// </summary>
    public class OptNVarExpr : OptNExprBase
    {
        public double[] vars;
        public int index;

        public OptNVarExpr(double[] vars, int index)
        {
            this.vars = vars;
            this.index = index;
        }

        /// <summary>
        /// Reads the slot on every call, so values copied into the array after binding are seen
        /// without running any action.
        /// </summary>
        public override object GetRes()
        {
            return vars[index];
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)3);
            // Only the index is written. The name belongs to the wrapper's name lists.
            bw.Write(index);
        }
    }

    public class OptSVarExpr : OptSExprBase
    {
        public string[] vars;
        public int index;

        public OptSVarExpr(string[] vars, int index)
        {
            this.vars = vars;
            this.index = index;
        }

        public override object GetRes()
        {
            return vars[index];
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)4);
            bw.Write(index);
        }
    }

    public class OptOVarExpr : OptOExprBase
    {
        public object[] vars;
        public int index;

        public OptOVarExpr(object[] vars, int index)
        {
            this.vars = vars;
            this.index = index;
        }

        public override object GetRes()
        {
            return vars[index];
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)6);
            bw.Write(index);
        }
    }
}
