/*
 * Deterministic integer generator: each instance steps a multiplicative congruential sequence
 * (seed × 48271 mod 2147483647) and maps it onto a requested range. The static Rand methods share
 * one instance seeded from the current millisecond.
 */
using System;

namespace PokeMon
{
    [SLua.CustomLuaClass]
    public class MyRandom
    {
        int a = 48271;
        int m = 2147483647;  // mod
        int r = 3399;  // m % a;
        int q = 44488; // m / a;
        static MyRandom staticRnd = new MyRandom(DateTime.Now.Millisecond);

        public int seed;
        public MyRandom(int initSeed)
        {
            seed = initSeed % 1000;
        }

        public static int Rand(int maxNum)
        {
            return staticRnd.Next(maxNum);
        }

        public static int Rand(int minNum, int maxNum)
        {
            return staticRnd.Next(minNum, maxNum);
        }
        public int Next(int maxNum)
        {
            if (maxNum <= 0)
                return 0;


            // Computes seed * a mod m without int overflow by splitting seed into seed / q and
            // seed % q; for example, seed 1 becomes 48271, so Next(100) returns 48270 % 100 = 70.
            seed = seed % q * a - seed / q * r;
            if (seed < 0)
                seed += m;
            // A zero seed, for example from an initSeed that is a multiple of 1000, would stay
            // zero forever, so it is replaced by m - 1.
            if (seed < 1)
                seed = m - 1;

            return (seed - 1) % maxNum;
        }

        public int Next100()
        {
            return this.Next(100);
        }

        public int Next(int minNum, int maxNum)
        {
            // The upper bound is exclusive: Next(3, 7) returns 3 to 6, and a max not above min
            // returns min.
            return minNum + Next(maxNum - minNum);
        }

        public int NextNot(int notVal, int maxNum)
        {
            while (true)
            {
                int num = Next(maxNum);
                if (num != notVal)
                    return num;
            }
        }

        public void TestNext(int times, int maxNum)
        {
            int[] testarr = new int[maxNum];
            for (int i = 0; i < times; i++)
            {
                int num = this.Next(maxNum);
                testarr[num]++;
            }

            for (int j = 0; j < maxNum; j++)
            {
                System.Console.WriteLine("num {0} times {1} Deviation {2}", j.ToString("D3"), testarr[j].ToString("D5"), 1000 * (testarr[j] - times / maxNum) / (times / maxNum));
            }
        }
    }
}
