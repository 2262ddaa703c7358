/*
 * Four hand-written iterator classes each lazily produce one kind of TestExpr node (TestPlusExpr,
 * TestMltExpr, TestPowExpr or TestFuncExpr), built from the sub-expressions that
 * TestExpr.GetMultipleExprs returns for a stored parameter minus one. Each class is both the
 * sequence and its own enumerator. MoveNext keeps its loop counters and nested enumerators in
 * fields, and a state field lets the next call jump straight back into the innermost loop. Current
 * returns the last node built. The parameter fields are read only when an enumeration starts, and
 * GetEnumerator copies only those fields into a new instance once the original has started
 * producing values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExprTester
{
    public partial class PlusExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {
        public void InitializePlusEnumerator()
        {
        }
        
        /// <summary>
        /// The constructor only runs the empty initializer, so every field keeps its default value;
        /// adl = 0 marks the instance as not started.
        /// </summary>
        public PlusExprEnumerator()
        {
            InitializePlusEnumerator();
        }
        
        /// <summary>
        /// Does nothing; after the first value, a fresh run needs a new instance obtained through
        /// GetEnumerator.
        /// </summary>
        public void Reset()
        {
        }
        
        /// <summary>
        /// adl is 0 until the first value is yielded and 1 afterwards; a nonzero adl makes this
        /// call resume inside the innermost loop instead of starting over.
        /// </summary>
        public bool MoveNext()
        {
            var resume = adl != 0;
            if (!resume)
            {
                // The parameters adj and adi are copied into working fields, and acz starts at 2;
                // because the outer loop runs only while acz <= 2, it makes exactly one pass.
                acx = adj;
                acy = adi;
                acz = 2;
            }
            
            while (resume || acz <= 2)
            {
                if (!resume)
                {
                    // For example, adj = 3 requests GetMultipleExprs(2, adi, 2), since the third
                    // argument is one less than acx.
                    ada = TestExpr.GetMultipleExprs(acz, acy, acx - 1);
                    adb = ada.GetEnumerator();
                }
                
                // On resume, the short-circuit skips adb.MoveNext, so the same sub-expression adc
                // is kept and only the next element of adf is taken.
                while (resume || adb.MoveNext())
                {
                    if (!resume)
                    {
                        adc = adb.Current;
                        ade = Program.EnmrBoolArr(acz);
                        adf = ade.GetEnumerator();
                    }
                    // resume must be cleared here so that, once adf runs out, the loop advances
                    // adb in the normal way.
                    resume = false;
                    
                    // This loop acts as an if: each element of Program.EnmrBoolArr(acz) is paired
                    // with adc into one TestPlusExpr, stored in adm and returned before the next
                    // element is read.
                    while (adf.MoveNext())
                    {
                        adg = adf.Current;
                        adh = new TestPlusExpr(adc, adg);
                        adm = adh;
                        adl = 1;
                        return true;
                    }
                }
                
                // Reached only after every sub-expression has been paired; acz becomes 3, so the
                // loop ends and false is returned.
                acz += 1;
            }
            
            return false;
        }
        
        object IEnumerator.Current
        {
            get
            {
                object Result = adm;
                return Result;
            }
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (adl == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new PlusExprEnumerator();
                Result_clone.adi = adi;
                Result_clone.adj = adj;
                Result = Result_clone;
            }
            return Result;
        }
        
        /// <summary>
        /// Returns whatever the last successful MoveNext stored; before the first call it is the
        /// field's default.
        /// </summary>
        public TestExpr Current
        {
            get
            {
                TestExpr Result = adm;
                return Result;
            }
        }
        
        /// <summary>
        /// While adl is 0 the object itself is handed out, so a foreach over a fresh instance uses
        /// it directly; once values have been produced, a new instance carrying only adi and adj is
        /// returned, so the sequence restarts from the beginning.
        /// </summary>
        public IEnumerator<TestExpr> GetEnumerator()
        {
            IEnumerator<TestExpr> Result;
            if (adl == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new PlusExprEnumerator();
                Result_clone.adi = adi;
                Result_clone.adj = adj;
                Result = Result_clone;
            }
            return Result;
        }
        
        public void Dispose()
        {
        }
    }
    
    public partial class MultExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {
        public void InitializeMultEnumerator()
        {
        }
        
        public MultExprEnumerator()
        {
            InitializeMultEnumerator();
        }
        
        public void Reset()
        {
        }
        
        /// <summary>
        /// aec records where the last value was yielded: 0 means not started, 1 means after the
        /// all-true variant for a string-containing group, and 2 means inside the loop over bool
        /// arrays.
        /// </summary>
        public bool MoveNext()
        {
            var resumeState = aec;
            if (resumeState == 0)
            {
                // These are working copies of aea and adz; adq starts at 2, and the outer loop
                // allows only that value.
                ado = aea;
                adp = adz;
                adq = 2;
            }
            
            while (resumeState != 0 || adq <= 2)
            {
                if (resumeState == 0)
                {
                    // Each adt drawn from here is a group of TestExpr, since it is queried with
                    // Count and Any.
                    adr = TestExpr.GetMultipleExprs(adq, adp, ado - 1);
                    ads = adr.GetEnumerator();
                }
                
                // With aec = 2 the current group adt and its adw enumerator are reused; with aec =
                // 1 the group has already produced its single result, so ads advances to the next
                // group.
                while (resumeState == 2 || ads.MoveNext())
                {
                    // The flag is captured before resumeState is cleared, because clearing it is
                    // what lets later iterations call ads.MoveNext again.
                    var resumeBoolArrays = resumeState == 2;
                    resumeState = 0;
                    
                    if (!resumeBoolArrays)
                    {
                        adt = ads.Current;
                        // When adp is true, a group in which more than one member contains a
                        // string is skipped entirely; when adp is false, no group is skipped here.
                        if (adp && adt.Count(MatchesStringFilter) > 1)
                        {
                            continue;
                        }
                        
                        // A group with any string-containing member yields exactly one TestMltExpr
                        // whose array has adq - 1 entries, which is one entry when adq is 2, all
                        // set to true.
                        if (adt.Any(MatchesStringPredicate))
                        {
                            adu = new TestMltExpr(adt, PABCSystem.PABCSystem.ArrFill(adq - 1, true));
                            aed = adu;
                            aec = 1;
                            return true;
                        }
                        
                        // Otherwise one TestMltExpr is yielded for each element of
                        // Program.EnmrBoolArr(adq - 1).
                        adv = Program.EnmrBoolArr(adq - 1);
                        adw = adv.GetEnumerator();
                    }
                    
                    while (adw.MoveNext())
                    {
                        adx = adw.Current;
                        ady = new TestMltExpr(adt, adx);
                        aed = ady;
                        aec = 2;
                        return true;
                    }
                }
                
                // adq becomes 3, so the outer loop ends and false is returned.
                resumeState = 0;
                adq += 1;
            }
            
            return false;
        }
        
        object IEnumerator.Current
        {
            get
            {
                object Result = aed;
                return Result;
            }
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (aec == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new MultExprEnumerator();
                Result_clone.adz = adz;
                Result_clone.aea = aea;
                Result = Result_clone;
            }
            return Result;
        }
        
        public TestExpr Current
        {
            get
            {
                TestExpr Result = aed;
                return Result;
            }
        }
        
        /// <summary>
        /// This follows the same restart rule as GetEnumerator in PlusExprEnumerator; the clone
        /// keeps only adz and aea.
        /// </summary>
        public IEnumerator<TestExpr> GetEnumerator()
        {
            IEnumerator<TestExpr> Result;
            if (aec == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new MultExprEnumerator();
                Result_clone.adz = adz;
                Result_clone.aea = aea;
                Result = Result_clone;
            }
            return Result;
        }
        
        public void Dispose()
        {
        }
        
        /// <summary>
        /// Both this method and MatchesStringPredicate only return ContainsString for the member;
        /// they are passed as method groups to Count and Any in MoveNext.
        /// </summary>
        public bool MatchesStringFilter(TestExpr a)
        {
            var Result = a.ContainsString();
            return Result;
        }
        
        public bool MatchesStringPredicate(TestExpr a)
        {
            var Result = a.ContainsString();
            return Result;
        }
    }
    
    public partial class PowExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {
        public void InitializePowEnumerator()
        {
        }
        
        public PowExprEnumerator()
        {
            InitializePowEnumerator();
        }
        
        public void Reset()
        {
        }
        
        /// <summary>
        /// This uses the same single-pass scheme with aei fixed at 2; the flag passed to
        /// GetMultipleExprs is always false, and each sub-expression becomes one TestPowExpr with
        /// no bool array.
        /// </summary>
        public bool MoveNext()
        {
            var resume = aep != 0;
            if (!resume)
            {
                aeh = aen;
                aei = 2;
            }
            
            while (resume || aei <= 2)
            {
                if (!resume)
                {
                    aej = TestExpr.GetMultipleExprs(aei, false, aeh - 1);
                    aek = aej.GetEnumerator();
                }
                // After a resume, only aek is advanced, and aej is not requested again.
                resume = false;
                
                while (aek.MoveNext())
                {
                    ael = aek.Current;
                    aem = new TestPowExpr(ael);
                    aeq = aem;
                    aep = 1;
                    return true;
                }
                
                // Once aek is exhausted, aei becomes 3 and the loop ends.
                aei += 1;
            }
            
            return false;
        }
        
        object IEnumerator.Current
        {
            get
            {
                object Result = aeq;
                return Result;
            }
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (aep == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new PowExprEnumerator();
                Result_clone.aen = aen;
                Result = Result_clone;
            }
            return Result;
        }
        
        public TestExpr Current
        {
            get
            {
                TestExpr Result = aeq;
                return Result;
            }
        }
        
        /// <summary>
        /// The clone carries only aen, the single parameter this enumerator reads.
        /// </summary>
        public IEnumerator<TestExpr> GetEnumerator()
        {
            IEnumerator<TestExpr> Result;
            if (aep == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new PowExprEnumerator();
                Result_clone.aen = aen;
                Result = Result_clone;
            }
            return Result;
        }
        
        public void Dispose()
        {
        }
    }
    
    public partial class FuncExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {
        public void InitializeFuncEnumerator()
        {
        }
        
        public FuncExprEnumerator()
        {
            InitializeFuncEnumerator();
        }
        
        public void Reset()
        {
        }
        
        /// <summary>
        /// Unlike the other three, this enumerator makes two passes: aev starts at 0 and is raised
        /// to 1 and then 2 before each GetMultipleExprs call, and the pass that would use 3 returns
        /// false.
        /// </summary>
        public bool MoveNext()
        {
            var resume = afd != 0;
            if (!resume)
            {
                aes = afb;
                aet = afa;
                aev = 0;
            }
            
            while (true)
            {
                if (!resume)
                {
                    // For example, afb = 4 requests GetMultipleExprs(1, afa, 3), and then
                    // GetMultipleExprs(2, afa, 3) once the first sequence is exhausted.
                    aev += 1;
                    if (aev > 2)
                    {
                        return false;
                    }
                    
                    aew = TestExpr.GetMultipleExprs(aev, aet, aes - 1);
                    aex = aew.GetEnumerator();
                }
                // Without clearing resume, an exhausted aex would never be replaced and the while
                // (true) loop would not end.
                resume = false;
                
                while (aex.MoveNext())
                {
                    aey = aex.Current;
                    // Each sub-expression is wrapped in a TestFuncExpr with an empty string as its
                    // first argument; afe holds it for Current, and afd = 1 marks the resume
                    // point.
                    aez = new TestFuncExpr("", aey);
                    afe = aez;
                    afd = 1;
                    return true;
                }
            }
        }
        
        object IEnumerator.Current
        {
            get
            {
                object Result = afe;
                return Result;
            }
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (afd == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new FuncExprEnumerator();
                Result_clone.afa = afa;
                Result_clone.afb = afb;
                Result = Result_clone;
            }
            return Result;
        }
        
        public TestExpr Current
        {
            get
            {
                TestExpr Result = afe;
                return Result;
            }
        }
        
        /// <summary>
        /// The clone keeps afa and afb, so a restarted run repeats both passes with the same
        /// inputs.
        /// </summary>
        public IEnumerator<TestExpr> GetEnumerator()
        {
            IEnumerator<TestExpr> Result;
            if (afd == 0)
            {
                Result = this;
            }
            else
            {
                var Result_clone = new FuncExprEnumerator();
                Result_clone.afa = afa;
                Result_clone.afb = afb;
                Result = Result_clone;
            }
            return Result;
        }
        
        public void Dispose()
        {
        }
    }
}
