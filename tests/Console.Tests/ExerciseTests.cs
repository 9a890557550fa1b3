/*
 * Runs compiled console exercises through reflection and checks what they print. Run loads the
 * named assembly, replaces Console.Out with a StringWriter and Console.In with a StringReader over
 * the given input, and calls the type's static Main with an empty argument array. It then puts
 * both streams back and returns the captured text. Each test supplies the lines its exercise reads
 * and looks for the expected text in the output.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Console.Tests
{
    // Runs each exercise through its own Main with the console redirected.
    public class ExerciseTests
    {
        private static string Run(string assembly, string type, string input)
        {
            // Public and NonPublic together find Main whether it is declared public or not. A type
            // name that isn't found gives null, and this chain then throws.
            var main = Assembly.Load(assembly).GetType(type)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            var output = new StringWriter();
            // The real streams are kept so that the finally block can restore them even when Main
            // throws, and later tests still see the real console.
            var oldOut = System.Console.Out;
            var oldIn = System.Console.In;
            System.Console.SetOut(output);
            System.Console.SetIn(new StringReader(input));
            try
            {
                // Reflection wraps anything Main throws in TargetInvocationException. Only an
                // inner InvalidOperationException is ignored, and any other exception fails the
                // test.
                main.Invoke(null, new object[] { new string[0] });
            }
            catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException)
            {
                // Console.ReadKey throws once input is redirected; the output is already written.
            }
            finally
            {
                System.Console.SetOut(oldOut);
                System.Console.SetIn(oldIn);
            }
            return output.ToString();
        }

        [Fact]
        public void Ex25_PrintsTheDigitsOfThePuzzle()
        {
            string output = Run("001_ex25", "ex2_5.Program", "");
            Assert.Contains("a的值为1，b的值为0，c的值为9，d的值为8", output);
            // Splitting on newlines and dropping empty entries means exactly one non-empty line
            // may be printed, and a trailing newline doesn't count as a line.
            Assert.Single(output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void Ex91_PrintsTheAreaOfTheRectangle()
        {
            // 3 × 2.5 = 7.5. The trailing empty line is one more line of input for the exercise to
            // read.
            string output = Run("002_ex91", "ex9_1_.Program", "3\n2.5\n\n");
            Assert.Contains("长方形的面积是：7.5", output);
        }

        [Fact]
        public void Ex27_PrintsEveryAnswerOfTheHundredChickens()
        {
            // Contains checks only these four lines, so extra lines in the output don't fail the
            // test.
            string output = Run("003_ex27", "ex2_7.Program", "");
            Assert.Contains("公鸡0只，母鸡25只，小鸡75只。", output);
            Assert.Contains("公鸡4只，母鸡18只，小鸡78只。", output);
            Assert.Contains("公鸡8只，母鸡11只，小鸡81只。", output);
            Assert.Contains("公鸡12只，母鸡4只，小鸡84只。", output);
        }

        [Theory]
        [InlineData("3\n4\n5\n", "三角形的面积是：6")]
        [InlineData("1\n2\n3\n", "构不成三角形！")]
        public void Ex22_PrintsTheAreaOrNotATriangle(string sides, string expected)
        {
            // Sides 3, 4, 5 form a right triangle of area 3 × 4 / 2 = 6. Sides 1, 2, 3 fail
            // because 1 + 2 is not greater than 3.
            Assert.Contains(expected, Run("004_ex22", "ex2_2.Program", sides));
        }

        [Fact]
        public void Ex26_PrintsTheSumOfFactorials()
        {
            // 1! + 2! + … + 10! = 4037913. The expected text mixes a full-width and an ASCII
            // exclamation mark and must match the output exactly.
            Assert.Contains("1！+2!+...+10!=4037913", Run("005_ex26", "ex2_6.Program", ""));
        }
    }
}
