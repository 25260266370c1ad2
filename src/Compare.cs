using System;

/// <summary>
/// A condition on an int, e.g. "equal to 1" or "greater or equal to 2", set in the inspector.
/// </summary>
[Serializable]
public class Compare {
    public enum Operator {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual
    }

    public Operator op = Operator.Equal;
    public int value;

    public bool Evaluate(int input) {
        switch (op) {
            case Operator.NotEqual:
                return input != value;
            case Operator.Less:
                return input < value;
            case Operator.LessOrEqual:
                return input <= value;
            case Operator.Greater:
                return input > value;
            case Operator.GreaterOrEqual:
                return input >= value;
            default:
                return input == value;
        }
    }
}
