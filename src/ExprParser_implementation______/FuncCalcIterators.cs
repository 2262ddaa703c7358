/*
 * Produces the ordered Action steps that evaluate a node: first every step of the owner's
 * CalcBodyCommand() sequence, then one Action bound to the owner's own Calc. The six classes share
 * one shape, each being both sequence and enumerator. State 0 holds before the first call, state 1
 * while body steps are relayed, and state 2 after owner.Calc has been yielded, from which point
 * MoveNext returns false. The steps are handed out but not run here, so the caller controls when
 * they execute. GetEnumerator reuses an unstarted instance and otherwise returns a new one tied to
 * the same owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PABCSystem;
using PABCSystem_implementation______;

namespace ExprParser_implementation______
{
    #region IEnumerable implementation pseudo-classes

    public partial class LengthCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        /// <summary>
        /// owner is not assigned here; it has to be set before MoveNext, which calls
        /// owner.CalcBodyCommand() on the first call.
        /// </summary>
        public LengthCalcIterator()
        {
            Initialize();
        }

        /// <summary>
        /// Leaves state untouched, so it cannot restart a finished pass; GetEnumerator supplies a
        /// fresh instance for that.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Yields the body's steps one per call and then owner.Calc. Example: a body yielding c1
        /// and c2 gives c1, c2, owner.Calc, and the fourth call returns false. An empty body gives
        /// owner.Calc alone.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // CalcBodyCommand is called once per pass, on the first MoveNext, not when the
                // iterator is created.
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                // Only state 2, or any other value, gets here: owner.Calc has already been
                // yielded.
                return false;
            }
            // No null check is needed: this line is reached only in states 0 and 1, and
            // bodyEnumerator is set whenever state 0 runs.
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                // State 1 makes the next call go straight to the body enumerator, skipping the
                // setup above.
                state = 1;
                return true;
            }

            // The body has run out; this delegate is built on the call that finds it empty.
            ownAction = new Action(owner.Calc);
            current = ownAction;
            // From here on, every call returns false.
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
        /// Before any MoveNext, the instance is its own enumerator. After that, a copy with the
        /// same owner is returned, so a second pass keeps its own body enumerator.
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
                LengthCalcIterator copy = new LengthCalcIterator();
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
        /// Mirrors the non-generic GetEnumerator, including the copy that carries only owner.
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
                LengthCalcIterator copy = new LengthCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static LengthCalcIterator()
        {
        }
    }

    public partial class NumCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public NumCalcIterator()
        {
            // owner still has to be assigned after construction, before the first MoveNext.
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Same shape as LengthCalcIterator: the body's actions, then the owner's Calc. State 2 is
        /// terminal.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // The body sequence is requested here, on the first call, so creating the iterator
                // does not call CalcBodyCommand.
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                // Every call after owner.Calc has been yielded returns false.
                return false;
            }
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                state = 1;
                return true;
            }

            // Yielded once per pass, right after the last body step or at once for an empty body.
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
                // The copy starts with only owner set, so it asks CalcBodyCommand for a body
                // sequence of its own.
                NumCalcIterator copy = new NumCalcIterator();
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
                NumCalcIterator copy = new NumCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static NumCalcIterator()
        {
        }
    }

    public partial class OrdCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public OrdCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// The body's actions, then the owner's Calc. States 0, 1 and 2 as in LengthCalcIterator.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Each pass asks for the body sequence anew.
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            // A body that yields nothing still produces one element, owner.Calc.
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                state = 1;
                return true;
            }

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
                // A restarted pass receives this new instance instead of the exhausted one.
                OrdCalcIterator copy = new OrdCalcIterator();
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
                OrdCalcIterator copy = new OrdCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static OrdCalcIterator()
        {
        }
    }

    public partial class DeflyNumCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public DeflyNumCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Relays owner.CalcBodyCommand()'s steps and then owner.Calc, with the same three states
        /// as LengthCalcIterator.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // Runs only on the first call of a pass.
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                // Past state 1 nothing is left to yield.
                return false;
            }
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                state = 1;
                return true;
            }

            // owner.Calc is bound now and run later by whoever consumes the sequence, after the
            // body steps.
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
                DeflyNumCalcIterator copy = new DeflyNumCalcIterator();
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
                DeflyNumCalcIterator copy = new DeflyNumCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static DeflyNumCalcIterator()
        {
        }
    }

    public partial class StrCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public StrCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Body steps first, then owner.Calc; states 0, 1 and 2 as in LengthCalcIterator.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                state = 1;
                return true;
            }

            // The owner's own step always follows every body step.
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
                // Only owner is copied into the new instance.
                StrCalcIterator copy = new StrCalcIterator();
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
                StrCalcIterator copy = new StrCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static StrCalcIterator()
        {
        }
    }

    public partial class CutStrCalcIterator : IEnumerable<Action>, IEnumerable, IEnumerator<Action>, IDisposable, IEnumerator
    {

        public void Initialize()
        {
        }

        public CutStrCalcIterator()
        {
            Initialize();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Yields owner.CalcBodyCommand()'s steps, then owner.Calc, then stops; a fourth state is
        /// never entered.
        /// </summary>
        public bool MoveNext()
        {
            if (state == 0)
            {
                // The body sequence is obtained lazily on the first MoveNext.
                bodyCalc = owner.CalcBodyCommand();
                bodySequence = bodyCalc;
                bodyEnumerator = bodySequence.GetEnumerator();
            }
            else if (state != 1)
            {
                return false;
            }
            if (bodyEnumerator.MoveNext())
            {
                bodyAction = bodyEnumerator.Current;
                current = bodyAction;
                state = 1;
                return true;
            }

            // Reached on the call that finds the body exhausted, which is the first call if the
            // body yields nothing.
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
                CutStrCalcIterator copy = new CutStrCalcIterator();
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
        /// Returns this instance while unstarted, else a fresh one tied to the same owner.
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
                CutStrCalcIterator copy = new CutStrCalcIterator();
                copy.owner = owner;
                Result = copy;
            }
            return Result;
        }

        public void Dispose()
        {
        }

        static CutStrCalcIterator()
        {
        }
    }
    #endregion

}
