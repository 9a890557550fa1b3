/*
 * Tries every combination of chicks, hens and roosters, and prints each one that totals 100 birds
 * and costs 100 at 5 per rooster, 3 per hen and three chicks per unit.
 */
using System;

namespace ex2_7
{
    class Program
    {
        static void Main(string[] args)
        {
            for (int i = 0; i <= 100; ++i)//小鸡数
            {
                for (int j = 0; j < 34; ++j)//母鸡数
                {
                    for (int k = 0; k < 20; ++k)//公鸡数
                    {
                        // Requiring i % 3 == 0 keeps i / 3 exact; e.g. k=4, j=18, i=78 costs
                        // 20+54+26=100.
                        if (k + j + i == 100 && k * 5 + j * 3 + i / 3 == 100 && i % 3 == 0)

                            Console.WriteLine("公鸡{0}只，母鸡{1}只，小鸡{2}只。", k, j, i);
                    }
                }
            }    
            Console.ReadKey();
        }
    }
}
