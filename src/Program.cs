namespace UnionMallSync
{
    /// <summary>
    /// The start: runs the queues that the setting ServiceObject names.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            new Process().Exec();
        }
    }
}
