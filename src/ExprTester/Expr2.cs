/*
 * Generates test expressions lazily through hand-written enumerator state machines. Each class is
 * both the sequence and its cursor, and MoveNext stores its position in the integer field state,
 * so the next call resumes right after the last yield. The variable generator produces named
 * variables with null, numeric and, optionally, string values. The plus, multiplication and power
 * generators fetch operand groups from TestExpr.GetMultipleExprs with a size bound one below their
 * own, and wrap each group in a TestPlusExpr, TestMltExpr or TestPowExpr; the first two also pair
 * each group with boolean arrays from Program.EnmrBoolArr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PABCSystem;

namespace ExprTester
{
	public partial class VariableExprGenerator: IEnumerator<TestExpr>, IEnumerable<TestExpr>, IEnumerator, IEnumerable
	{
		/// <summary>
		/// Replaces a null currentName or currentStrValue with an empty string, so neither is null
		/// before MoveNext assigns it.
		/// </summary>
		public void InitNames()
		{
			if (string.IsNullOrEmpty(currentName))
				currentName = "";
			if (string.IsNullOrEmpty(currentStrValue))
				currentStrValue = "";
		}
		
		public VariableExprGenerator()
		{
			InitNames();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// Yields a variable with a null value first. Then come two rounds, each with a fresh
		/// random name and a numeric value: that variable is yielded with the flag false and then
		/// again with true. When includeConstants was set, two more rounds follow with a random
		/// string value. This gives 5 items without constants and 9 with them.
		/// </summary>
		public bool MoveNext()
		{
			bool stringStage = false;
			
			switch (state)
			{
				case 0:
				// Latched on the first call, so changing includeConstants mid-run has no effect on
				// this run.
				withConstants = includeConstants;
				currentName = TestExpr.GetRandName(PABCSystem.PABCSystem.Random(1, 5));
				nullVarExpr = new TestVarExpr(currentName, null, true);
				currentExpr = nullVarExpr;
				state = 1;
				return true;
				
				case 1:
				outerIndex = 1;
				break;
				
				case 2:
				// The second item of a numeric pair reuses the currentName and randomValue set on
				// the previous call.
				numVarExprRef = new TestVarExpr(currentName, randomValue, true);
				currentExpr = numVarExprRef;
				state = 3;
				return true;
				
				case 3:
				outerIndex += 1;
				break;
				
				case 4:
				strVarExprRef = new TestVarExpr(currentName, currentStrValue, true);
				currentExpr = strVarExprRef;
				state = 5;
				return true;
				
				// State 5 follows the second item of a string pair; the generator advances to the
				// next string round.
				default:
				innerIndex += 1;
				stringStage = true;
				break;
			}
			
			if (!stringStage)
			{
				if (outerIndex <= 2)
				{
					currentName = TestExpr.GetRandName(PABCSystem.PABCSystem.Random(1, 5));
					randomValue = PABCSystem.PABCSystem.Random() * 1048576;
					numVarExpr = new TestVarExpr(currentName, randomValue, false);
					currentExpr = numVarExpr;
					state = 2;
					
					return true;
				}
				
				// Without constants the sequence ends after outerIndex passes 2; otherwise the
				// string rounds start at 1.
				if (!withConstants)
					return false;
				
				innerIndex = 1;
			}
			
			// Reached both from the numeric phase and from state 5; innerIndex 3 ends the
			// sequence.
			if (innerIndex <= 2)
			{
				currentName = TestExpr.GetRandName(PABCSystem.PABCSystem.Random(1, 5));
				currentStrValue = TestExpr.GetRandName(PABCSystem.PABCSystem.Random(5));
				strVarExpr = new TestVarExpr(currentName, currentStrValue, false);
				currentExpr = strVarExpr;
				state = 4;
				return true;
			}
			
			return false;
		}
		
		object IEnumerator.Current
		{
			get { return currentExpr; }
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public TestExpr Current
		{
			get { return currentExpr; }
		}
		
		/// <summary>
		/// Returns this instance only while it has not started. Once state is nonzero, it returns a
		/// new generator with the same parameters, so a second foreach starts from the beginning
		/// instead of continuing the shared cursor.
		/// </summary>
		public IEnumerator<TestExpr> GetEnumerator()
		{
			if (state == 0)
				return this;
			var copy = new VariableExprGenerator();
			copy.includeConstants = includeConstants;
			return copy;
		}
		
		public void Dispose()
		{
		}
	}
	
	public partial class PlusExprGenerator: IEnumerator<TestExpr>, IEnumerable<TestExpr>, IEnumerator, IEnumerable
	{
		public void InitState()
		{
		}
		
		public PlusExprGenerator()
		{
			InitState();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// Runs only for arity 2. It walks every operand group and, for each group, every boolean
		/// array of length arity, yielding one TestPlusExpr per pair. A nonzero state skips
		/// refetching both enumerators and goes straight to the next boolean array. When the arrays
		/// run out, subEnum moves to the next group.
		/// </summary>
		public bool MoveNext()
		{
			bool resume = state != 0;
			
			if (!resume)
			{
				// Parameters are copied into working fields only on the first call.
				sizeBound = sizeLimit;
				useBool = boolParam;
				arity = 2;
			}
			
			while (resume || arity <= 2)
			{
				if (!resume)
				{
					subExprs = TestExpr.GetMultipleExprs(arity, useBool, sizeBound - 1);
					subEnum = subExprs.GetEnumerator();
				}
				
				while (resume || subEnum.MoveNext())
				{
					if (!resume)
					{
						leftExpr = subEnum.Current;
						boolCombos = Program.EnmrBoolArr(arity);
						boolEnum = boolCombos.GetEnumerator();
					}
					
					// Cleared before the boolean step, so later groups fetch fresh enumerators.
					resume = false;
					
					if (boolEnum.MoveNext())
					{
						rightFlag = boolEnum.Current;
						plusExpr = new TestPlusExpr(leftExpr, rightFlag);
						currentExpr = plusExpr;
						state = 1;
						return true;
					}
				}
				
				arity += 1;
			}
			
			return false;
		}
		
		object IEnumerator.Current
		{
			get { return currentExpr; }
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public TestExpr Current
		{
			get { return currentExpr; }
		}
		
		/// <summary>
		/// Only boolParam and sizeLimit carry over; the copy's first MoveNext rebuilds the working
		/// fields.
		/// </summary>
		public IEnumerator<TestExpr> GetEnumerator()
		{
			if (state == 0)
				return this;
			var copy = new PlusExprGenerator();
			copy.boolParam = boolParam;
			copy.sizeLimit = sizeLimit;
			return copy;
		}
		
		public void Dispose()
		{
		}
	}
	
	public partial class MultExprGenerator: IEnumerator<TestExpr>, IEnumerable<TestExpr>, IEnumerator, IEnumerable
	{
		public void InitState()
		{
		}
		
		public MultExprGenerator()
		{
			InitState();
		}
		
		public void Reset()
		{
		}
		
		public bool MoveNext()
		{
			// State 1 follows an all-true yield and resumes at the next operand group; state 2
			// follows a yield from the boolean arrays and resumes at the next array.
			bool resumeSub = state == 1;
			bool resumeBool = state != 0 && state != 1;
			
			if (state == 0)
			{
				sizeBound = sizeLimit;
				useBool = boolParam;
				arity = 2;
			}
			
			while (resumeSub || resumeBool || arity <= 2)
			{
				if (!resumeSub && !resumeBool)
				{
					subExprs = TestExpr.GetMultipleExprs(arity, useBool, sizeBound - 1);
					subEnum = subExprs.GetEnumerator();
				}
				
				resumeSub = false;
				
				while (resumeBool || subEnum.MoveNext())
				{
					if (!resumeBool)
					{
						leftExpr = subEnum.Current;
						
						// With useBool, groups with more than one string-containing operand are
						// skipped.
						if (useBool && leftExpr.Count(StringCountPredicate) > 1)
							continue;
						
						// A group with any string operand yields exactly one expression whose
						// arity - 1 flags are all true, which is one flag for arity 2. The flag
						// combinations are not enumerated for such a group.
						if (leftExpr.Any(StringAnyPredicate))
						{
							mltExpr = new TestMltExpr(leftExpr, PABCSystem.PABCSystem.ArrFill(arity - 1, true));
							currentExpr = mltExpr;
							state = 1;
							
							return true;
						}
						
						// Otherwise every boolean array of length arity - 1 is tried.
						boolCombos = Program.EnmrBoolArr(arity - 1);
						boolEnum = boolCombos.GetEnumerator();
					}
					
					resumeBool = false;
					
					if (boolEnum.MoveNext())
					{
						rightFlag = boolEnum.Current;
						mltExprAlt = new TestMltExpr(leftExpr, rightFlag);
						currentExpr = mltExprAlt;
						state = 2;
						return true;
					}
				}
				
				arity += 1;
			}
			
			return false;
		}
		
		object IEnumerator.Current
		{
			get { return currentExpr; }
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public TestExpr Current
		{
			get { return currentExpr; }
		}
		
		public IEnumerator<TestExpr> GetEnumerator()
		{
			if (state == 0)
				return this;
			var copy = new MultExprGenerator();
			copy.boolParam = boolParam;
			copy.sizeLimit = sizeLimit;
			return copy;
		}
		
		public void Dispose()
		{
		}
		
		/// <summary>
		/// Both predicates call ContainsString on one operand; MoveNext uses them in Count and Any
		/// over an operand group.
		/// </summary>
		public bool StringCountPredicate(TestExpr expr)
		{
			bool Result;
			TestExpr item = expr;
			Result = item.ContainsString();
			return Result;
		}
		
		public bool StringAnyPredicate(TestExpr expr)
		{
			bool Result;
			TestExpr item = expr;
			Result = item.ContainsString();
			return Result;
		}
	}
	
	public partial class PowExprGenerator: IEnumerator<TestExpr>, IEnumerable<TestExpr>, IEnumerator, IEnumerable
	{
		public void InitState()
		{
		}
		
		public PowExprGenerator()
		{
			InitState();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// Yields one TestPowExpr per arity-2 operand group, with no flags. It passes false where
		/// the other generators pass their boolean parameter. On resume it only skips refetching,
		/// and the next call advances subEnum.
		/// </summary>
		public bool MoveNext()
		{
			bool resume = state != 0;
			
			if (!resume)
			{
				sizeBound = sizeLimit;
				arity = 2;
			}
			
			while (resume || arity <= 2)
			{
				if (!resume)
				{
					subExprs = TestExpr.GetMultipleExprs(arity, false, sizeBound - 1);
					subEnum = subExprs.GetEnumerator();
				}
				
				resume = false;
				
				if (subEnum.MoveNext())
				{
					innerExpr = subEnum.Current;
					powExpr = new TestPowExpr(innerExpr);
					currentExpr = powExpr;
					state = 1;
					return true;
				}
				
				arity += 1;
			}
			
			return false;
		}
		
		object IEnumerator.Current
		{
			get { return currentExpr; }
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public TestExpr Current
		{
			get { return currentExpr; }
		}
		
		public IEnumerator<TestExpr> GetEnumerator()
		{
			if (state == 0)
				return this;
			var copy = new PowExprGenerator();
			copy.sizeLimit = sizeLimit;
			return copy;
		}
		
		public void Dispose()
		{
		}
	}
	
	public partial class FuncExprGenerator: IEnumerator<TestExpr>, IEnumerable<TestExpr>, IEnumerator, IEnumerable
	{
		public void InitState()
		{
		}
		
		public FuncExprGenerator()
		{
			InitState();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// On the first call, copies sizeLimit and boolParamCopy into working fields and zeroes
		/// startIndex. It then returns false, so the sequence yields no items.
		/// </summary>
		public bool MoveNext()
		{
			if (state == 0)
			{
				sizeBound = sizeLimit;
				boolParam = boolParamCopy;
				startIndex = 0;
			}
			
			return false;
		}
		
		object IEnumerator.Current
		{
			get { return currentExpr; }
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public TestExpr Current
		{
			get { return currentExpr; }
		}
		
		public IEnumerator<TestExpr> GetEnumerator()
		{
			if (state == 0)
				return this;
			var copy = new FuncExprGenerator();
			copy.boolParamCopy = boolParamCopy;
			copy.sizeLimit = sizeLimit;
			return copy;
		}
		
		public void Dispose()
		{
		}
	}
}
