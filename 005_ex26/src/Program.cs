/*
 * Sums the factorials 1! through 10! by reusing each factorial to build the next, then prints the
 * total.
 */
using System;

namespace ex2_6
{
    class Program
    {
        static void Main(string[] args)
        {
            int a = 1;
            int b = 0;
            int c = 1;
            do
            {
                // Turns (c-1)! into c!, e.g. c=4 gives 6*4=24; b then adds it, reaching 4037913.
                a = a * c;
                b = b + a; 
                ++c;
            }
           while (c <= 10);
           Console.WriteLine("1！+2!+...+10!=" + b.ToString());
           Console.ReadKey();
        }
    }
}
