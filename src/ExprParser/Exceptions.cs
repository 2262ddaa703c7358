/*
 * Defines the error types raised by the expression code. Every one derives from InnerException, so
 * a single catch of InnerException takes any of them. Each keeps the node, name or values that
 * caused it in public fields, and builds its message from them.
 */
using System;
using System.Numerics;

namespace ExprParser
{
    /// <summary>
    /// The base of the exceptions that ExprParser raises.
    /// </summary>
    public class InnerException : Exception
    {
        public InnerException()
        {
        }

        public InnerException(string message) : base(message)
        {
        }
    }

    public class UnknownFunctionNameException : InnerException
    {
        /// <summary>
        /// The parse-tree node that made the call. CannotConvertToIntException and
        /// CutOutOfRangeException keep a compiled OptExprBase node instead.
        /// </summary>
        public Expr expr;
        public string name;

        public UnknownFunctionNameException(Expr expr, string name) : base($"Unknown function name: \"{name}\"")
        {
            this.expr = expr;
            this.name = name;
        }
    }

    public class InvalidVarException : InnerException
    {
        public string name;
        public string reason;

        /// <summary>
        /// The message is the reason, then the quoted name: the reason Bad name with the name x
        /// gives Bad name: "x".
        /// </summary>
        public InvalidVarException(string name, string reason) : base($"{reason}: \"{name}\"")
        {
            this.name = name;
            this.reason = reason;
        }
    }

    public class CannotConvertToIntException : InnerException
    {
        public OptExprBase expr;
        public double value;

        /// <summary>
        /// Raised by OptSMltExpr.Repeat when a count is NaN, infinite or below -0.5. The
        /// interpolated value uses the current culture, unlike ObjToStr's invariant form.
        /// </summary>
        public CannotConvertToIntException(OptExprBase expr, double value) : base($"Cannot convert {value} to an integer")
        {
            this.expr = expr;
            this.value = value;
        }
    }

    public class CutOutOfRangeException : InnerException
    {
        public OptExprBase expr;
        public string str;
        public BigInteger from;
        public BigInteger to;

        /// <summary>
        /// For example, from 2, to 5 and str "abc" give: Cut [2..5] is out of range of "abc".
        /// </summary>
        public CutOutOfRangeException(OptExprBase expr, string str, BigInteger from, BigInteger to) : base($"Cut [{from}..{to}] is out of range of \"{str}\"")
        {
            this.expr = expr;
            this.str = str;
            this.from = from;
            this.to = to;
        }
    }

    public class UnexpectedNegativePow : InnerException
    {
        public PowExpr expr;

        public UnexpectedNegativePow(PowExpr expr) : base("A power can't have negative operands")
        {
            this.expr = expr;
        }
    }

    public class UnexpectedExprTypeException : InnerException
    {
        public Expr expr;
        public Type type;

        public UnexpectedExprTypeException(Expr expr, Type type) : base($"Unexpected expression type: {type}")
        {
            this.expr = expr;
            this.type = type;
        }
    }
}
