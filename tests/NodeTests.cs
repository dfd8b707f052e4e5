/*
 * xUnit tests for the operand nodes nested in ArithmeticEvaluator. Each test builds a node over a
 * real target, such as a field, an array slot, native memory or another node. It then reads and
 * writes through the node, checks the target, and checks what Subtract or CompareOperands returns
 * for it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

public class NodeTests
{
    /// <summary>
    /// Its one value has the top bit set, so read as int it is -1.
    /// </summary>
    private enum Wide : uint
    {
        Max = uint.MaxValue
    }

    /// <summary>
    /// Gives FieldNode a static int, an instance long and an object field to reach.
    /// </summary>
    private class Holder
    {
        public static int Shared = 10;
        public long Count = 5;
        public object Stored = null;
    }

    private readonly ArithmeticEvaluator Evaluator = new ArithmeticEvaluator();

    [Fact]
    public void PointerSizedValuesAreOperandsAndConvert()
    {
        // IntPtr 100 minus long 1 comes back as the long 99.
        Assert.Equal(99L, Evaluator.Subtract(new ArithmeticEvaluator.IntPtrValue(new IntPtr(100)), new Int64Constant(1), false, false).GetValue());
        ArithmeticEvaluator.UIntPtrNode high = new ArithmeticEvaluator.UIntPtrNode(new UIntPtr(ulong.MaxValue));
        // UIntPtr max reinterpreted as long is -1, while ToUInt64 keeps every bit.
        Assert.Equal(-1L, high.ToInt64());
        Assert.Equal(ulong.MaxValue, high.ToUInt64());
        // With the unsigned flag, max minus 1 reads back as ulong.MaxValue - 1.
        Assert.Equal(ulong.MaxValue - 1, Evaluator.Subtract(high, new Int64Constant(1), false, true).ToUInt64());
        ArithmeticEvaluator.IntPtrValue minusOne = new ArithmeticEvaluator.IntPtrValue(new IntPtr(-1));
        Assert.Equal(uint.MaxValue, minusOne.ConvertTo(typeof(uint), false));
        Assert.Equal(-1d, minusOne.ConvertTo(typeof(double), false));
        // The isUnsigned flag reads the all-ones bits as unsigned before converting them to
        // double.
        Assert.Equal(18446744073709551615d, minusOne.ConvertTo(typeof(double), true));
        Assert.Equal(DayOfWeek.Saturday, new Int32Value(6).ConvertTo(typeof(DayOfWeek), false));
        // Unsigned widening zero-extends -1 to 4294967295, and signed widening keeps -1.
        Assert.Equal(4294967295L, new Int32Value(-1).ConvertTo(typeof(long), true));
        Assert.Equal(-1L, new Int32Value(-1).ConvertTo(typeof(long), false));
    }

    [Fact]
    public void EnumIsAnOperandThroughItsUnderlyingValue()
    {
        ArithmeticEvaluator.EnumNode friday = new ArithmeticEvaluator.EnumNode(DayOfWeek.Friday);
        // Friday is 5, so subtracting 1 gives the int 4.
        Assert.Equal(4, Evaluator.Subtract(friday, new Int32Value(1), false, false).GetValue());
        Assert.IsType<Int32Value>(friday.Normalize());
        // A null enum is refused at construction with ArgumentException.
        Assert.Throws<ArgumentException>(() => new ArithmeticEvaluator.EnumNode(null));
        Assert.Equal(-1, new ArithmeticEvaluator.EnumNode(Wide.Max).ToInt32());
    }

    [Fact]
    public void MethodGivesItsEntryPointAndComparesByReference()
    {
        MethodInfo method = typeof(NodeTests).GetMethod(nameof(MethodGivesItsEntryPointAndComparesByReference));
        ArithmeticEvaluator.MethodNode node = new ArithmeticEvaluator.MethodNode(method);
        // The node's IntPtr is the native entry point taken from the method handle.
        Assert.Equal(method.MethodHandle.GetFunctionPointer(), node.ToIntPtr());
        Assert.Equal(0, Evaluator.CompareOperands(node, node.Copy(), false, 0));
        // A copy of a node compares equal to it, and a different method compares as -1.
        Assert.Equal(-1, Evaluator.CompareOperands(node, new ArithmeticEvaluator.MethodNode(typeof(object).GetMethod("ToString")), false, 0));
    }

    [Fact]
    public void FieldReadsAndWritesStaticAndInstanceFields()
    {
        Holder holder = new Holder();
        // A static field takes a null target object.
        ArithmeticEvaluator.FieldNode shared = new ArithmeticEvaluator.FieldNode(typeof(Holder).GetField("Shared"), null);
        ArithmeticEvaluator.FieldNode count = new ArithmeticEvaluator.FieldNode(typeof(Holder).GetField("Count"), holder);
        shared.SetValue(12);
        count.SetValue(7L);
        Assert.Equal(12, Holder.Shared);
        Assert.Equal(7L, count.GetValue());
        Assert.Equal(TypeCode.Int64, count.GetTypeCode());
        // Shared, now 12, minus Count, now 7, gives the long 5, so both nodes read the written
        // values.
        Assert.Equal(5L, Evaluator.Subtract(shared, count, false, false).GetValue());
    }

    [Fact]
    public void ArrayElementReadsWritesAndGivesItsAddress()
    {
        long[] values = new long[] { 1, 2 };
        ArithmeticEvaluator.ArrayElementNode second = new ArithmeticEvaluator.ArrayElementNode(values, 1);
        second.SetValue(9L);
        Assert.Equal(9L, values[1]);
        Assert.Equal(8L, Evaluator.Subtract(second, new Int32Value(1), false, false).GetValue());
        ulong first = new ArithmeticEvaluator.ArrayElementNode(values, 0).ToUIntPtr().ToUInt64();
        // The two addresses differ by sizeof(long), so each node gives its own element's address.
        Assert.Equal((ulong)sizeof(long), second.ToUIntPtr().ToUInt64() - first);
    }

    [Fact]
    public void PointerReferenceReadsAndWritesNativeMemory()
    {
        // The finally block frees the native memory even when an assertion fails.
        IntPtr memory = Marshal.AllocHGlobal(sizeof(int));
        try
        {
            ArithmeticEvaluator.PointerReference reference = new ArithmeticEvaluator.PointerReference(memory, typeof(int));
            // Writes go straight to the memory, and reads see writes made outside the node.
            reference.SetValue(1234);
            Assert.Equal(1234, Marshal.ReadInt32(memory));
            Marshal.WriteInt32(memory, 42);
            Assert.Equal(42, reference.GetValue());
        }
        finally
        {
            Marshal.FreeHGlobal(memory);
        }
    }

    [Fact]
    public void DelegatingAndPairWriteThroughToTheirTargets()
    {
        Int32Value target = new Int32Value(1);
        ArithmeticEvaluator.DelegatingNode delegating = new ArithmeticEvaluator.DelegatingNode(target);
        delegating.SetValue(3);
        Assert.Equal(3, target.GetValue());
        Assert.Equal(typeof(int), delegating.GetClrType());
        // ToBoolean follows the target's value, and a null target gives false.
        Assert.True(delegating.ToBoolean());
        Assert.False(new ArithmeticEvaluator.DelegatingNode(null).ToBoolean());

        Holder holder = new Holder();
        Int32Value first = new Int32Value(0);
        ArithmeticEvaluator.PairNode pair = new ArithmeticEvaluator.PairNode(first, new ArithmeticEvaluator.FieldNode(typeof(Holder).GetField("Stored"), holder));
        // A short 5 lands as int 5 in the first target and as a boxed int in the object field.
        pair.SetValue((short)5);
        Assert.Equal(5, first.GetValue());
        Assert.IsType<int>(holder.Stored);
        Assert.True(pair.ToBoolean());
        // A null first target makes ToBoolean false even when the second target holds a value.
        Assert.False(new ArithmeticEvaluator.PairNode(null, target).ToBoolean());
    }
}
