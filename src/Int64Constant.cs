/*
 * Holds a long operand and gives every integer, floating and pointer-sized conversion through
 * unchecked casts that keep the low bits. ConvertTo maps a target Type onto those conversions and
 * is also the path Int32Value takes. An enum target recurses through its underlying type and is
 * wrapped by Enum.ToObject.
 */
using System;

public sealed class Int64Constant : BoxedValue
{
    private long Value;

    public Int64Constant(long value)
    {
        Value = value;
    }

    public override Type GetClrType()
    {
        return typeof(long);
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int64;
    }

    public override BoxedValue Copy()
    {
        return new Int64Constant(Value);
    }

    public override object GetValue()
    {
        return Value;
    }

    public override void SetValue(object value)
    {
        // Convert.ToInt64 throws OverflowException for a ulong above long.MaxValue instead of
        // reinterpreting it.
        Value = Convert.ToInt64(value);
    }

    public override bool ToBoolean()
    {
        return Value != 0;
    }

    public override sbyte ToSByte()
    {
        return unchecked((sbyte)Value);
    }

    public override short ToInt16()
    {
        return unchecked((short)Value);
    }

    public override int ToInt32()
    {
        return unchecked((int)Value);
    }

    public override long ToInt64()
    {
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

    public override ulong ToUInt64()
    {
        // -1 gives ulong.MaxValue.
        return unchecked((ulong)Value);
    }

    public override float ToSingle()
    {
        // Beyond 2^24 a float drops low bits, so long.MaxValue becomes 9.223372E+18.
        return Value;
    }

    public override double ToDouble()
    {
        return Value;
    }

    public override IntPtr ToIntPtr()
    {
        // On a 32-bit process this constructor throws OverflowException for values outside int
        // range.
        return new IntPtr(Value);
    }

    public override UIntPtr ToUIntPtr()
    {
        return new UIntPtr(ToUInt64());
    }

    /// <summary>
    /// With isUnsigned set, the bits are read as unsigned for a floating target; narrower targets
    /// keep the low bits either way.
    /// </summary>
    public override object ConvertTo(Type type, bool isUnsigned)
    {
        if (type.IsEnum)
        {
            // DayOfWeek has int underneath, so 6 converts to int 6 and Enum.ToObject gives
            // Saturday.
            return Enum.ToObject(type, ConvertTo(Enum.GetUnderlyingType(type), isUnsigned));
        }
        // Type.GetTypeCode gives Object for IntPtr and UIntPtr, so they are matched here before
        // the switch would reach its default.
        if (type == typeof(IntPtr))
        {
            return ToIntPtr();
        }
        if (type == typeof(UIntPtr))
        {
            return ToUIntPtr();
        }
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.SByte:
                return ToSByte();
            case TypeCode.Byte:
                return ToByte();
            case TypeCode.Int16:
                return ToInt16();
            case TypeCode.UInt16:
                return ToUInt16();
            case TypeCode.Int32:
                return ToInt32();
            case TypeCode.UInt32:
                return ToUInt32();
            case TypeCode.Int64:
                return ToInt64();
            case TypeCode.UInt64:
                return ToUInt64();
            case TypeCode.Single:
                // As unsigned, -1 becomes 18446744073709551615 before conversion. Signed, it stays
                // -1.
                return isUnsigned ? (float)ToUInt64() : ToSingle();
            case TypeCode.Double:
                return isUnsigned ? (double)ToUInt64() : ToDouble();
            default:
                // Boolean, Char, Decimal, string and every other code not listed are refused.
                throw new InvalidOperationException();
        }
    }
}
