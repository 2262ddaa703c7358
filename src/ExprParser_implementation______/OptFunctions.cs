/*
 * Turns a parsed expression tree into optimized nodes that can be evaluated, and adds a substring
 * function. GetOptExpr dispatches on the node's type. Function calls are looked up in a
 * name-to-factory registry after lowercasing, and a variable written as name[a..b] becomes a
 * CutStr over that variable. GetOptExprWrapper sorts the tree's variable names into numeric,
 * string and object groups using the caller's lists, and binds them to fresh value arrays. It then
 * optimizes the tree, picks a wrapper by the kind of result, and folds the tree's calculation
 * actions into one delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExprParser;
using PABCSystem;
using static PABCSystem.PABCSystem;

namespace ExprParser_implementation______
{
	/// <summary>
	/// Substring node: a string and two numeric bounds give the inclusive substring between the
	/// rounded bounds, which may be given in either order.
	/// </summary>
	public class OptFunc_CutStr : OptSFuncExpr
	{
		public void Initialize()
		{
		}

		public override void CheckParams()
		{
			this.CheckParamsBase();
		}
		
		/// <summary>
		/// Parameter order matters: par[0] is the source string and par[1], par[2] the two bounds,
		/// as Calc reads them.
		/// </summary>
		public override Type[] GetTps()
		{
			return new Type[] { typeof(string), typeof(double), typeof(double) };
		}
		
		public void Calc()
		{
			// Both bounds are converted before the source string is read, so an invalid bound
			// fails before the string is looked at.
			var l = OptExprBase.ObjToNum(par[1].GetRes());
			var r = OptExprBase.ObjToNum(par[2].GetRes());
			if (double.IsNaN(l) || double.IsInfinity(l)) throw new CannotConvertToIntException(this, l);
			if (double.IsNaN(r) || double.IsInfinity(r)) throw new CannotConvertToIntException(this, r);
			// Rounds half up by adding 0.5 and flooring before conversion to BigInteger. For
			// example, 2.5 becomes 3, 2.4 becomes 2, -0.4 becomes 0 and -1 stays -1. BigInteger
			// keeps huge doubles from overflowing before the range check.
			var from = new System.Numerics.BigInteger(Math.Floor(l + 0.5));
			var to = new System.Numerics.BigInteger(Math.Floor(r + 0.5));
			// After the swap, from <= to. For example, bounds 3 and 1 on "hello" become 1..3.
			if (to < from) Swap(ref from, ref to);
			// The string is read before the range checks because both exceptions report it.
			res = OptExprBase.ObjToStr(par[0].GetRes());
			// Bounds are zero-based and must both lie in 0..Length-1, so an empty string rejects
			// every pair of bounds.
			if (from < 0 || to < 0) throw new CutOutOfRangeException(this, res, from, to);
			if (from >= res.Length || to >= res.Length) throw new CutOutOfRangeException(this, res, from, to);
			// Both values fit in int here because the checks above keep them below res.Length.
			var start = (int)from;
			var end = (int)to;
			// The length is end - start + 1 because both ends are included: "hello" with 1..3
			// gives "ell".
			res = res.Substring(start, end - start + 1);
		}
		
		public IEnumerable<Action> GetCalcFromBase()
		{
			// Returns the base class's action sequence, bypassing the override below.
			return base.GetCalc();
		}
		
		/// <summary>
		/// The parameters' actions run first, then the substring.
		/// </summary>
		public override IEnumerable<Action> GetCalc()
		{
			return new CutStrCalcIterator { owner = this };
		}
		
		public override void Save(System.IO.BinaryWriter bw)
		{
			// Two marker bytes are written ahead of the base's own data.
			bw.Write((byte)5);
			bw.Write((byte)6);
			base.Save(bw);
		}
		
		public OptFunc_CutStr(System.IO.BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, "CutStr", n_vars, s_vars, o_vars)
		{
			Initialize();
		}
	    
		public OptFunc_CutStr(OptExprBase[] par)
		{
			Initialize();
			// par and name are set before CheckParams so that the check sees the parameters.
			this.par = par;
			name = "CutStr";
			CheckParams();
		}

		protected internal OptFunc_CutStr()
		{
			Initialize();
		}

		static OptFunc_CutStr()
		{
		}
	}

	public static class OptConverter
	{
		/// <summary>
		/// Maps a lowercase function name to a factory that builds the node from already converted
		/// parameters; adding a duplicate key in the static constructor would throw.
		/// </summary>
		internal static Dictionary<string, Func<OptExprBase[], IOptFuncExpr>> FuncTypes;

		static OptConverter()
		{
			FuncTypes = new Dictionary<string, Func<OptExprBase[], IOptFuncExpr>>();
			FuncTypes.Add("length", pars => new OptFunc_Length(pars));
			FuncTypes.Add("num", pars => new OptFunc_Num(pars));
			FuncTypes.Add("ord", pars => new OptFunc_Ord(pars));
			FuncTypes.Add("deflynum", pars => new OptFunc_DeflyNum(pars, (DeflyNumHandler)null));
			FuncTypes.Add("str", pars => new OptFunc_Str(pars));
			FuncTypes.Add("cutstr", pars => new OptFunc_CutStr(pars));
		}

		internal static OptNLiteralExpr GetOptLiteralExpr(NLiteralExpr e)
		{
			return new OptNLiteralExpr(e.val);
		}
		
		internal static OptSLiteralExpr GetOptLiteralExpr(SLiteralExpr e)
		{
			return new OptSLiteralExpr(e.val);
		}
		
		internal static IOptPlusExpr GetOptPlusExpr(PlusExpr e)
		{
			OptOPlusExpr ret = new OptOPlusExpr();
			// Each term is converted recursively; the as-cast yields null for any converted node
			// that is not an OptExprBase.
			ret.Positive = e.Positive.ConvertAll(
				x => GetOptExpr(x) as OptExprBase
			);
			ret.Negative = e.Negative.ConvertAll(
				x => GetOptExpr(x) as OptExprBase
			);
			
			return ret;
		}
		
		internal static IOptMltExpr GetOptMltExpr(MltExpr e)
		{
			OptOMltExpr ret = new OptOMltExpr();
			ret.Positive = e.Positive.ConvertAll(
				x => GetOptExpr(x) as OptExprBase
			);
			ret.Negative = e.Negative.ConvertAll(
				x => GetOptExpr(x) as OptExprBase
			);
			
			return ret;
		}
		
		internal static IOptPowExpr GetOptPowExpr(PowExpr e)
		{
			// A power expression with any part in Negative is rejected rather than converted.
			if (e.Negative.Any()) throw new UnexpectedNegativePow(e);
			
			OptOPowExpr ret = new OptOPowExpr();

			ret.Positive = e.Positive.ConvertAll(
				x => GetOptExpr(x) as OptExprBase
			);
			
			return ret;
		}
		
		internal static IOptFuncExpr GetOptFuncExpr(FuncExpr e)
		{
			var name = e.name.ToLower();
			if (FuncTypes.ContainsKey(name)) 
			{
				var del  = FuncTypes[name];
				// Parameters are converted before the factory runs, so the factory's CheckParams
				// sees converted nodes.
				var pars = PABCSystem_implementation______.PABCSystem_implementation______.ConvertAll<Expr, OptExprBase>(e.par, x => GetOptExpr(x) as OptExprBase);
				return del(pars);
			}
			else throw new UnknownFunctionNameException(e, e.name);
		}

		internal static IOptExpr GetOptVarExpr(VarExpr e)
		{
			IOptExpr ret;
			// The reserved names null, nan and inf are matched case-insensitively and become
			// literals instead of variables.
			if (e.name.ToLower() == "null") ret = new OptNullLiteralExpr();
			else if (e.name.ToLower() == "nan") ret = new OptNLiteralExpr(double.NaN);
			else if (e.name.ToLower() == "inf") ret = new OptNLiteralExpr(double.PositiveInfinity);
			else
			{
				UnOptVarExpr uoe = new UnOptVarExpr(e.name);
				ret = uoe;
				
				if (e.name.Contains("["))
				{
					var od1 = ExprParser_implementation______.FindNext(e.name, 1, '[');
					var od2 = ExprParser_implementation______.FindNext(e.name, od1 + 1, ']');
					// The closing bracket must be the last character; anything after it is an
					// indexing error.
					if (od2 != e.name.Length)
					{
						throw new InvalidVarException(e.name, "Invalid use of indexing");
					}
					// Treating od1 and od2 as 1-based positions, "s[1..3]" gives od1 2 and od2 7,
					// so inds is "1..3" and the name below becomes "s".
					var inds = e.name.Substring(od1,od2 - od1 - 1);
					// Brackets without ".." leave the variable name unchanged, brackets included.
					if (inds.Contains(".."))
					{
						var invals = ExprParser_implementation______.SmartSplit(inds, "..", -1);
						if (invals.Length != 2)
							throw new InvalidVarException(e.name, "Invalid use of string cuting");
						uoe.name = uoe.name.Remove(od1 - 1);
						// Each bound is parsed and converted as a full expression, so a bound may
						// itself be any expression.
						ret = new OptFunc_CutStr(new OptExprBase[] { uoe, GetOptExpr(Expr.FromString(invals[0])) as OptExprBase, GetOptExpr(Expr.FromString(invals[1])) as OptExprBase });
					}
				}
					
				
				// Checked after the bracket part is removed, so a range with nothing before it is
				// also rejected.
				if (uoe.name.Length == 0) throw new InvalidVarException(e.name, "Var name can't be empty");
			}
			return ret;
		}
		
		internal static IOptExpr GetOptExpr(Expr e)
		{
			switch (e)
			{
				case NLiteralExpr le: return GetOptLiteralExpr(le);
				case SLiteralExpr le: return GetOptLiteralExpr(le);
				case PlusExpr pe: return GetOptPlusExpr(pe);
				case MltExpr me: return GetOptMltExpr(me);
				case PowExpr pe: return GetOptPowExpr(pe);
				case FuncExpr fe: return GetOptFuncExpr(fe);
				case VarExpr ve: return GetOptVarExpr(ve);
			}
			// A null e matches no case and reaches this throw with a null type.
			throw new UnexpectedExprTypeException(e, e?.GetType());
		}
		
		internal static OptExprWrapper GetOptExprWrapper(Expr e, List<string> g_n_vars_names, List<string> g_s_vars_names, Func<OptExprBase, OptExprBase> conv)
		{
			OptExprWrapper ret;
			var e_ = GetOptExpr(e);
			List<string> n_vn = new List<string>();
			List<string> s_vn = new List<string>();
			List<string> o_vn = new List<string>();
			foreach (string varname in e_.GetVarNames(null, null, null))
			{
				// A name present in both lists counts as numeric because that list is checked
				// first; a name in neither becomes an object variable.
				if (g_n_vars_names.Contains(varname)) n_vn.Add(varname);
				else if (g_s_vars_names.Contains(varname)) s_vn.Add(varname);
				else o_vn.Add(varname);
			}
			// The same three arrays go to FixVarExprs and into the wrapper, with 0.0, "" and null
			// as starting values.
			var n_vars = ArrFill(n_vn.Count, 0.0);
			var s_vars = ArrFill(s_vn.Count, "");
			var o_vars = ArrFill(o_vn.Count, null as object);
			var n_vn_ = n_vn.ToArray();
			var s_vn_ = s_vn.ToArray();
			var o_vn_ = o_vn.ToArray();
			// conv runs before variables are bound, so it sees the unbound variable nodes.
			if (!(conv is null)) e_ = conv(e_ as OptExprBase);
			e_ = e_.FixVarExprs(n_vars, s_vars, o_vars, n_vn_, s_vn_, o_vn_);
			e_ = e_.Optimize().Openup().Optimize();
			// Anything that is neither numeric nor string is wrapped as an object expression; the
			// as-cast gives null if it is not an OptOExprBase.
			if (e_ is OptNExprBase) ret = new OptNExprWrapper(e_ as OptNExprBase);
			else if (e_ is OptSExprBase) ret = new OptSExprWrapper(e_ as OptSExprBase);
			else ret = new OptOExprWrapper(e_ as OptOExprBase);
			ret.n_vars_names = n_vn_;
			ret.s_vars_names = s_vn_;
			ret.o_vars_names = o_vn_;
			ret.n_vars = n_vars;
			ret.s_vars = s_vars;
			ret.o_vars = o_vars;
			// Delegate.Combine on an empty array returns null, which leaves MainCalcProc null;
			// otherwise the actions run in sequence order.
			var calc = Delegate.Combine(e_.GetCalc().ToArray()) as Action;
			if (calc != null) ret.MainCalcProc = calc.Invoke;
			else ret.MainCalcProc = null;
			
			return ret;
		}

		/// <summary>
		/// Both properties below are aliases of FuncTypes; setting either replaces the registry
		/// seen by every lookup.
		/// </summary>
		internal static Dictionary<string, Func<OptExprBase[], IOptFuncExpr>> FuncTypeRegistry
		{
			get { return FuncTypes; }
			set { FuncTypes = value; }
		}

		internal static Dictionary<string, Func<OptExprBase[], IOptFuncExpr>> FuncTypeMap
		{
			get { return FuncTypes; }
			set { FuncTypes = value; }
		}
	}
}
