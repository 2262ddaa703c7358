using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PABCSystem;
using static ExprParser_implementation______.ExprParser_implementation______;

namespace ExprParser
{
    /// <summary>
    /// A parsed expression. Operators, loosest first: + and -, * and /, ^; brackets group and
    /// name(a, b) is a call. A + or - that follows no operand is a sign: directly before a number
    /// it belongs to the number, before anything else it puts that term into Positive or Negative.
    /// </summary>
    public abstract class Expr
    {
        public static Expr FromString(string s)
        {
            var parts = Split(s, "+-");
            var pos = new List<Expr>();
            var neg = new List<Expr>();
            bool? sign = null;
            foreach (var (op, part) in parts)
            {
                var t = part;
                sign = Signs(ref t);
                ((sign ?? false) ^ (op == '-') ? neg : pos).Add(Product(t));
            }
            if (parts.Count == 1 && sign == null) return pos[0];
            return new PlusExpr(pos.ToArray(), neg.ToArray());
        }

        static Expr Product(string s)
        {
            var parts = Split(s, "*/");
            if (parts.Count == 1) return Factor(s, Power);
            var pos = new List<Expr>();
            var neg = new List<Expr>();
            foreach (var (op, part) in parts) (op == '/' ? neg : pos).Add(Factor(part, Power));
            return new MltExpr(pos.ToArray(), neg.ToArray());
        }

        static Expr Power(string s)
        {
            var parts = Split(s, "^");
            if (parts.Count == 1) return Atom(s);
            return new PowExpr(parts.Select(p => Factor(p.part, Atom)).ToArray());
        }

        static Expr Factor(string s, Func<string, Expr> parse)
        {
            var sign = Signs(ref s);
            var e = parse(s);
            if (sign == null) return e;
            return sign.Value ? new PlusExpr(new Expr[0], new[] { e }) : new PlusExpr(new[] { e }, new Expr[0]);
        }

        static Expr Atom(string s)
        {
            s = s.Trim();
            if (s.Any(char.IsDigit) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                return new NLiteralExpr(d);
            if (s.Length > 1 && s[0] == '"' && s.IndexOf('"', 1) == s.Length - 1)
                return new SLiteralExpr(s.Substring(1, s.Length - 2));
            var open = FindNext(s, 1, '(');
            if (open > 0 && FindNext(s, open + 1, ')') == s.Length)
            {
                var name = s.Substring(0, open - 1).Trim();
                var inner = s.Substring(open, s.Length - open - 1);
                var par = SmartSplit(inner, ",", -1);
                if (name == "" && par.Length == 1) return FromString(inner);
                return new FuncExpr(name, inner.Trim() == "" ? new Expr[0] : par.ConvertAll(FromString));
            }
            return new VarExpr(s);
        }

        /// <summary>
        /// Takes off the leading signs that stand before no number: null when there are none,
        /// else whether they make the term negative. A sign directly before a number stays on it.
        /// </summary>
        static bool? Signs(ref string s)
        {
            bool? neg = null;
            s = s.Trim();
            while (s.Length > 0 && (s[0] == '+' || s[0] == '-'))
            {
                var rest = s.Substring(1).TrimStart();
                if (rest.Length > 0 && (char.IsDigit(rest[0]) || rest[0] == '.'))
                {
                    s = s[0] + rest;
                    break;
                }
                neg = (neg ?? false) ^ (s[0] == '-');
                s = rest;
            }
            return neg;
        }

        /// <summary>
        /// Splits s at the operators in ops that stand outside quotes and brackets; a + or - is an
        /// operator only after an operand. Each part comes with the operator before it ('+' first).
        /// </summary>
        static List<(char op, string part)> Split(string s, string ops)
        {
            var ret = new List<(char, string)>();
            char op = '+';
            int start = 0;
            foreach (int i in TopLevel(s, 0))
            {
                if (ops.IndexOf(s[i]) < 0) continue;
                if (s[i] == '+' || s[i] == '-')
                {
                    var before = s.Substring(0, i).TrimEnd();
                    if (before.Length == 0 || "+-*/^".IndexOf(before[before.Length - 1]) >= 0) continue;
                }
                ret.Add((op, s.Substring(start, i - start)));
                op = s[i];
                start = i + 1;
            }
            ret.Add((op, s.Substring(start)));
            return ret;
        }
    }

    public class NLiteralExpr : Expr
    {
        public double val;

        public NLiteralExpr(double val)
        {
            this.val = val;
        }
    }

    public class SLiteralExpr : Expr
    {
        public string val;

        public SLiteralExpr(string val)
        {
            this.val = val;
        }
    }

    /// <summary>
    /// A variable; its name may end in [a..b], which OptConverter turns into CutStr.
    /// </summary>
    public class VarExpr : Expr
    {
        public string name;

        public VarExpr(string name)
        {
            this.name = name;
        }
    }

    public class PlusExpr : Expr
    {
        public Expr[] Positive;
        public Expr[] Negative;

        public PlusExpr(Expr[] Positive, Expr[] Negative)
        {
            this.Positive = Positive;
            this.Negative = Negative;
        }
    }

    public class MltExpr : Expr
    {
        public Expr[] Positive;
        public Expr[] Negative;

        public MltExpr(Expr[] Positive, Expr[] Negative)
        {
            this.Positive = Positive;
            this.Negative = Negative;
        }
    }

    /// <summary>
    /// Base, then exponents, in Positive; the parser leaves Negative empty.
    /// </summary>
    public class PowExpr : Expr
    {
        public Expr[] Positive;
        public Expr[] Negative = new Expr[0];

        public PowExpr(Expr[] Positive)
        {
            this.Positive = Positive;
        }
    }

    public class FuncExpr : Expr
    {
        public string name;
        public Expr[] par;

        public FuncExpr(string name, Expr[] par)
        {
            this.name = name;
            this.par = par;
        }
    }
}
