// Stand-in for the PascalABC.NET runtime (PABCSystem), which no package registry serves.
// It holds only the members that this project's files call, written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PABCSystem
{
    public static class PABCSystem
    {
        static readonly Random rnd = new Random();

        /// <summary>A real number in [0, 1).</summary>
        public static double Random() => rnd.NextDouble();

        /// <summary>An integer from 0 to n - 1.</summary>
        public static int Random(int n) => rnd.Next(n);

        /// <summary>An integer from a to b, both included.</summary>
        public static int Random(int a, int b) => rnd.Next(a, b + 1);

        public static T[] ArrFill<T>(int n, T value) => Enumerable.Repeat(value, n).ToArray();

        public static T[] ArrGen<T>(int n, Func<int, T> gen) => Enumerable.Range(0, n).Select(gen).ToArray();

        public static T[] Arr<T>(params T[] a) => a.ToArray();

        public static void Swap<T>(ref T a, ref T b) => (a, b) = (b, a);

        public static int Min(int a, int b) => Math.Min(a, b);

        public static int Abs(int a) => Math.Abs(a);

        public static TResult[] ConvertAll<T, TResult>(this T[] a, Func<T, TResult> f) => a.Select(f).ToArray();

        public static TResult[] ConvertAll<T, TResult>(this T[] a, Func<T, int, TResult> f) => a.Select(f).ToArray();

        public static string JoinIntoString<T>(this IEnumerable<T> a, string delimiter) => string.Join(delimiter, a);

        public static void ForEach<T>(this IEnumerable<T> a, Action<T, int> action)
        {
            int i = 0;
            foreach (var x in a) action(x, i++);
        }
    }
}

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        public static TResult[] ConvertAll<T, TResult>(T[] a, Func<T, TResult> f) => global::PABCSystem.PABCSystem.ConvertAll(a, f);

        /// <summary>The integers from a to b, both included.</summary>
        public static IEnumerable<int> To(int a, int b) => Enumerable.Range(a, b - a + 1);
    }
}
