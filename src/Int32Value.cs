/*
 * Holds an int operand and gives every integer, floating and pointer-sized conversion. Narrower
 * targets keep the low bits, and unsigned targets reinterpret the same 32 bits. ConvertTo hands
 * off to Int64Constant, so the switch over target types exists once.
 */
using System;

public sealed class Int32Value : BoxedValue
{
    private int Value;

    public Int32Value(int value)
    {
        Value = value;
    }

    public override Type GetClrType()
    {
        return typeof(int);
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int32;
    }

    public override BoxedValue Copy()
    {
        return new Int32Value(Value);
    }

    public override object GetValue()
    {
        return Value;
    }

    public override void SetValue(object value)
    {
        // Convert.ToInt32 throws OverflowException for a value outside int range instead of
        // wrapping.
        Value = Convert.ToInt32(value);
    }

    public override bool ToBoolean()
    {
        return Value != 0;
    }

    public override sbyte ToSByte()
    {
        // Keeps the low 8 bits, so 300 gives 44.
        return unchecked((sbyte)Value);
    }

    public override short ToInt16()
    {
        return unchecked((short)Value);
    }

    public override int ToInt32()
    {
        return Value;
    }

    public override long ToInt64()
    {
        // Sign-extends, so -1 stays -1.
        return Value;
    }

    public override byte ToByte()
    {
        return unchecked((byte)Value);
    }

    public override ushort ToUInt16()
    {
        return unchecked((ushort)Value);
    }

    public override uint ToUInt32()
    {
        return unchecked((uint)Value);
    }

    /// <summary>
    /// The 32 bits are read as unsigned before widening, so -1 gives 0xFFFFFFFF.
    /// </summary>
    public override ulong ToUInt64()
    {
        return ToUInt32();
    }

    public override float ToSingle()
    {
        return Value;
    }

    public override double ToDouble()
    {
        return Value;
    }

    public override IntPtr ToIntPtr()
    {
        // Sign-extends on a 64-bit process, so -1 gives all ones.
        return new IntPtr(Value);
    }

    public override UIntPtr ToUIntPtr()
    {
        // Zero-extends, so -1 gives 0xFFFFFFFF, not all ones, on a 64-bit process.
        return new UIntPtr(ToUInt32());
    }

    public override object ConvertTo(Type type, bool isUnsigned)
    {
        // With isUnsigned set the value is widened as unsigned; the 64-bit node then keeps the
        // low bits for narrower targets.
        return new Int64Constant(isUnsigned ? ToUInt32() : Value).ConvertTo(type, false);
    }
}
