/*
 * Builds the ordered list of Action steps that evaluate an expression node: every child's own
 * steps come first, and the node's own Calc comes last, so children are handled before their
 * parent. Each class is a hand-written state machine that is both the sequence and its enumerator.
 * Its state field moves from 0 (not started) through 1 (relaying a child's steps) to a final
 * state, after which MoveNext returns false. The list-based classes walk owner.Positive, or
 * owner.Positive followed by owner.Negative, and pull a nested enumerator from each item's
 * GetCalc(); BaseAndPositiveCalcIterator instead chains owner.Base and then owner.Positive. The
 * actions are only handed out here, never invoked, and GetEnumerator returns the instance itself
 * before first use and a fresh one bound to the same owner afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PABCSystem;

namespace ExprParser
{
    #region IEnumerable implementation pseudo-classes

    public partial class PositiveCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        /// <summary>
        /// owner is not assigned here; whoever creates the instance must set it before the first
        /// MoveNext, because state 0 reads owner.Positive at once. GetEnumerator does this for its
        /// copies.
        /// </summary>
        public PositiveCalcIterator()
        {
            Initialize();
        }

        /// <summary>
        /// Leaves state untouched, so a finished instance stays finished; a second pass has to come
        /// from GetEnumerator, which builds a new instance once state has left 0.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Yields each Positive item's calc steps in list order, then one Action bound to
        /// owner.Calc. Example: with Positive holding a and b, where a.GetCalc() yields a1, a2 and
        /// b.GetCalc() yields b1, the results are a1, a2, b1, owner.Calc, and the fifth call
        /// returns false. With an empty Positive, owner.Calc is the only element.
        /// </summary>
        public bool MoveNext()
        {
            // The first call fetches the item sequence once and starts walking it.
            if (state == 0)
            {
                items = owner.Positive;
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                // Any state other than 0 or 1 means owner.Calc has already been yielded, so every
                // further call returns false.
                return false;
            }
            // Drains the current item's steps before moving to the next item. Items whose GetCalc
            // yields nothing are passed over inside the same call, without returning.
            while (true)
            {
                // calcEnumerator stays null until the first item has been fetched, which sends the
                // first pass straight to the item enumerator.
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    // State 1 makes the next call resume in this loop with the same calcEnumerator
                    // and itemEnumerator, skipping the setup above.
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    // Every item is exhausted; leaving the loop leads to the owner's own step.
                    break;
                }
                item = itemEnumerator.Current;
                // GetCalc is called only when its item is reached, so each child's step list is
                // requested lazily, one item at a time.
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            // The delegate is bound to owner and only created here. The caller runs it after the
            // child steps it has already received.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            // State 2 is terminal: the next MoveNext takes the return-false branch.
            state = 2;
            return true;
        }

        /// <summary>
        /// Both Current properties return the last value stored by MoveNext; neither advances nor
        /// checks state.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// An unstarted instance serves as its own enumerator. Once enumeration has begun, a new
        /// instance carrying only owner is returned, so a second pass does not share this
        /// instance's position.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                PositiveCalcIterator copy = new PositiveCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Makes the same choice as the non-generic GetEnumerator: this instance while state is 0,
        /// otherwise a copy with the same owner.
        /// </summary>
        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                PositiveCalcIterator copy = new PositiveCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static PositiveCalcIterator()
        {
        }
    }

    public partial class OptExprCalcEnumerator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public OptExprCalcEnumerator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Same walk as PositiveCalcIterator, but over Positive followed by Negative, so every
        /// positive child's steps come before any negative child's. Example: Positive [p] yielding
        /// p1 and Negative [n] yielding n1, n2 give p1, n1, n2, owner.Calc.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Concat reads the owner.Negative reference now but enumerates it only after every
                // positive item has been consumed.
                items = owner.Positive.Concat<OptExprBase>(owner.Negative);
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                // Reached only after state 2, when owner.Calc has been yielded.
                return false;
            }
            while (true)
            {
                // Inner steps come first; a null calcEnumerator means no item has been fetched yet
                // on this pass.
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    break;
                }
                item = itemEnumerator.Current;
                // Each item, positive or negative, contributes through its own GetCalc; which list
                // it came from is not looked at here.
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            // owner.Calc comes last, after both lists have been drained.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            state = 2;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Returns itself while unstarted, otherwise a fresh instance tied to the same owner.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptExprCalcEnumerator copy = new OptExprCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptExprCalcEnumerator copy = new OptExprCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static OptExprCalcEnumerator()
        {
        }
    }

    public partial class BaseAndPositiveCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public BaseAndPositiveCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Chains two sub-sequences rather than a list: every step of owner.Base.GetCalc(), then
        /// every step of owner.Positive.GetCalc(), then owner.Calc. State 1 relays Base, state 2
        /// relays Positive, and state 3 means owner.Calc is out. Example: Base yielding b1 and
        /// Positive yielding p1, p2 give b1, p1, p2, owner.Calc.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Only Base is started on the first call; Positive's steps are requested later.
                baseCalc = owner.Base.GetCalc();
                baseSequence = baseCalc;
                baseEnumerator = baseSequence.GetEnumerator();
            }
            else if (state != 1 && state != 2)
            {
                // State 3, or any other value, means the sequence has ended.
                return false;
            }
            // In state 2, Base is already exhausted and positiveEnumerator already exists, so both
            // the Base step and the Positive setup are skipped. Running them again would restart
            // Positive from its first step.
            if (state != 2)
            {
                if (baseEnumerator.MoveNext())
                {
                    baseAction = baseEnumerator.Current;
                    current = baseAction;
                    state = 1;
                    return true;
                }

                // Base ran out on this call, which can be the very first call if Base yields
                // nothing. Positive's GetCalc is called only here, once per pass.
                positiveCalc = owner.Positive.GetCalc();
                positiveSequence = positiveCalc;
                positiveEnumerator = positiveSequence.GetEnumerator();
            }
            // Reached either in the same call that exhausted Base or on a later call in state 2.
            if (positiveEnumerator.MoveNext())
            {
                positiveAction = positiveEnumerator.Current;
                current = positiveAction;
                state = 2;
                return true;
            }

            // Both parts are exhausted; the owner's own step closes the sequence.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            state = 3;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                // Copy for a second pass; only owner is carried over.
                BaseAndPositiveCalcIterator copy = new BaseAndPositiveCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                BaseAndPositiveCalcIterator copy = new BaseAndPositiveCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static BaseAndPositiveCalcIterator()
        {
        }
    }

    public partial class OptNExprCalcEnumerator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public OptNExprCalcEnumerator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Walks Positive and then Negative with items typed as OptNExprBase, otherwise following
        /// the same states 0, 1 and 2 as OptExprCalcEnumerator.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Every positive item is consumed before Negative's first item is requested.
                items = owner.Positive.Concat<OptNExprBase>(owner.Negative);
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            while (true)
            {
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    break;
                }
                item = itemEnumerator.Current;
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            // Also yielded when both lists are empty, which makes owner.Calc the only element.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            state = 2;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                // A restarted pass gets its own item and calc enumerators through this copy.
                OptNExprCalcEnumerator copy = new OptNExprCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptNExprCalcEnumerator copy = new OptNExprCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static OptNExprCalcEnumerator()
        {
        }
    }

    public partial class OptExprSignedCalcEnumerator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public OptExprSignedCalcEnumerator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Same Positive-then-Negative order over OptExprBase items: each child's steps in that
        /// order, with owner.Calc as the last element.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                items = owner.Positive.Concat<OptExprBase>(owner.Negative);
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            while (true)
            {
                // A child whose GetCalc yields nothing leaves calcEnumerator exhausted at once, so
                // the loop moves to the next item inside the same call.
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    break;
                }
                item = itemEnumerator.Current;
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            ownAction = new Action(owner.Calc);
            current = ownAction;
            // State 2 ends the pass.
            state = 2;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptExprSignedCalcEnumerator copy = new OptExprSignedCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptExprSignedCalcEnumerator copy = new OptExprSignedCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static OptExprSignedCalcEnumerator()
        {
        }
    }

    public partial class PositiveOptCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public PositiveOptCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Walks owner.Positive alone, like PositiveCalcIterator: child steps in list order, then
        /// owner.Calc.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Only Positive is read; no Negative sequence is taken here.
                items = owner.Positive;
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            while (true)
            {
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    break;
                }
                item = itemEnumerator.Current;
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            ownAction = new Action(owner.Calc);
            current = ownAction;
            // After this element, MoveNext returns false.
            state = 2;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                PositiveOptCalcIterator copy = new PositiveOptCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                PositiveOptCalcIterator copy = new PositiveOptCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static PositiveOptCalcIterator()
        {
        }
    }

    public partial class OptNExprSignedCalcEnumerator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public OptNExprSignedCalcEnumerator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Positive then Negative over OptNExprBase items, with the same states as
        /// OptNExprCalcEnumerator.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                items = owner.Positive.Concat<OptNExprBase>(owner.Negative);
                itemEnumerator = items.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            while (true)
            {
                if (calcEnumerator != null && calcEnumerator.MoveNext())
                {
                    calcAction = calcEnumerator.Current;
                    current = calcAction;
                    state = 1;
                    return true;
                }
                if (!itemEnumerator.MoveNext())
                {
                    break;
                }
                item = itemEnumerator.Current;
                itemCalc = item.GetCalc();
                calcSequence = itemCalc;
                calcEnumerator = calcSequence.GetEnumerator();
            }

            // The last element of the pass, yielded even when no child contributed any step.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            state = 2;
            return true;
        }

        object IEnumerator.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptNExprSignedCalcEnumerator copy = new OptNExprSignedCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        Action IEnumerator<Action>.Current
        {
            get
            {
                return current;
            }
        }

        IEnumerator<Action> IEnumerable<Action>.GetEnumerator()
        {
            IEnumerator<Action> Result;
            if (state == 0)
            {
                Result = this;
            }
            else
            {
                OptNExprSignedCalcEnumerator copy = new OptNExprSignedCalcEnumerator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static OptNExprSignedCalcEnumerator()
        {
        }
    }
    #endregion

}
