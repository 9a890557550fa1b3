/*
 * Reads three side lengths, checks the triangle inequality, and prints the area by Heron's formula
 * or a message that no triangle forms.
 */
using System;

namespace ex2_2
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("输入三角形的3条边：");
            Console.WriteLine("请输入第一条边：");
            double a = double.Parse(Console.ReadLine());
            Console.WriteLine("请输入第二条边：");
            double b = double.Parse(Console.ReadLine());
            Console.WriteLine("请输入第三条边：");
            double c = double.Parse(Console.ReadLine());

            if (a + b > c && a + c > b && b + c > a)
            {
                // Semi-perimeter; sides 3, 4, 5 give L = 6 and area sqrt(6*3*2*1) = 6.
                double L = (a + b + c) / 2;
                double s = Math.Sqrt(L * (L - a) * (L - b) * (L - c));
                Console.WriteLine("三角形的面积是：" + s.ToString());
            }
            else
            {
                Console.WriteLine("构不成三角形！");
            }
            // Waits for input before exiting.
            Console.Read();

        }
    }
}
