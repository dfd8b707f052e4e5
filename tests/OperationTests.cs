/*
 * xUnit tests for the evaluator's arithmetic, bitwise, shift and comparison operations on value
 * nodes built in place. They pin down wrapping against checked overflow and the effect of the
 * unsigned flag. They also cover which result type mixed operands give, pointer subtraction,
 * division and remainder edge cases, and how comparisons treat objects.
 */
using System;
using System.Reflection;
using Xunit;

public class OperationTests
{
    private readonly ArithmeticEvaluator Evaluator = new ArithmeticEvaluator();

    [Fact]
    public void SubtractWrapsChecksAndReinterpretsUnsigned()
    {
        // int.MinValue - 1 wraps to int.MaxValue unchecked and throws when checked.
        Assert.Equal(int.MaxValue, Evaluator.Subtract(new Int32Value(int.MinValue), new Int32Value(1), false, false).GetValue());
        Assert.Throws<OverflowException>(() => Evaluator.Subtract(new Int32Value(int.MinValue), new Int32Value(1), true, false));
        // With the unsigned flag, 0 - 1 still returns the signed bits, -1. Checked, the unsigned
        // borrow throws.
        Assert.Equal(-1, Evaluator.Subtract(new Int32Value(0), new Int32Value(1), false, true).GetValue());
        Assert.Throws<OverflowException>(() => Evaluator.Subtract(new Int32Value(0), new Int32Value(1), true, true));
        Assert.Equal(-1L, Evaluator.Subtract(new Int64Constant(0), new Int64Constant(1), false, true).GetValue());
    }

    [Fact]
    public void OperandsAreMergedToTheWiderTypeCode()
    {
        // A long with an int gives a long, a float with an int gives a float, and a float with a
        // double gives a double.
        Assert.Equal(long.MaxValue - 1, Evaluator.Subtract(new Int64Constant(long.MaxValue), new Int32Value(1), false, false).GetValue());
        Assert.Equal(1.5f, Evaluator.Subtract(new FloatValue(2.5f), new Int32Value(1), false, false).GetValue());
        Assert.Equal(-0.5d, Evaluator.Subtract(new FloatValue(1.5f), new DoubleValue(2d), false, false).GetValue());
        // A code outside the order reaches the default branch.
        Assert.Throws<InvalidOperationException>(() => Evaluator.Subtract(new Int32Value(1), new BoxedAccessor("text", typeof(string)), false, false));
    }

    [Fact]
    public unsafe void PointerMinusIntegerIsAPointerOfTheSameTypeAtTheLowerAddress()
    {
        // The address is never dereferenced; only arithmetic is done on it.
        int* start = (int*)0x1000;
        BoxedAccessor pointer = new BoxedAccessor(Pointer.Box(start, typeof(int*)), typeof(int*));
        // Subtracting 8 from an int* moves it 8 bytes, not 8 elements, so 0x1000 becomes 0xFF8.
        BoxedValue result = Evaluator.Subtract(pointer, new Int32Value(8), false, false);
        Assert.Equal(typeof(int*), result.GetClrType());
        Assert.Equal((IntPtr)0xFF8, (IntPtr)Pointer.Unbox(result.GetValue()));
        // Multiplication refuses a pointer operand.
        Assert.Throws<InvalidOperationException>(() => Evaluator.Multiply(pointer, new Int32Value(2), false, false));
    }

    [Fact]
    public void MultiplyKeepsLowBitsAndChecksUnsignedOverflow()
    {
        // 0x10000 squared is 2^32, whose low 32 bits are 0. Checked, the product throws.
        Assert.Equal(0, Evaluator.Multiply(new Int32Value(0x10000), new Int32Value(0x10000), false, true).GetValue());
        Assert.Throws<OverflowException>(() => Evaluator.Multiply(new Int32Value(0x10000), new Int32Value(0x10000), true, true));
        // Read unsigned, -1 is ulong.MaxValue, so doubling it overflows.
        Assert.Throws<OverflowException>(() => Evaluator.Multiply(new Int64Constant(-1), new Int64Constant(2), true, true));
    }

    [Fact]
    public void MultiplyOfTwoFloatsIsAFloat()
    {
        BoxedValue product = Evaluator.Multiply(new FloatValue(1.5f), new FloatValue(2f), false, false);
        // Two floats keep Single rather than widening to double.
        Assert.Equal(TypeCode.Single, product.GetTypeCode());
        Assert.Equal(3f, product.GetValue());
    }

    [Fact]
    public void DivideRefusesZeroAndOverflowAndReadsUnsigned()
    {
        // Integer division by zero throws DivideByZeroException.
        Assert.Throws<DivideByZeroException>(() => Evaluator.Divide(new Int32Value(1), new Int32Value(0), false));
        // Unsigned, -1 is 0xFFFFFFFF, and halving it gives 0x7FFFFFFF. Signed, -1 / 2 truncates to
        // 0.
        Assert.Equal(0x7FFFFFFF, Evaluator.Divide(new Int32Value(-1), new Int32Value(2), true).GetValue());
        Assert.Equal(0, Evaluator.Divide(new Int32Value(-1), new Int32Value(2), false).GetValue());
        // int.MinValue / -1 has no int result, so it throws OverflowException.
        Assert.Throws<OverflowException>(() => Evaluator.Divide(new Int32Value(int.MinValue), new Int32Value(-1), false));
        // Float division by zero gives infinity instead of throwing.
        Assert.Equal(float.PositiveInfinity, Evaluator.Divide(new FloatValue(1f), new FloatValue(0f), false).GetValue());
    }

