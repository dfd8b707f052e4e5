/*
 * Holds a double operand that converts only to float and double, so every integer or pointer
 * conversion falls to the base and throws.
 */
using System;

public sealed class DoubleValue : BoxedValue
{
    private double Value;

    public DoubleValue(double value)
    {
        Value = value;
    }

    public override Type GetClrType()
    {
        return typeof(double);
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Double;
    }

    public override BoxedValue Copy()
    {
        return new DoubleValue(Value);
    }

    public override object GetValue()
    {
        return Value;
    }

    public override void SetValue(object value)
    {
        Value = Convert.ToDouble(value);
    }

    public override float ToSingle()
    {
        // Narrowing rounds to the nearest float and gives infinity beyond float range.
        return (float)Value;
    }

    public override double ToDouble()
    {
        return Value;
    }
}
