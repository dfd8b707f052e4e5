/*
 * Holds a float operand that converts only to float and double, so every integer or pointer
 * conversion falls to the base and throws.
 */
using System;

public sealed class FloatValue : BoxedValue
{
    private float Value;

    public FloatValue(float value)
    {
        Value = value;
    }

    public override Type GetClrType()
    {
        return typeof(float);
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Single;
    }

    public override BoxedValue Copy()
    {
        return new FloatValue(Value);
    }

    public override object GetValue()
    {
        return Value;
    }

    public override void SetValue(object value)
    {
        // Convert.ToSingle turns any IConvertible into a float, so a double written here loses
        // precision.
        Value = Convert.ToSingle(value);
    }

    public override float ToSingle()
    {
        return Value;
    }

    /// <summary>
    /// Widening to double is exact.
    /// </summary>
    public override double ToDouble()
    {
        return Value;
    }
}
