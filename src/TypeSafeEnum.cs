using UnityEngine;

public class TypeSafeEnum
{
    // Adapted from http://www.javacamp.org/designPattern/enum.html
    // Variable to store the name passed into the constructor
    private readonly string _name;

    // Variable to store the value passed into the constructor
    private readonly int _value;

    // Constructor - cannot be accesed from outside, hence protected
    protected TypeSafeEnum(int value, string name)
    {
        _value = value;
        _name = name;
    }

    private int Value
    {
        get
        {
            return _value;
        }
    }

    // Override the ToString() method to display a more useful message
    public override string ToString()
    {
        return _name;
    }

    public int ToInt()
    {
        return _value;
    }

    /// <summary>
    /// Compares values only, so instances with the same int and different names are equal. Both
    /// operands must be non-null, since each is dereferenced.
    /// </summary>
    public static bool operator ==(TypeSafeEnum a, TypeSafeEnum b)
    {
        return a.Value == b.Value;
    }

    public static bool operator !=(TypeSafeEnum a, TypeSafeEnum b)
    {
        return a.Value != b.Value;
    }
}
