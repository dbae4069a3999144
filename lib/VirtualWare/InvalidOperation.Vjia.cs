using System;

/// <summary>
/// The error the virtual warehouse platform gives back when it refuses an operation (a restock
/// order it can't take, a sku it doesn't know): What is the platform's code, Why its message.
/// It sits in the global namespace, where the handlers of the VelreTra family catch it by its
/// bare name around the restock job.
/// </summary>
public class InvalidOperation : Exception
{
    public int What;
    public string Why;

    public InvalidOperation()
    {
    }

    public InvalidOperation(int what, string why)
        : base(why)
    {
        What = what;
        Why = why;
    }
}
