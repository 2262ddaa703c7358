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
	/// Signals an expected, acceptable outcome, such as a negative square-root argument or a
	/// reserved variable name, rather than a test failure.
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

	/// <summary>
	/// Supplies random test expressions. The index argument is ignored, and each call builds a
	/// fresh random sequence.
	/// </summary>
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
			NumVars = new Dictionary<string, double>();
			StrVars = new Dictionary<string, string>();
			ObjVars = new Dictionary<string, object>();
		}

		static TestExpr()
		{
			// Character codes 97 to 122 give the lower-case Latin letters; underscore is added
			// after them.
			AllowedNameChars = new List<char>(PABCSystem_implementation______.PABCSystem_implementation______.To(97, 122).Select(a => (char)a));
			AllowedNameChars.Add('_');
		}

		/// <summary>
		/// The name is c characters long, so c == 0 gives an empty name.
		/// </summary>
		internal static string GetRandName(int c)
		{
			char Alc(int a)
			{
				return AllowedNameChars[Random(AllowedNameChars.Count)];
			}

			return new string(ArrGen(c, Alc));
		}

		internal static List<char> AllowedNameCharList
		{
			get { return AllowedNameChars; }
			set { AllowedNameChars = value; }
		}
		
		internal static IEnumerable<TestExpr> GetConstExprs(bool AllowString)
		{
			// Numeric constants fall in the range -50 to 50. A string constant is emitted only
			// when AllowString is set, with about a 20% chance.
			if (Random() > 0.2) yield return new TestConstExpr(Random() * 100.0 - 50.0);
			if (AllowString)
			if (Random() > 0.8) yield return new TestConstExpr(GetRandName((int)(Random() * 10)));
		}
		
		internal static IEnumerable<TestExpr> GetPlusExprs(bool AllowString, int recl)
		{
			// This gives 2 or 3 operands: floor(0..1.7) + 2.
			int op_c = Convert.ToInt32(Math.Floor(Random() * 1.7) + 2);
			// The HashSet compares the read-only wrappers by reference, so duplicate operand lists
			// are not removed.
			var ops = new HashSet<ReadOnlyCollection<TestExpr>>(GetMultipleExprs(op_c, AllowString, recl - 1).Select(a => Array.AsReadOnly(a)));
			foreach (var op in ops)
			{
				yield return new TestPlusExpr(op.AsParallel().Any(IsStringExpr), op.Select(a => a.GetExpRes()));
			}
		}
		
		internal static IEnumerable<TestExpr> GetMltExprs(bool AllowString, int recl)
		{
			int op_c = Convert.ToInt32(Math.Floor(Random() * 1.7) + 2);
			var ops = new HashSet<ReadOnlyCollection<TestExpr>>(GetMultipleExprs(op_c, AllowString, recl - 1).Select(a => Array.AsReadOnly(a)));
			foreach (var op in ops)
			{
				yield return new TestMltExpr(op.AsParallel().Any(HasStringValue), op.Select(a => a.GetExpRes()));
			}
		}
		
		internal static IEnumerable<TestExpr> GetPowExprs(int recl)
		{
			// Picks one element at an index from 0 to 20. ElementAt throws when the generated
			// sequence is shorter than that.
			TestExpr op = GetAnyExprs(false, recl-1).ElementAt(Convert.ToInt32(Random() * 20));
			yield return new TestPowExpr(op);
		}
		
		internal static IEnumerable<TestExpr> GetFuncExprs(bool AllowString, int recl)
		{
			// Each tuple holds these handlers: Item1 is the one-argument form for a numeric
			// string, Item2 the one-argument form for a value, and Item3 and Item4 the
			// two-argument forms. A null entry means that arity is skipped.
			var funcs = new (Func<object,object>, Func<object,object>, Func<object,object,object>, Func<object,object,object>)[]
			{
				((o1) => (double)o1 < 0.0?throw new OkException():Math.Sqrt((double)o1),
				 (o1) => (double)o1 < 0.0?null:(object)Math.Sqrt((double)o1),
				 (o1, o2) => Math.Log((double)o1, (double)o2),
				 (o1, o2) => Math.Log((double)o1, (double)o2)),
				((o1) => Math.Sin((double)o1),
				 (o1) => Math.Sin((double)o1),
				 null, null),
				((o1) => Math.Cos((double)o1),
				 (o1) => Math.Cos((double)o1),
				 null, null),
				((o1) => ((double)o1).AsTryCstToInt(true, true),
				 (o1) => ((double)o1).AsTryCstToInt(true, true),
				 null, null),
				((o1) => o1.ToString().Length,
				 (o1) => o1.ToString().Length,
				 null, null),
				((o1) => PostNumber(o1) is double,
				 (o1) => PostNumber(o1) is null?null:(object)IsReallyNumber((string)o1),
				 null, null),
				(null, null,
				 (o1, o2) => AsCutStr((string)o1, (double)o2, (double)o2).Length,
				 (o1, o2) => (double)AsCutStr((string)o1, (double)o2, (double)o2).Length),
			};
			
			foreach (var F in funcs)
			{
				int args = Convert.ToInt32(Math.Floor(Random() * 2)) + 1;
				// Only Item2 and Item4 are checked, so these decide whether the one- or
				// two-argument form is tested.
				if (F.Item2 is null && args == 1) continue;
				if (F.Item4 is null && args == 2) continue;
				var ops = new HashSet<ReadOnlyCollection<TestExpr>>(GetMultipleExprs(args, AllowString, recl - 1).Select(a => Array.AsReadOnly(a)));
				foreach (var op in ops)
				{
					double o1 = 0, o2 = 0;
					string os1 = "", os2 = "";
					List<object> oo = new List<object>();
					bool stroperand = false;
					foreach (TestExpr te in op)
					{
						object _res = (te.GetExpRes());
						switch (_res)
						{
							case double d:
								// Once a string operand has been seen, a numeric operand after it
								// first gets a null placeholder, which keeps positions aligned.
								if (stroperand) oo.Add(null);
								switch (oo.Count)
								{
									case 0:  o1 = d; break;
									case 1:  o2 = d; break;
									default: oo.Add(d); break;
								}
								break;
							case string s:
								oo.Add(PostNumber(s));
								switch (oo.Count)
								{
									case 0:  os1 = s; break;
									case 1:  os2 = s; break;
									default: oo.Add(s); break;
								}
								stroperand = true;
								break;
						}
					}
					object res = null;
					// An expected result is computed only when the operand count matches the
					// collected values; otherwise it stays null.
					if ((op.Count == 1 && oo.Count == 1))
					{
						if (stroperand && oo[0] is double)
							res = F.Item1(os1);
						else res = F.Item2((oo[0]));
					}
					if (op.Count == 2 && oo.Count == 2)
						res = F.Item3(oo[0], oo[1]);
					yield return new TestFuncExpr(op.AsParallel().Any(IsStringExpr), op.ElementAt(0).GetExpRes(), op.Skip(1).Select(a => a.GetExpRes()), res);
				}
			}
		}
		
		internal static IEnumerable<TestExpr> GetVarExprs(bool AllowString)
		{
			// The reserved name null is always produced. nan and inf appear only about half the
			// time.
			yield return new TestVarExpr("null");
			if (Random() > 0.5)
			{
				if (Random() > 0.2) yield return new TestVarExpr("nan", double.NaN, true);
				if (Random() > 0.2) yield return new TestVarExpr("inf", double.PositiveInfinity, true);
			}
			int c = Convert.ToInt32(Math.Floor(Random() * 10));
			string newvname;
			// Random names are drawn again until they differ from the reserved words. A length of
			// 0 can still produce an empty name.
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
			// A recursion depth of zero ends the recursion with an empty sequence.
			if (recl == 0) return ret;
			{
				gce = GetConstExprs(AllowString);
				gve = GetVarExprs(AllowString);
				gpe = GetPlusExprs(AllowString, recl);
				gme = GetMltExprs(AllowString, recl);
				gwe = GetPowExprs(recl);
				gfe = GetFuncExprs(AllowString, recl);
			}
			// Union removes duplicates using the default reference equality, so it only drops the
			// same instance appearing twice.
			ret = gce
				.Union(gve)
				.Union(gpe)
				.Union(gme)
				.Union(gwe)
				.Union(gfe);
			return ret;
		}
		
		/// <summary>
		/// Enumerates tuples of c operands taken from one generated source array, recursing to fill
		/// the remaining positions.
		/// </summary>
		internal static IEnumerable<TestExpr[]> GetMultipleExprs
			(int c, bool AllowString, int recl)
		{
			TestExpr[] ret = new TestExpr[c];
			TestExpr[] srcs = GetAnyExprs(AllowString, recl).ToArray();
			for (int i = 0; i < c; i++)
			foreach (var elm in srcs)
			{
				ret[i] =  elm;
				if (i > 0)
				{
					foreach (var _ret in GetMultipleExprs(c - 1, AllowString, recl))
					{
						var oo = _ret.Clone() as TestExpr[];
						for (int j = 1; j < c - i; j++)
							oo[j + i] = _ret[j - 1];
						yield return oo;
					}
				}
				else
				{
					if (c > 1) foreach (var _ret in GetMultipleExprs(c - 1, AllowString, recl))
					{
						yield return ret.AsParallel().Select(a => a).Concat(_ret.AsParallel().Select(a1 => a1)).ToArray();
					}
					else yield return ret;
				}
			}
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
		/// Approximate similarity in the range 0..1: matched characters times 2 divided by the
		/// total length. For example, "abc" and "abd" give 2*2/6 ≈ 0.67. Two empty strings divide 0
		/// by 0 and give NaN.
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
				// After a mismatch, it searches ahead up to max_search_l characters for the
				// closest next matching pair. Pairs with the smallest i+j are preferred, with ties
				// broken by the smallest skew.
				for (int i2 = i + 1; i2 <= i + Min(s1.Length - i, max_search_l); i2++)
				{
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
			// A null result equals only another null. Comparing against a null r2 when r1 is not
			// null falls through to text comparison of "null".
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
				// Strings of 100 characters or more are shortened to 100 characters, followed by
				// their full length.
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
			string ret = "";
			ret = ExprRes.op_Explicit(res).ToString();
			return ret;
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
			// Variables named with reserved words are expected to be rejected, which is reported
			// as an OkException.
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
			string ret = "";
			ret = name;
			return ret;
		}
		
		protected internal TestVarExpr()
		{
			NormalizeName();
		}

		static TestVarExpr()
		{
			int a = 0;
			if (ReservedWords != null) a = ReservedWords.Length;
			// The array is made to hold exactly the three reserved words, which are then written
			// at fixed positions.
			Array.Resize(ref ReservedWords, 3);
			for (; a < 3; a++)
				if (ReservedWords[a] is null || ReservedWords[a] == "") ReservedWords[a] = "";
			ReservedWords[0] = "null";
			ReservedWords[1] = "inf";
			ReservedWords[2] = "nan";
			Prohibited_names = Arr(ReservedWords);
		}
	}
}
