/*
 * Supplies test inputs as lazily generated sequences. TestExprArrayEnumerator yields every
 * combination of paramCount expressions, each drawn from its own TestExpr.GetAnyExprs generator
 * per position and stepped like an odometer, with the last position changing fastest.
 * RandomConstExprEnumerator yields two random number constants and, when withStringValues is set,
 * two random string constants. RandomVarExprEnumerator yields one variable with a null value, then
 * pairs in which a variable with the flag false is followed by one with the same name and value
 * and the flag true. Each class is its own enumerator; GetEnumerator reuses an unstarted instance
 * and otherwise copies only its settings into a new one.
 */
using ExprParser;
using PABCSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using _PABCSystem_impl = PABCSystem_implementation______;

namespace ExprTester {
    public partial class TestExprArrayEnumerator : IEnumerable<TestExpr[]>, IEnumerable, IEnumerator<TestExpr[]>, IDisposable, IEnumerator
    {

        public void Initialize() {
        }

        public TestExprArrayEnumerator() {
            Initialize();
        }

        public void Reset() {
        }

        /// <summary>
        /// Example with paramCount 2 and each generator yielding x then y: the arrays are [x,x],
        /// [x,y], [y,x], [y,y], and the next call returns false. If a generator yields nothing,
        /// backing up eventually exhausts position 0, and no array is produced at all.
        /// </summary>
        public bool MoveNext() {
            bool Result = false;
            if ( state == 0 ) {
                // The settings are copied into working fields on the first call, so changing
                // maxDepth, allowString or paramCount afterwards does not affect a pass in
                // progress.
                depth = maxDepth;
                useString = allowString;
                count = paramCount;
                paramList = new TestExpr[ count ];
                // One independent generator per parameter; the lambda reads useString and
                // depth, so they must be set before this call.
                paramEnumerators = PABCSystem.PABCSystem.ArrGen<IEnumerator<TestExpr>>( count, ( int a ) =>
                    TestExpr.GetAnyExprs( useString, depth ).GetEnumerator( ) );
                // index is the position to advance next. It starts at the first position, so at
                // least one generator is expected.
                index = 0;
            }
            else {
                // Resumes by advancing the last position; index was left at count when the
                // previous array was yielded.
                index = index - 1;
            }
            while ( true ) {
                // A successful step moves forward to the next position, whose generator is stepped
                // in turn. On the first call this fills every position with its first value.
                if ( paramEnumerators[ index ].MoveNext( ) ) {
                    index = index + 1;
                    if ( index == count ) {
                        // The current value of every position is gathered into paramValues, which
                        // becomes Current.
                        paramValues = _PABCSystem_impl.PABCSystem_implementation______.ConvertAll<IEnumerator<TestExpr>, TestExpr>( paramEnumerators, ( IEnumerator<TestExpr> a ) => a.Current );
                        current = paramValues;
                        state = 1;
                        Result = true;
                        break;
                    }
                }
                else {
                    // An exhausted position gets a fresh generator so it can start over once the
                    // position before it has advanced; control then backs up one position.
                    paramEnumerators[ index ] = TestExpr.GetAnyExprs( useString, depth ).GetEnumerator( );
                    index = index - 1;
                    // Backing past position 0 means every combination has been produced; Result
                    // stays false.
                    if ( index == -1 ) {
                        break;
                    }
                }
            }
            return Result;
        }

        object IEnumerator.Current {
            get {
                return current;
            }
        }

