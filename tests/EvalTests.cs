/*
 * End-to-end tests through the Eval helpers. They check which variable kinds and wrapper or node
 * types compiling yields, how text sums and repetition compute, how null, NaN, infinity and
 * numeric text behave, the built-in functions and CutStr bounds, the exception types and their
 * data, and that a saved and loaded tree gives the same results.
 */
using System;
using System.IO;
using System.Linq;
using ExprParser;
using ExprParser_implementation______;
using Xunit;

namespace ExprParser.Tests
{
    public class EvalTests
    {
        [Fact]
        public void CompiledExpressionComputesForEachSetOfValues()
        {
            // The values here fix only the variable kinds: n is a number, s is text, and o is an
            // object because its name starts with "o".
            var w = Eval.Compile("n*2 + Length(s) - o", ("n", 0.0), ("s", ""));
            Assert.Equal(new[] { "n" }, w.n_vars_names);
            Assert.Equal(new[] { "s" }, w.s_vars_names);
            Assert.Equal(new[] { "o" }, w.o_vars_names);
            // 3*2 + Length("abc") - 2 = 7.
            Assert.Equal(7.0, Eval.Calc(w, ("n", 3.0), ("s", "abc"), ("o", 2.0)));
            // 0.5*2 + 0 - null = 1, so null counts as 0 here.
            Assert.Equal(1.0, Eval.Calc(w, ("n", 0.5), ("s", ""), ("o", null)));
            // Text in o makes the whole sum text, joined term by term: "0" from n*2, "1" from
            // Length and "1" from o, the subtracted term appended like the others.
            Assert.Equal("011", Eval.Calc(w, ("n", 0.0), ("s", "x"), ("o", "1")));
        }

        [Fact]
        public void OptimizeChoosesTheKind()
        {
            Assert.IsType<OptNExprWrapper>(Eval.Compile("n*2+n", ("n", 0.0)));
            Assert.IsType<OptSExprWrapper>(Eval.Compile("n+s", ("n", 0.0), ("s", "")));
            var rep = Assert.IsType<OptSMltExpr>(Eval.Compile("s*n/2", ("n", 0.0), ("s", "")).Main);
            Assert.IsType<OptNMltExpr>(rep.Positive);
            Assert.IsType<OptOExprWrapper>(Eval.Compile("o*2"));
            // The constant part folds at compile time into one literal, with 2*3 written as "6".
            var lit = Assert.IsType<OptSLiteralExpr>(Eval.Compile("\"a\"+(2*3)").Main);
            Assert.Equal("a6", lit.res);
        }

        [Fact]
        public void OpenupFlattensSumsAndProductsOfTheSameKindOnly()
        {
            // a-(b-(c+d)) = a - b + c + d, which gives three positive terms and one negative term.
            var sum = Assert.IsType<OptNPlusExpr>(Eval.Compile("a-(b-(c+d))", ("a", 0.0), ("b", 0.0), ("c", 0.0), ("d", 0.0)).Main);
            Assert.Equal(3, sum.Positive.Length);
            Assert.Single(sum.Negative);
            // a/(b/c) flattens to a*c/b, checked by value below as 2*4/1 = 8.
            var mlt = Assert.IsType<OptNMltExpr>(Eval.Compile("a/(b/c)", ("a", 0.0), ("b", 0.0), ("c", 0.0)).Main);
            Assert.Equal(2, mlt.Positive.Length);
            Assert.Equal(8.0, Eval.Run("a/(b/c)", ("a", 2.0), ("b", 1.0), ("c", 4.0)));
            // The number sum a+b stays whole inside the text sum: 1+2 gives "3", not "12".
            Assert.Equal("x3", Eval.Run("s+(a+b)", ("s", "x"), ("a", 1.0), ("b", 2.0)));
            // Object products are not merged: 2.4 rounds to 2 copies, then 1.4 to 1, giving
            // "abab", where a merged 3.36 would give three copies.
            Assert.Equal("abab", Eval.Run("(o*2.4)*1.4", ("o", "ab")));
        }

