/*
 * Builds random expression models whose expected values are known, prints each one as text, and
 * runs that text through ExprParser. The results are compared by a string similarity score.
 * TestExpr subclasses carry the expected value and the variables they need, and GetAnyExprs merges
 * the generators of each kind. FindAllVars must run before a model's variable dictionaries are
 * read, and an OkException from it marks the model to be skipped. Main walks one random sequence
 * of models and prints a line for each mismatch or exception, then the totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using PABCSystem;

using ExprParser;

using ExprParser_implementation______;

namespace ExprTester
{
	using static PABCSystem.PABCSystem;

	/// <summary>
	/// Thrown by FindAllVars to mark a model that should be skipped, not tested; CheckExpr catches
	/// it.
	/// </summary>
	public class OkException : Exception
	{
		public void Initialize()
		{
		}

		public OkException() : base()
		{
			Initialize();
		}
		
		public OkException(string message) : base(message)
		{
			Initialize();
		}
		
		public OkException(string message, Exception innerException) : base(message, innerException)
		{
			Initialize();
		}
		
		protected internal OkException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			Initialize();
		}

		static OkException()
		{
		}
	}

	public class TestExprSource
	{
		public bool AllowString;public int recl;
		public void Initialize()
		{
		}

		public TestExprSource(bool _AllowString, int _recl)
		{
			Initialize();
			AllowString = _AllowString;recl = _recl;
		}

		public IEnumerator<TestExpr> GetExprEnumerator(int index)
		{
			// The index is ignored, and each call starts a new random sequence.
			return TestExpr.GetAnyExprs(AllowString, recl).GetEnumerator();
		}
		
		protected internal TestExprSource()
		{
			Initialize();
		}

		static TestExprSource()
		{
		}
	}

	public abstract class TestExpr
	{
		/// <summary>
		/// Characters for random names: the values of To(97, 122) as chars, plus '_'.
		/// </summary>
		internal static List<char> AllowedNameChars;
		internal Dictionary<string, double> NumVars;
		internal Dictionary<string, string> StrVars;
		internal Dictionary<string, object> ObjVars;
		
		internal abstract object GetExpRes();
		internal abstract bool ContainsString();
		
		public void Initialize()
		{
		}
		
		internal virtual void FindAllVars()
		{
			// Overrides call this first, so each call starts from fresh, empty dictionaries.
			NumVars = new Dictionary<string, double>();
			StrVars = new Dictionary<string, string>();
			ObjVars = new Dictionary<string, object>();
		}

		static TestExpr()
		{
			AllowedNameChars = new List<char>(PABCSystem_implementation______.PABCSystem_implementation______.To(97, 122).Select(a => (char)a));
			AllowedNameChars.Add('_');
		}

		internal static string GetRandName(int c)
		{
			char Alc(int a)
			{
				return AllowedNameChars[Random(AllowedNameChars.Count)];
			}

			// c may be 0, which gives an empty name.
			return new string(ArrGen(c, Alc));
		}

		internal static List<char> AllowedNameCharList
		{
			get { return AllowedNameChars; }
			set { AllowedNameChars = value; }
		}
		
		internal static IEnumerable<TestExpr> GetConstExprs(bool AllowString)
		{
			// Yields a number from Random() * 100 - 50, and with AllowString sometimes a short
			// random string; each draw is repeated on every enumeration.
			if (Random() > 0.2) yield return new TestConstExpr(Random() * 100.0 - 50.0);
			if (AllowString)
			if (Random() > 0.8) yield return new TestConstExpr(GetRandName((int)(Random() * 10)));
		}
		
		internal static IEnumerable<TestExpr> GetPlusExprs(bool AllowString, int recl)
		{
			return new PlusExprSequence { allowString = AllowString, maxDepth = recl };
		}
		
		internal static IEnumerable<TestExpr> GetMltExprs(bool AllowString, int recl)
		{
			return new MultExprSequence { allowString = AllowString, maxDepth = recl };
		}
		
		internal static IEnumerable<TestExpr> GetPowExprs(int recl)
		{
			return new PowExprSequence { maxDepth = recl };
		}
		
		internal static IEnumerable<TestExpr> GetFuncExprs(bool AllowString, int recl)
		{
			return new FuncExprSequence { allowString = AllowString, maxDepth = recl };
		}
		
		internal static IEnumerable<TestExpr> GetVarExprs(bool AllowString)
		{
			// The reserved names null, nan and inf are yielded, but FindAllVars rejects them, so
			// these models end up skipped.
			yield return new TestVarExpr("null");
			if (Random() > 0.5)
			{
				if (Random() > 0.2) yield return new TestVarExpr("nan", double.NaN, true);
				if (Random() > 0.2) yield return new TestVarExpr("inf", double.PositiveInfinity, true);
			}
			int c = Convert.ToInt32(Math.Floor(Random() * 10));
			string newvname;
			// Redraws while the name equals a reserved word.
			do newvname = GetRandName(c); while (newvname == "nan" || newvname == "inf" || newvname == "null");
			if (Random() > 0.5) yield return new TestVarExpr(newvname,Random() * 10000.0 - 5000.0);
			if (AllowString)
			{
				c = Convert.ToInt32(Math.Floor(Random() * 10));
				do newvname = GetRandName(c); while (newvname == "nan" || newvname == "inf" || newvname == "null");
				if (Random() > 0.5) yield return new TestVarExpr(newvname,GetRandName(Convert.ToInt32(Math.Floor(Random() * 10))));
			}
			c = Convert.ToInt32(Math.Floor(Random() * 10));
			do newvname = GetRandName(c); while (newvname == "nan" || newvname == "inf" || newvname == "null");
			// The same kind of numeric or string variable is also yielded flagged as_obj, so it is
			// passed as an object variable.
			if (Random() > 0.5) yield return new TestVarExpr(newvname,Random() * 100.0 - 50.0, true);
			if (AllowString)
			{
				c = Convert.ToInt32(Math.Floor(Random() * 10));
				do newvname = GetRandName(c); while (newvname == "nan" || newvname == "inf" || newvname == "null");
				if (Random() > 0.5) yield return new TestVarExpr(newvname,GetRandName(Convert.ToInt32(Math.Floor(Random() * 10))), true);
			}
		}
		
		internal static IEnumerable<TestExpr> GetAnyExprs(bool AllowString, int recl)
		{
			IEnumerable<TestExpr> ret = new TestExpr[0], gce, gve, gpe, gme, gwe, gfe;
			// Depth 0 yields nothing, which ends the recursion of the composite generators.
			if (recl == 0) return ret;
			{
				gce = GetConstExprs(AllowString);
				gve = GetVarExprs(AllowString);
				gpe = GetPlusExprs(AllowString, recl);
				gme = GetMltExprs(AllowString, recl);
				gwe = GetPowExprs(recl);
				gfe = GetFuncExprs(AllowString, recl);
			}
			// Union uses the default comparer, and TestExpr does not override Equals, so only the
			// same instance is removed as a duplicate.
			ret = gce
				.Union(gve)
				.Union(gpe)
				.Union(gme)
				.Union(gwe)
				.Union(gfe);
			return ret;
		}
		
		/// <summary>
		/// Enumerates every tuple of c operands, each position drawn from its own generator of
		/// expressions of depth recl, the last position advancing fastest.
		/// </summary>
		internal static IEnumerable<TestExpr[]> GetMultipleExprs
			(int c, bool AllowString, int recl)
		{
			return new TestExprArrayEnumerator { paramCount = c, allowString = AllowString, maxDepth = recl };
		}

		public TestExpr()
		{
			Initialize();
		}

		public static List<char> NameCharSet
		{
			get { return AllowedNameChars; }
			set { AllowedNameChars = value; }
		}

		public static char ToChar(int code)
		{
			return (char)code;
		}

		public static TestExpr CurrentExpr(IEnumerator<TestExpr> enumerator)
		{
			return enumerator.Current;
		}

		public static bool IsStringExpr(TestExpr expr)
		{
			return expr.ContainsString();
		}

		public static bool HasStringValue(TestExpr expr)
		{
			return expr.ContainsString();
		}
	}

	public class ExprRes
	{
		internal object res;
		/// <summary>
		/// Limits how far StrEql looks ahead after a mismatch.
		/// </summary>
		public const int max_search_l = 1000;
		
		public void Initialize()
		{
		}

		internal bool IsNil()
		{
			return res is null;
		}
		
		internal Type GetResType()
		{
			return res?.GetType();
		}
		internal bool ResNil => this.IsNil();
		internal Type ResType => this.GetResType();
		
		internal static ExprRes op_Explicit(object o) => new ExprRes() {res=o};
		/// <summary>
		/// Greedy similarity: equal characters advance both strings. On a mismatch it jumps to the
		/// nearest later matching pair, lowest i2 + j2 with ties going to the smaller |i2 - j2|,
		/// and it stops when no pair is left. The result is 2 * matches / total length: "abc"
		/// against itself gives 1, and two empty strings give 0/0, NaN.
		/// </summary>
		internal static double StrEql(string s1, string s2)
		{
			int result = 0;
			int i = 1;
			int j = 1;
			while (i <= s1.Length && j <= s2.Length)
			{
				if (s1[i - 1] == s2[j - 1])
				{
					result++;
					i++;
					j++;
					continue;
				}
				var bestI = -1;
				var bestJ = -1;
				for (int i2 = i + 1; i2 <= i + Min(s1.Length - i, max_search_l); i2++)
				{
					// The inner bound shrinks as i2 grows: for "abc" against "axc", after the
					// mismatch at 'b' the bound is 2 + Min(0, 1000), no pair is tried, and the
					// score is 2 * 1 / 6.
					for (int j2 = j + 1; j2 <= j + Min(s2.Length - j - i2 + i, max_search_l); j2++)
					{
						if (s1[i2 - 1] == s2[j2 - 1])
							if (bestI == -1 || (i2 + j2 < bestI + bestJ || (i2 + j2 == bestI + bestJ && Abs(i2 - j2) < Abs(bestI - bestJ))))
							{
								bestI = i2;
								bestJ = j2;
							}
					}
				}
				if (bestI == -1)
					break;
				i = bestI;
				j = bestJ;
			}
			return (double)result / (s1.Length + s2.Length) * 2;
		}
		internal static double CalcEqu(ExprRes r1, ExprRes r2)
		{
			// A null first result gives 1 only if the second is also null. A null second result is
			// compared as the text "null".
			if (r1.res is null) return !(r2.res is null)?0:1;
			return StrEql(r1.ToString(), r2.ToString());
		}
		
		public override string ToString()
		{
			string ret = "";
			if (res is null) ret = "null";
			else if (res is double d) ret = d.ToString(new NumberFormatInfo());
			else
			{
				// Strings are quoted, so the text is never empty. Strings of 100 or more
				// characters keep only their first 100, followed by the length.
				if (res is string s) ret =  s.Length >= 100 ? $"\"{s.Substring(0, 100)}...\"[{s.Length}]" : $"\"{s}\"";
				else ret = $"*Неправильный тип результата: {res.GetType()}*";
			}
			return ret;
		}

		public ExprRes()
		{
			Initialize();
		}

		static ExprRes()
		{
		}
	}

	public class TestConstExpr : TestExpr
	{
		internal object res;
		
		public void Initialize2()
		{
		}

		internal override object GetExpRes()
		{
			return res;
		}
		
		internal override bool ContainsString()
		{
			return res is string;
		}
		
		internal TestConstExpr(object o) : base()
		{
			Initialize2();
			res = o;
		}
		
		public override string ToString()
		{
			// Formatted through ExprRes so that the expression text shows strings quoted and
			// numbers in culture-independent form.
			return ExprRes.op_Explicit(res).ToString();
		}
		
		protected internal TestConstExpr()
		{
			Initialize2();
		}

		static TestConstExpr()
		{
		}
	}

	public class TestVarExpr : TestExpr
	{
		internal string name;
		internal object val;
		/// <summary>
		/// When set, FindAllVars stores the value as an object variable whatever its type.
		/// </summary>
		internal bool as_obj;
		internal static string[] ReservedWords;internal static string[] Prohibited_names;
		
		public void NormalizeName()
		{
			if (string.IsNullOrEmpty(name)) name = "";
		}

		internal override object GetExpRes()
		{
			return val;
		}
		
		internal override bool ContainsString()
		{
			return val is string;
		}
		
		internal override void FindAllVars()
		{
			// Reserved names make the model skipped.
			if (Prohibited_names.Contains(name)) throw new OkException();
			base.FindAllVars();
			if (as_obj) ObjVars.Add(name, val);
			else if (val is double d) NumVars.Add(name, d);
			else StrVars.Add(name, val as string);
		}
		
		internal TestVarExpr(string name, object val = null, bool as_obj = false) : this()
		{
			this.name = name;
			this.val = val;
			this.as_obj = as_obj;
		}
		
		public override string ToString()
		{
			return name;
		}
		
		protected internal TestVarExpr()
		{
			NormalizeName();
		}

		static TestVarExpr()
		{
			int a = 0;
			if (ReservedWords != null) a = ReservedWords.Length;
			Array.Resize(ref ReservedWords, 3);
			for (; a < 3; a++)
				if (ReservedWords[a] is null || ReservedWords[a] == "") ReservedWords[a] = "";
			ReservedWords[0] = "null";
			ReservedWords[1] = "inf";
			ReservedWords[2] = "nan";
			// ReservedWords ends up as null, inf and nan, and Prohibited_names is built from it.
			Prohibited_names = Arr(ReservedWords);
		}
	}

	public static class Program
	{
		/// <summary>
		/// Every bool array of length n, each one a new array.
		/// </summary>
		public static IEnumerable<bool[]> EnmrBoolArr(int n)
		{
			for (int mask = 0; mask < 1 << n; mask++)
			{
				int m = mask;
				// Bit i of the mask set gives false at i: n = 2 yields TT, FT, TF, FF.
				yield return ArrGen(n, i => (m >> i & 1) == 0);
			}
		}

		/// <summary>
		/// Runs one expression through its model and, as text, through ExprParser. False when the
		/// model skips it; else equ is the similarity of the two results (NaN when ExprParser
		/// raised an exception), and report the line to print for a result below 1 or an
		/// exception, null otherwise.
		/// </summary>
		internal static bool CheckExpr(TestExpr te, out double equ, out string report)
		{
			equ = double.NaN;
			report = null;
			object exp;
			try
			{
				// This must run before GetExpRes and before the dictionaries below are read.
				te.FindAllVars();
				exp = te.GetExpRes();
			}
			catch (OkException)
			{
				return false;
			}
			var text = te.ToString();
			object res;
			try
			{
				var w = OptExprWrapper.FromExpr(Expr.FromString(text), te.NumVars.Keys, te.StrVars.Keys);
				// Values are gathered in the wrapper's own name order; object names missing from
				// ObjVars get null.
				res = w.Calc(w.n_vars_names.ConvertAll(n => te.NumVars[n]), w.s_vars_names.ConvertAll(n => te.StrVars[n]),
					w.o_vars_names.ConvertAll(n => te.ObjVars.TryGetValue(n, out var o) ? o : null));
			}
			catch (Exception e)
			{
				report = $"{text}: {e.GetType().Name}: {e.Message}";
				return true;
			}
			// Shown text is compared, so the quoted strings never give the empty-string NaN; NaN
			// comes only from the exception path.
			equ = ExprRes.CalcEqu(ExprRes.op_Explicit(exp), ExprRes.op_Explicit(res));
			if (equ < 1) report = $"{equ:0.###} {text} model: {ExprRes.op_Explicit(exp)} ExprParser: {ExprRes.op_Explicit(res)}";
			return true;
		}

		/// <summary>
		/// Arguments: the depth of the expressions (2) and whether text is allowed (true).
		/// </summary>
		public static void Main(string[] args)
		{
			// int.Parse and bool.Parse throw on malformed arguments.
			int depth = args.Length > 0 ? int.Parse(args[0]) : 2;
			bool allowString = args.Length > 1 ? bool.Parse(args[1]) : true;
			int total = 0, skipped = 0, differ = 0, rejected = 0;
			var exprs = new TestExprSource(allowString, depth).GetExprEnumerator(0);
			while (exprs.MoveNext())
			{
				total++;
				// The order matters: skipped first, then NaN for an exception, then a score below
				// 1.
				if (!CheckExpr(exprs.Current, out var equ, out var report)) skipped++;
				else if (double.IsNaN(equ)) rejected++;
				else if (equ < 1) differ++;
				if (report != null) Console.WriteLine(report);
			}
			// Equal is what remains after the other three counts.
			Console.WriteLine($"{total} expressions: {skipped} skipped, {total - skipped - differ - rejected} equal, {differ} differ, {rejected} rejected by ExprParser");
		}
	}
}
