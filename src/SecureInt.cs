using System;

/// <summary>
/// An int kept masked in memory, so the plain value is not found by scanning it; Get unmasks it.
/// </summary>
public class SecureInt {
    private static readonly Random maskSource = new Random();

    private int _mask;
    private int _masked;

    public SecureInt(int value) {
        _mask = maskSource.Next();
        _masked = value ^ _mask;
    }

    public int Get() {
        return _masked ^ _mask;
    }
}