        [Fact]
        public void TextSumAndRepetition()
        {
            Assert.Equal("ab1.5", Eval.Run("s+x-1.5", ("s", "a"), ("x", "b")));
            Assert.Equal("ababab", Eval.Run("s*3", ("s", "ab")));
            // Counts round to the nearest whole number: 5/2 = 2.5 gives 3 copies and -0.4 gives
            // none. A count of -1, the infinity of s/0 and NaN throw.
            Assert.Equal("ababab", Eval.Run("s*5/2", ("s", "ab")));
            Assert.Equal("", Eval.Run("s*-0.4", ("s", "ab")));
            Assert.Equal("abab", Eval.Run("2*o", ("o", "ab")));
            Assert.Throws<CannotConvertToIntException>(() => Eval.Run("s*n", ("s", "ab"), ("n", -1.0)));
            Assert.Throws<CannotConvertToIntException>(() => Eval.Run("s/n", ("s", "ab"), ("n", 0.0)));
            Assert.Throws<CannotConvertToIntException>(() => Eval.Run("s*nan", ("s", "ab")));
        }

        [Fact]
        public void TwoTextsInOneProductConflict()
        {
            // Two text factors are caught when compiling. With object variables the clash shows
            // only when both values are text, and numbers multiply normally.
            Assert.Throws<ConflictingExprTypesException>(() => Eval.Compile("s*t", ("s", ""), ("t", "")));
            Assert.Throws<ConflictingExprTypesException>(() => Eval.Run("o*op", ("o", "a"), ("op", "b")));
            Assert.Equal(6.0, Eval.Run("o*op", ("o", 2.0), ("op", 3.0)));
        }

        [Fact]
        public void NullNanInfAndTextAsNumber()
        {
            // null is 0 in a number sum and empty in a text sum, and NULL is read the same way.
            Assert.Equal(1.0, Eval.Run("null+1"));
            Assert.Equal("a", Eval.Run("NULL+\"a\""));
            Assert.Null(Eval.Run("o", ("o", null)));
            Assert.Equal(double.NaN, Eval.Run("nan*0"));
            Assert.Equal(double.PositiveInfinity, Eval.Run("-Inf*-1"));
            // ^ reads an object holding text as a number: "12.5" gives 12.5, and "x" gives NaN.
            Assert.Equal(12.5, Eval.Run("o^1", ("o", "12.5")));
            Assert.Equal(double.NaN, Eval.Run("o^1", ("o", "x")));
        }

        [Fact]
        public void BuiltInFunctions()
        {
            Assert.Equal(3.0, Eval.Run("length(n)", ("n", 1.5)));
            Assert.Equal(-2.5, Eval.Run("Num(s)", ("s", "-2.5")));
            Assert.Equal(98.0, Eval.Run("Ord(s)", ("s", "b")));
            Assert.Equal(double.NaN, Eval.Run("Ord(s)", ("s", "")));
            Assert.Equal(0.0, Eval.Run("DeflyNum(s)", ("s", "x")));
            Assert.Equal(4.0, Eval.Run("DeflyNum(s)", ("s", "4")));
            Assert.Equal("0.25", Eval.Run("Str(n)", ("n", 0.25)));
            // CutStr takes a 0-based start and end, both included, so 1 to 3 of "abcdef" is "bcd".
            // s[3..1] gives the same with the bounds swapped, and s[n-1..n+1] with n = 2 is
            // s[1..3].
            Assert.Equal("bcd", Eval.Run("CutStr(s, 1, 3)", ("s", "abcdef")));
            Assert.Equal("bcd", Eval.Run("s[3..1]", ("s", "abcdef")));
            Assert.Equal("bcd", Eval.Run("s[n-1..n+1]", ("s", "abcdef"), ("n", 2.0)));
        }

        [Fact]
        public void DeflyNumAsksItsHandler()
        {
            // Running each action of GetCalc in order computes the literal and then Calc; the
            // handler gets "x" and returns 1 + 6 = 7.
            var f = new OptFunc_DeflyNum(new OptExprBase[] { new OptSLiteralExpr("x") }, s => s.Length + 6);
            foreach (var a in f.GetCalc()) a();
            Assert.Equal(7.0, f.GetRes());
        }

        [Fact]
        public void CutStrComputesItsParametersFirst()
        {
            // s+"x" is computed before the cut, so "ax" from 0 to 1 is "ax".
            Assert.Equal("ax", Eval.Run("CutStr(s+\"x\", 0, n)", ("s", "a"), ("n", 1.0)));
        }

