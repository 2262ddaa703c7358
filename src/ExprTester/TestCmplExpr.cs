/*
 * Base for expression nodes built from a sub-expression array that subclasses evaluate and print.
 * ContainsString asks the children, and FindAllVars works bottom-up: each child collects its own
 * variables, passes them up to this node and then drops its dictionaries, so names must be unique
 * across the whole tree.
 */
using System;
using System.Linq;

namespace ExprTester
{
    /// <summary>
    /// Простое сложное выражение
    /// </summary>
    public abstract class TestCmplExpr : TestExpr
    {
        //свойства знач для операн
        internal TestExpr[] SubExprs;
        internal bool[] SignFlags;

        public TestCmplExpr()
        {
        }

        /// <summary>
        /// Same field as SubExpressionList; setting either one replaces the array seen by both.
        /// </summary>
        public TestExpr[] SubExpressions
        {
            get
            {
                return SubExprs;
            }
            set
            {
                SubExprs = value;
            }
        }

        public TestExpr[] SubExpressionList
        {
            get
            {
                return SubExprs;
            }
            set
            {
                SubExprs = value;
            }
        }

        /// <summary>
        /// Признак наличия строки в выражении
        /// </summary>
        /// <returns>наличие строки или нет</returns>
        internal override bool ContainsString()
        {
            // An empty SubExprs gives false.
            return SubExprs.Any(a => a.ContainsString());
        }

        internal override void FindAllVars()
        {
            base.FindAllVars();
            foreach (TestExpr subexpr in SubExprs)
            {
                subexpr.FindAllVars();
                // A name already held in any of the three dictionaries, whether from an earlier
                // sibling or from before the loop, aborts with OkException instead of being
                // renamed.
                Func<string, string> MakeUnique = (name) =>
                {
                    if (NumVars.ContainsKey(name))
                        throw new OkException();
                    if (StrVars.ContainsKey(name))
                        throw new OkException();
                    if (ObjVars.ContainsKey(name))
                        throw new OkException();
                    return name;
                };
                foreach (var kv in subexpr.NumVars)
                {
                    NumVars.Add(MakeUnique(kv.Key), kv.Value);
                }
                foreach (var kv in subexpr.StrVars)
                {
                    StrVars.Add(MakeUnique(kv.Key), kv.Value);
                }
                foreach (var kv in subexpr.ObjVars)
                {
                    ObjVars.Add(MakeUnique(kv.Key), kv.Value);
                }
                // After the merge, the child's variables live only in this node.
                subexpr.NumVars = null;
                subexpr.StrVars = null;
                subexpr.ObjVars = null;
            }
        }
    }
}
