/*
 * Declares a parameterless exception derived from InnerException whose constructor, reachable only
 * from derived classes or the same assembly, calls an empty Initialize.
 */
using System;

namespace ExprParser
{
    #region Exception Classes

    #region InnerException

    public class ConflictingExprTypesException : InnerException
    {
        public void Initialize()
        {
        }

        protected internal ConflictingExprTypesException()
        {
            Initialize();
        }

        static ConflictingExprTypesException()
        {
        }
    }
    #endregion
    #endregion

}