        /// <summary>
        /// An unstarted instance returns itself; otherwise a new one gets paramCount, allowString
        /// and maxDepth and builds its own generators.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            IEnumerator Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                TestExprArrayEnumerator copy = new TestExprArrayEnumerator( );
                copy.paramCount = paramCount;
                copy.allowString = allowString;
                copy.maxDepth = maxDepth;
                Result = copy;
            }
            return Result;
        }

        TestExpr[] IEnumerator<TestExpr[]>.Current {
            get {
                return current;
            }
        }

        IEnumerator<TestExpr[]> IEnumerable<TestExpr[]>.GetEnumerator() {
            IEnumerator<TestExpr[]> Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                TestExprArrayEnumerator copy = new TestExprArrayEnumerator( );
                copy.paramCount = paramCount;
                copy.allowString = allowString;
                copy.maxDepth = maxDepth;
                Result = copy;
            }
            return Result;
        }

        public void Dispose() {
        }

        /// <summary>
        /// Gives the same kind of generator as the state-0 lambda, built from useString and depth;
        /// index does not change what is returned.
        /// </summary>
        public IEnumerator<TestExpr> CreateEnumerator( int index ) {
            return TestExpr.GetAnyExprs( useString, depth ).GetEnumerator( );
        }

        /// <summary>
        /// Reads an enumerator's Current, as the lambda passed to ConvertAll does.
        /// </summary>
        public TestExpr SelectCurrent( IEnumerator<TestExpr> enumerator ) {
            return enumerator.Current;
        }

        static TestExprArrayEnumerator() {
        }
    }

    public partial class RandomConstExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {

        public void Initialize() {
        }

        public RandomConstExprEnumerator() {
            Initialize();
        }

        public void Reset() {
        }

        /// <summary>
        /// Yields two number constants, then two string constants only if withStringValues was set
        /// when the pass began, so a pass has 2 or 4 elements. State 1 covers the number phase with
        /// counter i, and state 2 the string phase with counter j.
        /// </summary>
        public bool MoveNext() {
            if ( state == 0 || state == 1 ) {
                if ( state == 0 ) {
                    // Copied once, so the choice stays fixed for the whole pass.
                    useStringValues = withStringValues;
                    i = 1;
                }
                else {
                    i = i + 1;
                }
                if ( i <= 2 ) {
                    // Random() is scaled by 1048576.0, which is 2^20.
                    numberConst = new TestConstExpr( PABCSystem.PABCSystem.Random( ) * 1048576.0 );
                    current = numberConst;
                    state = 1;
                    return true;
                }
                // After the second number, the pass ends when strings are off; further calls in
                // state 1 keep returning false as i grows past 2.
                if ( !useStringValues ) {
                    return false;
                }
                // Falls through to the string check below in the same call, so the first string
                // constant comes right after the second number.
                j = 1;
            }
            else {
                j = j + 1;
            }
            if ( j <= 2 ) {
                stringConst = new TestConstExpr( TestExpr.GetRandName( PABCSystem.PABCSystem.Random( 5 ) ) );
                current = stringConst;
                state = 2;
                return true;
            }
            // j has passed 2, so both string constants are out.
            return false;
        }

        object IEnumerator.Current {
            get {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            IEnumerator Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                // Copies carry only withStringValues.
                RandomConstExprEnumerator copy = new RandomConstExprEnumerator( );
                copy.withStringValues = withStringValues;
                Result = copy;
            }
            return Result;
        }

        TestExpr IEnumerator<TestExpr>.Current {
            get {
                return current;
            }
        }

        IEnumerator<TestExpr> IEnumerable<TestExpr>.GetEnumerator() {
            IEnumerator<TestExpr> Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                RandomConstExprEnumerator copy = new RandomConstExprEnumerator( );
                copy.withStringValues = withStringValues;
                Result = copy;
            }
            return Result;
        }

        public void Dispose() {
        }

        static RandomConstExprEnumerator() {
        }
    }

    public partial class RandomVarExprEnumerator : IEnumerable<TestExpr>, IEnumerable, IEnumerator<TestExpr>, IDisposable, IEnumerator
    {

        /// <summary>
        /// Replaces a null or empty name or stringValue with the empty string, so both start
        /// non-null.
        /// </summary>
        public void Initialize() {
            if ( string.IsNullOrEmpty( name ) ) {
                name = "";
            }
            if ( string.IsNullOrEmpty( stringValue ) ) {
                stringValue = "";
            }
        }

        public RandomVarExprEnumerator() {
            Initialize();
        }

        public void Reset() {
        }

        /// <summary>
        /// Yields one variable with a null value, then two number pairs, and, when withStringValues
        /// is set, two string pairs: 5 or 9 elements. In each pair, a variable with the flag false
        /// is followed by one with the same name and value and the flag true. States 1, 3 and 5
        /// follow an element after which a new pair starts; states 2 and 4 mean the flag-true
        /// partner is due.
        /// </summary>
        public bool MoveNext() {
            if ( state == 0 ) {
                useStringValues = withStringValues;
                name = TestExpr.GetRandName( PABCSystem.PABCSystem.Random( 1, 5 ) );
                // The first element has a random name and a null value.
                emptyVar = new TestVarExpr( name, null, true );
                current = emptyVar;
                state = 1;
                return true;
            }
            // Reuses name and numberValue from the previous call, so the flag-true variable
            // matches the flag-false one just yielded. Those fields must not change between the
            // two calls.
            if ( state == 2 ) {
                numberVarOn = new TestVarExpr( name, numberValue, true );
                current = numberVarOn;
                state = 3;
                return true;
            }
            // Likewise for the string pair, reusing name and stringValue.
            if ( state == 4 ) {
                stringVarOn = new TestVarExpr( name, stringValue, true );
                current = stringVarOn;
                state = 5;
                return true;
            }
            // States 1 and 3 start or continue the number pairs, counted by i.
            if ( state == 1 || state == 3 ) {
                if ( state == 1 ) {
                    i = 1;
                }
                else {
                    i = i + 1;
                }
                if ( i <= 2 ) {
                    // Every pair gets a new random name and value; the name of the null-valued
                    // first element is not reused.
                    name = TestExpr.GetRandName( PABCSystem.PABCSystem.Random( 1, 5 ) );
                    numberValue = PABCSystem.PABCSystem.Random( ) * 1048576.0;
                    numberVarOff = new TestVarExpr( name, numberValue, false );
                    current = numberVarOff;
                    state = 2;
                    return true;
                }
                // With strings disabled, the pass ends after the second number pair.
                if ( !useStringValues ) {
                    return false;
                }
                // Flows into the string check below within the same call.
                j = 1;
            }
            else {
                // State 5 reaches here after a string pair's flag-true element.
                j = j + 1;
            }
            if ( j <= 2 ) {
                name = TestExpr.GetRandName( PABCSystem.PABCSystem.Random( 1, 5 ) );
                stringValue = TestExpr.GetRandName( PABCSystem.PABCSystem.Random( 5 ) );
                stringVarOff = new TestVarExpr( name, stringValue, false );
                current = stringVarOff;
                state = 4;
                return true;
            }
            // j has passed 2, so both string pairs are done.
            return false;
        }

        object IEnumerator.Current {
            get {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            IEnumerator Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                // Copies carry only withStringValues; names and values are drawn afresh during the
                // new pass.
                RandomVarExprEnumerator copy = new RandomVarExprEnumerator( );
                copy.withStringValues = withStringValues;
                Result = copy;
            }
            return Result;
        }

        TestExpr IEnumerator<TestExpr>.Current {
            get {
                return current;
            }
        }

        IEnumerator<TestExpr> IEnumerable<TestExpr>.GetEnumerator() {
            IEnumerator<TestExpr> Result;
            if ( state == 0 ) {
                Result = this;
            }
            else {
                RandomVarExprEnumerator copy = new RandomVarExprEnumerator( );
                copy.withStringValues = withStringValues;
                Result = copy;
            }
            return Result;
        }

        public void Dispose() {
        }

        static RandomVarExprEnumerator() {
        }
    }
}
