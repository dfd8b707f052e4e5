using System;
using System.Reflection;

/// <summary>
/// A reference whose value lives elsewhere. The type code and the conversions that the
/// operations call come from a node made of the current value, so any reference works as an
/// operand.
/// </summary>
public abstract class ValueAccessorBase : BoxedValue
{
    private BoxedValue CreateValueNode()
    {
        // Reads GetValue and GetClrType only, never this node's own type code or conversions,
        // which come back here.
        object value = GetValue();
        if (value is Enum)
        {
            return new ArithmeticEvaluator.EnumNode((Enum)value);
        }
        if (value is IntPtr)
        {
            return new ArithmeticEvaluator.IntPtrValue((IntPtr)value);
        }
        if (value is UIntPtr)
        {
            return new ArithmeticEvaluator.UIntPtrNode((UIntPtr)value);
        }
        if (value is MethodBase)
        {
            return new ArithmeticEvaluator.MethodNode((MethodBase)value);
        }
        // Unsigned values are reinterpreted at their width, as the enum and pointer nodes do.
        switch (Convert.GetTypeCode(value))
        {
            case TypeCode.Boolean:
            case TypeCode.Char:
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
                return new Int32Value(Convert.ToInt32(value));
            case TypeCode.UInt32:
                return new Int32Value(unchecked((int)(uint)value));
            case TypeCode.Int64:
                return new Int64Constant((long)value);
            case TypeCode.UInt64:
                return new Int64Constant(unchecked((long)(ulong)value));
            case TypeCode.Single:
                return new FloatValue((float)value);
            case TypeCode.Double:
                return new DoubleValue((double)value);
            default:
                return new BoxedAccessor(value, GetClrType());
        }
    }

    public override TypeCode GetTypeCode()
    {
        return CreateValueNode().GetTypeCode();
    }

    public override BoxedValue Normalize()
    {
        return CreateValueNode().Normalize();
    }

    public override int ToInt32()
    {
        return CreateValueNode().ToInt32();
    }

    public override uint ToUInt32()
    {
        return CreateValueNode().ToUInt32();
    }

    public override long ToInt64()
    {
        return CreateValueNode().ToInt64();
    }

    public override ulong ToUInt64()
    {
        return CreateValueNode().ToUInt64();
    }

    public override float ToSingle()
    {
        return CreateValueNode().ToSingle();
    }

    public override double ToDouble()
    {
        return CreateValueNode().ToDouble();
    }
}
