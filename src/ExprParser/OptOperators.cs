using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using PABCSystem;

namespace ExprParser
{
    /// <summary>
    /// A sum or product of any operands, in Positive and Negative.
    /// </summary>
    public abstract class OptOSignedExpr : OptOExprBase
    {
        public OptExprBase[] Positive = new OptExprBase[0];
        public OptExprBase[] Negative = new OptExprBase[0];

        protected OptOSignedExpr()
        {
        }

        protected OptOSignedExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Positive = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
            Negative = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            Positive = Positive.ConvertAll(f);
            Negative = Negative.ConvertAll(f);
        }

        protected void Save(BinaryWriter bw, byte kind)
        {
            bw.Write(kind);
            SaveArr(bw, Positive);
            SaveArr(bw, Negative);
        }
    }

    /// <summary>
    /// A sum or product of numbers, in Positive and Negative.
    /// </summary>
    public abstract class OptNSignedExpr : OptNExprBase
    {
        public OptNExprBase[] Positive = new OptNExprBase[0];
        public OptNExprBase[] Negative = new OptNExprBase[0];

        protected OptNSignedExpr()
        {
        }

        protected OptNSignedExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Positive = LoadArr<OptNExprBase>(br, n_vars, s_vars, o_vars);
            Negative = LoadArr<OptNExprBase>(br, n_vars, s_vars, o_vars);
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            Positive = Positive.ConvertAll(x => (OptNExprBase)f(x));
            Negative = Negative.ConvertAll(x => (OptNExprBase)f(x));
        }

        protected void Save(BinaryWriter bw, byte kind)
        {
            bw.Write(kind);
            SaveArr(bw, Positive);
            SaveArr(bw, Negative);
        }

        /// <summary>
        /// Puts the operands of each operand that inner opens (Positive and Negative; null: none)
        /// in its place; those of a negative operand change sides.
        /// </summary>
        protected void Flatten(Func<OptNExprBase, OptNExprBase[][]> inner)
        {
            var sides = new[] { new List<OptNExprBase>(), new List<OptNExprBase>() };
            foreach (var (ops, side) in new[] { (Positive, 0), (Negative, 1) })
                foreach (var x in ops)
                {
                    var sub = inner(x);
                    if (sub == null) sides[side].Add(x);
                    else
                    {
                        sides[side].AddRange(sub[0]);
                        sides[1 - side].AddRange(sub[1]);
                    }
                }
            Positive = sides[0].ToArray();
            Negative = sides[1].ToArray();
        }
    }

    /// <summary>
    /// A sum as OptConverter builds it. Optimize gives it the number kind when all operands are
    /// numbers and the text kind when one is text; otherwise the kind is found at run time: with
    /// any text value, the concatenation of all operands (signs ignored), else Positive minus
    /// Negative.
    /// </summary>
    public class OptOPlusExpr : OptOSignedExpr, IOptPlusExpr
    {
        public OptOPlusExpr()
        {
        }

        public OptOPlusExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, n_vars, s_vars, o_vars)
        {
        }

        public void Calc()
        {
            var vals = Positive.Concat(Negative).Select(x => x.GetRes()).ToArray();
            if (vals.Any(v => v is string)) res = string.Concat(vals.Select(ObjToStr));
            else res = Positive.Sum(x => ObjToNum(x.GetRes())) - Negative.Sum(x => ObjToNum(x.GetRes()));
        }

        public override OptExprBase Optimize()
        {
            MapChildren(c => c.Optimize());
            var all = Positive.Concat(Negative).ToArray();
            if (all.Any(x => x is OptSExprBase)) return new OptSPlusExpr { Positive = all }.Fold();
            if (all.All(x => x is OptNExprBase))
                return new OptNPlusExpr { Positive = Positive.Cast<OptNExprBase>().ToArray(), Negative = Negative.Cast<OptNExprBase>().ToArray() }.Fold();
            return Fold();
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new OptExprCalcEnumerator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            Save(bw, 9);
        }
    }

    public class OptNPlusExpr : OptNSignedExpr, IOptPlusExpr
    {
        public OptNPlusExpr()
        {
        }

        public OptNPlusExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, n_vars, s_vars, o_vars)
        {
        }

        public void Calc()
        {
            res = Positive.Sum(x => (double)x.GetRes()) - Negative.Sum(x => (double)x.GetRes());
        }

        /// <summary>
        /// A number sum inside this one gives its operands to it, signs combined.
        /// </summary>
        public override OptExprBase Openup()
        {
            base.Openup();
            Flatten(x => x is OptNPlusExpr p ? new[] { p.Positive, p.Negative } : null);
            return this;
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new OptNExprCalcEnumerator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            Save(bw, 7);
        }
    }

    /// <summary>
    /// A sum with a text operand: the concatenation of all operands, in order.
    /// </summary>
    public class OptSPlusExpr : OptSExprBase, IOptPlusExpr
    {
        public OptExprBase[] Positive = new OptExprBase[0];

        public OptSPlusExpr()
        {
        }

        public OptSPlusExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Positive = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            Positive = Positive.ConvertAll(f);
        }

        public void Calc()
        {
            res = string.Concat(Positive.Select(x => ObjToStr(x.GetRes())));
        }

        public override OptExprBase Openup()
        {
            base.Openup();
            Positive = Positive.SelectMany(x => x is OptSPlusExpr p ? p.Positive : new[] { x }).ToArray();
            return this;
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new PositiveCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)8);
            SaveArr(bw, Positive);
        }
    }

    /// <summary>
    /// A product as OptConverter builds it. Optimize gives it the number kind when all operands
    /// are numbers and the text kind for one text among numbers; two texts conflict. Otherwise
    /// the kind is found at run time in the same way.
    /// </summary>
    public class OptOMltExpr : OptOSignedExpr, IOptMltExpr
    {
        public OptOMltExpr()
        {
        }

        public OptOMltExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, n_vars, s_vars, o_vars)
        {
        }

        public void Calc()
        {
            var texts = Positive.Concat(Negative).Select(x => x.GetRes()).OfType<string>().ToArray();
            if (texts.Length > 1) throw new ConflictingExprTypesException();
            Func<OptExprBase[], double> product = ops => ops.Select(x => x.GetRes()).Where(v => !(v is string)).Aggregate(1.0, (a, v) => a * ObjToNum(v));
            var c = product(Positive) / product(Negative);
            if (texts.Length == 1) res = OptSMltExpr.Repeat(this, texts[0], c);
            else res = c;
        }

        public override OptExprBase Optimize()
        {
            MapChildren(c => c.Optimize());
            var all = Positive.Concat(Negative).ToArray();
            var texts = all.Where(x => x is OptSExprBase).ToArray();
            if (texts.Length > 1) throw new ConflictingExprTypesException();
            if (!all.All(x => x is OptNExprBase || x is OptSExprBase)) return Fold();
            var count = new OptNMltExpr { Positive = Positive.OfType<OptNExprBase>().ToArray(), Negative = Negative.OfType<OptNExprBase>().ToArray() };
            if (texts.Length == 0) return count.Fold();
            return new OptSMltExpr { Base = texts[0], Positive = (OptNExprBase)count.Fold() }.Fold();
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new OptExprSignedCalcEnumerator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            Save(bw, 12);
        }
    }

    public class OptNMltExpr : OptNSignedExpr, IOptMltExpr
    {
        public OptNMltExpr()
        {
        }

        public OptNMltExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars) : base(br, n_vars, s_vars, o_vars)
        {
        }

        public void Calc()
        {
            res = Positive.Aggregate(1.0, (a, x) => a * (double)x.GetRes()) / Negative.Aggregate(1.0, (a, x) => a * (double)x.GetRes());
        }

        /// <summary>
        /// A number product inside this one gives its operands to it; those of a divisor change
        /// sides.
        /// </summary>
        public override OptExprBase Openup()
        {
            base.Openup();
            Flatten(x => x is OptNMltExpr m ? new[] { m.Positive, m.Negative } : null);
            return this;
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new OptNExprSignedCalcEnumerator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            Save(bw, 10);
        }
    }

    /// <summary>
    /// A text repeated: Base is the text, Positive the number count.
    /// </summary>
    public class OptSMltExpr : OptSExprBase, IOptMltExpr
    {
        public OptExprBase Base;
        public OptNExprBase Positive;

        public OptSMltExpr()
        {
        }

        public OptSMltExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Base = Load(br, n_vars, s_vars, o_vars);
            Positive = (OptNExprBase)Load(br, n_vars, s_vars, o_vars);
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            Base = f(Base);
            Positive = (OptNExprBase)f(Positive);
        }

        public void Calc()
        {
            res = Repeat(this, ObjToStr(Base.GetRes()), (double)Positive.GetRes());
        }

        /// <summary>
        /// s repeated c times, c rounded half up (2.5 gives 3, -0.4 gives 0); a count that is
        /// NaN, infinite or below -0.5 can't be converted.
        /// </summary>
        internal static string Repeat(OptExprBase e, string s, double c)
        {
            if (double.IsNaN(c) || double.IsInfinity(c) || c < -0.5) throw new CannotConvertToIntException(e, c);
            return string.Concat(Enumerable.Repeat(s, (int)new BigInteger(c + 0.5)));
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new BaseAndPositiveCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)11);
            Base.Save(bw);
            Positive.Save(bw);
        }
    }

    /// <summary>
    /// Base, then exponents, in Positive: a^b^c is a^(b*c), numbers only.
    /// </summary>
    public class OptOPowExpr : OptNExprBase, IOptPowExpr
    {
        public OptExprBase[] Positive = new OptExprBase[0];

        public OptOPowExpr()
        {
        }

        public OptOPowExpr(BinaryReader br, double[] n_vars, string[] s_vars, object[] o_vars)
        {
            Positive = LoadArr<OptExprBase>(br, n_vars, s_vars, o_vars);
        }

        protected internal override void MapChildren(Func<OptExprBase, OptExprBase> f)
        {
            Positive = Positive.ConvertAll(f);
        }

        public void Calc()
        {
            res = Math.Pow(ObjToNum(Positive[0].GetRes()), Positive.Skip(1).Aggregate(1.0, (a, x) => a * ObjToNum(x.GetRes())));
        }

        public override IEnumerable<Action> GetCalc()
        {
            return new PositiveOptCalcIterator { owner = this };
        }

        public override void Save(BinaryWriter bw)
        {
            bw.Write((byte)13);
            SaveArr(bw, Positive);
        }
    }
}
