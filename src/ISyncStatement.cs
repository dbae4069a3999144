namespace UnionMallSync
{
    /// <summary>
    /// A handler that imports a mall's settlement statements.
    /// </summary>
    public interface ISyncStatement
    {
        /// <summary>
        /// Reads every statement file of the configured folder.
        /// </summary>
        void GetList();

        /// <summary>
        /// Imports one statement file of the given type; returns what the import counted (0 for a file already marked done).
        /// </summary>
        int ImportStatement(string fileName, string statementType);
    }
}