        [Fact]
        public void CutStrBounds()
        {
            // 1.5 and 2.4 both round to 2, so only "c" is returned. End 4 is past the last index 3
            // of "abcd", -2 is below 0, "" has no index 0, and infinity cannot become an int.
            Assert.Equal("c", Eval.Run("CutStr(s, 1.5, 2.4)", ("s", "abcd")));
            Assert.Throws<CutOutOfRangeException>(() => Eval.Run("CutStr(s, 1, 4)", ("s", "abcd")));
            Assert.Throws<CutOutOfRangeException>(() => Eval.Run("CutStr(s, -2, 0)", ("s", "abcd")));
            Assert.Throws<CutOutOfRangeException>(() => Eval.Run("CutStr(s, 0, 0)", ("s", "")));
            Assert.Throws<CannotConvertToIntException>(() => Eval.Run("CutStr(s, 0, inf)", ("s", "abcd")));
        }

        [Fact]
        public void ErrorsNameTheirCause()
        {
            Assert.Equal("foo", Assert.Throws<UnknownFunctionNameException>(() => Eval.Run("1+foo(2)")).name);
            Assert.Contains("indexing", Assert.Throws<InvalidVarException>(() => Eval.Run("s[1..2]x")).Message);
            Assert.Contains("cuting", Assert.Throws<InvalidVarException>(() => Eval.Run("s[1..2..3]")).Message);
            Assert.Contains("empty", Assert.Throws<InvalidVarException>(() => Eval.Run("[1..2]")).Message);
            Assert.Contains("empty", Assert.Throws<InvalidVarException>(() => Eval.Run("x*")).Message);
            // Optimizing rejects a power node with a Negative part, and the exception carries that
            // node.
            var pow = new PowExpr(new Expr[] { new NLiteralExpr(2) }) { Negative = new Expr[] { new NLiteralExpr(1) } };
            Assert.Same(pow, Assert.Throws<UnexpectedNegativePow>(() => OptExprWrapper.FromExpr(pow, new string[0], new string[0])).expr);
            // An Expr subclass the optimizer does not know is reported by its type.
            Assert.Equal(typeof(OtherExpr), Assert.Throws<UnexpectedExprTypeException>(() => OptExprWrapper.FromExpr(new OtherExpr(), new string[0], new string[0])).type);
            Assert.IsAssignableFrom<InnerException>(Assert.Throws<InnerException>(() => Eval.Run("Length(1, 2)")));
        }

        class OtherExpr : Expr
        {
        }

        [Fact]
        public void SaveAndLoadKeepEveryNodeKind()
        {
            // With n = 2, s = "abc", o = "4" and p = 1, the terms are 4 - 3*4 = -8, 97/2 = 48.5,
            // two zero-copy repetitions giving "", 1, "abcabc" plus a null op, and "a". Joined,
            // they give "-848.51abcabca".
            const string text = "(n^2 - Length(s) * Num(o)) + Ord(s) / DeflyNum(n) + 0*CutStr(s, 0, n) + 0*Str(null) + p";
            var vars = new (string, object)[] { ("n", 2.0), ("s", "abc"), ("o", "4"), ("p", 1.0), ("op", null) };
            var w = Eval.Compile(text + "+ (s*n + op) + s[0..0]", vars);
            var ms = new MemoryStream();
            w.Save(new BinaryWriter(ms));
            ms.Position = 0;
            var loaded = OptExprWrapper.Load(new BinaryReader(ms));
            // Load consumes exactly the bytes Save wrote.
            Assert.Equal(ms.Length, ms.Position);
            Assert.IsType<OptSExprWrapper>(loaded);
            Assert.Equal(w.o_vars_names, loaded.o_vars_names);
            Assert.Equal("-848.51abcabca", Eval.Calc(loaded, vars));
            // With op now holding text, the original and loaded trees must still agree.
            Assert.Equal(Eval.Calc(w, ("n", 0.0), ("s", "xy"), ("o", "1"), ("p", 0.0), ("op", "y")), Eval.Calc(loaded, ("n", 0.0), ("s", "xy"), ("o", "1"), ("p", 0.0), ("op", "y")));
        }
    }
}