    [Fact]
    public void RemainderTakesTheDividendSignOrReadsUnsigned()
    {
        // -7 % 3 takes the dividend's sign and gives -1. Unsigned, 4294967289 % 3 is 0.
        Assert.Equal(-1, Evaluator.Remainder(new Int32Value(-7), new Int32Value(3), false).GetValue());
        Assert.Equal(0, Evaluator.Remainder(new Int32Value(-7), new Int32Value(3), true).GetValue());
        // Unsigned, -1 is ulong.MaxValue, which exceeds long.MaxValue, so the remainder is the
        // dividend.
        Assert.Equal(long.MaxValue, Evaluator.Remainder(new Int64Constant(long.MaxValue), new Int64Constant(-1), true).GetValue());
        // Remainder refuses double operands.
        Assert.Throws<InvalidOperationException>(() => Evaluator.Remainder(new DoubleValue(1d), new DoubleValue(1d), false));
    }

    [Fact]
    public void BitwiseComplementAndNegation()
    {
        // 5 is 101 and 3 is 011, so xor gives 110 (6), or gives 111 (7) and and gives 001 (1).
        Assert.Equal(6, Evaluator.FoldXor(new Int32Value(5), new Int32Value(3)).GetValue());
        Assert.Equal(7L, Evaluator.FoldOr(new Int64Constant(5), new Int64Constant(3)).GetValue());
        Assert.Equal(1, Evaluator.FoldAnd(new Int32Value(5), new Int32Value(3)).GetValue());
        Assert.Equal(-1, Evaluator.FoldComplement(new Int32Value(0)).GetValue());
        // Complement refuses a float.
        Assert.Throws<InvalidOperationException>(() => Evaluator.FoldComplement(new FloatValue(1f)));
        // Negating int.MinValue wraps back to itself.
        Assert.Equal(int.MinValue, Evaluator.FoldNegate(new Int32Value(int.MinValue)).GetValue());
        Assert.Equal(-2.5d, Evaluator.FoldNegate(new DoubleValue(2.5d)).GetValue());
    }

    [Fact]
    public void ShiftsMaskTheCountAndShiftUnsignedRight()
    {
        // The count is masked to the operand width, so 33 acts as 1 for an int and 65 as 1 for a
        // long.
        Assert.Equal(2, Evaluator.FoldShiftLeft(new Int32Value(1), new Int32Value(33)).GetValue());
        Assert.Equal(2L, Evaluator.FoldShiftLeft(new Int64Constant(1), new Int32Value(65)).GetValue());
        // A signed right shift keeps the sign bit, while an unsigned one fills with zero, so -2
        // gives MaxValue.
        Assert.Equal(-1, Evaluator.FoldShiftRight(new Int32Value(-2), new Int32Value(1), false).GetValue());
        Assert.Equal(int.MaxValue, Evaluator.FoldShiftRight(new Int32Value(-2), new Int32Value(1), true).GetValue());
        Assert.Equal(long.MaxValue, Evaluator.FoldShiftRight(new Int64Constant(-2), new Int32Value(1), true).GetValue());
    }

    [Fact]
    public unsafe void CompareReadsSignednessObjectsByReferenceAndFallsBackToTheDefault()
    {
        // -1 against 1 gives -1 signed and 1 unsigned, and also 1 when a long is compared with an
        // int.
        Assert.Equal(-1, Evaluator.CompareOperands(new Int32Value(-1), new Int32Value(1), false, 0));
        Assert.Equal(1, Evaluator.CompareOperands(new Int32Value(-1), new Int32Value(1), true, 0));
        Assert.Equal(1, Evaluator.CompareOperands(new Int64Constant(-1), new Int32Value(1), true, 0));
        // A double and an int compare by value, and 1.5 < 2 gives -1.
        Assert.Equal(-1, Evaluator.CompareOperands(new DoubleValue(1.5d), new Int32Value(2), false, 0));
        object shared = new object();
        // Objects compare by reference: the same object gives 0, a different object -1, and null
        // on the right 1.
        Assert.Equal(0, Evaluator.CompareOperands(new BoxedAccessor(shared, typeof(object)), new BoxedAccessor(shared, typeof(object)), false, 0));
        Assert.Equal(-1, Evaluator.CompareOperands(new BoxedAccessor(shared, typeof(object)), new BoxedAccessor(new object(), typeof(object)), false, 0));
        Assert.Equal(1, Evaluator.CompareOperands(new BoxedAccessor(shared, typeof(object)), new BoxedAccessor(null, typeof(object)), false, 0));
        BoxedAccessor pointer = new BoxedAccessor(Pointer.Box((void*)0x10, typeof(byte*)), typeof(byte*));
        Assert.Equal(1, Evaluator.CompareOperands(pointer, pointer, false, 7));
    }
}
