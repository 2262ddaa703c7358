/*
 * Exercises the expression tester's Program.CheckExpr, TestExpr.GetMultipleExprs,
 * Program.EnmrBoolArr and Program.Main. Each case builds TestExpr trees of constants, variables
 * and nested plus/multiply nodes, each node carrying bool flags. The tests then check the bool
 * result, numeric value and report text that CheckExpr returns. CheckExpr returns true both when
 * the two sides agree and when ExprParser rejects the input, and these are told apart by equ and
 * report; a skipped case returns false with no report.
 */
using System;
using System.IO;
using System.Linq;
using ExprTester;
using Xunit;

namespace ExprParser.Tests
{
    public class TesterTests
    {
        [Fact]
        public void CheckFindsModelAndExprParserEqual()
        {
            var exprs = new TestExpr[]
            {
                new TestPlusExpr(new TestExpr[] { new TestConstExpr(-2.5), new TestVarExpr("x", 3.0) }, new[] { true, false }),
                new TestMltExpr(new TestExpr[] { new TestVarExpr("s", "ab"), new TestConstExpr(3.0) }, new[] { true }),
                new TestMltExpr(new TestExpr[] { new TestVarExpr("t", "ab"), new TestConstExpr(2.0), new TestConstExpr(4.0) }, new[] { true, false }),
                new TestPlusExpr(new TestExpr[] { new TestVarExpr("o", "a", true), new TestConstExpr(1.5) }, new[] { true, true }),
                new TestMltExpr(new TestExpr[] { new TestVarExpr("y", 4.0), new TestPlusExpr(new TestExpr[] { new TestConstExpr(1.0), new TestVarExpr("z", -1.0, true) }, new[] { true, false }) }, new[] { false }),
            };
            foreach (var te in exprs)
            {
                // Every case here, whether it mixes negative constants, string-valued variables or
                // nested sums, must be checked with no report and equ exactly 1.0.
                Assert.True(Program.CheckExpr(te, out var equ, out var report));
                Assert.Null(report);
                Assert.Equal(1.0, equ);
            }
        }

        [Fact]
        public void CheckReportsWhatExprParserRejects()
        {
            // The second operand has an empty name, so a rejection is expected: equ comes back NaN
            // and the report begins with "(x*)" and the exception name.
            var te = new TestMltExpr(new TestExpr[] { new TestVarExpr("x", 2.0), new TestVarExpr("") }, new[] { true });
            Assert.True(Program.CheckExpr(te, out var equ, out var report));
            Assert.True(double.IsNaN(equ));
            Assert.StartsWith("(x*): InvalidVarException", report);
        }

        [Fact]
        public void CheckSkipsWhatTheModelSkips()
        {
            // Both operands use the name a with different values; CheckExpr returns false and
            // leaves report null.
            var te = new TestPlusExpr(new TestExpr[] { new TestVarExpr("a", 1.0), new TestVarExpr("a", 2.0) }, new[] { true, true });
            Assert.False(Program.CheckExpr(te, out _, out var report));
            Assert.Null(report);
        }

        [Fact]
        public void GeneratedTuplesAreFullAndBoolArraysAllDiffer()
        {
            var tuples = TestExpr.GetMultipleExprs(2, true, 1).ToArray();
            Assert.NotEmpty(tuples);
            Assert.All(tuples, t => Assert.True(t.Length == 2 && t.All(x => x != null)));
            // Each flag array becomes a bit string such as "101"; with 3 flags all 2^3 = 8 must be
            // distinct.
            var flags = Program.EnmrBoolArr(3).Select(a => string.Concat(a.Select(b => b ? 1 : 0))).ToArray();
            Assert.Equal(8, flags.Distinct().Count());
        }

        [Fact]
        public void MainPrintsTheCounts()
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                Program.Main(new[] { "2", "false" });
            }
            finally
            {
                // Restored in finally so that a throwing Main does not leave later tests writing
                // into this buffer.
                Console.SetOut(stdout);
            }
            // TrimEnd drops the trailing newline so Last gets the summary line rather than an
            // empty string.
            var last = output.ToString().TrimEnd().Split('\n').Last();
            Assert.Matches(@"^\d+ expressions: \d+ skipped, \d+ equal, \d+ differ, \d+ rejected by ExprParser$", last);
        }
    }
}
