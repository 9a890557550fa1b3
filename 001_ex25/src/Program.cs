using System;

namespace ex2_5
{
    class Program
    {
        static void Main(string[] args)
        {
 
            // Brute force over every digit set; a and c start at 1 so abcd and cdc keep their
            // leading digits, while b and d may be 0.
            for (int a = 1; a < 10; a++)
            {
                for (int b = 0; b < 10; b++)
                {
                    for(int c = 1; c < 10; c++)
                    {
                        for (int d = 0; d <10; d++)
                        {
                            int n1 = (1000 * a) + (100 * b) + (10 * c) + d;
                            int n2 = (c * 100) + (10 * d) + c;                            
                            // Keeps a digit set only when abcd minus cdc equals abc; for example
                            // 1095 - 959 = 136, not 109, so that set is skipped.
                            if (n1 - n2 == 100 * a + 10 * b + c)
                            {
                                Console.WriteLine("a的值为{0}，b的值为{1}，c的值为{2}，d的值为{3}", a,b,c,d);
                            }                            
                        }
                    }
                }
            }
            // Waits for input so the console stays open.
            Console.Read();
        }
    }
}
