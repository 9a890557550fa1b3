/*
 * Prompts for the length and then the width, multiplies them, and prints the product.
 */
using System;

//计算长方形的面积
namespace ex9_1_
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("请输入长方形的长：");
            // Non-numeric input makes double.Parse throw, which ends the program.
            double a = double.Parse(Console.ReadLine());
            Console.WriteLine("请输入长方形的宽：");
            double b = double.Parse(Console.ReadLine());
            double s = a * b;
            Console.WriteLine("长方形的面积是：" + s.ToString());
            // Blocks until Enter is pressed before exiting.
            Console.ReadLine();
        }
    }
}
