/*
 * Parser tests: the tree FromString builds, precedence and signs checked by value with x = 3, an
 * empty operand, and FindNext and SmartSplit scanning.
 */
using ExprParser;
using Xunit;
using static ExprParser_implementation______.ExprParser_implementation______;

namespace ExprParser.Tests
{
    public class ParserTests
    {
        [Fact]
        public void FromStringBuildsTheTree()
        {
            // The comma inside quotes does not split the parameters, and b[1..2] stays a variable
            // name with its brackets.
            var e = Assert.IsType<PlusExpr>(Expr.FromString(" a - 2 * f(\"x,y\", b[1..2]) "));
            Assert.Equal("a", Assert.IsType<VarExpr>(Assert.Single(e.Positive)).name);
            var m = Assert.IsType<MltExpr>(Assert.Single(e.Negative));
            Assert.Equal(2, Assert.IsType<NLiteralExpr>(m.Positive[0]).val);
            var f = Assert.IsType<FuncExpr>(m.Positive[1]);
            Assert.Equal("f", f.name);
            Assert.Equal("x,y", Assert.IsType<SLiteralExpr>(f.par[0]).val);
            Assert.Equal("b[1..2]", Assert.IsType<VarExpr>(f.par[1]).name);
        }

        /// <summary>
        /// -2.5^2 = 6.25 squares the negative literal, while -x^2 = -9 negates after the power. ^
        /// groups from the left: 2^x^2 = (2^3)^2 = 64.
        /// </summary>
        [Theory]
        [InlineData("-2.5^2", 6.25)]
        [InlineData("(+-12.5--3)", -9.5)]
        [InlineData("-x^2", -9.0)]
        [InlineData("2*-x", -6.0)]
        [InlineData("2^-1", 0.5)]
        [InlineData("1+2*3^2/6-4", 0.0)]
        [InlineData("2^x^2", 64.0)]
        [InlineData("(1-2)-(3-4)*2", 1.0)]
        [InlineData("- - x", 3.0)]
        public void PrecedenceAndSigns(string text, double expected)
        {
            Assert.Equal(expected, Eval.Run(text, ("x", 3.0)));
        }

        [Fact]
        public void EmptyOperandIsAVariableWithNoName()
        {
            var m = Assert.IsType<MltExpr>(Expr.FromString("(x*)"));
            Assert.Equal("", Assert.IsType<VarExpr>(m.Positive[1]).name);
        }

        [Fact]
        public void FindNextSkipsQuotesAndNestedBrackets()
        {
            Assert.Equal(2, FindNext("s[1..3]", 1, '['));
            // The scan starts inside the brackets, so the ']' counts as depth 0 and is found at
            // 1-based 7. In the next case the ']' of a[1] and the ')' in quotes are skipped,
            // giving 11.
            Assert.Equal(7, FindNext("s[1..3]", 3, ']'));
            Assert.Equal(11, FindNext("f(a[1],\")\")", 3, ')'));
            Assert.Equal(0, FindNext("\"(\"", 1, '('));
        }

        [Fact]
        public void SmartSplitSplitsAtTopLevelOnly()
        {
            // A trailing separator gives an empty last part; with count 2 the rest "b,c" stays
            // whole.
            Assert.Equal(new[] { "a", "f(b,c)", "\"d,e\"", "" }, SmartSplit("a,f(b,c),\"d,e\",", ",", -1));
            Assert.Equal(new[] { "1.5", "x[0..1]" }, SmartSplit("1.5..x[0..1]", "..", -1));
            Assert.Equal(new[] { "a", "b,c" }, SmartSplit("a,b,c", ",", 2));
        }
    }
}
