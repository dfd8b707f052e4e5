/*
 * Runs sample subtractions, multiplications, divisions, remainders, shifts, xors and comparisons
 * on value nodes and prints each result. It then shows that a checked long subtraction that leaves
 * the range throws OverflowException.
 */
using System;

ArithmeticEvaluator evaluator = new ArithmeticEvaluator();
Int32Value seven = new Int32Value(7);
Int32Value minusThree = new Int32Value(-3);
Int64Constant big = new Int64Constant(long.MaxValue);
FloatValue half = new FloatValue(0.5f);
ArithmeticEvaluator.EnumNode friday = new ArithmeticEvaluator.EnumNode(DayOfWeek.Friday);

Console.WriteLine("7 - -3 = " + evaluator.Subtract(seven, minusThree, false, false).GetValue());
Console.WriteLine("7 * 0.5f = " + evaluator.Multiply(seven, half, false, false).GetValue());
// Read unsigned, -3 is 4294967293, so dividing by 7 prints 613566756 rather than 0.
Console.WriteLine("-3 / 7 unsigned = " + evaluator.Divide(minusThree, seven, true).GetValue());
Console.WriteLine("7 % -3 = " + evaluator.Remainder(seven, minusThree, false).GetValue());
// long.MaxValue + 3 wraps to long.MinValue + 2, which is -9223372036854775806.
Console.WriteLine("long.MaxValue - -3 wrapping = " + evaluator.Subtract(big, minusThree, false, false).GetValue());
// The count is masked to the width, as the shift tests expect, so 33 acts as 1 and this prints 14.
Console.WriteLine("7 << 33 = " + evaluator.FoldShiftLeft(seven, new Int32Value(33)).GetValue());
// Friday is 5, and 5 ^ 7 prints 2.
Console.WriteLine("Friday ^ 7 = " + evaluator.FoldXor(friday, seven).GetValue());
// Read unsigned, -3 is larger than 7, so this prints 1.
Console.WriteLine("compare -3 with 7 unsigned = " + evaluator.CompareOperands(minusThree, seven, true, 0));
try
{
    evaluator.Subtract(big, minusThree, true, false);
}
catch (OverflowException)
{
    Console.WriteLine("long.MaxValue - -3 checked: OverflowException");
}
